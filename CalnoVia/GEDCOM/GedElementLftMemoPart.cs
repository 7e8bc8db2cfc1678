using System.Diagnostics;
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a legacy family tree memo line that may be marked private.
    /// </summary>
    [DebuggerDisplay("GedElementLftMemoPart {Tag,nq} {val,nq}")]
    public class GedElementLftMemoPart : GedElementMemoPart {
        public override void Loaded() {
            // A memo line marked _PRIV is blanked and skipped, so private text never reaches
            // output.
            if (GetSingleChild("_PRIV") != null) {
                Value = string.Empty;
                return;
            }
            base.Loaded();
        }
    }
}
