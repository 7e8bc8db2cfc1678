/*
 * Expands bracketed variables in source text by parsing it into emitters and running them through
 * a Formatter with a variable dispatcher and a punctuation handler picked by culture. The three
 * public Format overloads skip parsing when the text holds no '[' and otherwise share FormatInt. A
 * Dispatcher set on the handler replaces the one each call passes in, and Depth is copied to the
 * formatter before every pass. On any failure a warning is logged and the raw text is appended
 * instead.
 */
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CalnoVia.TMG
{
    public sealed class TextHandlerForSources : ITextHandler
    {
        private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);
        /// <summary>
        /// Line-break characters that ValueForLog looks for.
        /// </summary>
        private static readonly char[] crlf = ['\r', '\n'];

        private readonly Parser parser;
        private readonly Formatter formatter;
        private readonly IPunctuationHandler punctuationHandler;
        /// <summary>
        /// When not null, used instead of the dispatcher argument of every Format call.
        /// </summary>
        private IVariableDispatcher? _dispatcher;
        /// <summary>
        /// Copied into the shared formatter at the start of each FormatInt call.
        /// </summary>
        private int depth;

        public TextHandlerForSources(string sentenceCultureCode)
        {
            parser = new Parser();
            formatter = new Formatter();
            // Punctuation rules are fixed once per handler from the sentence culture code.
            punctuationHandler = PunctuationHandlerFactory.GetHandler(sentenceCultureCode);
        }

        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        public IVariableDispatcher? Dispatcher { get { return _dispatcher; } set { _dispatcher = value; } }

        public string Format(IVariableDispatcher dispatcher, string text)
        {
            // Text with no '[' has no variables, so it is returned as is, null included.
            if (string.IsNullOrEmpty(text) || text.IndexOf('[') == -1)
                return text;
            // Pooled builder sized with headroom; the result is copied out by ToString before the
            // finally returns it to the pool.
            var sb = StringBuilderPool.Get(text.Length + 256);
            try
            {
                FormatInt(sb, dispatcher, text);
                return sb.ToString();
            }
            finally
            {
                StringBuilderPool.Return(sb);
            }
        }

        public void Format(StringBuilder sb, IVariableDispatcher dispatcher, string text)
        {
            // Null or empty text appends nothing.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (text.IndexOf('[') == -1)
            {
                sb.Append(text);
                return;
            }
            FormatInt(sb, dispatcher, text);
        }

        public void Format(IVariableDispatcher dispatcher, StringBuilder sink, StringBuilder text)
        {
            if (text.Length == 0)
                return;
            if (text.IndexOf('[') == -1)
            {
                sink.Append(text);
                return;
            }
            var sbAssignedValue = StringBuilderPool.Get(text.Length + 256);
            try
            {
                // The parser takes a string, so the builder is converted before formatting into a
                // pooled scratch buffer.
                FormatInt(sbAssignedValue, dispatcher, text.ToString());
                sink.Append(sbAssignedValue);
            }
            finally
            {
                StringBuilderPool.Return(sbAssignedValue);
            }
        }

        private void FormatInt(StringBuilder sb, IVariableDispatcher? dispatcher, string text)
        {
            // The property wins; if both are null, null reaches the formatter.
            if (Dispatcher != null)
                dispatcher = Dispatcher;
            string message, context;
            try
            {
                var emitters = parser.ParseFormat(text);
                formatter.Depth = Depth;
                formatter.Format(dispatcher!, emitters, sb, punctuationHandler);
                return;
            }
            catch (UnbalancedException ex)
            {
                message = "Unbalanced " + ex.Message + " characters in text";
            }
            catch (Exception ex)
            {
                message = "Error " + ex.Message + " parsing text";
            }
            // Fallback: log with the person tag context, then append the unparsed text with each
            // [NL] turned into an HTML line break.
            context = TextHandlerUtility.GetPersonTagContext(dispatcher);
            log.Warn($"{message}{context}: '{ValueForLog(text)}'");
            text = text.Replace("[NL]", "<br/>");
            sb.Append(text);
        }

        /// <summary>
        /// Does nothing with the application object.
        /// </summary>
        public void Initialize(object applicationObject)
        {
        }

        /// <summary>
        /// Keeps log lines short and single-line: a 100-character text becomes its first 64
        /// characters plus "...", and CR or LF become the two-character escapes \r and \n.
        /// </summary>
        private static string ValueForLog(string text)
        {
            if (text.Length < 64 && text.IndexOfAny(crlf) == -1)
                return text;
            if (text.Length >= 64)
                text = text[..64] + "...";
            if (text.IndexOfAny(crlf) != -1)
            {
                text = text.Replace("\r", "\\r");
                text = text.Replace("\n", "\\n");
            }
            return text;
        }
    }
}
