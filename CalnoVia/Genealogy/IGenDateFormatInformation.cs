/*
 * Strings for formatting dates: month names, month abbreviations, modifiers and modifier
 * abbreviations, each as three arrays (as given, lowercase and uppercase). It also holds the BCE
 * era text and the birth, marriage and death labels with their abbreviations.
 */
namespace CalnoVia.Genealogy;

public interface IGenDateFormatInformation
{
    public string[] Months { get; }

    public string[] MonthsLowercase { get; }

    public string[] MonthsUppercase { get; }

    public string[] MonthAbbreviations { get; }

    public string[] MonthAbbreviationsLowercase { get; }

    public string[] MonthAbbreviationsUppercase { get; }

    public string[] Modifiers { get; }

    public string[] ModifiersLowercase { get; }

    public string[] ModifiersUppercase { get; }

    public string[] ModifierAbbreviations { get; }

    public string[] ModifierAbbreviationsLowercase { get; }

    public string[] ModifierAbbreviationsUppercase { get; }

    string BCE { get; }

    string BirthLabel { get; }

    string BirthLabelAbbreviation { get; }

    string MarriageLabel { get; }

    string MarriageLabelAbbreviation { get; }

    string DeathLabel { get; }

    string DeathLabelAbbreviation { get; }
}
