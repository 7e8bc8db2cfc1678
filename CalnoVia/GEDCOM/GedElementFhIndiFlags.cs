using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a list of flags for an individual record.
    /// </summary>
    [DebuggerDisplay("GedElementFhFlags {Tag,nq} {val,nq}")]
    public sealed class GedElementFhIndiFlags : GedElement {
        public override void Loaded() {
            if (Parent is GedElementPerson person && Children != null) {
                for (int i = 0; i < Children.Count; i++) {
                    string value = Children[i].Value;
                    // Each flag except "Living" becomes a "Y" part on the person.
                    if (!value.EqualsIgnoreCase("Living")) {
                        person.Parts[value] = "Y";
                    }
                }
            }
        }
    }
}
