/*
 * Minimal switch parser: Parse ignores the token list and index, resets SwitchType to None and
 * keeps the raw switch text as AlternativeText. The operator and variable are always empty.
 */
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter;

public sealed class SwitchParser : ISwitchParser
{
	public SwitchType SwitchType { get; private set; }

	public bool Parse(List<Token> tokens, int index, string switchToken)
	{
		SwitchType = SwitchType.None;
		AlternativeText = switchToken;

		return  false;   // Do not remove tokens
	}

	public string SwitchOperator => string.Empty;

	public string SwitchVariable => string.Empty;

	public string AlternativeText { get; private set; } = string.Empty;
}
