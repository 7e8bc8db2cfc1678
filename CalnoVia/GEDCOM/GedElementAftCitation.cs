/*
 * After loading, an aft citation removes itself from its parent's children if another aft citation
 * sibling has an equal value and the same parts. Loaded triggers the check, and IsDuplicateOf
 * compares one sibling at a time.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A common-construct aft citation subelement of a description
    /// </summary>
    [DebuggerDisplay("GedElementAftCitation {Tag,nq} {val,nq}")]
    public class GedElementAftCitation : GedElementCitation
    {
        public override void Loaded()
        {
            base.Loaded();
            this.IgnoreDuplicateCitations();
        }

        /// <summary>
        /// Ignore duplicate citations
        /// </summary>
        private void IgnoreDuplicateCitations()
        {
            // With at most one child, no other sibling exists to duplicate this citation.
            if (Parent.Children == null || Parent.Children.Count <= 1)
                return;

            if (Parent.Children.Any(citation => this.IsDuplicateOf(citation)))
                Parent.Children.Remove(this);
        }

        private bool IsDuplicateOf(GedElement child)
        {
            if (child is GedElementAftCitation citation)
            {
                // The sibling scan includes this element itself, and without this check every
                // citation would match itself and remove itself.
                if (this == citation)
                    return false;
                if (!val.Equals(citation.val))
                    return false;
                if (this.Parts.Count != citation.Parts.Count)
                    return false;
                // Equal values with no parts on either side count as a duplicate.
                if (this.Parts.Count == 0)
                    return true;
                
                foreach (var part in this.Parts)
                {
                    // Counts already match, so looking up each of this citation's keys in the
                    // other's parts covers both sides.
                    if (!part.Value.Equals(citation.Parts[part.Key]))
                        return false;
                }
                return true;
            }
            return false;
        }
    }
}
