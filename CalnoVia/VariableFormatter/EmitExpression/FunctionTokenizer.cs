/*
 * Splits an expression into tokens all at once with Tokenize, then hands them out through a cursor
 * that starts before the first token. GetNextToken and GetNextTokenNotNull advance the cursor.
 * NextTokenType peeks without moving it and gives None past the end, and Rewind returns it to the
 * start. TemplateCharacter and TemplateTransformer are read during tokenizing, so they must be set
 * before Tokenize is called.
 */
using System;
using System.Collections.Generic;
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter.EmitExpression;

public sealed class FunctionTokenizer
{
	readonly List<ParameterToken> _tokens;
	int _current;

	public FunctionTokenizer()
	{
		_tokens = [];
		_current = -1;

		TemplateCharacter = '\0';
	}

	public char TemplateCharacter { get; set; }
	public ICustomStringTransform? TemplateTransformer { get; set; }

	/// <summary>
	/// Appends to the existing list rather than replacing it, so a second call adds its tokens
	/// after the first call's tokens.
	/// </summary>
	public void Tokenize(string s)
	{
		var tp = new TextParser(s);
		while (!tp.EndOfText)
		{
			var token = GetNewToken(tp);
			if (token != null)
			{
				_tokens.Add(token);
			}
		}
	}

	public ParameterToken? GetNextToken()
	{
		if (_current + 1 >= _tokens.Count)
		{
			return null;
		}

		_current++;
		return _tokens[_current];
	}

	public ParameterToken GetNextTokenNotNull()
	{
		if (_current + 1 >= _tokens.Count)
		{
			throw new NullReferenceException("Unexpected null ParameterToken");
		}
		_current++;
		return _tokens[_current];
	}

	public ParameterTokenType NextTokenType
	{
		get
		{
			var nextIndex = _current + 1;

			if (nextIndex >= _tokens.Count)
			{
				return ParameterTokenType.None;
			}

			return _tokens[nextIndex].TokenType;
		}
	}

	public void Rewind()
	{
		_current = -1;
	}

	#region Helpers

	ParameterToken? GetNewToken(TextParser tp)
	{
		tp.MovePastWhitespace();
		if (tp.EndOfText)
		{
			return null;
		}

		var c = tp.Peek();
		// Checks run in this order, so a letter or a double quote is never taken as the template
		// character even if it is set to one.
		if (char.IsLetter(c))
		{
			return GetTokenIdentifier(tp);
		}
		if (c == '"')
		{
			return GetTokenString(tp, '"', ParameterTokenType.String);
		}
		if (c == TemplateCharacter)
		{
			return GetTokenString(tp, c, ParameterTokenType.VariableReference);
		}
		if (c == '(')
		{
			return GetTokenCharacter(tp, ParameterTokenType.ParenLeft);
		}
		if (c == ',')
		{
			return GetTokenCharacter(tp, ParameterTokenType.Comma);
		}
		if (c == ')')
		{
			return GetTokenCharacter(tp, ParameterTokenType.ParenRight);
		}
		// A sign starts an integer token even when no digits follow it.
		if (char.IsAsciiDigit(c) || c == '-' || c == '+')
		{
			return GetTokenInteger(tp);
		}

		throw new ParserException(GetErrorMessage(tp, $"unexpected character {c}"));
	}

	static string GetErrorMessage(TextParser tp, string message)
	{
		if (tp.Position < tp.Length)
		{
			return $"Error at {tp.Position} parsing function: {message}";
		}
		return $"Error parsing function: {message}";
	}

	static ParameterToken GetTokenIdentifier(TextParser tp)
	{
		int begin = tp.Position;
		while (!tp.EndOfText)
		{
			// Only letters are accepted, so abc1 becomes identifier abc followed by integer 1.
			if (!char.IsLetter(tp.Peek()))
			{
				break;
			}
			tp.MoveAhead();
		}
		return new ParameterToken(ParameterTokenType.Identifier, tp.Substring(begin, tp.Position - begin));
	}

	static ParameterToken GetTokenCharacter(TextParser tp, ParameterTokenType tokenType)
	{
		tp.MoveAhead();
		return new ParameterToken(tokenType, string.Empty);
	}

	static ParameterToken GetTokenInteger(TextParser tp)
	{
		var begin = tp.Position;
		// A minus sign stays in the text and a plus sign is dropped: -12 gives -12, and +7 gives
		// 7.
		if (tp.Peek() == '-')
		{
			tp.MoveAhead();
		}
		else if (tp.Peek() == '+')
		{
			tp.MoveAhead();
			begin = tp.Position;
		}
		while (!tp.EndOfText)
		{
			if (!char.IsAsciiDigit(tp.Peek()))
			{
				break;
			}
			tp.MoveAhead();
		}

		return new ParameterToken(ParameterTokenType.Integer, tp.Substring(begin, tp.Position - begin));
	}

	ParameterToken GetTokenString(TextParser tp, char quoter, ParameterTokenType tokenType)
	{
		var s = StringBuilderPool.Get();
		try
		{
			// Skips the opening quote. A backslash takes the next character literally, so the
			// input "a\"b" yields a"b. Text with no closing quote runs to the end without error.
			tp.MoveAhead();
			while (!tp.EndOfText)
			{
				char c = tp.Peek();
				tp.MoveAhead();
				if (c == quoter)
					break;
				if (c == '\\')
				{
					c = tp.Peek();
					tp.MoveAhead();
				}
				s.Append(c);
			}

			string str = s.ToString();
			// The transformer is applied only to variable references, after escapes are resolved.
			if (tokenType == ParameterTokenType.VariableReference && TemplateTransformer != null)
			{
				str = TemplateTransformer.Transform(str);
			}

			return new ParameterToken(tokenType, str);
		}
		finally
		{
			StringBuilderPool.Return(s);
		}
	}

	#endregion Helpers
}
