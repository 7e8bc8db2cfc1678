/*
 * Describes how an input variable maps to output text, along with an option-map variable, input
 * options and a person-variable flag. Only InputOptions can change after construction.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter;

[DebuggerDisplay("VariableMapInfo ({InputVariable} => {OutputText}, P:{IsPersonVariable})")]
public sealed class VariableMapInfo
{
	/// <summary>
	/// Uses the input variable as the option-map variable too. new VariableMapInfo("name", "Name")
	/// gives InputVariable and OptionMapVariable both name, OutputText Name, empty InputOptions and
	/// IsPersonVariable false.
	/// </summary>
	public VariableMapInfo(string inputVariable, string outputText, bool isPersonVariable = false)
		: this(inputVariable, inputVariable, outputText, string.Empty, isPersonVariable)
	{
	}

	public VariableMapInfo(string inputVariable, string optionMapVariable, string outputText, bool isPersonVariable = false)
		: this(inputVariable, optionMapVariable, outputText, string.Empty, isPersonVariable)
	{
	}

	public VariableMapInfo(string inputVariable, string optionMapVariable, string outputText, string inputOptions, bool isPersonVariable = false)
	{
		InputVariable = inputVariable;
		OptionMapVariable = optionMapVariable;
		OutputText = outputText;
		InputOptions = inputOptions;
		IsPersonVariable = isPersonVariable;
	}

	public bool IsPersonVariable { get; private set; }

	public string InputVariable { get; private set; }

	public string InputOptions { get; set; }

	public string OptionMapVariable { get; private set; }

	public string OutputText { get; private set; }
}
