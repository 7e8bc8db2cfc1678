namespace CalnoVia.Text;

public static partial class StringExtensions
{
    /// <summary>
    /// Reads a three-part date in the given order; null when the text is no such date.
    /// </summary>
    public static DatePartsFromString? GetDateParts(this string s, DatePartSequence sequence)
        => DatePartsFromString.Parse(s, sequence);
}
