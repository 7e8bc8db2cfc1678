namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Handles a CONC tag, a concatenation to current value line that doesn't
    /// add a space and may have only whitespace in its value.
    /// </summary>
    public class GedElementCONC : GedElement
    {
        /// <summary>
        /// Overridden to prevent adding to Parent.Children.
        /// </summary>
        public override bool AddToParent()
        {
            // Only the value is used; the element itself is never kept.
            return false;
        }

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            // CONC joins text directly, with no space added.
            Parent.ConcatenateToValue (val);
        }
    }
}
