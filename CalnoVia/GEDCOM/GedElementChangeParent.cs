using CalnoVia.Text;


namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a GEDCOM Change Record element.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementChangeParent {Tag,nq} {val,nq}")]
    public class GedElementChangeParent : GedElement
    {
        /// <inheritdoc/>
        public override bool AddToParent()
        {
            return false;
        }

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            base.Loaded ();
            var newName = Rule.Attributes ["tag"];
            if (!string.IsNullOrEmpty (newName) && val.EqualsIgnoreCase (Rule.Attributes ["value"]))
            {
                Parent.Tag = newName;
            }
        }
    }
}
