using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementTmgExhibit {Tag,nq} {val,nq}")]
public class GedElementTmgExhibit
    : GedElementExhibit
{
    protected override Exhibit LoadExhibit(Exhibit parentExhibit)
    {
        // TMG
        // NOTE The Title for this item must be in a note, NOT the caption;
        // Test if NOTE exists
        string noteText = GetText("NOTE");
        Exhibit exhibit = base.LoadExhibit(parentExhibit);

        if (!string.IsNullOrEmpty(noteText))
        {
            exhibit.Title = noteText;
            exhibit.Note = string.Empty;
        }
        return exhibit;
    }
}
