/*
 * Tests the form of a tag's date rather than its value: whether it is empty, free text or regular,
 * how precise a regular date is, and which range type it uses. Each kind of choice becomes a flag
 * set, one flag for each nonzero integer setting in the property file, or the sets are passed
 * directly to the second constructor. Evaluate checks a date against the three sets in turn. A
 * regular date passes only if its presence, depth and range type all match.
 */
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagDateRestriction : CriteriaTerm
  {
  #region Member Variables

  private readonly DatePresence _presence;
  private readonly DateDepthFlags _depth;
  private readonly DateRangeTypeFlags _typeFlags;

  #endregion // Member Variables

  #region Initialization

  public TermTagDateRestriction(PropertiesContext pc, XmlElement valueElement)
    {
    SetItemTitle("Date Restriction", pc.File.GetValueString(valueElement, "item.title"));

    // Presence, depth and range type are read independently, and a flag is set only when its
    // setting is a nonzero integer.
    _presence = InitializePresence(pc, valueElement);
    _depth = InitializeDepth(pc, valueElement);
    _typeFlags = InitializeTypeFlags(pc, valueElement);
    }

  private static DatePresence InitializePresence(PropertiesContext pc, XmlElement terminalElement)
    {
    DatePresence presence = DatePresence.Unset;
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.empty", false) != 0)
      {
      presence |= DatePresence.Empty;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.text", false) != 0)
      {
      presence |= DatePresence.Text;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.regular", false) != 0)
      {
      presence |= DatePresence.Regular;
      }
    return presence;
    }

  private static DateDepthFlags InitializeDepth(PropertiesContext pc, XmlElement terminalElement)
    {
    DateDepthFlags depth = DateDepthFlags.Unset;
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.year", false) != 0)
      {
      depth |= DateDepthFlags.Year;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.year-month", false) != 0)
      {
      depth |= DateDepthFlags.YearMonth;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.year-month-day", false) != 0)
      {
      depth |= DateDepthFlags.YearMonthDay;
      }
    return depth;
    }

  private static DateRangeTypeFlags InitializeTypeFlags(PropertiesContext pc, XmlElement terminalElement)
    {
    DateRangeTypeFlags typeFlags = DateRangeTypeFlags.Unset;
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.before", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Before;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.to", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.To;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.estimated", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Estimated;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.about", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.About;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.circa", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Circa;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.say", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Say;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.calculated", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Calculated;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.interpreted", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.Interpreted;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.unmodified", false) != 0)
      {
      // The 'unmodified' setting maps to the Exact flag.
      typeFlags |= DateRangeTypeFlags.Exact;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.after", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.After;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.between-and", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.BetweenAnd;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.either-or", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.EitherOr;
      }
    if (pc.File.GetValueInt(terminalElement, "criteria-tag-date-restriction.from-to", false) != 0)
      {
      typeFlags |= DateRangeTypeFlags.FromTo;
      }
    return typeFlags;
    }

  #endregion // Initialization

  /// <summary>
  /// Builds the restriction from flags directly without reading a property file, so no item title
  /// is set here.
  /// </summary>
  public TermTagDateRestriction(DatePresence presence, DateDepthFlags depthFlags, DateRangeTypeFlags typeFlags)
    {
    _presence = presence;
    _depth = depthFlags;
    _typeFlags = typeFlags;
    }

  #region CriteriaTerm Methods

  public override bool Evaluate(Person person, Tag tag)
    {
    GenDateRange? date = GetDate(tag);
    return Evaluate(date);
    }

  #endregion // CriteriaTerm Methods

  /// <summary>
  /// Parses the text with DateComparer.GetDate and evaluates whatever range, or null, comes back,
  /// so unparsed text goes through the same rules.
  /// </summary>
  public bool Evaluate(string date)
    {
    GenDateRange? genDateRange = DateComparer.GetDate(date);
    return this.Evaluate(genDateRange);
    }

  public bool Evaluate(GenDateRange? date)
    {
    // A date counts as empty when it is null, non-regular with no text, or regular with an Unknown
    // range type; only the Empty presence flag decides these cases.
    if (date == null || !date.IsRegular && date.Text.IsNullOrEmpty() || (date.IsRegular && date.RangeType == GenDateRangeType.Unknown))
      {
      return EvaluateEmptyDate();
      }

    // A regular date needs the Regular presence flag before its depth and type are looked at.
    if (date.IsRegular && !_presence.HasFlag(DatePresence.Regular))
      {
      return false;
      }

    // A non-empty, non-regular date is text, and it passes on the Text flag alone, with no depth
    // or type check.
    if (!date.IsRegular)
      {
      return _presence.HasFlag(DatePresence.Text);
      }

    // Depth and range type each need at least one shared bit with the selected sets; one match in
    // each is enough.
    if ((GetDepthFlag(date) & _depth) == 0)
      {
      return false;
      }

    if ((GetTypeFlag(date.RangeType) & _typeFlags) == 0)
      {
      return false;
      }

    return true;
    }

  private bool EvaluateEmptyDate()
    {
    return _presence.HasFlag(DatePresence.Empty);
    }

  /// <summary>
  /// Maps the modified depth to a single bit, with anything finer than Day clamped to Day. Depth d
  /// becomes bit d, so DateDepthFlags bits must line up with DateDepth values; for example, a depth
  /// of 2 gives 1 &lt;&lt; 2 = 4.
  /// </summary>
  private static DateDepthFlags GetDepthFlag(GenDateRange date)
    {
    DateDepth depth = date.DepthModified;
    if (depth > DateDepth.Day)
      {
      depth = DateDepth.Day;
      }
    return (DateDepthFlags)(1 << (int)depth);
    }

  /// <summary>
  /// Range type r becomes bit r, so DateRangeTypeFlags bits must line up with GenDateRangeType
  /// values.
  /// </summary>
  private static DateRangeTypeFlags GetTypeFlag(GenDateRangeType rangeType)
    {
    return (DateRangeTypeFlags)(1 << (int)rangeType);
    }

  private static GenDateRange GetDate(Tag tag)
    {
    return tag.Date;
    }

  }
}
