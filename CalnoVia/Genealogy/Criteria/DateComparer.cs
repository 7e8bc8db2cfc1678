using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Compare two dates
/// </summary>
internal sealed class DateComparer
{
    /// <summary>
    /// Date comparison function
    /// </summary>
    private delegate bool CompareDate(GenDateRange date);

    // Logger for this class
    private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

    // The function to use for date comparison
    private readonly CompareDate _compareDate;

    /// <summary>
    /// Create a new date comparer
    /// </summary>
    /// <param name="context">The properties context</param>
    /// <param name="parentElement">Element containing comparison properties</param>
    public DateComparer(PropertiesContext context, XmlElement parentElement)
    {
        // Get the comparison operator
        string op = context.File.GetValueString(parentElement, "criteria.date-operator");

        // For recent dates, get the unit and count for determining the Date1
        if (op == "recent")
        {
            // For "recent", Date1 is the cutoff computed back from today; date-value1 is not read.
            Date1 = GetRecentDate(context, parentElement);
        }
        else
        {
            // Get the first date if specified
            string dateValue = context.File.GetValueString(parentElement, "criteria.date-value1");
            // An empty setting leaves Date1 unset; Initialize then throws for operators that
            // require it.
            if (dateValue.Length > 0)
            {
                Date1 = GetDate(dateValue);
            }
        }

        // Get the second date if specified
        string dateValue2 = context.File.GetValueString(parentElement, "criteria.date-value2");
        if (dateValue2.Length > 0)
        {
            // Date2 is read for every operator but only "between" needs it.
            Date2 = GetDate(dateValue2);
        }

        // Runs last so the Require checks see the dates assigned above.
        _compareDate = Initialize(op);
    }

    /// <summary>
    /// Create a new date comparer from the context dropdown criteria
    /// </summary>
    /// <param name="comparisonOperator">The operator for sorting</param>
    /// <param name="date1">The first date in the comparison</param>
    /// <param name="date2">The second date in the comparison, optional</param>
    public DateComparer(string comparisonOperator, string date1, string date2)
    {
        // Get the first date if specified
        if (date1.Length > 0)
        {
            Date1 = GetDate(date1);
        }

        // Get the second date if specified
        if (date2.Length > 0)
        {
            Date2 = GetDate(date2);
        }

        _compareDate = Initialize(comparisonOperator);
    }

    /// <summary>
    /// Create a new date comparer
    /// </summary>
    /// <param name="comparisonOperator">The operator for sorting</param>
    /// <param name="unit">The unit for recent date</param>
    /// <param name="count">The count for the recent date</param>
    public DateComparer(string comparisonOperator, string unit, int count)
    {
        // Unit and Count are kept only so Explain can report them.
        Unit = unit;
        Count = count;
        // The cutoff is fixed when the comparer is built, not when a date is evaluated.
        Date1 = GetRecentDate(unit, count);
        _compareDate = Initialize(comparisonOperator);
    }

    /// <summary>
    /// Gets the count if the unit is recent
    /// </summary>
    public int Count { get; private set; }

    /// <summary>
    /// Gets the first date
    /// </summary>
    public GenDateRange Date1 { get; }

    /// <summary>
    /// Gets the second date
    /// </summary>
    public GenDateRange? Date2 { get; }

    /// <summary>
    /// Gets the comparison operator
    /// </summary>
    public string? Operator { get; private set; }

    /// <summary>
    /// Get the unit if the operator is recent
    /// </summary>
    public string? Unit { get; private set; }

    /// <summary>
    /// Evaluate a date
    /// </summary>
    /// <param name="date">Date to evaluate</param>
    /// <returns>True if meets criteria</returns>
    public bool Evaluate(GenDateRange date)
    {
        // Dispatches to the delegate chosen once in Initialize, so the operator string is not
        // re-examined per date.
        return _compareDate(date);
    }

    /// <summary>
    /// Ensure the first date is not null
    /// </summary>
    /// <exception cref="InitializationException">If the first date is not specified</exception>
    private void RequireDate1()
    {
        if (Date1 is null)
        {
            throw new InitializationException("Date1");
        }
    }

    /// <summary>
    /// Ensure the second date is not null
    /// </summary>
    /// <exception cref="InitializationException">If the 2nd date is not specified</exception>
    private void RequireDate2()
    {
        if (Date2 is null)
        {
            throw new InitializationException("Date2");
        }
    }

