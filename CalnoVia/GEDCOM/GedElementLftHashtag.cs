using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a legacy family tree hashtag.
    /// </summary>
    [DebuggerDisplay("GedElementLftHashtag {Tag,nq} {val,nq}")]
    public sealed class GedElementLftHashtag : GedElement {
        public override void Loaded() {
            // Each hashtag becomes a "Y" flag part on the owning person. It is ignored elsewhere
            // or when empty.
            if (Parent is GedElementPerson person) {
                if (!val.IsNullOrEmpty()) {
                    person.Parts[val] = "Y";
                }
            }
        }
    }
}
