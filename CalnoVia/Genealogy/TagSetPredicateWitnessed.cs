/*
 * Reads the "item.tag-filter-witnessed" property. "principal-only" yields a principal-only
 * predicate, and "witness-only" falls through the switch to the witness-only predicate. Any other
 * value leaves the predicate null, so AddFilter adds nothing.
 */
using CalnoVia.Properties;

namespace CalnoVia.Genealogy {
	public sealed class TagSetPredicateWitnessed : ITagSetPredicateFactory {

		private const string kKey = "item.tag-filter-witnessed";

		private const string kPrincipalOnly = "principal-only";
		private const string kWitnessOnly = "witness-only";

		private readonly ITagSetPredicate _filter;

		public TagSetPredicateWitnessed(PropertiesContext context) {
			_filter = null;
			string filter = context.File.GetValueString(context.ParentElement, kKey);
			switch (filter) {
				case kPrincipalOnly:
					_filter = new TagSetPredicatePrincipalOnly();
					return;

				case kWitnessOnly:
					break;

				default:
					return;
			}

			_filter = new TagSetPredicateWitnessOnly();
		}

		public ITagSetPredicate GetPredicate() {
			return _filter;
		}

	}
}
