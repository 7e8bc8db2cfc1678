namespace CalnoVia.Genealogy {

	// Excludes death tags from the primary person's tag set.

	public sealed class TagSetPredicatePrimaryDeath : ITagSetPredicateFactory, ITagSetPredicate {

		public ITagSetPredicate GetPredicate() {
			return this;
		}

		/// <summary>
		/// Only a death tag of the primary participant is rejected; other tags, and deaths for
		/// non-primary participants, pass.
		/// </summary>
		public bool Filter(Participant participant, TagSetTag tag) {
			return tag.Tag.TagType.Group != TagGroup.Death || !participant.IsPrimary;
		}
	}
}
