/*
 * Appends fixed template text to the output and always succeeds.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitText: {Text}")]
    public sealed class EmitText : Emitter
    {
        private readonly string _text;

        public EmitText(string text) : base(TokenType.Text)
        {
            _text = text;
        }

        public string Text { get { return _text; } }

        public override bool Emit(FormatterContext context)
        {
            // The length before appending marks the seam, so AdjustSeamPunctuation can tidy
            // punctuation where the new text meets the existing output.
            var seamStart = context.StringBuilder.Length;
            context.StringBuilder.Append(this.Text);
            context.StringBuilder.AdjustSeamPunctuation(seamStart, context.PunctuationHandler);
            return true;
        }

        public override string ToString() { return "\"" + this.Text + "\""; }
    }
}
