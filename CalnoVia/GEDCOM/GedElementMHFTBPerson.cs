using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a MHFTB individual record (person).
    /// </summary>
    [DebuggerDisplay("GedElementMHFTBPerson {Tag,nq} {val,nq}")]
    public sealed class GedElementMHFTBPerson : GedElementPerson {
        public override void Loaded() {
            // This one XRef is remapped to another fixed id before the base load registers the
            // person.
            if (XRef.EqualsIgnoreCase("I88888888")) {
                XRef = "I999998";
            }
            base.Loaded();
        }
    }
}
