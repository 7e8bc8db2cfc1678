/*
 * Supplies the date format, plus separate format information for the first and the second date.
 */
namespace CalnoVia.Genealogy;

public interface IDateFormatterContext
{
    GenDateFormat GenDateFormat { get; }

    IGenDateFormatInformation Date1FormatInformation { get; }

    IGenDateFormatInformation Date2FormatInformation { get; }
}
