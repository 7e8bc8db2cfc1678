using System.Globalization;
using System.Text.Json;

namespace CalnoVia.Text;

// StringBuilder members the 005 genealogy files call (JsonBuilder, SourceElements.Name).
public static partial class StringExtensions
{
    // JsonAppend(int), JsonAppend(char, int) and JsonFieldsDecode are in StringExtensions.cs (lib001).

    /// <summary>Appends a one-character JSON string, e.g. "m".</summary>
    public static StringBuilder JsonAppend(this StringBuilder sb, char value)
    {
        return sb.Append(JsonSerializer.Serialize(value.ToString()));
    }
}
