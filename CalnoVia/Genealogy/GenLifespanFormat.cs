using System;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy {

	/// <summary>
	/// For formatting lifespans and marriages.
	/// </summary>
	public sealed class GenLifespanFormat {
		/// <summary>
		/// Use birth and death labels with date abbreviations.
		/// </summary>
		public const string kFormatLabelAbbreviations = "b. birth, d. death";
		/// <summary>
		/// Use birth and death labels.
		/// </summary>
		public const string kFormatLabels = "born birth, died death";

		/// <summary>
		/// Parenthesized birth and death labels with date abbreviations.
		/// </summary>
		public const string kFormatParensLabelAbbreviations = "(b. birth, d. death)";
		/// <summary>
		/// Parenthesized birth and death labels
		/// </summary>
		public const string kFormatParensLabels = "(born birth, died death)";
		/// <summary>
		/// Parenthesized birth and death dates with spaced dash between dates.
		/// </summary>
		public const string kFormatParensSpaceDash = "(birth - death)";
		/// <summary>
		/// Parenthesized birth and death dates separated by a dash.
		/// </summary>
		public const string kFormatParensDash = "(birth-death)";

		readonly GenDateFormat _dateFormatter;
		readonly IGenDateFormatInformation _dfi1;
		readonly IGenDateFormatInformation _dfi2;
		readonly LifespanFormatter _lifespanFormatter;
		readonly MarriageFormatter _marriageFormatter;
		bool _useLabelAbbreviations;
		readonly string _labelBirth;
		readonly string _labelDeath;
		readonly string _labelMarriage;
		string _begin;
		string _separator;
		string _end;

		/// <summary>
		/// Lifespan/marriage format constructor.
		/// </summary>
		/// <param name="dateFormatter">Date formatter.</param>
		/// <param name="dfi1">IGenDateFormatInformation</param>
		/// <param name="dfi2">IGenDateFormatInformation second</param>
		/// <param name="lifespanFormat">Lifespan format.</param>
		public GenLifespanFormat(GenDateFormat dateFormatter, IGenDateFormatInformation dfi1, IGenDateFormatInformation dfi2, string lifespanFormat) {
			_dateFormatter = dateFormatter;
			_dfi1 = dfi1;
			_dfi2 = dfi2;
			_lifespanFormatter = GetLifespanFormatter(lifespanFormat);
			// The marriage formatter must match the lifespan style chosen, so labelled formats
			// stay labelled and dash formats stay dashed.
			if (_lifespanFormatter == DatesOnly) {
				_marriageFormatter = DatesOnlyWithMarriage;
			} else if(_lifespanFormatter == LabelsAndDates) {
				_marriageFormatter = LabelsAndDatesWithMarriage;
			} else {
				// Every format GetLifespanFormatter returns has a match, so this is reached only
				// if a new formatter is added without a marriage variant.
				throw new ArgumentException("No lifespan format with marriage");
			}
			// GetLifespanFormatter must run before these lines because it sets
			// _useLabelAbbreviations, which the label getters read. Each label gets a trailing
			// space, e.g. "b. " then the date.
			_labelBirth = GetBirthLabel(dfi1).Wrap("", " ");
			_labelMarriage = GetMarriageLabel(dfi1).Wrap("", " ");
			_labelDeath = GetDeathLabel(dfi1).Wrap("", " ");
		}

		private string GetBirthLabel(IGenDateFormatInformation dfi) {
			if (!_useLabelAbbreviations) { 
				return dfi.BirthLabel;
			}
			return dfi.BirthLabelAbbreviation;
		}

		private string GetMarriageLabel(IGenDateFormatInformation dfi) {
			if (!_useLabelAbbreviations) { 
				return dfi.MarriageLabel;
			}
			return dfi.MarriageLabelAbbreviation;
		}

		private string GetDeathLabel(IGenDateFormatInformation dfi) {
			if (!_useLabelAbbreviations) { 
				return dfi.DeathLabel;
			}
			return dfi.DeathLabelAbbreviation;
		}

		[System.Diagnostics.CodeAnalysis.MemberNotNull(new string[] { nameof(_begin), nameof(_separator), nameof(_end) })]
		private LifespanFormatter GetLifespanFormatter(string lifespanFormat) {
			// Resets every field before the switch, so the format fields are always initialised
			// whichever case matches, as MemberNotNull promises.
			_useLabelAbbreviations = false;
			_begin = "";
			_separator = "";
			_end = "";
			// The format string must equal one of the kFormat constants exactly; each constant is
			// an example of its own output shape.
			switch (lifespanFormat) {
				case kFormatLabelAbbreviations:
					_useLabelAbbreviations = true;
					_separator = ", ";
					return LabelsAndDates;
				case kFormatLabels:
					_separator = ", ";
					return LabelsAndDates;
				case kFormatParensLabelAbbreviations:
					_useLabelAbbreviations = true;
					_begin = "(";
					_separator = ", ";
					_end = ")";
					return LabelsAndDates;
				case kFormatParensLabels:
					_begin = "(";
					_separator = ", ";
					_end = ")";
					return LabelsAndDates;
				case kFormatParensSpaceDash:
					_begin = "(";
					_separator = " - ";
					_end = ")";
					return DatesOnly;
				case kFormatParensDash:
					_begin = "(";
					_separator = "-";
					_end = ")";
					return DatesOnly;
				default:
					throw new GenFormatException("Unrecognized lifespan format '" + lifespanFormat + "'");
			}
		}

		/// <summary>
		/// Both delegate types point at instance methods chosen once in the constructor, so Format
		/// does not branch on the style again.
		/// </summary>
		private delegate void LifespanFormatter(StringBuilder sb, GenDateRange? birth, GenDateRange? death);
		private delegate void MarriageFormatter(StringBuilder sb, GenDateRange? birth, GenDateRange? marriage, GenDateRange? death);


		/// <summary>
		/// Formats using a string builder.
		/// </summary>
		/// <param name="sb">StringBuilder to receive output.</param>
		/// <param name="birth">Birth date.</param>
		/// <param name="death">Death date.</param>
		public void Format(StringBuilder sb, TagEvent? birth, TagEvent? death) {
			_lifespanFormatter(sb, birth?.Date, death?.Date);
		}

		/// <summary>
		/// Format a lifespan string.
		/// </summary>
		/// <param name="birth">Birth date.</param>
		/// <param name="death">Death date.</param>
		/// <returns>Formatted string.</returns>
		public string Format(TagEvent? birth, TagEvent? death) {
			// The builder is returned to the pool in finally, even when date formatting throws,
			// and the string is taken before it is returned.
			var sb = StringBuilderPool.Get();
			try {
				_lifespanFormatter(sb, birth?.Date, death?.Date);
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		/// <summary>
		/// Format a lifespan with marriage string.
		/// </summary>
		/// <param name="birth">Birth date.</param>
		/// <param name="marriage">Marriage date.</param>
		/// <param name="death">Death date.</param>
		/// <returns>Formatted string.</returns>
		public string Format(TagEvent? birth, TagEvent? marriage, TagEvent? death) {
			var sb = StringBuilderPool.Get();
			try {
				_marriageFormatter(sb, birth?.Date, marriage?.Date, death?.Date);
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		/// <summary>
		/// Formats using a string builder.
		/// </summary>
		/// <param name="sb">StringBuilder to receive output.</param>
		/// <param name="birth">Birth date.</param>
		/// <param name="death">Death date.</param>
		public void Format(StringBuilder sb, GenDateRange? birth, GenDateRange? death) {
			_lifespanFormatter(sb, birth, death);
		}

		/// <summary>
		/// Format a lifespan string.
		/// </summary>
		/// <param name="birth">Birth date.</param>
		/// <param name="death">Death date.</param>
		/// <returns>Formatted lifespan string.</returns>
		public string Format(GenDateRange? birth, GenDateRange? death) {
			var sb = StringBuilderPool.Get();
			try {
				_lifespanFormatter(sb, birth, death);
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		/// <summary>
		/// Format a lifespan with marrige string.
		/// </summary>
		/// <param name="birth">Birth date.</param>
		/// <param name="marriage">Marriage date.</param>
		/// <param name="death">Death date.</param>
		/// <returns>Formatted lifespan string with marriage.</returns>
		public string Format(GenDateRange? birth, GenDateRange? marriage, GenDateRange? death) {
			var sb = StringBuilderPool.Get();
			try {
				_marriageFormatter(sb, birth, marriage, death);
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		private void DatesOnly(StringBuilder sb, GenDateRange? birth, GenDateRange? death) {
			string birthString = (birth != null) ? birth.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string deathString = (death != null) ? death.Format(_dateFormatter, _dfi1, _dfi2) : "";
			// Nothing is written when both dates are empty, not even the parentheses. When only
			// one date is present the separator is still written, giving "(1850-)" or "(-1920)".
			if (birthString.Length == 0 && deathString.Length == 0) { return; }
			sb.Append(_begin);
			if (birthString.Length > 0) {
				sb.Append(birthString);
			}
			sb.Append(_separator);
			if (deathString.Length > 0) {
				sb.Append(deathString);
			}
			sb.Append(_end);
		}

		private void DatesOnlyWithMarriage(StringBuilder sb, GenDateRange? birth, GenDateRange? marriage, GenDateRange? death) {
			string birthString = (birth != null) ? birth.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string marriageString = (marriage != null) ? marriage.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string deathString = (death != null) ? death.Format(_dateFormatter, _dfi1, _dfi2) : "";
			if (birthString.Length == 0 && marriageString.Length == 0 && deathString.Length == 0) { return; }
			// Only the begin text goes through Emit before Reset; the separators bypass Emit and
			// are written straight to sb, while the dates and end text go through Emit.
			var emit = new Emit(sb);
			emit.Append(_begin);
			emit.Reset();
			if (birthString.Length > 0) {
				emit.Append(birthString);
			}
			// The separator is written even when the marriage date is empty, so each date keeps
			// its position between the dashes.
			sb.Append(_separator);
			if (marriageString.Length > 0) {
				emit.Append(marriageString);
			}
			sb.Append(_separator);
			if (deathString.Length > 0) {
				emit.Append(deathString);
			}
			emit.Append(_end);
		}

		private void LabelsAndDates(StringBuilder sb, GenDateRange? birth, GenDateRange? death) {
			string birthString = (birth != null) ? birth.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string deathString = (death != null) ? death.Format(_dateFormatter, _dfi1, _dfi2) : "";
			// In the labelled styles a separator is written only between two present parts, so a
			// missing date leaves no stray comma.
			if (birthString.Length <= 0 && deathString.Length <= 0) { return; }
			sb.Append(_begin);
			if (birthString.Length > 0) {
				sb.Append(_labelBirth).Append(birthString);
			}
			if (deathString.Length > 0) {
				if (birthString.Length > 0) {
					sb.Append(_separator);
				}
				sb.Append(_labelDeath).Append(deathString);
			}
			sb.Append(_end);
		}

		private void LabelsAndDatesWithMarriage(StringBuilder sb, GenDateRange? birth, GenDateRange? marriage, GenDateRange? death) {
			string birthString = (birth != null) ? birth.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string marriageString = (marriage != null) ? marriage.Format(_dateFormatter, _dfi1, _dfi2) : "";
			string deathString = (death != null) ? death.Format(_dateFormatter, _dfi1, _dfi2) : "";
			if (birthString.Length <= 0 && marriageString.Length <= 0 && deathString.Length <= 0) { return; }
			sb.Append(_begin);
			if (birthString.Length > 0) {
				sb.Append(_labelBirth).Append(birthString);
			}
			if (marriageString.Length > 0) {
				if (birthString.Length > 0) {
					sb.Append(_separator);
				}
				sb.Append(_labelMarriage).Append(marriageString);
			}
			if (deathString.Length > 0) {
				// Death needs a separator when any earlier part was written, whether that was
				// birth or marriage.
				if (birthString.Length > 0 || marriageString.Length > 0) {
					sb.Append(_separator);
				}
				sb.Append(_labelDeath).Append(deathString);
			}
			sb.Append(_end);
		}

	}	 //	class GenLifespanFormat

}	 //	namespace CalnoVia.Genealogy
