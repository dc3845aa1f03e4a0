/*
 * Defines empty tag classes for iterator categories. Forward derives from input, bidirectional
 * from forward and random access from bidirectional, so an is-check against any category a tag
 * refines succeeds; output_iterator_tag and _Int_iterator_tag stand alone. Each copy constructor
 * ignores its argument, since the classes hold no state.
 */
namespace cliext {
	internal class output_iterator_tag {
		public output_iterator_tag(output_iterator_tag _Right) {
		}

		public output_iterator_tag(){}

	}
	
	internal class input_iterator_tag {
		public input_iterator_tag(input_iterator_tag _Right) {
		}

		public input_iterator_tag(){}

	}


	internal class forward_iterator_tag : input_iterator_tag {
		public forward_iterator_tag(forward_iterator_tag _Right) {
		}

		public forward_iterator_tag(){}
		
	}

	internal class bidirectional_iterator_tag : forward_iterator_tag {
		public bidirectional_iterator_tag(bidirectional_iterator_tag _Right) {
		}

		public bidirectional_iterator_tag(){}
	}

	internal class random_access_iterator_tag : bidirectional_iterator_tag {
		public random_access_iterator_tag(random_access_iterator_tag _Right) {
		}

		public random_access_iterator_tag(){}
	}


	internal class _Int_iterator_tag {
		public _Int_iterator_tag(_Int_iterator_tag _Right) {
		}

		public _Int_iterator_tag(){}
	}
}
