/*
 * Prepares TMG memo and text values for output. Excluded text is removed according to the
 * project's settings, and printer codes are replaced through the supplied IPrinterCodes.
 * GetSplitParts also drops braced text and splits a memo on "||" into numbered named parts.
 * RemoveNewLinesFromHtml flattens line breaks inside HTML.
 */
namespace CalnoVia.TMG;

internal static class Memo
{
    private const int kNotFound = -1; // IndexOf call return value when string is not found

    public static void GetSplitParts(IPrinterCodes codes, CalnoVia.Utility.INamedParts parts, string baseName, string value, Project project)
    {
        if (string.IsNullOrEmpty(value))
            return;
        value = TmgStringValue.RemoveBracedText(value);
        if (value.IndexOf("||") == kNotFound)
        {
            value = TmgStringValue.RemoveExcludedText(value, project.ExcludeSingleExcludedText, project.ExcludeDoubleExcludedText);
            parts[baseName] = codes.Replace(value);
            return;
        }
        // Segments are named base, base2, base3 and so on. For example, "a || b" with baseName
        // "Note" gives Note = "a" and Note2 = "b". A segment that is empty after trimming and
        // exclusion is skipped but still uses up its number.
        var segments = value.Split(["||"], System.StringSplitOptions.None);
        for (var index = 0; index < segments.Length; index++)
        {
            var name = index == 0 ? baseName : baseName + (index + 1).ToString();
            var valueSegment = TmgStringValue.RemoveExcludedText(segments[index].Trim(), project.ExcludeSingleExcludedText, project.ExcludeDoubleExcludedText);
            if (!string.IsNullOrEmpty(valueSegment))
                parts[name] = codes.Replace(valueSegment);
        }
    }

    internal static void GetPart(IPrinterCodes codes, CalnoVia.Utility.INamedParts parts, string partName, string value, Project project)
    {
        if (string.IsNullOrEmpty(value))
            return;
        var newValue = TmgStringValue.RemoveExcludedText(value, project.ExcludeSingleExcludedText, project.ExcludeDoubleExcludedText);
        parts[partName] = codes.Replace(newValue);
    }

    internal static string GetText(IPrinterCodes codes, string value, Project project)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;
        var newValue = TmgStringValue.RemoveExcludedText(value, project.ExcludeSingleExcludedText, project.ExcludeDoubleExcludedText);
        return codes.Replace(newValue);
    }

    private static readonly System.Text.RegularExpressions.Regex whiteSpaceInHtmlRegularExpression =
        new System.Text.RegularExpressions.Regex(@"(?:>\r\n|\r\n|\r|\n)");
    /// <summary>
    /// Returns the value unchanged unless it holds line-management HTML. Otherwise each "&gt;"
    /// followed by CRLF becomes "&gt;", and every other CRLF, CR or LF becomes a space, so
    /// "a&gt;\r\nb\nc" becomes "a&gt;b c".
    /// </summary>
    internal static string RemoveNewLinesFromHtml(string value)
    {
        if (!CalnoVia.Html.Extensions.HasLineManagementHtml(value))
            return value;
        return whiteSpaceInHtmlRegularExpression.Replace(value, m => m.Value[0] != '>' ? " " : ">");
    }
}
