using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a private record.
    /// </summary>
    [DebuggerDisplay("GedElementFhFactPrivate {Tag,nq} {val,nq}")]
    public sealed class GedElementFhFactPrivate : GedElement {
        public override void Loaded() {
            // Rewritten as a restriction marker and moved up one level so it restricts the fact's
            // owner.
            Tag = RestrictedTag;
            Value = "PRIVACY";
            MoveChild(this, Parent, Parent.Parent);
        }
    }
}
