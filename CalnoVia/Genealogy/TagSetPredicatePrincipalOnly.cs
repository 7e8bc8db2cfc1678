namespace CalnoVia.Genealogy {

	// Shows only tags where the participant is a principal — excludes witnesses.
	public sealed class TagSetPredicatePrincipalOnly : ITagSetPredicate {

		/// <summary>
		/// Witnesses fail because they are not principals.
		/// </summary>
		public bool Filter(Participant participant, TagSetTag tag) {
			return participant.IsPrincipal;
		}
	}
}
