/*
 * Drops tag-set entries flagged as excluded from body sets. The factory yields this predicate only
 * when built for a body set; otherwise it yields null, which AddFilter skips.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicateExcludeBody : ITagSetPredicateFactory, ITagSetPredicate {

		private readonly ITagSetPredicate _filter;

		public TagSetPredicateExcludeBody(bool isBodySet) {
			_filter = isBodySet ? this : null;
		}

		public ITagSetPredicate GetPredicate() {
			return _filter;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return !tag.ExcludeFromBodySets;
		}
	}
}
