using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Genealogy.FamilyHistorian.FTF;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to the SOUR tag in the GEDCOM header from a Family Historian generated file.
    /// </summary>
    [DebuggerDisplay("GedElementFhHeadSour {Tag,nq} {val,nq}")]
    public class GedElementFhHeadSour : GedElement {
        public override void Loaded() {
            base.Loaded();
            // Family Historian header: note text is then converted with Family Historian link
            // handling from here on.
            Root.NoteTextConverter = new FtfNoteTextConverter () { LinkResolver = new FtfLinkResolver () };
        }
    }
}
