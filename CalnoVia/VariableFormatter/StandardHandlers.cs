/*
 * Registers each standard formatting code with the handler type that serves it. Several codes
 * share one type, and the shown handlers tell them apart by reading context.CurrentCode. The shown
 * handler types all take a FormatterContext and a parameter string in their constructors.
 */
namespace CalnoVia.VariableFormatter;

public static class StandardHandlers
{
	public static void Register(IVariableDispatcher dispatcher)
	{
		// Register standard handlers
		dispatcher.RegisterHandler("+", typeof(PriorTextEmptyHandler));
		// Both + and - go to one type, which checks whether the code ends with a minus.
		dispatcher.RegisterHandler("-", typeof(PriorTextEmptyHandler));
		// ? runs the handler named in its parameters, rewinds the output and keeps only the true
		// or false result.
		dispatcher.RegisterHandler("?", typeof(TestValueHandler));
		dispatcher.RegisterHandler("FENCE", typeof(FenceCharacterHandler));
		dispatcher.RegisterHandler("HIDB", typeof(HiddenTextStartHandler));
		dispatcher.RegisterHandler("HIDE", typeof(HiddenTextEndHandler));
		dispatcher.RegisterHandler("IF", typeof(IfHandler));
		dispatcher.RegisterHandler("LIT", typeof(LiteralHandler));
		dispatcher.RegisterHandler("NOP", typeof(NoOperationHandler));
		dispatcher.RegisterHandler("STOP", typeof(ConditionalPeriodHandler));
		// One type serves both codes; its result is true only when the code is true, compared
		// ignoring case.
		dispatcher.RegisterHandler("TRUE", typeof(TrueFalseHandler));
		dispatcher.RegisterHandler("FALSE", typeof(TrueFalseHandler));
		// Each formatting tag and its slash-prefixed closing form map to the same type.
		dispatcher.RegisterHandler("BOLD", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/BOLD", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("CENTER", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/CENTER", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("EM", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/EM", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("INDENT", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/INDENT", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("ITAL", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/ITAL", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("SCAPS", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/SCAPS", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("STRONG", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/STRONG", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("SUB", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/SUB", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("SUP", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/SUP", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("UND", typeof(HtmlPairHandler));
		dispatcher.RegisterHandler("/UND", typeof(HtmlPairHandler));
	}
}
