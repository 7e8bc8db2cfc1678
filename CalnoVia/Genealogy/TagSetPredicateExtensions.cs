/*
 * Combines tag-set predicates into one list that is checked as a whole.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy {
	public static class TagSetPredicateExtensions
	{
		/// <summary>
		/// Acts as a logical AND: evaluation stops at the first predicate that rejects, and an
		/// empty list accepts everything.
		/// </summary>
		public static bool Evaluate(this List<ITagSetPredicate> predicates, Participant participant, TagSetTag tag) {
			for (int index = 0; index < predicates.Count; index++) {
				if (!predicates[index].Filter(participant, tag)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A factory that is switched off returns null, which is skipped, so the list holds only
		/// real predicates.
		/// </summary>
		public static void AddFilter(this List<ITagSetPredicate> predicates, ITagSetPredicateFactory factory) {
			ITagSetPredicate predicate = factory.GetPredicate();
			if (predicate != null) {
				predicates.Add(predicate);
			}
		}
	}
}
