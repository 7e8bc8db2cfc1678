namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Handles a CONT tag, a concatenation to current value line that is a continued line.
    /// </summary>
    public class GedElementCONT : GedElement
    {
        /// <summary>
        /// Overridden to prevent adding to Parent.Children.
        /// </summary>
        public override bool AddToParent()
        {
            return false;
        }

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            // CONT starts a new line in the parent's value, separated by the environment newline.
            Parent.ConcatenateToValue (val, addNewLine: true);
        }
    }
}
