namespace CalnoVia.Text;

/// <summary>
/// The year, month and day read from a date written as three parts, such as "12 Mar 1850" or
/// "12/03/1850"; see StringExtensions.GetDateParts.
/// </summary>
public sealed class DatePartsFromString
{
    private static readonly string[] MonthAbbreviations =
        ["JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC"];

    private DatePartsFromString(int year, int month, int day)
    {
        Year = year;
        Month = month;
        Day = day;
    }

    public int Year { get; }

    public int Month { get; }

    public int Day { get; }

    /// <summary>
    /// Splits the text at anything but letters and digits; it must give three parts in the given
    /// order. The month may be a number or an English month name. Returns null otherwise.
    /// </summary>
    internal static DatePartsFromString? Parse(string text, DatePartSequence sequence)
    {
        string[] parts = text.Split(text.Where(c => !char.IsLetterOrDigit(c)).Distinct().ToArray(), StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 3)
            return null;

        (string year, string month, string day) = sequence switch
        {
            DatePartSequence.MonthDayYear => (parts[2], parts[0], parts[1]),
            DatePartSequence.DayMonthYear => (parts[2], parts[1], parts[0]),
            _ => (parts[0], parts[1], parts[2])
        };

        if (!int.TryParse(year, out int y) || !int.TryParse(day, out int d) || (y <= 0) || (d < 1) || (d > 31))
            return null;

        if (!int.TryParse(month, out int m))
            m = (month.Length >= 3) ? Array.IndexOf(MonthAbbreviations, month.Substring(0, 3).ToUpperInvariant()) + 1 : 0;
        if ((m < 1) || (m > 12))
            return null;

        return new DatePartsFromString(y, m, d);
    }
}
