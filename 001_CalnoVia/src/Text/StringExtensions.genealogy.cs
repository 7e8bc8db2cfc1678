using System.Globalization;
using System.Text.Json;

namespace CalnoVia.Text;

// StringBuilder members the 005 genealogy files call (JsonBuilder, SourceElements.Name).
public static partial class StringExtensions
{
    /// <summary>Appends a JSON number.</summary>
    public static StringBuilder JsonAppend(this StringBuilder sb, int value)
    {
        return sb.Append(value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Appends the separator, then a JSON number.</summary>
    public static StringBuilder JsonAppend(this StringBuilder sb, char separator, int value)
    {
        return sb.Append(separator).JsonAppend(value);
    }

    /// <summary>Appends a one-character JSON string, e.g. "m".</summary>
    public static StringBuilder JsonAppend(this StringBuilder sb, char value)
    {
        return sb.Append(JsonSerializer.Serialize(value.ToString()));
    }

    /// <summary>
    /// Reads the builder's text as a JSON object of string fields, {"GIVEN":"John",...}, into named
    /// parts; text that is no such object gives no parts.
    /// </summary>
    public static INamedParts JsonFieldsDecode(this StringBuilder sb)
    {
        var parts = new NamedParts();
        try
        {
            using JsonDocument document = JsonDocument.Parse(sb.ToString());
            if (document.RootElement.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty field in document.RootElement.EnumerateObject())
                {
                    parts[field.Name] = field.Value.ValueKind == JsonValueKind.String
                        ? field.Value.GetString() ?? string.Empty
                        : field.Value.GetRawText();
                }
            }
        }
        catch (JsonException)
        {
        }
        return parts;
    }
}
