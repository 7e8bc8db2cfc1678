using System.Text.RegularExpressions;

namespace CalnoVia.Html;

public static class Extensions
{
    private static readonly Regex _lineManagementRe =
        new(@"<\s*/?\s*(?:br|p|div|li|ol|ul|tr|table|hr|h[1-6])\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// True when the text holds tags that break lines themselves (br, p, div, list, table row,
    /// heading), so its own newlines can be dropped.
    /// </summary>
    public static bool HasLineManagementHtml(string text)
    {
        return !string.IsNullOrEmpty(text) && _lineManagementRe.IsMatch(text);
    }
}
