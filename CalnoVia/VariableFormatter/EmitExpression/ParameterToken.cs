/*
 * Immutable pair of token kind and text produced by FunctionTokenizer; parenthesis and comma
 * tokens carry empty text.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter.EmitExpression;

public sealed class ParameterToken
{
	public ParameterToken(ParameterTokenType tokenType, string text)
	{
		_tokenType = tokenType;
		_text = text;
	}

	public ParameterTokenType TokenType => _tokenType;

	public string Text => _text;

	[DebuggerStepThrough]
	public override string ToString()
	{
		return $"{_tokenType}{_text.Wrap(", \"", "\"")}";
	}

	readonly ParameterTokenType _tokenType;
	readonly string _text;
}
