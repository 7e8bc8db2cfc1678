/*
 * Token that marks the start of a switch, copying the parser's type, operator and variable when it
 * is constructed.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter;

[DebuggerDisplay("SwitchToken: {SwitchOperator}{Text} ({TokenType}) ({Alternatives})")]
public sealed class SwitchToken : Token
{
	public SwitchType SwitchType;
	public string SwitchOperator;
	public int Alternatives;

	public SwitchToken(ISwitchParser switchVariableParser)
	{
		TokenType = TokenType.SwitchStart;
		SwitchType = switchVariableParser.SwitchType;
		SwitchOperator = switchVariableParser.SwitchOperator;
		Text = switchVariableParser.SwitchVariable;
	}

	public override string ToString()
	{
		var s = StringBuilderPool.Get();
		try
		{
			s.Append(TokenType.ToString()).Append(' ').Append(SwitchType.ToString());
			s.Append(' ').Append(SwitchOperator);
			if (!String.IsNullOrEmpty(Text))
			{
				s.Append(Text);
			}
			// With the SwitchParser shown here, the operator and text are empty, so a new token
			// reads SwitchStart None  (0), with two spaces before the count.
			s.Append($" ({Alternatives})");
			return s.ToString();
		}
		finally
		{
			StringBuilderPool.Return(s);
		}
	}

	public string SwitchVariable => Text;
}
