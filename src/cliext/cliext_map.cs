/*
 * Declares two empty marker classes and a struct whose static flag starts true.
 */
namespace cliext {
	internal class EmptyMarkerOne {public EmptyMarkerOne(){}}

	internal class EmptyMarkerTwo {public EmptyMarkerTwo(){}}

	internal struct AlwaysTrueFlag {

		public static bool value = true;
	}
}
