/*
 * Ends an outer block: EmitOuterBlock keeps emitting until an item flagged IsEnd like this one has
 * run, and emitting it lowers Depth to undo the block's raise.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitEnd")]
    public sealed class EmitEnd : Emitter
    {
        public EmitEnd() : base(TokenType.End) { }

        public override bool Emit(FormatterContext context)
        {
            context.Depth--;
            return true;
        }

        public override int ChangeDepth(int depth)
        {
            return --depth;
        }

        public override string ToString() { return string.Empty; }
    }
}
