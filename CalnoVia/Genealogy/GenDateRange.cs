using System;
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
/// Represents a genealogical date that may range, state a condition, or be otherwise irregular.
/// </summary>
/// <seealso href="https://wiki.familysearch.org/en/Gedcom">GEDCOM Documentation at FamilySearch</seealso>
/// <seealso href="https://gedcom.io/terms/v5.5.1/DATE-exact.html">DATE-exact</seealso>
[DebuggerDisplay("{Format()}")]
public sealed class GenDateRange : IComparable<GenDateRange>
{
    /// <summary>
    /// Create an unassigned <see cref="GenDateRange"/>.
    /// </summary>
    public GenDateRange()
    {
        RangeType = GenDateRangeType.Unassigned;
        IsRegular = true;
        Date1 = new GenDate();
        Date2 = new GenDate();
        Text = String.Empty;
    }

    /// <summary>
    /// Create a <see cref="GenDateRange"/> from a <see cref="DateTime"/> which has an exact type.
    /// </summary>
    /// <param name="date">the date</param>
    public GenDateRange(DateTime date)
    {
        RangeType = GenDateRangeType.Exact;
        IsRegular = true;
        // DateTime years 1 to 9999 fit in short, and month and day fit in byte. The time of day is
        // dropped.
        Date1 = new GenDate((short)date.Year, (byte)date.Month, (byte)date.Day);
        Date2 = new GenDate();
        Text = String.Empty;
    }

    /// <summary>
    /// Create a <see cref="GenDateRange"/> from a <see cref="DateTimeDepth"/>. Note that this method uses the
    /// <see cref="DateTime"/> property. Thus, the result's time may be a default value even if the source's
    /// was not specified.
    /// </summary>
    /// <param name="date">dateTimeDepth the date and time to interpret</param>
    /// <returns>the <see cref="GenDateRange"/></returns>
    public static GenDateRange FromDateTimeDepth(DateTimeDepth date)
    {
        // Depth None maps to the shared Unassigned instance, so many results can be the same
        // object.
        return date.Depth == DateDepth.None ? GenDateRange.Unassigned : new GenDateRange(date.DateTime);
    }

    /// <summary>
    /// Create a <see cref="GenDateRange"/> from an exact year, month, day. If month or day is zero, then these
    /// are omitted.
    /// </summary>
    /// <param name="year">the year</param>
    /// <param name="month">the month (1-12) or zero if unspecified</param>
    /// <param name="day">the day (1-31) or zero if unspecified</param>
    public GenDateRange(short year, byte month, byte day)
    {
        RangeType = GenDateRangeType.Exact;
        IsRegular = true;
        Date1 = new GenDate(year, month, day);
        Date2 = new GenDate();
        Text = String.Empty;
    }

    /// <summary>
    /// Create a regular <see cref="GenDateRange"/> from a range type and a start and end date.
    /// </summary>
    /// <param name="rangeType">the type of range (AFTER, BEFORE, BETWEEN, etc.)</param>
    /// <param name="date1">the first (or only) date</param>
    /// <param name="date2">the second date or null</param>
    public GenDateRange(GenDateRangeType rangeType, GenDate date1, GenDate? date2)
    {
        RangeType = rangeType;
        IsRegular = true;
        Date1 = date1;
        // A null second date becomes an unassigned date, so Date2 is never null after this
        // constructor.
        Date2 = date2 ?? new GenDate();
        Text = String.Empty;
    }

    /// <summary>
    /// Create a <see cref="GenDateRange"/> for an irregular date that just has a string.
    /// </summary>
    /// <param name="text">the string representing the date or time</param>
    public GenDateRange(string text)
    {
        // RangeType is left at its default. With IsRegular false, formatting returns Text alone
        // and comparisons with another irregular range use Text only.
        IsRegular = false;
        Text = text;
        Date1 = new GenDate();
        Date2 = new GenDate();
    }

    /// <summary>
    /// Create a copy of a <see cref="GenDateRange"/>.
    /// </summary>
    /// <param name="dateRange">dateRange the previous object</param>
    public GenDateRange(GenDateRange dateRange)
    {
        RangeType = dateRange.RangeType;
        IsRegular = dateRange.IsRegular;
        Date1 = dateRange.Date1;
        Date2 = dateRange.Date2;
        Text = dateRange.Text;
    }

