/*
 * Keeps a tag-set entry only while the person filter shows the tag for every principal of that
 * tag.
 */
namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicatePrincipalsShown : ITagSetPredicateFactory, ITagSetPredicate {

		private readonly PersonFilter _personFilter;

		public TagSetPredicatePrincipalsShown(PersonFilter personFilter) {
			_personFilter = personFilter;
		}

		public ITagSetPredicate GetPredicate() {
			return this;
		}

		/// <summary>
		/// The subject is ignored. A single hidden principal rejects the entry, and a tag with no
		/// principals passes.
		/// </summary>
		public bool Filter(Participant subject, TagSetTag tag) {
			for (int index = 0; index < tag.Tag.Participants.Count; index++) {
				Participant candidate = tag.Tag.Participants[index];
				if (candidate.IsPrincipal && !_personFilter.ShowTag(candidate, tag.Tag)) {
					return false;
				}
			}
		return true;
		}
	}
}
