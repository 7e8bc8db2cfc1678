using CalnoVia.Text;
using CalnoVia.Utility;
using GenDate = CalnoVia.Genealogy.GenDate;
using GenDateParseException = CalnoVia.Genealogy.GenDateParseException;
using GenDateRange = CalnoVia.Genealogy.GenDateRange;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a GEDCOM Event.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementEvent {Tag,nq} {val,nq}")]
    public class GedElementEvent : GedElementTag
    {
        /// <summary>
        /// Tells the this element is an Event.
        /// </summary>
        public override bool IsEvent ()
        {
            return true;
        }
    }
}
