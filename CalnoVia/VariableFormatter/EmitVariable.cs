/*
 * Renders a variable reference by passing its text to the IVariableHandler the dispatcher
 * supplies, then tidies punctuation where the handler's output meets earlier text.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitVariable: {VariableText}")]
    public sealed class EmitVariable : Emitter
    {
        private IVariableHandler handler;
        private readonly string _text;

        public EmitVariable(string text) : base(TokenType.VariableReference)
        {
            _text = text;
        }

        public string VariableText { get { return _text; } }

        public override bool Emit(FormatterContext context)
        {
            // remember seam position before invoking the variable handler
            var seamStart = context.StringBuilder.Length;

            // (Lazy init after configuration)
            if (this.handler == null) this.handler = context.VariableDispatcher.GetItemHandler(context, this.VariableText).Handler;

            // The handler is cached per emitter, so its IncludePrefix is set again on every call
            // before emitting.
            this.handler.IncludePrefix = this.IncludePrefix;
            var retVal = this.handler.Emit(context, this.VariableText);
            // Seam adjustment runs only when the handler appended something; the result is the
            // handler's own success value.
            if (seamStart < context.StringBuilder.Length) 
                context.StringBuilder.AdjustSeamPunctuation(seamStart, context.PunctuationHandler);
            return retVal;
        }

        public override string ToString() { return "[" + this.VariableText + "]"; }
    }
}
