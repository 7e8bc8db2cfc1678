/*
 * Integer parameter value parsed from token text; text that is not a valid Int32, such as a lone
 * "-" or an overflowing number, gives 0.
 */
using System;

namespace CalnoVia.VariableFormatter.EmitExpression;

public class ParameterInteger : IParameter
{
	readonly int _value;

	public ParameterInteger(string text)
	{
		if (!Int32.TryParse(text, out _value))
		{
			_value = 0;
		}
	}

	public ParameterInteger(int value)
	{
		_value = value;
	}

	public string GetValue()
	{
		return Convert.ToString(_value);
	}

	public int GetValueAsInteger()
	{
		return _value;
	}

	public override string ToString()
	{
		return _value.ToString();
	}
}
