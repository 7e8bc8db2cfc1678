/*
 * Drops tag-set entries flagged as excluded from panel sets. The factory yields this predicate
 * only when built for a panel set; otherwise it yields null, which AddFilter skips.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicateExcludePanel : ITagSetPredicateFactory, ITagSetPredicate {

		private readonly ITagSetPredicate _filter;

		public TagSetPredicateExcludePanel(bool isPanelSet) {
			_filter = isPanelSet ? this : null;
		}

		public ITagSetPredicate GetPredicate() {
			return _filter;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return !tag.ExcludeFromPanelSets;
		}
	}
}
