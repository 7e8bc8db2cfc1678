/*
 * Accepts tag-set entries only when the participant is the primary person.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicatePrimaryOnly : ITagSetPredicate {

		public bool Filter(Participant participant, TagSetTag tag) {
			return participant.IsPrimary;
		}
	}
}
