/*
 * Literal string parameter, returned unchanged by both GetValue and ToString.
 */
namespace CalnoVia.VariableFormatter.EmitExpression;

public class ParameterString : IParameter
{
	readonly string _value;

	public ParameterString(string text)
	{
		_value = text;
	}

	public string GetValue()
	{
		return _value;
	}

	public override string ToString()
	{
		return _value;
	}
}
