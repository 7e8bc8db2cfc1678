/*
 * A date element that reports itself as a sort date rather than a date, so tag elements store it
 * in SortDate.
 */
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementSortDate {Tag,nq} {val,nq}")]
	public class GedElementSortDate : GedElementDate
	{
		public override bool IsDate() => false;

		public override bool IsSortDate() => true;
	}
}
