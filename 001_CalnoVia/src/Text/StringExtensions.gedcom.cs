namespace CalnoVia.Text;

public static partial class StringExtensions
{
    /// <summary>
    /// Reads a three-part date in the given order; null when the text is no such date.
    /// </summary>
    public static DatePartsFromString? GetDateParts(this string s, DatePartSequence sequence)
        => DatePartsFromString.Parse(s, sequence);

    /// <summary>
    /// Appends one JSON string field, "key":"value", the form JsonFieldsDecode reads.
    /// </summary>
    public static StringBuilder JsonFieldEncode(this StringBuilder sb, string key, string value)
    {
        return sb.Append(System.Text.Json.JsonSerializer.Serialize(key)).Append(':').Append(System.Text.Json.JsonSerializer.Serialize(value));
    }
}
