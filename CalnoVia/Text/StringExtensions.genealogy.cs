using System.Text.Json;

namespace CalnoVia.Text;

// StringBuilder members the 005 genealogy files call (JsonBuilder).
public static partial class StringExtensions
{
    /// <summary>Appends a one-character JSON string, e.g. "m".</summary>
    public static StringBuilder JsonAppend(this StringBuilder sb, char value)
    {
        return sb.Append(JsonSerializer.Serialize(value.ToString()));
    }
}
