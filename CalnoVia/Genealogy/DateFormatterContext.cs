/*
 * Carries a date format together with separate format information for the first and the second
 * date.
 */
namespace CalnoVia.Genealogy
{
	public class DateFormatterContext(GenDateFormat genDateFormat, IGenDateFormatInformation dtf1, IGenDateFormatInformation dtf2) : IDateFormatterContext
	{
		public GenDateFormat GenDateFormat { get; } = genDateFormat;

		public IGenDateFormatInformation Date1FormatInformation { get; } = dtf1;
		public IGenDateFormatInformation Date2FormatInformation { get; } = dtf2;
	}
}
