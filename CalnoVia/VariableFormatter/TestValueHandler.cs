/*
 * Runs another handler only to learn its result: any output it writes is rewound, so nothing
 * reaches the text.
 */
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter;

public sealed class TestValueHandler : IVariableHandler
{
	private readonly IVariableHandler childHandler;

	public TestValueHandler(FormatterContext context, string parameters)
	{
		// With no parameters, or when no handler matches, Handler points to the dispatcher instead
		// of to this object.
		if (parameters.IsNullOrEmpty())
		{
			Handler = context.VariableDispatcher;
		}
		else
		{
			Handler = this;
			CodeAndParameters codeAndParameters = new(parameters);
			// The parameters are split into code and parameters, then rejoined as code:parameters
			// to look up the child handler.
			childHandler = context.VariableDispatcher.GetItemHandler(context, $"{codeAndParameters.Code}:{codeAndParameters.Parameters}");
			if (childHandler == null)
			{
				Handler = context.VariableDispatcher;
			}
		}
	}

	public bool Emit(FormatterContext context, string parameters)
	{
		OutputRewind rewind = new(context.StringBuilder);

		bool emitted = childHandler.Emit(context, parameters);

		rewind.Rewind();

		return emitted;
	}

	public bool IncludePrefix
	{
		get { return childHandler.IncludePrefix; }
		set { childHandler.IncludePrefix = value; }
	}

	public IVariableHandler Handler { get; }
}
