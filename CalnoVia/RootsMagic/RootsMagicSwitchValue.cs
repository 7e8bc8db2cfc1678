/*
 * Validates a value switch when it is constructed: it needs two or three alternatives, and any
 * other count throws ParserException. ChooseAlternative returns the skip value -1 for every
 * context.
 */
using CalnoVia.VariableFormatter;

namespace CalnoVia.RootsMagic
{
	public sealed class RootsMagicSwitchValue : ISwitchHandler
	{
		private const int kAltSkip = -1;

		private readonly int _alternatives;

		public RootsMagicSwitchValue(IVariableDispatcher variableDispatcher, FormatterContext context, EmitSwitchStart emitter)
		{
			_alternatives = emitter.Alternatives;
			if (_alternatives < 2 || _alternatives > 3)
			{
				throw new ParserException("Invalid number of alternatives for value switch");
			}
		}

		public int ChooseAlternative(FormatterContext context)
		{
			return RootsMagicSwitchValue.kAltSkip;
		}
	}
}
