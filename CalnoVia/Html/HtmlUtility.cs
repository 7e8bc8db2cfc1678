using System.Text;

namespace CalnoVia.Html;

/// <summary>
/// Builds attribute text for the tag methods of <see cref="IHtmlBuilder"/>: each result is
/// name="value" with the value encoded and no leading space.
/// </summary>
public static class HtmlUtility
{
    public static string GetAttribute(string name, string? value)
    {
        return name + "=\"" + EncodeAttributeValue(value) + "\"";
    }

    public static string GetClassAttribute(string className)
    {
        return GetAttribute(HtmlConstants.kAttributeClass, className);
    }

    public static string GetHRefAttribute(string url)
    {
        return GetAttribute(HtmlConstants.kAttributeHRef, url);
    }

    public static string GetIdAttribute(string id)
    {
        return GetAttribute(HtmlConstants.kAttributeId, id);
    }

    public static string GetTitleAttribute(string title)
    {
        return GetAttribute(HtmlConstants.kAttributeTitle, title);
    }

    /// <summary>
    /// Encodes the characters that would end or break a double-quoted attribute value.
    /// </summary>
    internal static string EncodeAttributeValue(ReadOnlySpan<char> value)
    {
        var sb = new StringBuilder(value.Length);
        AppendEncoded(sb, value);
        return sb.ToString();
    }

    internal static void AppendEncoded(StringBuilder sb, ReadOnlySpan<char> value)
    {
        foreach (char c in value)
        {
            switch (c)
            {
                case '&': sb.Append("&amp;"); break;
                case '<': sb.Append("&lt;"); break;
                case '>': sb.Append("&gt;"); break;
                case '"': sb.Append("&quot;"); break;
                default: sb.Append(c); break;
            }
        }
    }
}
