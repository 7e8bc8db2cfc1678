using CalnoVia.Genealogy;

namespace CalnoVia.TMG;

/// <summary>
/// Reads TMG's 30-character date field. A regular date is "1" + YYYYMMDD + old-style flag +
/// modifier + second YYYYMMDD + its old-style flag (+ a "?" flag, not kept); a zero month or day
/// is unknown. An irregular date is "0" followed by its text. A blank field is unassigned.
/// </summary>
public static class TmgDate
{
    /// <summary>
    /// The modifier digit after the first date, in TMG's order: none, before, say, circa,
    /// estimated, after, between/and, or, from/to.
    /// </summary>
    private static readonly GenDateRangeType[] rangeTypes =
    [
        GenDateRangeType.Exact,
        GenDateRangeType.Before,
        GenDateRangeType.Say,
        GenDateRangeType.Circa,
        GenDateRangeType.Estimated,
        GenDateRangeType.After,
        GenDateRangeType.BetweenAnd,
        GenDateRangeType.EitherOr,
        GenDateRangeType.FromTo,
    ];

    public static GenDateRange GetGenDate(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return GenDateRange.Unassigned;
        if (value[0] == '0')
        {
            string text = value.Substring(1).Trim();
            return text.Length == 0 ? GenDateRange.Unassigned : new GenDateRange(text);
        }
        var date1 = GetDate(value, 1);
        if (date1 is null)
            return GenDateRange.Unassigned;
        var rangeType = GenDateRangeType.Exact;
        int modifier = DigitAt(value, 10);
        if (modifier > 0 && modifier < rangeTypes.Length)
            rangeType = rangeTypes[modifier];
        // Only the two-date forms keep the second date.
        var date2 = rangeType > GenDateRangeType.TwoDateType ? GetDate(value, 11) : null;
        return new GenDateRange(rangeType, date1, date2);
    }

    /// <summary>
    /// The date whose YYYYMMDD starts at index, with the old-style flag after it; null when no year
    /// is given.
    /// </summary>
    private static GenDate? GetDate(string value, int index)
    {
        if (value.Length < index + 8
            || !short.TryParse(value.Substring(index, 4), out short year)
            || !byte.TryParse(value.Substring(index + 4, 2), out byte month)
            || !byte.TryParse(value.Substring(index + 6, 2), out byte day)
            || year == 0)
            return null;
        return new GenDate(year, month, day) { IsOldStyle = DigitAt(value, index + 8) == 1 };
    }

    private static int DigitAt(string value, int index)
        => index < value.Length && char.IsDigit(value[index]) ? value[index] - '0' : 0;
}
