/*
 * Appends a closing period to the output unless it already ends in sentence-ending punctuation. It
 * does this as an IVariableHandler whose Emit runs for a variable reference. Emit finds the last
 * character above a space and passes EndOfSentence a period, or the fence character \0 when that
 * character is already ending punctuation.
 */
using CalnoVia.Text;
using System;
using System.Text;

namespace CalnoVia.VariableFormatter
{
    public sealed class ConditionalPeriodHandler : IVariableHandler
    {
        private const string kEndingPunctuation = ".?!";
        private const string kClausePunctuation = ",:;";
        private const string kPeriod = ".";

        private bool _includePrefix;
        private readonly EndOfSentence endOfSentence;

        public ConditionalPeriodHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;
            this.endOfSentence = new EndOfSentence(kClausePunctuation, kEndingPunctuation);
        }

        #region IEmitter implementation

        public IVariableHandler Handler { get; }

        public bool IncludePrefix
        {
            get { return this._includePrefix; }
            set { this._includePrefix = value; }
        }

        public bool Emit(FormatterContext context, string parameters)
        {
            var sb = context.StringBuilder;
            // Empty output gets nothing appended and still counts as success, so an enclosing
            // conditional keeps going.
            if (sb.Length == 0) return true;

            var last = GetLastVisibleCharacter(sb);
            // Example: output "Hello " gives 'o', which is not ending punctuation, so a period is
            // passed; "Done! " gives '!', so only \0 is passed.
            if (endOfSentence.EndingPunctuation.IndexOf(last) == -1)
            {
                endOfSentence.AddEndingText(sb, kPeriod);
            }
            else
            {
                endOfSentence.AddEndingText(sb, "\0");
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Scans backward from the end, skipping spaces and every character below a space, and
        /// returns \0 when all characters are skipped.
        /// </summary>
        private static char GetLastVisibleCharacter(StringBuilder sb)
        {
            var i = sb.Length;
            while (i > 0)
            {
                var ch = sb[--i];
                if (ch <= ' ') continue; // skip control chars and space
                return ch;
            }
            return '\0';
        }
    }
}
