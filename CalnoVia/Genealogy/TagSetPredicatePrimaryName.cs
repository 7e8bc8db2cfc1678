namespace CalnoVia.Genealogy {

	// Excludes name tags from the primary person's tag set.

	public sealed class TagSetPredicatePrimaryName : ITagSetPredicateFactory, ITagSetPredicate {

		public ITagSetPredicate GetPredicate() {
			return this;
		}

		/// <summary>
		/// Only a name tag of the primary participant is rejected; everything else passes.
		/// </summary>
		public bool Filter(Participant participant, TagSetTag tag) {
			return tag.Tag.TagType.Group != TagGroup.Name || !participant.IsPrimary;
		}
	}
}
