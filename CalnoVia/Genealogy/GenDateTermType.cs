namespace CalnoVia.Genealogy;

/// <summary>
/// Term types of the date terms; equal to the GedDateTerm.kType constants, as TermType is a short.
/// </summary>
public static class GenDateTermType
{
    public const short DateType1 = GedDateTerm.kTypeDate1Keyword;
    public const short DateType2 = GedDateTerm.kTypeDate2Keyword;
    public const short DateRangeSeparator = GedDateTerm.kTypeDate2Keyword;
    public const short Day = GedDateTerm.kTypeDay;
    public const short Month = GedDateTerm.kTypeMonth;
    public const short Year = GedDateTerm.kTypeYear;
    public const short YearOldStyle = GedDateTerm.kTypeYearOldStyle;
}
