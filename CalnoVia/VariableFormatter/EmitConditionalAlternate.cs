/*
 * Marks the "|" separator between alternatives of a conditional; emitting it writes nothing and
 * succeeds, and callers recognise it through IsAlternate to switch branches.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitConditionalAlternate: |")]
    public sealed class EmitConditionalAlternate : Emitter
    {
        public EmitConditionalAlternate() : base(TokenType.ConditionalAltMarker) { }

        public override bool Emit(FormatterContext context) { return true; }

        public override string ToString() { return "|"; }
    }
}
