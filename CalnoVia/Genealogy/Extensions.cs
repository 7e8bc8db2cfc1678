using System;
using System.Text;
using CalnoVia.Html;

namespace CalnoVia.Genealogy;

public static class Extensions
{
    /// <summary>
    /// Replaces the double angles.
    /// </summary>
    public static string ReplaceDoubleAngles(this string text)
    {
        // Nothing to replace unless both "<<" and ">>" appear; the original string is returned
        // when nothing changes.
        if (text.IndexOf("<<") == -1 || text.IndexOf(">>") == -1) {
            return text;
        }

        var sb = new StringBuilder(text);
        return sb.ReplaceDoubleAngles() == 0 ? text : sb.ToString();
    }

    /// <summary>
    /// Replaces the angled brackets('&lt;' '&gt;') with french guillemets('«' '»')
    /// </summary>
    public static int ReplaceDoubleAngles(this StringBuilder sb)
    {
        var ix1 = sb.IndexOf("<<");
        var ix2 = sb.IndexOf(">>");
        if (ix1 == -1 || ix2 == -1) {
            return 0;
        }

        var replacedCount = 0;
        while (ix1 != -1) {
            ix2 = sb.IndexOf(">>", ix1 + 2);
            if (ix2 == -1) {
                break; // no more found
            }

            var (index, length) = ReplaceUrl.GetUrlIndexAndLength(sb.ToString(ix1, ix2 - ix1 + 1).AsSpan());
            if (index != 2 || length != ix2 - ix1 - 2) {
                // the enclosed text is not a URL: don't substitute and search for next opener
                ix1 = sb.IndexOf("<<", ix2 + 2);
            } else {
                ++replacedCount;

                // ('«' '»')
                sb[ix1] = '«';
                // The characters are first replaced with placeholders so the indexes found above
                // stay valid; all placeholders are removed in one pass afterwards.
                sb[ix1 + 1] = '\u001A';
                sb[ix2] = '»';
                sb[ix2 + 1] = '\u001A';
                ix1 = sb.IndexOf("<<", ix2 + 2);
            }
        }

        // Remove the char 26 placeholders
        if (replacedCount > 0) {
            sb.Replace("\u001A", string.Empty);
        }

        return replacedCount;
    }

    /// <summary>
    /// Index Of string
    /// </summary>
    public static int IndexOf(this StringBuilder sb, string value, int startIndex = 0)
    {
        // The match is exact and case-sensitive; returns -1 when value is longer than the
        // remaining text.
        for (var ix1 = startIndex; ix1 <= sb.Length - value.Length; ++ix1) {
            var found = true;

            for (var ix2 = 0; ix2 < value.Length; ++ix2) {
                if (sb[ix1 + ix2] != value[ix2]) {
                    found = false;
                    break;
                }
            }

            if (found) {
                return ix1;
            }
        }

        return -1;
    }
    /// <summary>
    /// Puts the original angle brackets '&lt;' '&gt;' back in the text.
    /// </summary>
    public static string RestoreDoubleAngles(this string text)
    {
        // Turns every guillemet back into angle brackets, including guillemets that were not
        // produced by ReplaceDoubleAngles.
        text = text.Replace("«", "<<"); // aka ("&laquo;", "&lt;&lt;")
        return text.Replace("»", ">>"); // aka ("&raquo;", "&gt;&gt;")
    }
}
