/*
 * Accepts only tags whose type group is birth, marriage, divorce, death or burial. The tag-set
 * overload checks the tag wrapped by the entry, and the participant is ignored in both overloads.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagPredicateBmdbOnly : ITagPredicate, ITagSetPredicate {

		public bool Filter(Participant participant, Tag tag) {
			switch (tag.TagType.Group) {
				case TagGroup.Birth:
				case TagGroup.Marriage:
				case TagGroup.Divorce:
				case TagGroup.Death:
				case TagGroup.Burial:
					return true;
				default:
					return false;
			}
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			switch (tag.Tag.TagType.Group) {
				case TagGroup.Birth:
				case TagGroup.Marriage:
				case TagGroup.Divorce:
				case TagGroup.Death:
				case TagGroup.Burial:
					return true;
				default:
					return false;
			}
		}
	}
}
