/*
 * Accepts tag-set entries only when the participant is not a principal, that is, a witness.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicateWitnessOnly : ITagSetPredicate {

		public bool Filter(Participant participant, TagSetTag tag) {
			return !participant.IsPrincipal;
		}

	}
}
