/*
 * After the base load, copies the sort date of a marriage event onto a note event whose sort date
 * is still unassigned.
 */
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a union record.
    /// </summary>
    [DebuggerDisplay("GedElementFhFamily {Tag,nq} {val,nq}")]
    public class GedElementFhFamily : GedElementFamily {
        public override void Loaded() {
            base.Loaded();
            if (Children != null) {
                GenDateRange marrDate = null;
                GedElementEvent noteEvent = null;
                // When several marriage or note events exist, the last of each in child order is
                // the one used.
                for (int i = 0; i < Children.Count; i++) {
                    GedElementEvent childEvent = Children[i] as GedElementEvent;
                    if (childEvent != null) {
                        if (childEvent.TagType.Group == TagGroup.Marriage) {
                            marrDate = childEvent.SortDate;
                        }
                        else if (childEvent.TagType.Name.EndsWithIgnoreCase("Note")) {
                            noteEvent = childEvent;
                        }
                    }
                }
                // marrDate stays null when no marriage event exists, which leaves the note event
                // untouched.
                if (noteEvent != null && noteEvent.SortDate.RangeType == GenDateRangeType.Unassigned && marrDate != null) {
                    noteEvent.SortDate = marrDate;
                }
            }
        }
    }
}
