using System.Collections.Generic;
using CalnoVia.Text;
using CalnoVia.VariableFormatter;

namespace CalnoVia.RootsMagic
{
	/// <summary>
	/// Parses the RootsMagic conditional switches.
	///
	/// %, !, # and @ are privacy switches.
	/// ? is a value switch.
	///
	/// The switch character may be followed by a variable name closed by the
	/// same switch character, and then by the alternative text.
	/// </summary>
	public sealed class RootsMagicSwitchParser : ISwitchParser
	{
		public string SwitchOperator { get; private set; } = string.Empty;

		public string SwitchVariable { get; private set; } = string.Empty;

		public SwitchType SwitchType { get; private set; }

		public string AlternativeText { get; private set; } = string.Empty;

		public bool Parse(List<Token> tokens, int index, string token)
		{
			TextParser tp = new TextParser(token);
			tp.Reset(token);
			// The first character picks the switch type; any other character means the token is
			// not a switch and nothing is changed.
			char ch = tp.Peek();
			SwitchType = GetSwitchType(ch);
			if (SwitchType == SwitchType.None) return false;

			SwitchOperator = "RM" + ch;

			tp.MoveAhead();
			// A second copy of the switch character closes the variable name, e.g. "%NAME%text"
			// gives variable "NAME" and alternative "text".
			tp.MoveTo(ch);

			if (!tp.EndOfText)
			{
				SwitchVariable = tp.Substring(1, tp.Position - 1);
				if (tp.Remaining > 1)
				{
					AlternativeText = tp.Substring(tp.Position + 1);
				}
				else
				{
					AlternativeText = string.Empty;
				}
			}
			else
			{
				// With no closing character there is no variable and everything after the switch
				// character is alternative text.
				SwitchVariable = string.Empty;
				AlternativeText = tp.Substring(1);
			}

			return true;
		}

		private static SwitchType GetSwitchType(char c)
		{
			// Valid switch type?
			switch (c)
			{
				case '%':
				case '!':
				case '#':
				case '@':
					return SwitchType.Private;
				case '?':
					return SwitchType.Value;
				default:
					return SwitchType.None;
			}
		}
	}
}
