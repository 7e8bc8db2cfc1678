/*
 * Reads the "item.tag-filter-primary" property. "primary-only" yields a primary-only predicate and
 * "not-primary" yields a non-primary predicate. Any other value leaves no predicate, so
 * GetPredicate returns null and AddFilter adds nothing.
 */
using CalnoVia.Properties;

namespace CalnoVia.Genealogy {
	public sealed class TagSetPredicatePrimary : ITagSetPredicateFactory {

		private const string kKey = "item.tag-filter-primary";

		private const string kPrimaryOnly = "primary-only";
		private const string kNonPrimaryOnly = "not-primary";

		private readonly ITagSetPredicate _filter;

		public TagSetPredicatePrimary(PropertiesContext context) {
			string filter = context.File.GetValueString(context.ParentElement, kKey);
			_filter =
				filter == kPrimaryOnly ? new TagSetPredicatePrimaryOnly() :
				filter == kNonPrimaryOnly ? new TagSetPredicateNonPrimaryOnly() :
				(ITagSetPredicate)null;
		}

		public ITagSetPredicate GetPredicate() {
			return _filter;
		}
	}
}
