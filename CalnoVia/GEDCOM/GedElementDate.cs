using CalnoVia.Text;
using CalnoVia.Utility;
using NumberStyles = System.Globalization.NumberStyles;
using GenDate = CalnoVia.Genealogy.GenDate;
using GenDateParseException = CalnoVia.Genealogy.GenDateParseException;
using GenDateParseIrregularException = CalnoVia.Genealogy.GenDateParseIrregularException;
using GenDateCalendarException = CalnoVia.Genealogy.GenDateCalendarException;
using GenDateRange = CalnoVia.Genealogy.GenDateRange;
using GenDateRangeType = CalnoVia.Genealogy.GenDateRangeType;


namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A date that is parsed into a GenDateRange.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementDate {Tag,nq} {val,nq}")]
    public class GedElementDate : GedElement
    {
        private const string kGedElementParseError = "Line {0}: {2} parsing date '{1}'";

        private static readonly ILogger log = LogManager.GetLogger (kGedcomFileLoggerName);

        /// <summary>
        /// Overridden to return true, as this GedElement is a date.
        /// </summary>
        /// <returns></returns>
        public override bool IsDate ()
        {
            return true;
        }

        /// <summary>
        /// <para>
        /// Parses the Value field as a date and stores it in a GenDateRange object.
        /// </para>
        /// <para>
        /// Irregular dates (text dates) are reported as warnings and keep the Value as their text.
        /// An error is reported if a truly erroneous date is encountered; for a calendar error
        /// the calendar is removed from the Value.
        /// </para>
        /// </summary>
        public virtual GenDateRange GetDate ()
        {
            // The GenDateParseException is the general case parsing exception, covering irregular dates
            //  raising a GenDateParseIrregularException which is a specific case of syntax error.
            // The GenDateCalendarException is raised when a date has improper calendar format.

            var genDate  = new GenDateRange ();
            try
            {
                GenDate.genDateParser.Parse (genDate, Value);
                // A date that parses but is not regular is kept as text with no range type.
                if(!genDate.IsRegular)
				{
					genDate.RangeType = GenDateRangeType.Unassigned;
                    log.Warn ($"Line {LineNumber:N0}: text date '{Value}'");
                }
            }
            catch (GenDateParseIrregularException e)
            {
                log.Warn (kGedElementParseError, LineNumber.ToString ("N0"), Value, e.Message);
                genDate.RangeType = GenDateRangeType.Unassigned;
                genDate.IsRegular = false;
            }
            catch (GenDateCalendarException e)
            {
                log.Error (kGedElementParseError, LineNumber.ToString ("N0"), Value, e.Message);
                // The calendar name is removed from Value itself, so the element's text changes
                // permanently.
                Value = RemoveCalendar (Value, e.Data ["Calendar"].ToString ());
                genDate.RangeType = GenDateRangeType.Unassigned;
                genDate.IsRegular = false;
            }
            catch (GenDateParseException e)
            {
                log.Error (kGedElementParseError, LineNumber.ToString ("N0"), Value, e.Message);
                genDate.RangeType = GenDateRangeType.Unassigned;
                genDate.IsRegular = false;
            }
            finally
            {
                // Any date that is not regular, whether caught or flagged by the parser, keeps the
                // current Value as its text.
                if (! genDate.IsRegular)
                {
                    genDate.RangeType = GenDateRangeType.Unassigned;
                    genDate.Text = Value;
                }
            }

            return genDate;
        }

        private static string RemoveCalendar (string dateText, string calendar)
        {
            dateText = dateText.Replace(calendar, string.Empty);
            // removing the calendar may leave leading whitespace
            if (dateText.Length > 0 && char.IsWhiteSpace (dateText [0])) dateText = dateText.TrimStart ();
            return dateText;
        }

        /// <summary>
        /// Writes a representation of this element (listing) by appending information to the designated StringBuilder.
        /// </summary>
        protected override void WriteListingEntry(System.Text.StringBuilder sb, int depth)
        {
            sb.Append (' '.Repeat (depth * 2));
            sb.Append (tag);
            if (val.Length > 0)
            {
                sb.Append (' ');
                sb.Append (val);
            }

            // The date is parsed again on each listing, so parse warnings are logged again.
            var date = GetDate ();
            sb.Append ($" ({date.Format()} {(date.IsRegular ? GenDateRange.RegularDateCode : GenDateRange.IrregularDateCode)})").AppendLine();
        }
    }
}
