using CalnoVia.Text;

namespace CalnoVia.Genealogy {
	/// <summary>
	/// Day number
	/// </summary>
	public sealed class GedDateTermDay : GedDateTerm {

		/// <summary>
		/// Day number constructor.
		/// </summary>
		public GedDateTermDay() : base("Day") {
			TermType = GenDateTermType.Day;
		}

		/// <inheritdoc cref="GedDateTerm.AdjustDate(GenDateRange, GenDate, GenDateToken)"/>
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			// A lone day, month or year turns a plain date into an exact one; any qualifier
			// already set is kept.
			if (gedDateRange.RangeType == GenDateRangeType.Normal) {
				gedDateRange.RangeType = GenDateRangeType.Exact;
			}
			// Zero passes this check, so a zero day is accepted here as it stands.
			if (token.Number < 0 || token.Number > 31) {
				throw new GenDateParseException("Invalid or out-of-range day number '" + token.Value + "'");
			}
			// The cast is lossless because the range check above limits the value to 0..31.
			gedDate.Day = (byte)token.Number;
		}

	}	 //	GedDateTermDay

	/// <summary>
	/// The Year number.
	/// </summary>
	public sealed class GedDateTermYear : GedDateTerm {

		/// <summary>
		/// Year constructor.
		/// </summary>
		public GedDateTermYear() : base("Year") {
			TermType = GenDateTermType.Year;
		}

		/// <inheritdoc cref="GedDateTerm.AdjustDate(GenDateRange, GenDate, GenDateToken)"/>
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			if (gedDateRange.RangeType == GenDateRangeType.Normal) {
				gedDateRange.RangeType = GenDateRangeType.Exact;
			}
			// Is there a previous year value?
			if (gedDate.Year != 0) {
				// The previous year value might have been a day
				if (gedDate.Year < 32) {
					// It was probably a day value ... reassign it
					gedDate.Day = (byte)gedDate.Year;
				} else {
					// It must have been a year value as well, so
					if (token.Number < 32) {
						// It looks like a day.  Reassign it and return
						gedDate.Day = (byte)token.Number;
						return;
					}
					// Two numbers both 32 or more cannot be a day and a year, so the phrase is
					// rejected.
					throw new GenDateParseException($"Multiple year values '{gedDate.Year}' and '{token.Value}'");
				}
			}
			// Assign the year value
			gedDate.Year = token.Number;
		}

	}	 //	GedDateTermYear

	/// <summary>
	/// Alternate year number.
	/// </summary>
	public sealed class GedDateTermYearOldStyle : GedDateTerm {

		/// <summary>
		/// Alternate year constructor.
		/// </summary>
		public GedDateTermYearOldStyle() : base("Alternate Year") {
			TermType = GenDateTermType.YearOldStyle;
		}

		/// <inheritdoc cref="GedDateTerm.AdjustDate(GenDateRange, GenDate, GenDateToken)"/>
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			// Only flags the date; the year already stored is kept and the alternate number itself
			// is never stored.
			if (IsValidOldStyleYear(gedDate.Year, token.Number)) {
				gedDate.IsOldStyle = true;
			} else {
				throw new GenDateParseException($"Invalid Old-Style year number '{token.Value}'");
			}
		}

		private static bool IsValidOldStyleYear(short year, short osYear) {
			// Year and alternate year must agree in their trailing digits: 1731 with 32 gives
			// (1732 % 100) == 32, and 1731 with 2 gives (1732 % 10) == 2. The alternate year is
			// compared against year + 1, so the year read so far must be the earlier one.
			return ((year + 1)  % ((osYear < 10) ? 10 : 100)) == osYear;
		}

	}   //	GedDateTermYearOldStyle

	/// <summary>
	/// Gregorian calendar month
	/// </summary>
	public sealed class GedDateTermEnglishMonth : GedDateTerm {

		/// <summary>
		/// English month constructor.
		/// </summary>
		/// <param name="term">Gedcom date term.</param>
		/// <param name="name">Month name.</param>
		/// <param name="number">Month number.</param>
		public GedDateTermEnglishMonth(string term, string name, short number) : base(term) {
			TermType = GenDateTermType.Month;
			Name = name;
			Number = number;
		}

		/// <inheritdoc cref="GedDateTerm.AdjustDate(GenDateRange, GenDate, GenDateToken)"/>
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			if (gedDateRange.RangeType == GenDateRangeType.Normal) {
				gedDateRange.RangeType = GenDateRangeType.Exact;
			}
			gedDate.Month = (byte)Number;
		}

	}	 //	GedDateTermEnglishMonth

	public sealed class GedDateTermHebrewMonth : GedDateTerm {

		public GedDateTermHebrewMonth(string term, string name) : base(term) {
			TermType = GenDateTermType.Month;
			Name = name;
		}

		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			// The month term is recognised only so a clear error can be raised; these dates are
			// read in the Gregorian calendar alone.
			throw new GenDateParseException("Hebrew calendar month '" + token.Value + "' invalid in Gregorian date");
		}

	}	 //	GedDateTermHebrewMonth

	public sealed class GedDateTermFrenchMonth : GedDateTerm {
		public GedDateTermFrenchMonth(string term, string name) : base(term) {
			TermType = GenDateTermType.Month;
			Name = name;
		}
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			throw new GenDateParseException("French Republican calendar month '" + token.Value + "' invalid in Gregorian date");
		}
	}	 //	GedDateTermFrenchMonth

	/// <summary>
	/// Imprecise first date type.
	/// </summary>
	public sealed class GedDateTermDate1Type : GedDateTerm {
		public GedDateTermDate1Type(string term, string name, GenDateRangeType rangeType) : base(term) {
			TermType = GenDateTermType.DateType1;
			Name = name;
			RangeType = rangeType;
		}
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			// A first qualifier overwrites whatever range type earlier terms set.
			gedDateRange.RangeType = RangeType;
		}
	}	 //	GedDateTermDate1Type

	/// <summary>
	/// Imprecise second date type.
	/// </summary>
	public sealed class GedDateTermDate2Type : GedDateTerm {
		public GedDateTermDate2Type(string term, string name, GenDateRangeType rangeType) : base(term) {
			TermType = GenDateTermType.DateType2;
			Name = name;
			RangeType = rangeType;
		}
		public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate, GenDateToken token) {
			// A second qualifier is valid only after a matching first one, or after certain range
			// types it can upgrade.
			bool termIsAllowed = (RangeType == gedDateRange.RangeType);
			if (!termIsAllowed) {
				if (RangeType == GenDateRangeType.EitherOr) {
					if (gedDateRange.RangeType == GenDateRangeType.Exact) {
						gedDateRange.RangeType = GenDateRangeType.EitherOr;
						termIsAllowed = true;
					}
				} else if (RangeType == GenDateRangeType.FromTo) {
					if (gedDateRange.RangeType == GenDateRangeType.Exact) {
						// A "to" keyword after a plain exact date, with no "from", becomes a
						// from/to range.
						gedDateRange.RangeType = GenDateRangeType.FromTo;
						termIsAllowed = true;
					}
				} else if (RangeType == GenDateRangeType.BetweenAnd) {
					// An estimated or exact first date followed by "and" becomes a between/and
					// range.
					if (gedDateRange.RangeType == GenDateRangeType.Estimated	||	gedDateRange.RangeType == GenDateRangeType.Exact) {
						gedDateRange.RangeType = GenDateRangeType.BetweenAnd;
						termIsAllowed = true;
					} else if (gedDateRange.RangeType == GenDateRangeType.FromTo) {
						// After a from/to range, this term is accepted only when it is a literal
						// dash.
						termIsAllowed = (token.Value == "-");
					}

				}
			}
			if (!termIsAllowed) {
				throw new GenDateParseException("Invalid use of DATE keyword '" + Term + "'");
			}
		}
	}	 //	GedDateTermDate2Type

}	 //	namespace CalnoVia.Genealogy