    /// <summary>
    /// Create a <see cref="GenDateRange"/> from a <see cref="DateTimeDepth"/>.
    /// </summary>
    /// <param name="dateTimeDepth">the DateTimeDepth</param>
    public GenDateRange(DateTimeDepth dateTimeDepth)
    {
        if (dateTimeDepth.Depth == DateDepth.None)
        {
            RangeType = GenDateRangeType.Unassigned;
            Date1 = new GenDate();
        }
        else
        {
            RangeType = GenDateRangeType.Exact;
            DateTime dt = dateTimeDepth.DateTime;
            Date1 = new GenDate((short)dt.Year, (byte)dt.Month, (byte)dt.Day);
        }

        Date2 = new GenDate();
        IsRegular = true;
        Text = String.Empty;
    }

    /// <summary>
    /// Get the type of range.
    /// </summary>
    public GenDateRangeType RangeType { [DebuggerStepThrough] get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this is regular or just a string.
    /// </summary>
    /// <value>
    /// <c>true</c> if this <see cref="GenDateRange"/> is regular; otherwise, <c>false</c>.
    /// </value>
    public bool IsRegular { [DebuggerStepThrough] get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether if this uses old style reckoning.
    /// </summary>
    public bool IsOldStyle
    {
        [DebuggerStepThrough]
        get
        {
            // Irregular ranges always report false here, and the setter ignores them.
            if (!IsRegular)
            {
                return false;
            }

            if (Date1.IsOldStyle)
            {
                return true;
            }

            // Date2 counts only for span types; for single-date types its flag is ignored.
            return RangeType < GenDateRangeType.TypeSpan ? false : Date2.IsOldStyle;
        }

        set
        {
            if (!IsRegular)
            {
                return;
            }

            // The flag is tested before it is overwritten. Clearing old style on a date that had
            // it adds one to the year, so old-style 1700 becomes 1701. Setting it, or clearing an
            // already standard date, leaves the year unchanged.
            if (Date1.IsOldStyle && !value)
            {
                // convert to standard
                Date1.Year++;
            }

            Date1.IsOldStyle = value;

            // Only span types carry a second date, so Date2 is left untouched for the others.
            if (RangeType < GenDateRangeType.TypeSpan)
            {
                return;
            }

            if (Date2.IsOldStyle && !value)
            {
                // convert to standard
                Date2.Year++;
            }

            Date2.IsOldStyle = value;
        }
    }

    /// <summary>
    /// Gets the first date (or only date).
    /// </summary>
    public GenDate Date1 { [DebuggerStepThrough] get; set; }

    /// <summary>
    /// Gets the second date (will return an unassigned date if only a single date)
    /// </summary>
    public GenDate Date2 { [DebuggerStepThrough] get; set; }

    /// <summary>
    /// Gets the alternative text.
    /// </summary>
    public string Text { [DebuggerStepThrough] get; set; }

    /// <summary>
    /// Gets the primary year.
    /// </summary>
    /// <returns>the year, or zero if unassigned</returns>
    public int Year
    {
        [DebuggerStepThrough]
        get
        {
            // An unassigned range reports year 0 whatever Date1 holds.
            return RangeType == GenDateRangeType.Unassigned ? 0 : Date1.Year;
        }
    }

    /// <summary>
    /// A structure to represent a difference in years.
    /// </summary>
    public readonly struct YearsDifference
    {
        private readonly bool isComputable;

        private readonly bool isExact;

        private readonly int years;

        /// <summary>
        /// Create a <see cref="YearsDifference"/> object.
        /// </summary>
        /// <param name="isComputable">if set to <c>true</c> if a difference could be computed.</param>
        /// <param name="years">the number of years</param>
        /// <param name="isExact">if set to <c>true</c> if the difference was exact.</param>
        public YearsDifference(bool isComputable, int years, bool isExact)
        {
            this.isComputable = isComputable;
            this.isExact = isExact;
            this.years = years;
        }

        /// <summary>
        /// Gets a value indicating whether if a difference could be computed.
        /// </summary>
        public bool IsComputable
        {
            [DebuggerStepThrough]
            get { return isComputable; }
        }

        /// <summary>
        /// Gets a value indicating whether if the difference was exact.
        /// </summary>
        public bool IsExact
        {
            [DebuggerStepThrough]
            get { return isExact; }
        }

        /// <summary>
        /// Gets the number of years between the given dates.
        /// </summary>
        public int Years
        {
            [DebuggerStepThrough]
            get { return years; }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            StringBuilder sb = StringBuilderPool.Get();
            try
            {
                sb.Append("Computable=").Append(IsComputable ? "Y" : "N");
                sb.Append(", IsExact=").Append(IsExact ? "Y" : "N");
                sb.Append(", Years=").Append(Years);
                return sb.ToString();
            }
            finally
            {
                // The pooled builder goes back only after ToString has produced the result.
                StringBuilderPool.Return(sb);
            }
        }
    }

    /// <summary>
    /// Get the number of years between two dates. This uses the year of each date as if the date range is regular but the ranges may be irregular.
    /// 
    /// This is used for considering the minimum age on transactions such as marriages.
    /// </summary>
    /// <param name="startingDate">the starting date and range</param>
    /// <returns>the <see cref="YearsDifference"/> between the two dates</returns>
    public YearsDifference YearsSince(GenDateRange startingDate)
    {
        bool isComputable = false;
        int years = 0;
        bool isExact = false;

        // isExact is only ever set from this flag, so a difference is reported exact only when
        // both ranges are of the Exact type. Every other pairing gives at most an approximate
        // count.
        bool matchingRanges = startingDate.RangeType == GenDateRangeType.Exact && this.RangeType == GenDateRangeType.Exact;

        DateDepth depthApproximateStart = startingDate.DepthApproximate;
        DateDepth depthApproximateEnd = this.DepthApproximate;
        // A difference is computed only when both ranges are regular and Exact or of a type from
        // ABT through SAY, since DepthApproximate is None otherwise. In that case the result is not
        // computable and Years stays 0.
        if (depthApproximateStart != DateDepth.None && depthApproximateEnd != DateDepth.None)
        {
            isComputable = true;
            int yearCreate = startingDate.Date1.SortYear();
            int yearEnd = Date1.SortYear();
            // Starts as the plain difference of sort years and is then adjusted by month and day
            // below; 1900 to 1920 gives 20 before adjustment.
            years = yearEnd - yearCreate;
            switch (depthApproximateStart)
            {
                // With only a starting year the count is left as the year difference and never
                // marked exact.
                case DateDepth.Year:
                    // can only get exact years: anything else is approximate
                    break;
                case DateDepth.Month:
                    // An end date known only to the year cannot settle whether the month has
                    // passed, so the count stays as computed and approximate.
                    if (depthApproximateEnd != DateDepth.Year)
                    {
                        // When the end year precedes the start year the difference is negative. A
                        // later end month moves it one toward zero: 1920-05 to 1900-08 gives -20,
                        // then -19. Equal months leave it unchanged and inexact.
                        if (yearEnd < yearCreate)
                        {
                            if (startingDate.Date1.Month < Date1.Month)
                            {
                                years++;
                                isExact = matchingRanges;
                            }
                            else if (startingDate.Date1.Month > Date1.Month)
                            {
                                isExact = matchingRanges;
                            }
                        }
                        else
                        {
                            if (startingDate.Date1.Month < Date1.Month)
                            {
                                // The end month is past the start month, so the year count stands:
                                // 1900-05 to 1920-08 gives 20.
                                isExact = matchingRanges;
                            }
                            else if (startingDate.Date1.Month > Date1.Month)
                            {
                                // The start month is later than the end month, so the anniversary
                                // has not been reached: 1900-05 to 1920-03 gives 19. A result
                                // below zero is clamped to 0 and left inexact.
                                years--;
                                if (years >= 0)
                                {
                                    isExact = matchingRanges;
                                }

                                if (years < 0)
                                {
                                    years = 0;
                                }
                            }
                        }
                    }

                    break;
                case DateDepth.Day:
                    if (depthApproximateEnd != DateDepth.Year)
                    {
                        if (startingDate.Date1.Month > Date1.Month)
                        {
                            // Unlike the month case, this branch does not separate end years
                            // before start years: 1900-05-10 to 1920-03-01 gives 19.
                            years--;

                            // A result of -1 after the decrement still counts as exact and is then
                            // clamped to 0. For example, same year with a later start month gives
                            // an exact 0; anything lower is clamped and inexact.
                            if (years >= -1)
                            {
                                isExact = matchingRanges;
                            }

                            if (years < 0)
                            {
                                years = 0;
                            }
                        }
                        else if (startingDate.Date1.Month < Date1.Month)
                        {
                            isExact = matchingRanges;
                        }
                        else if (depthApproximateEnd == DateDepth.Day)
                        {
                            // same year and same month
                            if (startingDate.Date1.Day > Date1.Day)
                            {
                                // The month is the same but the start day is later, so the
                                // anniversary has not arrived: 1900-05-10 to 1920-05-09 gives 19.
                                // Below zero clamps to 0 and stays inexact.
                                years--;

                                if (years >= 0)
                                {
                                    isExact = matchingRanges;
                                }

                                if (years < 0)
                                {
                                    years = 0;
                                }
                            }
                            else if (startingDate.Date1.Day <= Date1.Day)
                            {
                                // either exact or less (i.e., a computed negative number)
                                isExact = matchingRanges;
                            }
                        }
                        else if (startingDate.Date1.Day == 1)
                        {
                            // The end is known only to the month, and it is the same month as the
                            // start. A start on the 1st is reached by any day of that month, so
                            // the count is exact. Any other start day leaves it approximate.
                            isExact = matchingRanges;
                        }
                    }

                    break;
            }
        }

        return new YearsDifference(isComputable, years, isExact);
    }

    /// <summary>
    /// A fixed instance representing an unassigned GenDateRange.
    /// </summary>
    public static readonly GenDateRange Unassigned = new GenDateRange();

    /// <summary>
    /// Attempt to get a date from the <c>yyyy-mm-dd</c> portion of a string.
    /// </summary>
    /// <param name="s">the string</param>
    /// <param name="date">the date if successful, otherwise unassigned</param>
    /// <returns>true if successful</returns>
    public static bool TryGetDate(string s, out GenDateRange date)
    {
        // Set first so every failure path, including a caught exception, leaves date Unassigned.
        date = GenDateRange.Unassigned;
        string dateText = FileUtility.GetDateSubstring(s);
        // Expects yyyy-mm-dd, with the year at positions 0-3, month at 5-6 and day at 8-9. The
        // characters at positions 4 and 7 are not checked here.
        if (!String.IsNullOrEmpty(dateText) && dateText.Length == 10)
        {
            try
            {
                short year;
                if (!Int16.TryParse(dateText.Substring(0, 4), out year))
                {
                    return false;
                }

                byte month;
                if (!byte.TryParse(dateText.AsSpan(5, 2), out month))
                {
                    return false;
                }

                byte day;
                if (!byte.TryParse(dateText.AsSpan(8, 2), out day))
                {
                    return false;
                }

                // Month and day are not range-checked here, and 00 passes through to the
                // constructor as unspecified.
                date = new GenDateRange(year, month, day);
                return true;
            }
            catch (Exception)
            {
            }
        }

        return false;
    }

    /// <summary>
    /// Gets the date time.
    /// </summary>
    /// <param name="dateTime">the date if the depth is a day, otherwise <see cref="DateTime.MinValue"/></param>
    /// <returns>true if the date is an exact day</returns>
    public bool TryGetDateTime(out DateTime dateTime)
    {
        if (this.Depth != DateDepth.Day)
        {
            dateTime = DateTime.MinValue;
            return false;
        }

        // Depth is Day only for a regular Exact range. The DateTime constructor throws
        // ArgumentOutOfRangeException when year, month and day do not form a valid calendar date,
        // such as year 0.
        dateTime = new DateTime(Date1.Year, Date1.Month, Date1.Day);
        return true;
    }

    /// <summary>
    /// Gets a formatted string of the first date using the format <c>aaaa yyy</c>. Use a more
    /// specific method for greater controls.
    /// </summary>
    /// <returns>the date formatted</returns>
    public string FormatYear()
    {
        return this.FormatYear(GenDateRange.standardYearFormat, GenDateRange.date1FormatInformation);
    }

    /// <summary>
    /// Gets a formatted string of only the first date using the format <c>aaaa yyy</c>. This is
    /// appropriate when used as a segment of a larger string.
    /// </summary>
    /// <param name="dfi">the format information for the first date</param>
    /// <returns>the date formatted</returns>
    public string FormatYear(IGenDateFormatInformation dfi)
    {
        return this.FormatYear(GenDateRange.standardYearFormat, dfi);
    }

    /// <summary>
    /// Gets a formatted string of only the first date using the format <c>yyy</c>. This is
    /// appropriate when the calling code has set the prefix value,
    /// such as <c>ABT</c> using <see cref="GenDateFormat.PrefixForApproximated"/> since the prefix will
    /// be prepended to this format.
    /// </summary>
    /// <returns>the date formatted</returns>
    public string FormatYearOnly()
    {
        return this.FormatYear(GenDateRange.yearOnlyFormat, GenDateRange.date1FormatInformation);
    }

    /// <summary>
    /// Gets a formatted string of only the first date using the format <c>yyy</c>. This is
    /// appropriate when the calling code has set the prefix value,
    /// such as <c>ABT</c> using <see cref="GenDateFormat.PrefixForApproximated"/> since the prefix will
    /// be prepended to this format. 
    /// </summary>
    /// <param name="dfi">the format information for the first date</param>
    /// <returns>the date formatted</returns>
    public string FormatYearOnly(IGenDateFormatInformation dfi)
    {
        return this.FormatYear(GenDateRange.yearOnlyFormat, dfi);
    }

    /// <summary>
    /// Gets a formatted string of only the first date using the specified format.
    /// </summary>
    /// <returns>the date formatted</returns>
    public string FormatYear(GenDateFormat yearFormat, IGenDateFormatInformation dfi)
    {
        if (!this.IsRegular)
        {
            return String.Empty;
        }

        if (this.RangeType == GenDateRangeType.Unassigned)
        {
            return String.Empty;
        }

        // Only a builder actually taken from the pool is returned to it.
        StringBuilder? sb = null;

        try
        {
            if (this.RangeType < GenDateRangeType.TypeSpan)
            {
                sb = StringBuilderPool.Get();
                yearFormat.Format(sb, this, this.Date1, dfi);
                return sb.ToString();
            }

            // A span within one year collapses to that bare year as an exact year-only date,
            // dropping its range prefix and months.
            if (this.Date1.Year == this.Date2.Year)
            {
                GenDateRange dateOnly = new GenDateRange(Date1.Year, 0, 0);
                sb = StringBuilderPool.Get();
                yearFormat.Format(sb, dateOnly, dateOnly.Date1, dfi);
                return sb.ToString();
            }

            // A span whose second year is 0 formats as its first date. A span across two different
            // known years yields an empty string.
            if (this.Date2.Year == 0)
            {
                sb = StringBuilderPool.Get();
                yearFormat.Format(sb, this, this.Date1, dfi);
                return sb.ToString();
            }

            return String.Empty;
        }
        finally
        {
            if (sb != null)
            {
                StringBuilderPool.Return(sb);
            }
        }
    }

    /// <summary>
    /// Gets a <see cref="DateDepth"/> style value representing
    /// the depth of the first date in this range.
    /// </summary>
    /// <value>
    /// The depth.
    /// </value>
    public DateDepth Depth
    {
        get
        {
            // Only a regular range of the Exact type reports a depth; every other type gives None.
            return this.IsRegular && this.RangeType == GenDateRangeType.Exact ? this.Date1.Depth : DateDepth.None;
        }
    }

    /// <summary>
    /// Gets a <see cref="DateDepth"/> style value representing
    /// the modified depth of this date range. Use <see cref="Depth"/>
    /// for dates that are not modified.
    /// </summary>
    /// <value>
    /// The depth.
    /// </value>
    public DateDepth DepthModified
    {
        get
        {
            DateDepth depth = DateDepth.None;
            if (this.IsRegular)
            {
                depth = this.Date1.Depth;
            }

            // For types ordered above TypeSpan the depth holds only when both dates share it;
            // mixed depths give None.
            if (this.IsRegular && this.RangeType > GenDateRangeType.TypeSpan && this.Date2.Depth != depth)
            {
                return DateDepth.None;
            }

            return depth;
        }
    }

    /// <summary>
    /// Gets a value indicating the depth of accuracy for this date range, if approximated.
    /// </summary>
    /// <value>
    /// The depth approximate.
    /// </value>
    public DateDepth DepthApproximate
    {
        get
        {
            // Exact dates and the approximate types ABT through SAY (by enum order) have a depth;
            // YearsSince counts only between such dates.
            return this.IsRegular && (this.RangeType == GenDateRangeType.Exact || this.RangeType >= GenDateRangeType.ABT && this.RangeType <= GenDateRangeType.SAY)
                ? this.Date1.Depth
                : DateDepth.None;
        }
    }

    /// <summary>
    /// The date 1 format information
    /// </summary>
    private static readonly IGenDateFormatInformation date1FormatInformation = new GenDateFormatInformationEnglish(false);

    /// <summary>
    /// The date 2 format information
    /// </summary>
    private static readonly IGenDateFormatInformation date2FormatInformation = new GenDateFormatInformationEnglish(true);

    /// <summary>
    /// The standard date format
    /// </summary>
    private static readonly GenDateFormat standardDateFormat = new GenDateFormat("Aaaa d Mmm yyy");

    /// <summary>
    /// The standard year format
    /// </summary>
    private static readonly GenDateFormat standardYearFormat = new GenDateFormat("aaaa yyy");

    /// <summary>
    /// The year only format
    /// </summary>
    private static readonly GenDateFormat yearOnlyFormat = new GenDateFormat("yyy");

    /// <summary>
    /// Gets a formatted string of the date using the format <c>Aaaa d Mmm yyy</c>. Use a more
    /// specific method for greater controls.
    /// </summary>
    /// <returns>the date formatted</returns>
    public string Format()
    {
        return this.Format(GenDateRange.standardDateFormat, GenDateRange.date1FormatInformation,
                                GenDateRange.date2FormatInformation);
    }

    /// <summary>
    /// Gets a formatted string of the date using the context's format information. If the context
    /// is null, then uses <see cref="Format()"/>.
    /// </summary>
    /// <param name="dfc">the format context</param>
    /// <returns>the date formatted</returns>
    public string Format(IDateFormatterContext dfc)
    {
        // A null context falls back to the default English format information.
        return dfc == null
                    ? this.Format()
                    : this.Format(dfc.GenDateFormat, dfc.Date1FormatInformation, dfc.Date2FormatInformation);
    }

    /// <summary>
    /// Gets a formatted string of the date using the specified format.
    /// </summary>
    /// <param name="format">the format</param>
    /// <returns>the date formatted</returns>
    public string Format(GenDateFormat format)
    {
        return this.Format(format, GenDateRange.date1FormatInformation, GenDateRange.date2FormatInformation);
    }

    /// <summary>
    /// Gets a formatted string of the date using the specific format and the specific format information instances.
    /// It automatically handles the cases where format is year only and format <c>yyy</c> such that
    /// if the date is for an entire year <c>Y----</c>, then the format applies, otherwise it formats the
    /// entire day, month, and year.
    /// </summary>
    /// <param name="format">the format to use</param>
    /// <param name="dfi1">The DFI1.</param>
    /// <param name="dfi2">The DFI2.</param>
    /// <returns>the date formatted with its text appended in <c>(&lt;text&gt;)</c></returns>
    public string Format(GenDateFormat format, IGenDateFormatInformation dfi1, IGenDateFormatInformation dfi2)
    {
        if (this.IsRegular)
        {
            if (this.RangeType == GenDateRangeType.Unassigned)
            {
                return String.Empty;
            }

            StringBuilder? formatted = StringBuilderPool.Get();
            try
            {
                if (this.RangeType < GenDateRangeType.TypeSpan)
                {
                    format.Format(formatted, this, this.Date1, dfi1);
                }
                else if (format.IsYearOnly && this.Date1.Year == this.Date2.Year)
                {
                    // With a year-only format, a span inside one year prints once as that year
                    // without its range type.
                    GenDateRange dateOnly = new GenDateRange(Date1.Year, 0, 0);
                    format.Format(formatted, dateOnly, dateOnly.Date1, dfi1);
                }
                else if (format.IsYearMonthOnly && this.Date1.Year == this.Date2.Year
                         && this.Date1.Month == this.Date2.Month)
                {
                    // With a year-and-month format, a span inside one month prints once as that
                    // month without its range type.
                    GenDateRange dateOnly = new GenDateRange(Date1.Year, this.Date1.Month, 0);
                    format.Format(formatted, dateOnly, dateOnly.Date1, dfi1);
                }
                else
                {
                    format.Format(formatted, this, this.Date1, dfi1);
                    // A FromTo whose second date is all zero prints only its start. Every other
                    // span always appends its second date, even an unassigned one.
                    if (this.RangeType == GenDateRangeType.FromTo)
                    {
                        if (this.Date2.Year != 0 || this.Date2.Month != 0 || this.Date2.Day != 0)
                        {
                            formatted.Append(' ');
                            format.Format(formatted, this, this.Date2, dfi2);
                        }
                    }
                    else
                    {
                        formatted.Append(' ');
                        format.Format(formatted, this, this.Date2, dfi2);
                    }
                }

                // Text is kept for regular ranges as well and is appended in parentheses after the
                // formatted date.
                if (this.Text.Length > 0)
                {
                    if (formatted.Length > 0)
                    {
                        formatted.Append(' ');
                    }

                    formatted.Append('(');
                    formatted.Append(this.Text);
                    formatted.Append(')');
                }

                return formatted.ToString();
            }
            finally
            {
                StringBuilderPool.Return(formatted);
            }
        }

        // Irregular ranges print only their text, so the unassigned check never applies to them.
        return this.Text;
    }

    /// <summary>
    /// Attempts to create a date range that is the next regular day after this date range. It can create a date
    /// range if these dates are regular or only determined by time. It may be useful, for example, for determining
    /// the minimum age of a person in a marriage. Specifically,
    ///
    /// <list type="bullet">
    /// <item>
    /// For <see cref="GenDateRangeType.Exact"/> types, it returns the next day whatever its depth. If the depth is
    /// only for a year or month, then either increments the years or month.
    /// </item>
    /// <item>
    /// For <see cref="GenDateRangeType.After"/>, returns the first day.
    /// </item>
    /// <item>
    /// For <see cref="GenDateRangeType.ABT"/>, <see cref="GenDateRangeType.BEF"/>,
    /// <see cref="GenDateRangeType.CAL"/>, <see cref="GenDateRangeType.EST"/>,
    /// <see cref="GenDateRangeType.AND"/>, <see cref="GenDateRangeType.OR"/>,
    /// <see cref="GenDateRangeType.SAY"/>, returns the first date but the calling method should probably
    /// consider these as an unlogical choice to attempt this transformation.
    /// </item>
    /// </list>
    /// </summary>
    /// <param name="after">the day after this date range in regular terms</param>
    /// <returns>true if successful</returns>
    public bool TryMakeAfter(out GenDateRange after)
    {
        after = GenDateRange.Unassigned;

        // Types ordered below After cannot produce a following date, and the out value stays
        // Unassigned.
        if (this.RangeType < GenDateRangeType.After)
        {
            return false;
        }

        // Types ordered from After up to Exact keep their dates and only become After.
        if (this.RangeType < GenDateRangeType.Exact)
        {
            after = new GenDateRange(this) { RangeType = GenDateRangeType.After };
            return true;
        }

        // A missing day (0) becomes 32 and a missing month 13, which forces roll-over into the
        // next month or year. Year-only 1900 gives 1901-01-01, and month-only 1900-05 gives
        // 1900-06-01.
        int day = Date1.Day == 0 ? 32 : Date1.Day + 1;
        int month = Date1.Month == 0 ? 13 : Date1.Month;
        short year = Date1.Year;
        // Any day past 28 rolls to the 1st of the next month, so the result is a day that exists
        // in every month. For example, 1900-01-28 gives 1900-02-01 and 1900-12-31 gives
        // 1901-01-01.
        if (day > 28)
        {
            day = 1;
            month++;
        }

        if (month > 12)
        {
            month = 1;
            year++;
        }

        after = new GenDateRange(year, (byte)month, (byte)day);
        return true;
    }

    /// <summary>
    /// Transforms this to a new date that only uses the year from this date range.
    /// </summary>
    /// <returns>the new date range with month and day cleared</returns>
    public GenDateRange ToYearOnly()
    {
        GenDate date1 = new GenDate(this.Date1.Year, 0, 0);
        if (RangeType < GenDateRangeType.TypeSpan)
        {
            // Single-date types pass null so the new range gets an unassigned Date2.
            return new GenDateRange(RangeType, date1, null);
        }

        GenDate date2 = new GenDate(this.Date2.Year, 0, 0);
        return new GenDateRange(RangeType, date1, date2);
    }

    /// <summary>
    /// Return the date of the two that represents a minimum date. The method may also be used to consider
    /// a date as a truth value: if returns a regular date, it was true; if unassigned, it was false.
    /// For example, <c>!(Unassigned &lt; Unassigned)</c>.
    /// </summary>
    /// <param name="date1">the first date</param>
    /// <param name="date2">the second date</param>
    /// <returns>the minimum</returns>
    public static GenDateRange MinNotUnassigned(GenDateRange date1, GenDateRange date2)
    {
        // An unassigned argument is skipped. When both are unassigned, date1 is returned and is
        // itself unassigned.
        if (date2.RangeType == GenDateRangeType.Unassigned)
        {
            return date1;
        }

        if (date1.RangeType == GenDateRangeType.Unassigned)
        {
            return date2;
        }

        // Ties return date1.
        return date1 <= date2 ? date1 : date2;
    }

    /// <summary>
    /// This does not really work with irregular dates, which sort to the end.
    /// </summary>
    /// <param name="other">other</param>
    /// <returns>sort</returns>
    public int CompareTo(GenDateRange? other)
    {
        // A null other sorts before any range.
        if (other == null)
        {
            return 1;
        }

        if (this.IsRegular && other.IsRegular)
        {
            // Date1 is compared using both range types, and Date2 only breaks ties.
            int result = Date1.CompareTo(other.Date1, RangeType, other.RangeType);
            if (result == 0 && Date2 != null && other.Date2 != null)
            {
                result = Date2.CompareTo(other.Date2, RangeType, other.RangeType);
            }

            return result;
        }

        if (!this.IsRegular && !other.IsRegular)
        {
            // Two irregular ranges order by text using the culture-sensitive String.Compare.
            return String.Compare(Text, other.Text);
        }

        // A regular range compares greater than an irregular one, so in ascending order irregular
        // ranges come first.
        return this.IsRegular ? 1 : -1;
    }

    /// <summary>
    /// The irregular date code
    /// </summary>
    public static readonly char IrregularDateCode = 'T';

    /// <summary>
    /// The regular date code
    /// </summary>
    public static readonly char RegularDateCode = 'D';

    /// <summary>
    /// Performs an implicit conversion from <see cref="DateTimeDepth"/> to <see cref="GenDateRange"/> unless
    /// unassigned, which is explicitly converted.
    /// </summary>
    /// <param name="d">date the value</param>
    /// <returns>
    /// The result of the conversion.
    /// </returns>
    public static implicit operator GenDateRange(DateTimeDepth d)
    {
        // Same mapping as FromDateTimeDepth, including the shared Unassigned instance.
        return d.Depth == DateDepth.None ? GenDateRange.Unassigned : new GenDateRange(d.DateTime);
    }

    /// <summary>
    /// Greater than.
    /// </summary>
    /// <param name="operand1">The operand1.</param>
    /// <param name="operand2">The operand2.</param>
    public static bool operator >(GenDateRange operand1, GenDateRange operand2)
    {
        // operand1 must not be null, and a null operand2 compares as less than any range.
        return operand1.CompareTo(operand2) > 0;
    }

    /// <summary>
    /// Less than.
    /// </summary>
    /// <param name="operand1">The operand1.</param>
    /// <param name="operand2">The operand2.</param>
    public static bool operator <(GenDateRange operand1, GenDateRange operand2)
    {
        return operand1.CompareTo(operand2) < 0;
    }

    /// <summary>
    /// Greater than or equal.
    /// </summary>
    /// <param name="operand1">The operand1.</param>
    /// <param name="operand2">The operand2.</param>
    public static bool operator >=(GenDateRange operand1, GenDateRange operand2)
    {
        return operand1.CompareTo(operand2) >= 0;
    }

    /// <summary>
    /// Less than or equal.
    /// </summary>
    /// <param name="operand1">The operand1.</param>
    /// <param name="operand2">The operand2.</param>
    public static bool operator <=(GenDateRange operand1, GenDateRange operand2)
    {
        return operand1.CompareTo(operand2) <= 0;
    }
}
