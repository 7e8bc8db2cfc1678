/*
 * Recursive-descent parser that turns tokens of the form name(arg, ...) into an expression built
 * by the injected factory. Each argument is a string, an integer, a variable reference, a bare
 * identifier or a nested call. Nested calls recurse through GetEmitFunction, so inner calls are
 * built before outer ones. For f("x", 3, g(a)) the factory first receives g with a string a, then
 * f with three parameters, the last being g's result.
 */
using System;
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter.EmitExpression;

public sealed class FunctionParser
{
	const string kInvalidOrUnsupportedparameterList = "Invalid or unsupported parameter list";
	readonly IEmitExpressionFactory _factory;

	public FunctionParser(IEmitExpressionFactory emitFunctionFactory)
	{
		_factory = emitFunctionFactory;
	}

	public IParameter Parse(FunctionTokenizer tokens)
	{
		// Parsing stops after the matching closing parenthesis; any tokens after it are left
		// unread.
		var token = tokens.GetNextToken() ?? throw new ParserException("Unexpected null token");
		if (token.TokenType == ParameterTokenType.Identifier)
		{
			return GetEmitFunction(tokens, token);
		}
		throw new ParserException($"Unexpected initial token {token}");
	}

	IParameter GetEmitFunction(FunctionTokenizer tokens, ParameterToken token)
	{
		if (tokens.GetNextTokenNotNull().TokenType != ParameterTokenType.ParenLeft)
		{
			throw new ParserException($"Expected \"(\" before {token} parameters");
		}

		var parameters = GetParameters(tokens);
		var closeToken = tokens.GetNextToken();
		if (closeToken == null || closeToken.TokenType != ParameterTokenType.ParenRight)
		{
			throw new ParserException($"Expected \")\" after {token} parameters");
		}

		return _factory.GetEmitExpression(token.Text, parameters);
	}

	List<IParameter> GetParameters(FunctionTokenizer tokens)
	{
		List<IParameter> parameters = new();

		// Peeks only: an empty list is returned with the ) still pending, and GetEmitFunction then
		// consumes it.
		if (tokens.NextTokenType == ParameterTokenType.ParenRight)
		{
			return parameters;
		}
		for (; ; )
		{
			IParameter parameter1 = GetParameter(tokens);
			parameters.Add(parameter1);
			if (tokens.NextTokenType != ParameterTokenType.Comma)
			{
				break;
			}
			// Consumes the comma. A trailing comma, as in f(a,), then reaches GetParameter with )
			// next and throws.
			tokens.GetNextToken();
		}

		if (tokens.NextTokenType == ParameterTokenType.ParenRight)
		{
			return parameters;
		}
		throw new ParserException(kInvalidOrUnsupportedparameterList);
	}

	IParameter GetParameter(FunctionTokenizer tokens)
	{
		IParameter parameter;
		switch (tokens.NextTokenType)
		{
			case ParameterTokenType.String:
				parameter = new ParameterString(tokens.GetNextToken().Text);
				break;
			case ParameterTokenType.Identifier:
				parameter = GetParameterFromIdentifier(tokens);
				break;
			case ParameterTokenType.Integer:
				parameter = new ParameterInteger(tokens.GetNextToken().Text);
				break;
			case ParameterTokenType.VariableReference:
				parameter = new ParameterVariable(tokens.GetNextToken().Text);
				break;
			default:
				throw new ParserException(kInvalidOrUnsupportedparameterList);
		}
		return parameter;
	}

	IParameter GetParameterFromIdentifier(FunctionTokenizer tokens)
	{
		var token = tokens.GetNextToken();
		// An identifier followed by ( is a nested call; followed by a comma or ) it becomes a
		// plain string parameter.
		switch (tokens.NextTokenType)
		{
			case ParameterTokenType.ParenLeft:
				return GetEmitFunction(tokens, token);
			case ParameterTokenType.Comma:
			case ParameterTokenType.ParenRight:
				return new ParameterString(token.Text);
			default:
				throw new ParserException(kInvalidOrUnsupportedparameterList);
		}
	}
}
