namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Handles a CONC tag, a concatenation to current value line that adds a space
    /// and has at least one non-whitespace character in its value.
    /// </summary>
    public class GedElementConcSpace : GedElement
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
            // A single space is added before the text, so "abc" followed by "def" gives "abc def".
            Parent.ConcatenateToValue (" ");
            Parent.ConcatenateToValue (val);
        }
    }
}
