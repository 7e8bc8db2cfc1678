/*
 * Holds a variable reference name as tokenized, after any template transform, and returns it
 * unchanged.
 */
namespace CalnoVia.VariableFormatter.EmitExpression;

public class ParameterVariable : IParameter
{
	readonly string _value;

	public ParameterVariable(string text)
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
