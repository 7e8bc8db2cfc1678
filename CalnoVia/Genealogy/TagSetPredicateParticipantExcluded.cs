namespace CalnoVia.Genealogy {

	// Excludes tags whose participant has been excluded from display.

	public sealed class TagSetPredicateParticipantExcluded : ITagSetPredicateFactory, ITagSetPredicate {

		/// <summary>
		/// Always active whenever it is added.
		/// </summary>
		public ITagSetPredicate GetPredicate() {
			return this;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return !participant.Excluded;
		}
	}
}
