/*
 * Accepts tag-set entries only when the participant is not the primary person.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicateNonPrimaryOnly : ITagSetPredicate {

		public bool Filter(Participant participant, TagSetTag tag) {
			return !participant.IsPrimary;
		}
	}
}
