/*
 * Hides a person's own birth event when it has a sort date but no date, place or note. The factory
 * returns the predicate only when that option is on.
 */
using System;

namespace CalnoVia.Genealogy {

	// Omits the person's birth event when it has only a sort date and no place or note.

	public sealed class TagSetPredicateSortDateOnlyBirth : ITagSetPredicateFactory, ITagSetPredicate {

		private readonly bool _omitSortDateOnlyBirth;

		public TagSetPredicateSortDateOnlyBirth(bool sortDateOnlyBirth) {
			_omitSortDateOnlyBirth = sortDateOnlyBirth;
		}

		public ITagSetPredicate GetPredicate() {
			return _omitSortDateOnlyBirth ? this : null;
		}

		public bool Filter(Participant subject, TagSetTag tag) {
			return Filter(subject.Person, tag.Tag);
		}

		/// <summary>
		/// Each early return of true keeps the tag. Only the last check can reject it.
		/// </summary>
		public static bool Filter(Person subject, Tag tag) {
			if (tag.TagType.Group != TagGroup.Birth) {
				return true;
			}

			TagEvent tagEvent = tag as TagEvent;
			if (tagEvent == null) {
				return true;
			}

			// A birth tag other than the person's recorded birth is kept.
			if (subject.Birth == null || !subject.Birth.Equals(tagEvent)) {
				return true;
			}
			if (tagEvent.Date.RangeType != GenDateRangeType.Unassigned) {
				return true;
			}
			// With neither a date nor a sort date, this rule does not apply and the tag is kept.
			if (tagEvent.SortDate.RangeType == GenDateRangeType.Unassigned) {
				return true;
			}
			Place place = tagEvent.Place;
			if (place != null && place.Format().Length > 0) {
				return true;
			}
			// By this point the event has only a sort date and no place text, so it is kept only
			// when its note is not empty.
			return tagEvent.Memo["NOTE"].Length != 0;
		}
	}
}
