using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

/// <summary>Represents a single date; day, month, year with year and month optional.</summary>
[DebuggerDisplay("Y={_year} M={_month} D={_day}")]
public sealed class GenDate
{
  /// <summary>
  /// Sequence breaks ties between dates that are otherwise equal. The mid value leaves room to
  /// order a date either before or after the default.
  /// </summary>
  public const byte kDefaultSequence = 128; // mid-point sequence byte value

  public static GenDateParser genDateParser;
  public static GedDateTermNumber genDateTermNumber;
  public static GedDateTermText genDateTermText;
  public static GedDateTermTextPhrase genDateTermTextPhrase;
  public static GedDateTermDay genDateTermDay;
  public static GedDateTermYear genDateTermYear;
  public static GedDateTermYearOldStyle genDateTermYearOldStyle;
  public static GedDateTermDate1Type genDateTermToOnly;
  public static GenDateRange genDefaultDate;

  private const short kCEYear = 10000;

  private byte _day;
  private byte _month;
  private short _year;
  private bool _isBCE; // is "before the common era"  a.k.a.  "before the christian era"
  private bool _isOldStyle;
  private byte sequence = kDefaultSequence;

  static GenDate()
  {
    genDateParser = new GenDateParser();
    genDateTermText = new GedDateTermText();
    genDateTermTextPhrase = new GedDateTermTextPhrase();
    genDateTermNumber = new GedDateTermNumber();
    genDateTermDay = new GedDateTermDay();
    genDateTermYear = new GedDateTermYear();
    genDateTermYearOldStyle = new GedDateTermYearOldStyle();
    genDateTermToOnly = new GedDateTermDate1Type("TO", "To", GenDateRangeType.To);
    // The default is the year 9999 BC, which by SortYear gives 1, the lowest sort year a positive
    // year can produce.
    genDefaultDate = EarliestDate();
  }

  private static GenDateRange EarliestDate()
  {
    return new GenDateRange
    {
      Date1 =
          {
              Year = 9999,
              IsBCE = true
          }
    };
  }

  public GenDate()
      : this(0, 0, 0) { }

  public GenDate(short year, byte month, byte day)
  {
    _year = year;
    _month = month;
    _day = day;
    sequence = kDefaultSequence;
    _isOldStyle = false;
    _isBCE = false;
  }

  public byte Sequence { get => sequence; set { sequence = value; } }
  public byte Day { get => _day; set { _day = value; } }
  public byte Month { get => _month; set { _month = value; } }
  public short Year { get => _year; set { _year = value; } }
  public bool IsOldStyle { get => _isOldStyle; set { _isOldStyle = value; } }
  public bool IsBCE { get => _isBCE; set { _isBCE = value; } }

  /// <summary>
  /// Each level needs the one above it, so a day with no month, or a month with no year, counts as
  /// a shallower depth.
  /// </summary>
  public DateDepth Depth
  {
    get
    {
      if (Year > 0)
      {
        if (Month > 0)
        {
          if (Day > 0)
          {
            return DateDepth.Day;
          }

          return DateDepth.Month;
        }

        return DateDepth.Year;
      }

      return DateDepth.None;
    }
  }

  /// <summary>Determines the year to use when sorting a list of dates,
  /// adjusts from unsigned and for BCE and Old Style.</summary>
  public int SortYear()
  {
    // BCE years count down from the offset and CE years count up, e.g. 50 BC gives 9950 and 1850
    // gives 11850, so a plain int compare orders them.
    int result = IsBCE ? kCEYear - Year : kCEYear + Year;
    if (IsOldStyle)
    {
      // An old-style year such as 1699/00 sorts as the following year.
      result++; //FROM JAN - MAR 1700 OR SIMILAR // NEW TO OLD STYLE CONVERSION
    }

    return result;
  }

