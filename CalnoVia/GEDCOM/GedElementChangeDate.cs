using System;
using System.Text;
using CalnoVia.Genealogy;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a changed GEDCOM DATE element with its following TIME sub-element.
    /// The resulting tag represents the DateTime a changed record was changed.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementChangeDate {Tag} {Date}")]
    public class GedElementChangeDate : GedElement
    {
		/// <summary>
		/// The date and time of the change, with its depth.
		/// </summary>
		public DateTimeDepth Date { get; private set; }

		/// <summary>
		/// Invoked in GEDCOM post-load processing.
		/// </summary>
		public override void Loaded()
		{
			base.Loaded();
			// With no date child the change date is MinValue at depth None, which the listing
			// skips.
			if (!(GetSingleChild(child => child.IsDate()) is GedElementDate dateElement))
			{
				Date = new DateTimeDepth(DateTime.MinValue, DateDepth.None);
				return;
			}

			var dateText = dateElement.GetDate();

			if (!dateText.TryGetDateTime(out var dt))
			{
				Date = new DateTimeDepth(DateTime.MinValue, DateDepth.None);
				// The date child and its TIME child are removed once consumed, including when the
				// date cannot be read.
				RemoveChild(dateElement, true);
				return;
			}

			if (TryGetTimeValue(dateElement, out var timespan))
			{
				// A time with milliseconds is recorded at fraction depth so the listing shows
				// them, as in "10:15:30.250".
				Date = new DateTimeDepth(dt.Add(timespan), timespan.Milliseconds == 0 ? DateDepth.Time : DateDepth.TimeFraction);
			}
			else
			{
				Date = new DateTimeDepth(dt, DateDepth.Day);
			}

			RemoveChild(dateElement, true);
		}

		/// <summary>
		/// A fixed culture keeps time parsing the same whatever the machine's settings are.
		/// </summary>
		private static readonly System.Globalization.CultureInfo _culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

		private static bool TryGetTimeValue(GedElement parent, out TimeSpan timeSpan)
		{
			var value = parent.GetSingleChildValue("TIME");
			if (value.IsNullOrEmpty())
			{
				timeSpan = default;
				return false;
			}

			if (TimeSpan.TryParse(value, _culture, out timeSpan))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Writes a representation of this element (listing) by appending information to the designated StringBuilder.
		/// </summary>
		protected override void WriteListingEntry(StringBuilder sb, int depth)
		{
			if (Date == null)
				return;
			var format = "dd MMM yyyy";
			switch (Date.Depth)
			{
					case DateDepth.Day:
						break;
					case DateDepth.Time:
						format += " HH:mm:ss";
						break;
					case DateDepth.TimeFraction:
						format += " HH:mm:ss.fff";
						break;
					// Depth None writes no listing entry at all for this element.
					default:
						return;
			}

			base.WriteListingEntry(sb, depth);
			sb.Append($"{' '.Repeat(depth * 2)}  Change Date={Date.DateTime.ToString(format)}");
			sb.AppendLine();
		}

    }
}
