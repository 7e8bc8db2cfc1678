/*
 * Extracts an Ancestry record identifier of the form "site,apid::event" from a citation. It tries
 * the detail parts, the memo parts, the CREF part and then a named element, each only when its
 * flag is set in Method.
 */
using System.Text.RegularExpressions;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public class AncestryApid
{
    private readonly Regex apidFromField;
    private readonly Regex apidInText;

    public AncestryApid()
    {
        // The field pattern must cover the whole value, while the text pattern finds the
        // identifier inside longer text. Either accepts an optional one-digit "n," site prefix.
        apidFromField = new Regex(@"^([0-9],){0,1}([0-9]{1,12})::([0-9]{1,12})$");
        apidInText = new Regex(@"(^|\b[0-9],){0,1}([0-9]{1,12})::([0-9]{1,12})\b");
    }

    public AncestryApidMethod Method { get; set; }

    public string? Element { get; set; }

    /// <summary>
    /// The first three steps return as soon as one yields an identifier. The element step is last,
    /// and its result is returned even when empty.
    /// </summary>
    public string GetApid(Citation citation)
    {
        string apid = "";
        if ((Method & AncestryApidMethod.CitationDetail) != 0)
        {
            apid = GetApidFromPart(citation, "CD");
            if (!apid.IsNullOrEmpty())
            {
                return apid;
            }
        }

        if ((Method & AncestryApidMethod.CitationMemo) != 0)
        {
            apid = GetApidFromPart(citation, "CM");
            if (!apid.IsNullOrEmpty())
            {
                return apid;
            }
        }

        if ((Method & AncestryApidMethod.CitationReference) != 0)
        {
            apid = GetApidFromField(citation.Parts["CREF"]);
            if (!apid.IsNullOrEmpty())
            {
                return apid;
            }
        }

        // The named element is read from the citation first and falls back to the citation's
        // source when empty.
        if ((Method & AncestryApidMethod.SourceElement) != 0 && !Element.IsNullOrEmpty())
        {
            // Try the citation first
            string value = citation.Parts[Element];
            if (value.IsNullOrEmpty())
            {
                // Try the parent source element
                Source? source = citation.Source;
                if (source != null)
                {
                    value = source.Parts[Element];
                }
            }
            if (!value.IsNullOrEmpty())
            {
                apid = GetApidFromField(value);
            }
        }
        return apid;
    }

    private string GetApidFromPart(Citation citation, string partName)
    {
        // The parts named by the prefix are joined into one string before searching.
        string value = citation.Parts.GetPartsByPrefix(partName, 1).Concatenate(1);
        if (value.IsNullOrEmpty())
        {
            return string.Empty;
        }
        Match matches = apidInText.Match(value);
        return GetApidFromMatches(matches);
    }

    private string GetApidFromField(string value)
    {
        Match matches = apidFromField.Match(value);
        return GetApidFromMatches(matches);
    }

    /// <summary>
    /// A missing site becomes "1,", so "6742::12345" gives "1,6742::12345". Both numbers must parse
    /// as an int and be positive. A failed match, a zero, or a 12-digit value beyond int range
    /// gives an empty string.
    /// </summary>
    private static string GetApidFromMatches(Match matches)
    {
        if (matches.Groups.Count == 4)
        {
            string site = matches.Groups[1].Value;
            if (site.IsNullOrEmpty())
            {
                site = "1,";
            }
            if ((int.TryParse(matches.Groups[2].Value, out int apid)
             && int.TryParse(matches.Groups[3].Value, out int eventId))
             && apid > 0 && eventId > 0)
            {
                return site + matches.Groups[2].Value + "::" + matches.Groups[3].Value;
            }
        }
        return string.Empty;
    }
}
