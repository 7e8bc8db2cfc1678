/*
 * Classifies token kinds: the four value-carrying kinds are atomic, and every other kind,
 * including parentheses, comma and None, counts as an operator.
 */
namespace CalnoVia.VariableFormatter.EmitExpression;

public static class ParameterTokenTypeExtensions
{
	public static bool IsAtomic(this ParameterTokenType type)
	{
		return type == ParameterTokenType.Identifier || type == ParameterTokenType.Integer || type == ParameterTokenType.String || type == ParameterTokenType.VariableReference;
	}

	public static bool IsOperator(this ParameterTokenType type)
	{
		return !IsAtomic(type);
	}
}
