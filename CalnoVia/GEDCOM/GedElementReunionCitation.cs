/*
 * After loading, removes this citation from its parent when a sibling citation of the same class
 * has an equal value and identical Parts. The citation being loaded is the one dropped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
    [DebuggerDisplay("GedElementReunionCitation {Tag,nq} {val,nq}")]
    public class GedElementReunionCitation : GedElementCitation {
        public override void Loaded() {
            base.Loaded();
            IgnoreDuplicateCitations();
        }

        private void IgnoreDuplicateCitations() {
            // A null child list or a single child is taken to mean there is nothing to compare.
            if (Parent.Children == null || Parent.Children.Count == 1) {
                return; // no duplicates
            }
            List<GedElementReunionCitation> parentCitations = GetParentCitations();
            if (parentCitations.Count == 0) {
                return;
            }
            for (int i = 0; i < parentCitations.Count; i++) {
                if (DuplicateCitation(parentCitations[i])) {
                    Parent.Children.Remove(this);
                    return;
                }
            }
        }

        private bool DuplicateCitation(GedElementReunionCitation citation) {
            if (!val.Equals(citation.val)) {
                return false;
            }
            // Parts must have the same count, and each key's value must match exactly. Two empty
            // Parts count as equal once the values match.
            if (Parts.Count != citation.Parts.Count) {
                return false;
            }
            if (Parts.Count == 0) {
                return true;
            }
            foreach (var pair in Parts) {
                if (!pair.Value.Equals(citation.Parts[pair.Key])) {
                    return false;
                }
            }
            return true;
        }

        private List<GedElementReunionCitation> GetParentCitations() {
            List<GedElementReunionCitation> citations = new List<GedElementReunionCitation>();
            var children = Parent.Children;
            for (int i = 0; i < children.Count; i++) {
                // The reference comparison keeps this element out of its own candidate list.
                if (children[i] is GedElementReunionCitation citation && (object)this != citation) {
                    citations.Add(citation);
                }
            }
            return citations;
        }
    }
}
