/*
 * Serves TRUE and FALSE: the result is fixed at construction, true only when the code equals true
 * ignoring case, and Emit writes nothing.
 */
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter;

public sealed class TrueFalseHandler : IVariableHandler
{
	readonly bool _result;

	public TrueFalseHandler(FormatterContext context, string parameters)
	{
		Handler = this;
		_result = context.CurrentCode.EqualsIgnoreCase("true");
	}

	public bool Emit(FormatterContext context, string parameters)
	{
		return _result;
	}

	/// <summary>
	/// Always false; assignments are ignored.
	/// </summary>
	public bool IncludePrefix
	{
		get { return false; }
		set { }
	}

	public IVariableHandler Handler { get; }
}
