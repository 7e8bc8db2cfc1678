/*
 * Basic formatter token with a public, mutable kind and text. The parameterless form is Ignore
 * with empty text, and the one-string form is a Text token.
 */
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter;

[DebuggerDisplay("Token: {Text} ({TokenType})")]
public class Token
{
	public TokenType TokenType;
	public string Text;

	public Token() : this(TokenType.Ignore)
	{
	}

	public Token(TokenType tokenType)
	{
		TokenType = tokenType;
		Text = string.Empty;
	}

	public Token(string text) : this(TokenType.Text, text)
	{
	}

	public Token(TokenType tokenType, string text)
	{
		TokenType = tokenType;
		Text = text;
	}

	/// <summary>
	/// Gives the kind, plus the text in single quotes when there is any, as in Text 'abc'.
	/// </summary>
	public override string ToString()
	{
		StringBuilder s = StringBuilderPool.Get();
		try
		{
			s.Append(TokenType.ToString());
			if (!Text.IsNullOrEmpty())
			{
				s.Append(" '").Append(Text).Append('\'');
			}

			return s.ToString();
		}
		finally
		{
			StringBuilderPool.Return(s);
		}
	}
}
