/*
 * Renders a switch whose alternatives, separated by alternate markers, follow it in the shared
 * queue. On the first Emit it asks the dispatcher for an ISwitchHandler and caches it. Expression
 * switches render the first alternative as a test and pick what to output from its result, while
 * variable switches let the handler pick an alternative by index. Each path pops through to the
 * block's end so the caller resumes after the whole switch.
 */
using CalnoVia.Utility;
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitSwitchStart: <{SwitchOperatorAndVariable}")]
    public sealed class EmitSwitchStart : Emitter
    {
        public EmitSwitchStart(SwitchToken swt) : base(TokenType.SwitchStart)
        {
            this.SwitchType = swt.SwitchType;
            this.SwitchOperator = swt.SwitchOperator;
            this.SwitchVariable = swt.SwitchVariable;
            this.Alternatives = swt.Alternatives;
        }

        public SwitchType SwitchType { get; private set; }
        public string SwitchOperator { get; private set; }
        public string SwitchVariable { get; private set; }
        public int Alternatives { get; private set; }
        public ISwitchHandler SwitchHandler { get; private set; }
        private string SwitchOperatorAndVariable
        {
            get
            {
                return (string.IsNullOrEmpty(this.SwitchVariable)) ? this.SwitchOperator :
                    this.SwitchOperator + " " + this.SwitchVariable;
            }
        }

        public override int ChangeDepth(int depth)
        {
            return ++depth;
        }

        public override bool Emit(FormatterContext parentContext)
        {
            var retVal = true;
            if (this.SwitchHandler == null)
            {
                this.SwitchHandler = parentContext.VariableDispatcher.GetSwitchHandler(parentContext, this);
                // A dispatcher that returns no handler stops formatting with
                // InitializationException.
                if (this.SwitchHandler == null) throw new InitializationException($"SwitchHandler");
            }
            if (this.SwitchType == SwitchType.ExpressionTrueFalse)
            {
                retVal = SwitchOnExpression(parentContext);
            }
            else if (this.SwitchType == SwitchType.ExpressionTrue)
            {
                // Short-circuit TrueFalse SwitchOnExpression but treat this variable as "true"
                SwitchOnExpression(parentContext);
                retVal = true;
            }
            else
            {
                retVal = SwitchWithVariable(parentContext);
            }
            return retVal;
        }

        private bool SwitchOnExpression(FormatterContext context)
        {
            context.Depth++;
            var item = context.Queue.Pop(); // Inner EmitOuterBlock
            var emitted = true;
            var rewind = new OutputRewind(context.StringBuilder);

            // The first alternative is the test: if any of its items emitted, its output is
            // rewound and the second alternative is rendered for real. For A|B|C, A emitting gives
            // B, and A emitting nothing gives C, or nothing when there are only two alternatives.
            if (RenderExpression(context, ref item))
            {
                rewind.Rewind();
                emitted = RenderExpression(context, ref item);
            }
            else
            {
                rewind.Rewind();
                if (Alternatives > 2)
                {
                    // jump to the third expression
                    for (var i = 0; i < 2; i++)
                    {
                        // Steps over the end of the first alternative and then the whole second
                        // one, popping past each alternate marker so item lands on the third
                        // alternative's first item.
                        item = PopToEndOfExpression(context, item);
                        if (item.IsAlternate) item = context.Queue.Pop();
                    }
                    if (!item.IsEndOfExpression)
                    {
                        emitted = RenderExpression(context, ref item);
                    }
                    else
                    {
                        emitted = false;
                    }
                }
                else
                {
                    emitted = false;
                }
            }

            // Unless already on the block end or an end item, the rest of the switch is popped off
            // the queue unrendered.
            if (!item.IsEndOfBlock && !item.IsEnd)
            {
                _ = PopToEndOfBlock(context, item);
            }
            return emitted;
        }

        private bool SwitchWithVariable(FormatterContext context)
        {
            context.Depth++;
            var item = context.Queue.Pop(); // Inner EmitOuterBlock
            var emit = true;
            // choice is a zero-based alternative index; -1 means no alternative applies, and the
            // whole block is skipped with a false result.
            var choice = this.SwitchHandler.ChooseAlternative(context);

            if (choice == -1)
            {
                _ = PopToEndOfBlock(context, item);
                return false;
            }

            // Each step skips one alternative and its trailing marker; choice 2 skips two and
            // lands on the third.
            while (choice > 0)
            {
                item = PopToEndOfExpression(context, item);
                if (item.IsAlternate) item = context.Queue.Pop();
                choice--;
            }

            var pass = 0;
            // A leading alternate marker takes pass 0 itself, so lowering pass first lets the
            // first real item receive IncludePrefix.
            if (item is EmitConditionalAlternate) pass--;
            // Rendering stops at the first failing item or at the expression end, and the result
            // is that last item's Emit value.
            while (emit && !item.IsEndOfExpression)
            {
                item.IncludePrefix = item.IsVariable && pass == 0;
                emit = item.Emit(context);
                pass++;
                item = context.Queue.Pop();
            }

            _ = PopToEndOfBlock(context, item);
            return emit;
        }

        /// <summary>
        /// Emits items up to the expression end and returns true if any of them succeeded. A
        /// failing nested conditional does not stop rendering, but any other failing item does. On
        /// return, item sits on the expression's ending item.
        /// </summary>
        private bool RenderExpression(FormatterContext context, ref IEmitter item)
        {
            var result = false;
            var emit = true;
            var pass = 0;

            if (item is EmitConditionalAlternate) pass--;
            while (emit)
            {
                item.IncludePrefix = item.IsVariable && pass == 0;
                emit = item.Emit(context);
                pass++;
                if (emit)
                {
                    result = emit;
                }
                else if (item is EmitConditionalExprStart)
                {
                    emit = true; // ignore
                }
                item = context.Queue.Pop();
                if (item.IsEndOfExpression) break;
            }
            item = PopToEndOfExpression(context, item);
            return result;
        }

        public override string ToString() { return "<" + this.SwitchOperatorAndVariable; }
    }
}
