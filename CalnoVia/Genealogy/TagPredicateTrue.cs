/*
 * Accepts every tag and every tag-set entry, whatever the participant.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagPredicateTrue : ITagPredicate, ITagSetPredicate {

		public bool Filter(Participant participant, Tag tag) {
			return true;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return true;
		}
	}
}
