/*
 * Closes a conditional expression written ">". Emitting it lowers Depth by one to undo the
 * matching start's raise, and ChangeDepth applies the same step when depth is tracked without
 * emitting.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitConditionalExprEnd: >")]
    public sealed class EmitConditionalExprEnd : Emitter
    {
        public EmitConditionalExprEnd() : base(TokenType.ConditionalExprEnd) { }

        public override bool Emit(FormatterContext context)
        {
            context.Depth--;
            return true;
        }

        public override int ChangeDepth(int depth)
        {
            return --depth;
        }

        public override string ToString() { return ">"; }
    }
}
