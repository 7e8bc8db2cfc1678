/*
 * Chooses between a period and the fence character \0 exactly as the plain conditional-period
 * handler does, for output that contains HTML markup. When looking for the last visible character
 * it ignores everything inside angle-bracket tags.
 */
using CalnoVia.Text;
using System;
using System.Text;

namespace CalnoVia.VariableFormatter
{
    public sealed class ConditionalPeriodHandlerHtml : IVariableHandler
    {
        private const string kEndingPunctuation = ".?!";
        private const string kClausePunctuation = ",:;";
        private const string kPeriod = ".";

        private bool _includePrefix;
        private readonly EndOfSentence endOfSentence;

        public ConditionalPeriodHandlerHtml(FormatterContext context, string parameters)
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
            // Empty output appends nothing and succeeds.
            if (sb.Length == 0) return true;

            var last = GetLastVisibleCharacter(sb);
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
        /// Walks backward with a flag that is set on '&gt;' and cleared on '&lt;', so characters
        /// between a tag's brackets, and the brackets themselves, are never returned. Example:
        /// "Done!&lt;/b&gt;" skips '&gt;', 'b', '/' and '&lt;' and returns '!'. A '&gt;' with no
        /// '&lt;' to its left hides everything before it, and \0 is returned.
        /// </summary>
        private static char GetLastVisibleCharacter(StringBuilder sb)
        {
            var inHtml = false;
            var i = sb.Length;
            while (i > 0)
            {
                var ch = sb[--i];
                switch (ch)
                {
                    case '>': inHtml = true; continue;
                    case '<': inHtml = false; continue;
                    default: break;
                }
                if (inHtml) continue; // in HTML tag

                // Outside tags, spaces and control characters are skipped as in the plain version.
                if (ch <= ' ') continue; // skip control chars and space
                return ch;
            }
            return '\0';
        }
    }
}
