/*
 * Renders a block by raising Depth and emitting queued items in order until one flagged IsEnd has
 * run; individual item results are ignored.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitOuterBlock")]
    public sealed class EmitOuterBlock : Emitter
    {
        public EmitOuterBlock() : base(TokenType.Start) { }

        public override bool Emit(FormatterContext context)
        {
            context.Depth++;
            IEmitter item;
            do
            {
                item = context.Queue.Pop();
                item.Emit(context);
            } while (!item.IsEnd);
            // Success means the output grew past StartPosition, which is read after the end item
            // ran, so if that item lowered Depth it is the enclosing level's start.
            return context.StringBuilder.Length > context.StartPosition;
        }

        public override int ChangeDepth(int depth)
        {
            return ++depth;
        }

        public override string ToString() { return string.Empty; }
    }
}
