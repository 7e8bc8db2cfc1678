/*
 * Reads RootsMagic-style exhibit data and mines the exhibit's comment and note for page keywords.
 * Loading captures the _CMNT child, and resolving the record pointer then feeds the collected text
 * to the exhibit as keywords.
 */
using CalnoVia.Text;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmExhibit {Tag,nq} {val,nq}")]
public class GedElementRmExhibit
    : GedElementExhibit
{
    public override void Loaded()
    {
        // The _CMNT value is kept for use after the record pointer is resolved; it stays empty
        // when the child is absent.
        comment = GetSingleChildValue("_CMNT", false, "");
        base.Loaded();
    }

    public override void ResolveRecordPointer()
    {
        base.ResolveRecordPointer();
        if (XRefRecord is GedElementExhibit)
        {
            SetExhibitPageFromKeywords(Exhibit);
        }
        SetExhibitPageFromKeywords(Exhibit);
    }

    private string comment = string.Empty;

    static readonly char[] separator = [',', ' '];

    /// <summary>
    /// Nothing is applied unless the comment plus note contains "Exhibit" in any case. The text is
    /// split on commas and spaces, and braces become spaces. For example, "Exhibit {p12}" gives the
    /// keywords "Exhibit" and " p12 ".
    /// </summary>
    private void SetExhibitPageFromKeywords(Genealogy.Exhibit exhibit)
    {
        string searchFor = comment;

        if (!exhibit.Note.IsNullOrEmpty())
        {
            searchFor += " " + exhibit.Note;
        }

        if (searchFor.ContainsIgnoreCase("Exhibit"))
        {
            string[] keywords = searchFor.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);

            for (int index = 0; index < keywords.Length; ++index)
            {
                string keyword = keywords[index].Replace('{', ' ').Replace('}', ' ');
                exhibit.ApplyPageKeyword(keyword);
            }
        }
    }
}
