/*
 * Renders a conditional expression and reports whether it produced output: it raises Depth, then
 * pops items from the shared queue and emits them itself until an end-of-block item. A failing
 * variable abandons the current alternative and rewinds its output. An alternate marker either
 * ends the conditional when the branch so far succeeded or starts the next branch from a clean
 * slate.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitConditionalExprStart: <")]
    public sealed class EmitConditionalExprStart : Emitter
    {
        public EmitConditionalExprStart() : base(TokenType.ConditionalExprStart) { }

        public override int ChangeDepth(int depth)
        {
            return ++depth;
        }

        public override bool Emit(FormatterContext context)
        {
            context.Depth++;
            var prefixed = 0;
            var conditionals = 0;
            var pass = 0;
            var emit = false;
            var result = false;
            IEmitter item;
            var rewind = new OutputRewind(context.StringBuilder);
            while (true)
            {
                item = context.Queue.Pop();
                // Only a variable popped first in a branch, while pass is 0, gets IncludePrefix.
                item.IncludePrefix = item.IsVariable && pass == 0;
                var passed = item.Emit(context);
                pass++;
                if (item.IsVariable)
                {
                    result = passed;
                    if (!passed)
                    {
                        // A failed variable rewinds this branch and skips the queue to the end of
                        // the expression, stopping the loop when that end is also the block's end.
                        rewind.Rewind();
                        prefixed = 0;
                        pass = 0;
                        item = PopToEndOfExpression(context, item);
                        if (!item.IsEndOfBlock) continue;
                        break;
                    }
                    prefixed++;
                    continue;
                }
                if (item.IsAlternate)
                {
                    if (result) // skip over the else block
                    {
                        PopToEndOfBlock(context, item);
                        break;
                    }
                    rewind.Rewind();
                    prefixed = 0;
                    conditionals = 0;
                    pass = 0;
                    continue;
                }
                if (item.IsConditional)
                {
                    conditionals++;
                    if (passed) emit = true;
                    continue;
                }
                if (item.IsEndOfBlock) break;
                result = passed;
            }
            // With no successful variable but nested conditionals seen, success is whether any
            // nested conditional succeeded; a failed result rewinds everything written since the
            // start.
            if (prefixed == 0 && conditionals > 0) result = emit;
            if (!result) rewind.Rewind();
            return result;
        }

        public override string ToString() { return "<"; }
    }
}