    /// <summary>
    /// Initialize the delegate to use for comparison
    /// </summary>
    /// <param name="comparisonOperator">The operator to use</param>
    /// <returns>The comparison delegate to use</returns>
    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Operator))]
    private CompareDate Initialize(string comparisonOperator)
    {
        // Set before the switch so Operator is recorded even when an operator check throws.
        Operator = comparisonOperator;

        switch (comparisonOperator)
        {
            case "before":
                RequireDate1();
                return new CompareDate(DateBefore);

            case "equals":
                RequireDate1();
                return new CompareDate(DateEquals);

            case "not-equal":
                RequireDate1();
                return new CompareDate(DateNotEqual);

            case "is-empty":
                return new CompareDate(DateIsEmpty);

            case "is-not-empty":
                return new CompareDate(DateIsNotEmpty);

            case "same-month":
                RequireDate1();
                return new CompareDate(DateSameMonth);

            case "same-year":
                RequireDate1();
                return new CompareDate(DateSameYear);

            case "between":
                RequireDate1();
                RequireDate2();
                return new CompareDate(DateBetween);

            case "after":
                RequireDate1();
                return new CompareDate(DateAfter);

            // "recent" is "after" against a cutoff, e.g. 3 months back from today; dates on the
            // cutoff itself do not match.
            case "recent":
                RequireDate1();
                return new CompareDate(DateAfter);

            default:
                // Unknown operators fail at construction rather than silently matching nothing.
                throw new ArgumentException($"Unrecognized date comparison operator '{comparisonOperator}'");
        }
    }

    // Is the date before Date1
    private bool DateBefore(GenDateRange date)
    {
        return date.CompareTo(Date1) < 0;
    }

    // Does the date equal Date1
    private bool DateEquals(GenDateRange date)
    {
        return date.CompareTo(Date1) == 0;
    }

    // Does the date not equal Date1
    private bool DateNotEqual(GenDateRange date)
    {
        return date.CompareTo(Date1) != 0;
    }

    /// <summary>
    /// Needs no Date1; both a null date and an unassigned range count as empty.
    /// </summary>
    private bool DateIsEmpty(GenDateRange? date)
    {
        return date is null || date.RangeType == GenDateRangeType.Unassigned;
    }

    private bool DateIsNotEmpty(GenDateRange? date)
    {
        return date is not null && date.RangeType != GenDateRangeType.Unassigned;
    }

    /// <summary>
    /// Compares only the month of each range's start, so March of any year matches March.
    /// </summary>
    private bool DateSameMonth(GenDateRange date)
    {
        return date.Date1.Month == Date1.Date1.Month;
    }

    /// <summary>
    /// Compares only the year of each range's start date.
    /// </summary>
    private bool DateSameYear(GenDateRange date)
    {
        return date.Date1.Year == Date1.Date1.Year;
    }

    private bool DateBetween(GenDateRange date)
    {
        // Both ends are inclusive: a date equal to Date1 or to Date2 matches.
        return date.CompareTo(Date1) >= 0 && date.CompareTo(Date2) <= 0;
    }

    // Is the date after Date1
    private bool DateAfter(GenDateRange date)
    {
        return date.CompareTo(Date1) > 0;
    }

    /// <summary>
    /// Convert a text value into a date range
    /// </summary>
    /// <param name="dateValue">The string representation of a date</param>
    /// <returns>A date range</returns>
    public static GenDateRange GetDate(string dateValue)
    {
        GenDateRange date = new();

        try
        {
            // Parses into the range passed in, so any fields set before a failure stay in the
            // result.
            GenDate.genDateParser.Parse(date, dateValue);
        }
        catch (Exception x)
        {
            log.Warn("Criteria date '{1}' is text-only: '{0}'", x.Message, dateValue);
            // Unparseable text is kept as an irregular date instead of rejecting the criterion.
            date.IsRegular = false;
        }

        return date;
    }

    private GenDateRange GetRecentDate(PropertiesContext context, XmlElement parentElement)
    {
        Unit = context.File.GetValueString(parentElement, "criteria.date-unit");
        // Count comes from the settings file and is not range-checked here.
        Count = context.File.GetValueInt(parentElement, "criteria.date-count", false);

        return GetRecentDate(Unit, Count);
    }

    private static GenDateRange GetRecentDate(string unit, int count)
    {
        DateTime date;

        switch (unit)
        {
            case "days":
                date = DateTime.Today.AddDays(-count);
                break;

            case "weeks":
                // Weeks are converted to days, e.g. 2 weeks = 14 days back.
                date = DateTime.Today.AddDays(-count * 7);
                break;

            case "months":
                // AddMonths clamps to the last valid day, e.g. 31 March minus 1 month is 28 or 29
                // February.
                date = DateTime.Today.AddMonths(-count);
                break;

            case "years":
                date = DateTime.Today.AddYears(-count);
                break;

            default:
                throw new ArgumentException($"Unrecognized date unit '{unit}'", nameof(unit));
        }

        return new GenDateRange(date);
    }

    #region Debugging interface

    /// <summary>
    /// Explain the date comparison
    /// </summary>
    /// <param name="sb">Explanation is appended to this</param>
    /// <param name="depth">Number of indentations</param>
    internal void Explain(System.Text.StringBuilder sb, int depth)
    {
        // A set Unit marks a "recent" comparison, which is explained by count and unit instead of
        // dates.
        if (!string.IsNullOrEmpty(Unit))
        {
            CriteriaTerm.AppendPrefix(sb, depth).Append("Operator: ").AppendLine(Operator);
            CriteriaTerm.AppendPrefix(sb, depth).Append("Count: ").AppendLine(Count.ToString());
            CriteriaTerm.AppendPrefix(sb, depth).Append("Unit: ").AppendLine(Unit);
        }
        else
        {
            // Only "between" supplies both dates; operators without dates, such as is-empty, print
            // nothing.
            if (Date1 != null && Date2 != null)
            {
                CriteriaTerm.AppendPrefix(sb, depth).Append("Date1: ").AppendLine(Date1.Format());
                CriteriaTerm.AppendPrefix(sb, depth).Append("Operator: ").AppendLine(Operator);
                CriteriaTerm.AppendPrefix(sb, depth).Append("Date2: ").AppendLine(Date2.Format());
            }
            else if (Date1 != null)
            {
                CriteriaTerm.AppendPrefix(sb, depth).Append("Operator: ").AppendLine(Operator);
                CriteriaTerm.AppendPrefix(sb, depth).Append("Date1: ").AppendLine(Date1.Format());
            }
        }
    }

    #endregion
}
