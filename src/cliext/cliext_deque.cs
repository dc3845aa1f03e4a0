/*
 * Holds small internal helpers: three empty marker classes, a struct whose static flag starts true
 * and can be reassigned, and a holder that keeps one IComparer reference.
 */
using System.Collections;
using System.Collections.Generic;

namespace cliext {
	internal class EmptyMarkerThree {public EmptyMarkerThree(){}}

	internal class EmptyMarkerFour {public EmptyMarkerFour(){}}

	internal class EmptyMarkerFive {public EmptyMarkerFive(){}}

	internal struct AlwaysTrueMarker {

		public static bool value = true;
    }

	internal class ComparerHolder {
        internal IComparer _Mycomp;
    
		public ComparerHolder(IComparer _Comp){
			_Mycomp = _Comp;
		}
    }
}
