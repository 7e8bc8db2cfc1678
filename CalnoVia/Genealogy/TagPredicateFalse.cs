/*
 * Rejects every tag and every tag-set entry, whatever the participant.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagPredicateFalse : ITagPredicate, ITagSetPredicate {

		public bool Filter(Participant participant, Tag tag) {
			return false;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return false;
		}

	}
}
