using CalnoVia.Text;
using CalnoVia.Utility;
using GenDate = CalnoVia.Genealogy.GenDate;
using GenDateParseException = CalnoVia.Genealogy.GenDateParseException;
using GenDateRange = CalnoVia.Genealogy.GenDateRange;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a GEDCOM Event element that might be a tagged event for a child of a family.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementChildEvent {Tag,nq} {val,nq}")]
    public class GedElementChildEvent : GedElementEvent
    {
    }
}
