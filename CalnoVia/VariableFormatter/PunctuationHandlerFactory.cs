/*
 * Returns a new English handler for any culture code; the code is not read.
 */
namespace CalnoVia.VariableFormatter;

public static class PunctuationHandlerFactory
{
	public static IPunctuationHandler GetHandler(string cultureCode)
	{
		return new PunctuationHandlerEnglish();
	}
}
