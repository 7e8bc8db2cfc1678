/*
 * Accepts any tag outside the internal group, for both plain tags and tag-set entries.
 * GetPredicate always returns this instance, so AddFilter always adds it.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagPredicateInternal : ITagPredicate, ITagSetPredicateFactory, ITagSetPredicate {

		public bool Filter(Participant participant, Tag tag) {
			return tag.TagType.Group != TagGroup.Internal;
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return tag.Tag.TagType.Group != TagGroup.Internal;
		}

		public ITagSetPredicate GetPredicate() {
			return this;
		}
	}
}
