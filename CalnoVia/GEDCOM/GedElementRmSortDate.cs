/*
 * Marks the element as a sort date rather than a real date, and reads a trailing small year in a
 * range as a sequence number.
 */
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmSortDate {Tag,nq} {val,nq}")]
public class GedElementRmSortDate
    : GedElementDate
{
    public override bool IsDate()
    {
        return false;
    }

    public override bool IsSortDate()
    {
        return true;
    }

    public override GenDateRange GetDate()
    {
        GenDateRange genDateRange = base.GetDate();
        // A range such as "BET 1850 AND 3" has Date2 with year 3 and no month or day. It becomes
        // an exact 1850 with Sequence 3.
        if (genDateRange.RangeType == GenDateRangeType.BetweenAnd && genDateRange.Date2.Year <= 100 && genDateRange.Date1.Year > 100 && genDateRange.Date2.Month == 0 && genDateRange.Date2.Day == 0)
        {
            genDateRange.RangeType = GenDateRangeType.Exact;
            genDateRange.Date1.Sequence = (byte)genDateRange.Date2.Year;
        }
        return genDateRange;
    }
}