  /// <summary>Determines the month to use when sorting a list of dates.
  /// 'After' dates don't specify a month so they are spotted after the last month.</summary>
  public int SortMonth(GenDateRangeType rangeType)
  {
    if (Month > 0)
    {
      return Month;
    }
    else if (rangeType == GenDateRangeType.After)
    {
      // 99 is above any real month or day, so an open-ended 'After' date sorts after every dated
      // entry in its year or month.
      return 99;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>Determines the day to use when sorting a list of dates.
  /// 'After' dates don't specify a day so are spotted after the last day.</summary>
  public int SortDay(GenDateRangeType rangeType)
  {
    if (Day > 0)
    {
      return Day;
    }
    else if (rangeType == GenDateRangeType.After)
    {
      return 99;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>Gets the three letter abbreviation of the month name.</summary>
  private string GetMonthName()
  {
    return Month switch
    {
      1 => "Jan",
      2 => "Feb",
      3 => "Mar",
      4 => "Apr",
      5 => "May",
      6 => "Jun",
      7 => "Jul",
      8 => "Aug",
      9 => "Sep",
      10 => "Oct",
      11 => "Nov",
      12 => "Dec",
      _ => "Unk",
    };
  }

  /// <summary>Format a single date using '#0 MMM ###0/## BC'.</summary>
  public string FormatDefault()
  {
    var sb = StringBuilderPool.Get();
    try
    {
      if (_day > 0)
      {
        // The trailing space in the format string separates the day from the month name.
        sb.Append(_day.ToString("#0 "));
      }

      if (_month > 0)
      {
        sb.Append(GetMonthName());
      }

      if (_year > 0)
      {
        if (_day > 0 || _month > 0)
        {
          sb.Append(' ');
        }

        sb.Append(_year.ToString("###0"));

        if (_isOldStyle)
        {
          // Adds the two-digit following year, e.g. 1699 prints "1699/00" and 1750 prints
          // "1750/51".
          sb.Append(((_year + 1) % 100).ToString("/00"));
        }

        if (_isBCE)
        {
          sb.Append(" BC");
        }
      }

      return sb.ToString();
    }
    finally
    {
      StringBuilderPool.Return(sb);
    }
  }

  /// <summary>Format a single date's year using '###0/## BC'.</summary>
  public string FormatYear()
  {
    var sb = StringBuilderPool.Get();
    try
    {
      if (_year > 0)
      {
        sb.Append(_year.ToString("###0"));

        if (_isOldStyle)
        {
          sb.Append(((_year + 1) % 100).ToString("/00"));
        }

        if (_isBCE)
        {
          sb.Append(" BC");
        }
      }

      return sb.ToString();
    }
    finally
    {
      StringBuilderPool.Return(sb);
    }
  }

  //Note, the sorting of dates is an exact sort of range, not an estimate of when the event occurred.
  //This seems to be good enough for most circumstances.
  //A 0 value represents a missing month or day.

  /// <summary>Converts two dates to primitives that can be compared independent of its organization in a class.</summary>
  public int CompareTo(GenDate other, GenDateRangeType rangeType1, GenDateRangeType rangeType2)
  {
    // Year, month and day are compared in turn, and the difference in the first field that differs
    // is returned, so only its sign matters.
    int yearMagnitude = SortYear();
    int otherYearMagnitude = other.SortYear();
    if (yearMagnitude != otherYearMagnitude)
    {
      return yearMagnitude - otherYearMagnitude;
    }

    int monthMagnitude = SortMonth(rangeType1);
    int otherMonthMagnitude = other.SortMonth(rangeType2);
    if (monthMagnitude != otherMonthMagnitude)
    {
      return monthMagnitude - otherMonthMagnitude;
    }

    int dayMagnitude = SortDay(rangeType1);
    int otherDayMagnitude = other.SortDay(rangeType2);
    if (dayMagnitude != otherDayMagnitude)
    {
      return dayMagnitude - otherDayMagnitude;
    }

    if (Sequence != other.Sequence)
    {
      return Sequence - other.Sequence;
    }

    // When everything else is equal, the range types decide the order, compared by their
    // underlying values.
    return (sbyte)((sbyte)rangeType1 - (sbyte)rangeType2);
  }
}
