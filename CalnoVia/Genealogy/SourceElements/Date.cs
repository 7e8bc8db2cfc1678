/*
 * Formats a date source element through a chain of text transforms. The constructor puts ParseDate
 * at the start of the chain, so the incoming text is parsed into a GenDateRange before any
 * transform that AddParameter appends runs. With no options, ParseDate returns the formatted date
 * itself. With INON or YEAR, it returns empty text, and those transforms build the output from the
 * parsed range. If parsing throws, every step passes back the text it received.
 */
using System;
using CalnoVia.Text;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.SourceElements {

	class Date : ITransformedSourceElement {

		private const string kOptionCommas = "COMMAS";
		private const string kOptionDayOfWeek = "DAYOFWEEK";
		private const string kOptionInOn = "INON";
		private const string kOptionNoCommas = "NOCOMMAS";
		private const string kOptionNoDayOfWeek = "NODAYOFWEEK";
		private const string kOptionPlain = "PLAIN";
		private const string kOptionYear = "YEAR";

		private readonly IDateFormatterContext? _dateFormatterContext;

		private GenDateRange? dateRange;
		private int parameterCount;
		private bool bDateParsed;
		private bool bIsYearDate;

		public Date(StringTransforms transforms, IDateFormatterContext? dateFormatterContext) {
			this.parameterCount = 0;

			transforms.AddAtStart(this.ParseDate);
			this.dateRange = GenDateRange.Unassigned;
			_dateFormatterContext = dateFormatterContext;
		}

		/// <summary>
		/// Only INON and YEAR add transforms and count toward parameterCount. The other known
		/// options are accepted with no effect, and an unknown option returns false.
		/// </summary>
		public bool AddParameter(StringTransforms transforms, string? parameter) {
			bool handled = true;
			switch (parameter) {
				case Date.kOptionInOn: {
						transforms.Add(this.AddPrefix);
						this.parameterCount++;
						break;
					}
				case Date.kOptionYear: {
						transforms.Add(this.AddYear);
						this.bIsYearDate = true;
						this.parameterCount++;
						break;
					}
				case Date.kOptionCommas: {
						break;
					}
				case Date.kOptionDayOfWeek: {
						break;
					}
				case Date.kOptionNoCommas: {
						break;
					}
				case Date.kOptionNoDayOfWeek: {
						break;
					}
				case Date.kOptionPlain: {
						break;
					}
				default: {
						handled = false;
						break;
					}
			}
			return handled;
		}
		private string AddDate(string dateText) {
			if (!this.bDateParsed)
				return dateText;
			return this.dateRange!.Format(_dateFormatterContext!);
		}

		private string AddYear(string dateText) {
			if (!this.bDateParsed)
				return dateText;
			return this.dateRange!.FormatYear();
		}

		private string AddPrefix(string dateText) {
			if (!this.bDateParsed)
				return dateText;
			// When INON is the only option, ParseDate has returned empty text, so the date is
			// formatted here first.
			if (this.parameterCount == 1)
				dateText = this.AddDate(dateText);
			// With both options, an INON added before YEAR still sees empty text and returns it,
			// so the year is left without a prefix. A YEAR added first hands its year text on to
			// this step.
			if (dateText.Length <= 0)
				return dateText;
			if (this.bIsYearDate)
				return "in " + dateText;
			// Day-level dates take "on ", month-level and year-level dates take "in ", and any
			// other depth gets no prefix.
			switch (this.dateRange!.Depth) {
				case DateDepth.Day: {
						return "on " + dateText;
					}
				case DateDepth.Month: {
						return "in " + dateText;
					}
				case DateDepth.Year: {
						return "in " + dateText;
					}
				default: {
						return dateText;
					}
			}
		}

		private string ParseDate(string dateText) {
			this.dateRange = new GenDateRange();
			try {
				GenDate.genDateParser.Parse(this.dateRange, dateText);
				this.bDateParsed = true;
			} catch (Exception) {
				this.bDateParsed = false;
				return dateText;
			}
			if (this.parameterCount == 0)
				return this.AddDate(dateText);
			return string.Empty;
		}
	}
}
