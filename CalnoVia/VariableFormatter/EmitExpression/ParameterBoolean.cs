/*
 * Boolean parameter value; text reads as false only when it is exactly "0", so "false" or an empty
 * string read as true.
 */
using System;

namespace CalnoVia.VariableFormatter.EmitExpression;

public class ParameterBoolean : IParameter
{
	readonly bool _value;

	public ParameterBoolean(string text)
	{
		_value = text != "0";
	}

	public ParameterBoolean(bool value)
	{
		_value = value;
	}

	public string GetValue()
	{
		return Convert.ToString(_value);
	}

	public int GetValueAsInteger()
	{
		return _value ? 1 : 0;
	}

	public bool GetValueAsBoolean()
	{
		return _value;
	}

	public override string ToString()
	{
		return _value.ToString();
	}
}
