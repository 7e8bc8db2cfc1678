/*
 * Expands a comma-separated list of exhibit pointers into one GedElementExhibit per pointer, each
 * added to this element's parent. AddToParent returns false, so the list element itself is not
 * added.
 */
using System;
using System.Diagnostics;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a GenoPro pictures element, containing pointers to multiple exhibits.
    /// </summary>
    [DebuggerDisplay("GedElementGenoProPictures {Tag,nq} {val,nq}")]
    public class GedElementGenoProPictures : GedElement {
        public override bool AddToParent() {
            return false;
        }

        public override void Loaded() {
            base.Loaded();
            string primary = GetSingleChildValue("PRIMARY", false, "");
            string[] pointerList = Value.Split(',');
            // Without a PRIMARY child, the first list entry is treated as primary; the later match
            // ignores case.
            if (primary.IsNullOrEmpty()) {
                primary = pointerList[0];
            }
            for (int i = 0; i < pointerList.Length; i++) {
                GedElementExhibit child = AddExhibit(pointerList[i].Trim());
                if (pointerList[i].EqualsIgnoreCase(primary)) {
                    child.IsPrimary = ExplicitBoolean.True;
                }
            }
        }

        private GedElementExhibit AddExhibit(string pointer) {
            // Each exhibit copies this element's properties and takes one pointer as its value. It
            // is attached to the parent before Loaded runs, then returned so the caller can mark
            // it primary.
            GedElementExhibit exhibit = new GedElementExhibit();
            exhibit.CopyProperties(this);
            exhibit.Value = pointer;
            exhibit.Parent = Parent;
            exhibit.Parent.AddChild(exhibit);
            exhibit.Loaded();
            return exhibit;
        }
    }
}
