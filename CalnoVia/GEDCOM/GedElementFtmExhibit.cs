/*
 * Gives an exhibit a date read day-month-year from the _DATE under its FILE child. When record
 * pointers are resolved, it also marks the exhibit of a non-top-level, explicitly primary element
 * as primary, without touching an exhibit object shared with the referenced record.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a record exhibit derived from a custom GEDCOM tag.
    /// </summary>
    [DebuggerDisplay("GedElementFtmExhibit {Tag,nq} {val,nq}")]
    public class GedElementFtmExhibit : GedElementExhibit {
        public override void Loaded() {
            base.Loaded();
            SetDate();
        }

        private void SetDate() {
            GedElement gedElement = GetSingleChild("FILE");
            if (gedElement == null) {
                return;
            }
            string date = gedElement.GetSingleChildValue("_DATE", true, "");
            if (date.IsNullOrEmpty()) {
                return;
            }
            // A missing FILE child, an empty _DATE or unparseable text leaves Date unchanged.
            // Parsed parts are narrowed to short and byte.
            DatePartsFromString dateParts = date.GetDateParts(DatePartSequence.DayMonthYear);
            if (dateParts == null) {
                return;
            }
            Date = new GenDateRange((short)dateParts.Year, (byte)dateParts.Month, (byte)dateParts.Day);
        }

        public override void ResolveRecordPointer() {
            base.ResolveRecordPointer();
            // Only elements below level 0 that are explicitly primary and point at a record are
            // handled.
            if (Level == 0 || IsPrimary != ExplicitBoolean.True || XRefRecord == null) {
                return;
            }
            // If this element shares its Exhibit object with the referenced record, it switches to
            // a shallow copy first, so setting IsPrimary does not change the shared object.
            if (_exhibit == ((GedElementFtmExhibit)XRefRecord)._exhibit) {
                _exhibit = _exhibit.ShallowCopy();
            }
            _exhibit.IsPrimary = ExplicitBoolean.True;
        }
    }
}
