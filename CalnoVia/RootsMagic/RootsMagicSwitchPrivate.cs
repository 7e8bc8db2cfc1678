using CalnoVia.VariableFormatter;

namespace CalnoVia.RootsMagic
{
	/// <summary>
	/// Handles the RootsMagic privacy switch
	/// </summary>
	public sealed class RootsMagicSwitchPrivate : ISwitchHandler
	{
		private const int kAltSkip = -1;
		private const int kAltPrivate = 1;
		private const int kAltNotPrivate = 2;

		public RootsMagicSwitchPrivate(IVariableDispatcher variableDispatcher, FormatterContext context, EmitSwitchStart emitter)
		{
			_alternatives = emitter.Alternatives;
		}


		public int ChooseAlternative(FormatterContext context)
		{
			// Simple ! switch with no else?
			if (_alternatives < 2)
			{
				return kAltSkip;
			}

			// Always use the first alternative
			return kAltPrivate;
		}

		private readonly int _alternatives;
	}
}
