/*
 * Comparison methods for sorting tags, each with the shape of Comparison<Tag>. All three put a
 * null SortDate first and treat two null dates as equal before using their own keys. They differ
 * only in which key decides first: sort date, group or label.
 */
namespace CalnoVia.Genealogy
{
	public static class TagSort
	{
		public static int CompareSortDateAndGroup(Tag e1, Tag e2)
		{
			GenDateRange d1 = e1.SortDate;
			GenDateRange d2 = e2.SortDate;
			if (d1 == null)
			{
				return d2 == null ? 0 : -1;
			}
			
			if (d2 == null)
			{
				return 1;
			}
			
			// Both tags sort date are defined
			int r = d1.CompareTo(d2);
			// The sort date decides first; the group's enum order breaks ties.
			return r != 0 ? r : e1.TagType.Group.CompareTo(e2.TagType.Group);
		}
		
		public static int CompareGroupAndSortDate(Tag e1, Tag e2)
		{
			GenDateRange d1 = e1.SortDate;
			GenDateRange d2 = e2.SortDate;
			if (d1 == null)
			{
				return d2 == null ? 0 : -1;
			}
			
			if (d2 == null)
			{
				return 1;
			}
			
			// Both tags sort date are defined
			TagGroup group1 = e1.TagType.Group == TagGroup.Divorce ? TagGroup.Marriage : e1.TagType.Group;
			// Both groups count Divorce as Marriage, so divorces sort by date among marriages
			// instead of taking Divorce's own group position.
			TagGroup group2 = e2.TagType.Group == TagGroup.Divorce ? TagGroup.Marriage : e2.TagType.Group;
			int r = group1.CompareTo(group2);
			return r != 0 ? r : d1.CompareTo(d2);
		}
		
		public static int CompareLabelAndSortDate(Tag e1, Tag e2)
		{
			GenDateRange d1 = e1.SortDate;
			GenDateRange d2 = e2.SortDate;
			if (d1 == null)
			{
				return d2 == null ? 0 : -1;
			}
			
			if (d2 == null)
			{
				return 1;
			}
			
			// Both tags sort date are defined
			int r = e1.TagType.Label.CompareTo(e2.TagType.Label);
			// The label decides first, using string.CompareTo, which is culture-sensitive; the
			// sort date breaks ties.
			return r != 0 ? r : d1.CompareTo(d2);
		}
	}
}
