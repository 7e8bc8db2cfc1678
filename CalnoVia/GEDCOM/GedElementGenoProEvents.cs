/*
 * Once record pointers are resolved, attaches event records named in a comma-separated value to
 * the parent element.
 */
using System;
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a GenoPro event record. 
    /// </summary>
    [DebuggerDisplay("GedElementGenoProEvents {Tag,nq} {val,nq}")]
    public class GedElementGenoProEvents : GedElement {
        public override void ResolveRecordPointer() {
            string[] pointerList = Value.Split(',');
            for (int i = 0; i < pointerList.Length; i++) {
                // Each entry is trimmed and reduced to a pointer, then looked up in
                // Root.OtherIndex. Pointers with no record are skipped.
                string pointer = pointerList[i].Trim();
                pointer = GetPointerFromValue(pointer);
                AddEvent(pointer);
            }
        }

        private void AddEvent(string recordXref) {
            GedElement gedElement = Root.OtherIndex.GetRecord(recordXref);
            if (gedElement != null) {
                Parent.AddChild(gedElement);
            }
        }
    }
}
