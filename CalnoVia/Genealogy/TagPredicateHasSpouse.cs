/*
 * Accepts a marriage tag only when the participant is a principal and the tag has another
 * principal besides that participant's person.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagPredicateHasSpouse : ITagPredicate {

		public bool Filter(Participant participant, Tag tag) {
			if (!participant.IsPrincipal) {
				return false;
			}
			if (tag.TagType.Group != TagGroup.Marriage) {
				return false;
			}
			if (tag.Participants.GetOtherPrincipal(participant.Person) == null) {
				return false;
			}
			return true;
		}
	}
}
