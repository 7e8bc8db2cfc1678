/*
 * Handles the + and - codes. The - code matches when the enclosing level has written nothing since
 * it began, + when it has written something, and at depth 0 the result is false.
 */
namespace CalnoVia.VariableFormatter;

public class PriorTextEmptyHandler : IVariableHandler
{
	readonly bool _isMinus;
	readonly string _text;

	public PriorTextEmptyHandler(FormatterContext context, string parameters)
	{
		Handler = this;
		_isMinus = context.CurrentCode.EndsWith('-');
		_text = parameters;
	}

	public bool Emit(FormatterContext context, string parameters)
	{
		if (context.Depth <= 0)
			return false;
		var priorTextIsEmpty = context.StartPositionByDepth(context.Depth - 1) == context.StringBuilder.Length;
		// With text, the text is appended on a match and true is returned either way; without
		// text, the match itself is the result.
		if (_text.Length > 0)
		{
			if (_isMinus == priorTextIsEmpty)
			{
				context.StringBuilder.Append(_text);
			}
			return true;
		}
		return _isMinus == priorTextIsEmpty;
	}

	public bool IncludePrefix { get; set; }

	public IVariableHandler Handler { get; }
}
