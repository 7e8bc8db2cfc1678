/*
 * Defines the vocabulary of words and symbols that can appear in a GEDCOM-style date value, and
 * how each recognised word changes the date being built. GedDateTerms is a case-insensitive lookup
 * table filled once with every built-in term. GedDateTerm subclasses each apply their effect
 * through AdjustDate. A Number term must first be replaced through RespondToContext, using its
 * neighbour, because its own AdjustDate always throws.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

[DebuggerDisplay("GedDateTerms {dateTerms.Count.ToString()}")]
public sealed class GedDateTerms
{
    /// <summary>
    /// Keys are compared with OrdinalIgnoreCase, so "jan", "Jan" and "JAN" all find the same entry.
    /// </summary>
    private readonly Dictionary<string, GedDateTerm> dateTerms =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Abbreviated and full spellings are registered as separate keys sharing one name and value,
    /// for example both JAN and JANUARY give month 1.
    /// </summary>
    public GedDateTerms()
    {
        // Year modifiers
        Add(new GedDateTermYearModifier("AD", false));
        Add(new GedDateTermYearModifier("A.D", false));
        Add(new GedDateTermYearModifier("BC", true));
        Add(new GedDateTermYearModifier("B.C", true));
        Add(new GedDateTermYearModifier("BCE", true));
        Add(new GedDateTermYearModifier("B.C.E", true));
        Add(new GedDateTermYearModifier("CE", false));
        Add(new GedDateTermYearModifier("C.E", false));
        // Calendars
        Add(new GedDateTermCalendar("@#DGREGORIAN@", "Gregorian", true));
        Add(new GedDateTermCalendar("@#DJULIAN@", "Julian", false));
        Add(new GedDateTermCalendar("@#DHEBREW@", "Hebrew", false));
        Add(new GedDateTermCalendar("@#DFRENCH R@", "French", false));
        Add(new GedDateTermCalendar("@#DROMAN@", "Roman", false));
        Add(new GedDateTermCalendar("@#DUNKNOWN@", "Unknown", false));
        // English months
        Add(new GedDateTermEnglishMonth("JAN", "January", 1));
        Add(new GedDateTermEnglishMonth("JANUARY", "January", 1));
        Add(new GedDateTermEnglishMonth("FEB", "February", 2));
        Add(new GedDateTermEnglishMonth("FEBRUARY", "February", 2));
        Add(new GedDateTermEnglishMonth("MAR", "March", 3));
        Add(new GedDateTermEnglishMonth("MARCH", "March", 3));
        Add(new GedDateTermEnglishMonth("APR", "April", 4));
        Add(new GedDateTermEnglishMonth("APRIL", "April", 4));
        Add(new GedDateTermEnglishMonth("MAY", "May", 5));
        Add(new GedDateTermEnglishMonth("JUN", "June", 6));
        Add(new GedDateTermEnglishMonth("JUNE", "June", 6));
        Add(new GedDateTermEnglishMonth("JUL", "July", 7));
        Add(new GedDateTermEnglishMonth("JULY", "July", 7));
        Add(new GedDateTermEnglishMonth("AUG", "August", 8));
        Add(new GedDateTermEnglishMonth("AUGUST", "August", 8));
        Add(new GedDateTermEnglishMonth("SEP", "September", 9));
        Add(new GedDateTermEnglishMonth("SEPT", "September", 9));
        Add(new GedDateTermEnglishMonth("SEPTEMBER", "September", 9));
        Add(new GedDateTermEnglishMonth("OCT", "October", 10));
        Add(new GedDateTermEnglishMonth("OCTOBER", "October", 10));
        Add(new GedDateTermEnglishMonth("NOV", "November", 11));
        Add(new GedDateTermEnglishMonth("NOVEMBER", "November", 11));
        Add(new GedDateTermEnglishMonth("DEC", "December", 12));
        Add(new GedDateTermEnglishMonth("DECEMBER", "December", 12));
        // Hebrew months
        Add(new GedDateTermHebrewMonth("TSH", "Tishri"));
        Add(new GedDateTermHebrewMonth("CSH", "Cheshvan"));
        Add(new GedDateTermHebrewMonth("KSL", "Kislev"));
        Add(new GedDateTermHebrewMonth("TVT", "Tevet"));
        Add(new GedDateTermHebrewMonth("SHV", "Shevat"));
        Add(new GedDateTermHebrewMonth("ADR", "Adar"));
        Add(new GedDateTermHebrewMonth("ADS", "Adar Sheni"));
        Add(new GedDateTermHebrewMonth("NSN", "Nisan"));
        Add(new GedDateTermHebrewMonth("IYR", "Iyar"));
        Add(new GedDateTermHebrewMonth("SVN", "Sivan"));
        Add(new GedDateTermHebrewMonth("TMZ", "Tammuz"));
        Add(new GedDateTermHebrewMonth("AAV", "Av"));
        Add(new GedDateTermHebrewMonth("ELL", "Elul"));
        // French months
        Add(new GedDateTermFrenchMonth("VEND", "VENDEMIAIRE"));
        Add(new GedDateTermFrenchMonth("BRUM", "BRUMAIRE"));
        Add(new GedDateTermFrenchMonth("FRIM", "FRIMAIRE"));
        Add(new GedDateTermFrenchMonth("NIVO", "NIVOSE"));
        Add(new GedDateTermFrenchMonth("PLUV", "PLUVIOSE"));
        Add(new GedDateTermFrenchMonth("VENT", "VENTOSE"));
        Add(new GedDateTermFrenchMonth("GERM", "GERMINAL"));
        Add(new GedDateTermFrenchMonth("FLOR", "FLOREAL"));
        Add(new GedDateTermFrenchMonth("PRAI", "PRAIRIAL"));
        Add(new GedDateTermFrenchMonth("MESS", "MESSIDOR"));
        Add(new GedDateTermFrenchMonth("THER", "THERMIDOR"));
        Add(new GedDateTermFrenchMonth("FRUC", "FRUCTIDOR"));
        Add(new GedDateTermFrenchMonth("COMP", "JOUR_COMPLEMENTAIRS"));
        // GEDCOM Date Approximation
        Add(new GedDateTermDate1Type("<", "Before", GenDateRangeType.Before));
        Add(new GedDateTermDate1Type("BEF", "Before", GenDateRangeType.Before));
        Add(new GedDateTermDate1Type("BEFORE", "Before", GenDateRangeType.Before));
        Add(new GedDateTermDate1Type("EST", "Estimated",
            GenDateRangeType.Estimated));
        Add(new GedDateTermDate1Type("~", "About", GenDateRangeType.About));
        Add(new GedDateTermDate1Type("ABT", "About", GenDateRangeType.About));
        Add(new GedDateTermDate1Type("ABOUT", "About", GenDateRangeType.About));
        Add(new GedDateTermDate1Type("CA", "Circa", GenDateRangeType.Circa));
        Add(new GedDateTermDate1Type("CIR", "Circa", GenDateRangeType.Circa));
        Add(new GedDateTermDate1Type("CIRCA", "Circa", GenDateRangeType.Circa));
        Add(new GedDateTermDate1Type("INT", "Interpreted",
            GenDateRangeType.Interpreted));
        Add(new GedDateTermDate1Type("CAL", "Calculated",
            GenDateRangeType.Calculated));
        Add(new GedDateTermDate1Type("SAY", "Say", GenDateRangeType.Say));
        Add(new GedDateTermDate1Type(">", "After", GenDateRangeType.After));
        Add(new GedDateTermDate1Type("AFT", "After", GenDateRangeType.After));
        Add(new GedDateTermDate1Type("AFTER", "After", GenDateRangeType.After));
        Add(new GedDateTermDate1Type("BET", "Between/And",
            GenDateRangeType.BetweenAnd));
        Add(new GedDateTermDate1Type("BETWEEN", "Between/And",
            GenDateRangeType.BetweenAnd));
        Add(new GedDateTermDate1Type("EITHER", "Either/Or",
            GenDateRangeType.EitherOr));
        Add(new GedDateTermDate1Type("FROM", "From/To", GenDateRangeType.FromTo));
        // Second keywords of a range; the hyphen and the en dash are accepted as alternatives to
        // AND.
        Add(new GedDateTermDate2Type("AND", "Between/And",
            GenDateRangeType.BetweenAnd));
        Add(new GedDateTermDate2Type("-", "Between/And",
            GenDateRangeType.BetweenAnd));
        Add(new GedDateTermDate2Type("–", "Between/And",
            GenDateRangeType.BetweenAnd));
        Add(new GedDateTermDate2Type("OR", "Either/Or",
            GenDateRangeType.EitherOr));
        Add(new GedDateTermDate2Type("TO", "From/To", GenDateRangeType.FromTo));
        // Tokens that are recognised and skipped, so punctuation such as "12 JAN, 1900" does not
        // stop parsing.
        Add(new GedDateTermIgnore("WFT"));
        Add(new GedDateTermIgnore(","));
        Add(new GedDateTermIgnore("."));
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if a term already exists under any letter case, so a
    /// caller cannot register a second entry that reuses a built-in term.
    /// </summary>
    public void Add(GedDateTerm dateTerm)
    {
        dateTerms.Add(dateTerm.Term, dateTerm);
    }

    /// <summary>
    /// Returns null rather than throwing for an unrecognised word, leaving the caller to decide how
    /// to treat it.
    /// </summary>
    public GedDateTerm? Find(string term) =>
        dateTerms.TryGetValue(term, out var t) ? t : null;
}

[DebuggerDisplay("{DebuggerDisplayValue()}")]
public abstract class GedDateTerm
{
    /// <summary>
    /// Kinds of term a token can hold; a short is stored in TermType. RespondToContext compares the
    /// next token against kTypeMonth.
    /// </summary>
    public const short kTypeNotSet = 0;
    public const short kTypeCalendar = 1;
    public const short kTypeDate1Keyword = 2;
    public const short kTypeDate2Keyword = 3;
    public const short kTypeNumber = 4;
    public const short kTypeDay = 5;
    public const short kTypeMonth = 6;
    public const short kTypeYear = 7;
    public const short kTypeYearModifier = 8;
    public const short kTypeYearOldStyle = 9;
    public const short kTypeText = 10;
    public const short kTypeTextPhrase = 11;
    public const short kTypeIgnore = 12;

    /// <summary>
    /// Defaults suit a term with no special meaning: Name repeats the term, Number is 0, Ignore is
    /// false, and no range type is set. Subclass constructors overwrite what they need.
    /// </summary>
    public GedDateTerm(string term)
    {
        TermType = kTypeNotSet;
        Term = term;
        Name = term;
        Number = 0;
        Ignore = false;
        RangeType = GenDateRangeType.Unassigned;
    }

    public short TermType { get; set; }

    public string Term { get; set; }

    public string Name { get; set; }

    public short Number { get; set; }

    public bool Ignore { get; set; }

    public GenDateRangeType RangeType { get; set; }

    /// <summary>
    /// Applies this term's effect to the date and range being built from the token. Implementations
    /// may mutate either object or throw to reject the value.
    /// </summary>
    public abstract void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token);

    public virtual void RespondToContext(GenDateToken[] tokens, int start,
        int end, int index)
    {
        // default is to do nothing, derived class can override
    }

    /// <summary>
    /// The range type is only appended when it is not the enum's zero value, keeping keyword-free
    /// terms short in the debugger.
    /// </summary>
    public string DebuggerDisplayValue() =>
        $"{Term},Type={TermType} {GetType().Name}" +
        $"{(RangeType != 0 ? $", RangeType={RangeType}" : "")}";
}

public sealed class GedDateTermCalendar : GedDateTerm
{
    public GedDateTermCalendar(string term, string name, bool isGregorian)
        : base(term)
    {
        TermType = kTypeCalendar;
        Name = name;
        // Ignore doubles as the supported flag here: a true value makes AdjustDate a no-op.
        Ignore = isGregorian;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
        // Any non-Gregorian calendar aborts parsing. The term is copied into the exception's Data
        // under "Calendar" so callers can report which calendar was seen.
        if (!Ignore)
        {
            throw new GenDateCalendarException("Unsupported Calendar '" + Term + "'")
            {
                Data = { ["Calendar"] = Term }
            };
        }
    }
}

public sealed class GedDateTermIgnore : GedDateTerm
{
    public GedDateTermIgnore(string term)
        : base(term)
    {
        TermType = kTypeIgnore;
        Name = term;
        Ignore = true;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
    }
}

public sealed class GedDateTermYearModifier : GedDateTerm
{
    public GedDateTermYearModifier(string term, bool isBCE)
        : base(term)
    {
        TermType = kTypeYearModifier;
        // AD is the default so we set it ignore true
        Ignore = !isBCE;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
        if (!Ignore)
        {
            // Only ever sets IsBCE to true and never clears it, so one BC token anywhere marks the
            // date.
            gedDate.IsBCE = true;
        }
    }
}

public sealed class GedDateTermText : GedDateTerm
{
    public GedDateTermText()
        : base("Text")
    {
        TermType = kTypeText;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
        // Free text means the range cannot be treated as a regular structured date.
        gedDateRange.IsRegular = false;
    }
}

public sealed class GedDateTermTextPhrase : GedDateTerm
{
    public GedDateTermTextPhrase()
        : base("Text")
    {
        TermType = kTypeTextPhrase;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
        // Strip parentheses
        if (token.Value.Length > 2 && token.Value.IsQuoted('(', ')'))
        {
            gedDateRange.Text =
                token.Value[1..(token.Value.Length - 1)];
        }
        else
        {
            gedDateRange.Text = token.Value;
        }
        // When text phrase is first token is non-standard
        if (token.Index == 0)
        {
            gedDateRange.IsRegular = false;
        }
    }
}

public sealed class GedDateTermNumber : GedDateTerm
{
    public GedDateTermNumber()
        : base("Number")
    {
        TermType = kTypeNumber;
    }

    public override void AdjustDate(GenDateRange gedDateRange, GenDate gedDate,
        GenDateToken token)
    {
        // A bare number cannot be placed until RespondToContext has swapped it for a day or year
        // term. Reaching here means that step was skipped.
        throw new GenDateParseException("Ambiguous number '" + token.Value +
            "' in date value");
    }

    // Before a month a number is a day; otherwise it is a year
    public override void RespondToContext(GenDateToken[] tokens, int start,
        int end, int index)
    {
        // Here end is the index of the last token, inclusive, so index + 1 is only read when a
        // following token exists.
        if (index < end)
        {
            // For "12 JAN 1900", 12 is followed by JAN, so it becomes a day. 1900 has no next
            // token and falls through to become a year.
            if (tokens[index + 1].DateTerm.TermType == kTypeMonth)
            {
                tokens[index].DateTerm = GenDate.genDateTermDay;
                return;
            }
        }
        // A number before anything other than a month, or at the end, is taken as a year; "1900
        // ABT" would also yield a year.
        tokens[index].DateTerm = GenDate.genDateTermYear;
    }
}
