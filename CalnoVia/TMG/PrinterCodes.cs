/*
 * Converts stored text that holds bracketed printer codes into formatted output.
 * PrinterCodesParser parses the text, and Formatter then walks the result, calling handlers
 * registered on a TmgDispatcher and applying the punctuation handler. Text without '[' only has
 * its line breaks turned into [NL]. If parsing fails, a warning is logged and the input comes back
 * unchanged. Source names where the text came from, for use in those log messages.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using MethodBase = System.Reflection.MethodBase;

namespace CalnoVia.TMG;

public sealed class PrinterCodes : IPrinterCodes {
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

    private readonly IPunctuationHandler punctuationHandler;
    private readonly Formatter formatter;

    public PrinterCodes(IPunctuationHandler punctuationHandler) {
        Parser = new PrinterCodesParser();
        var dispatcher = new TmgDispatcher();
        // Handlers are registered before the dispatcher is stored, so it is complete whenever
        // Format is called.
        dispatcher.RegisterHandlers();
        Dispatcher = dispatcher;
        this.punctuationHandler = punctuationHandler;
        this.formatter = new Formatter(punctuationHandler) { RemoveLowBinary = false };
        Source = string.Empty;
    }

    public IParser Parser { get; private set; }

    public TmgDispatcher Dispatcher { get; private set; }

    public string Source { get; set; }

    public void SetParts(INamedParts namedParts) {
        // The named parts are handed to the dispatcher under the name "default".
        Dispatcher.SetParts("default", namedParts);
    }

    public bool UsePartHandler {
        get => Dispatcher.UsePartHandler;
        set => Dispatcher.UsePartHandler = value;
    }

    public string Replace(string text) {
        // Null and empty text are returned as they are.
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        if (text.IndexOf('[') == -1) {
            // Example: "a\r\nb" becomes "a[NL]b" without any parsing.
            return text.Replace("\r\n", "[NL]");
        }
        // A line break just before [CENTER:] or [LIND:] is dropped before parsing, with case
        // ignored.
        text = text.ReplaceIgnoreCase("\r\n[CENTER:]", "[CENTER:]");
        text = text.ReplaceIgnoreCase("\r\n[LIND:]", "[LIND:]");
        try {
            var result = Parser.ParseFormat(text);
            var sb = StringBuilderPool.Get();
            try {
                formatter.Format(Dispatcher, result, sb, punctuationHandler, false);
                return sb.ToString();
            }
            finally {
                StringBuilderPool.Return(sb);
            }
        }
        catch (UnbalancedException ex) {
            // The {2} slot holds " from " plus Source, added through Prefix.
            log.Warn("Unbalanced {0} characters in text{2}: '{1}'", ex.Message, ValueForLog(text), Source.Prefix(" from "));
        }
        catch (Exception ex) {
            log.Warn("Error '{0}' parsing text{2}: {1}", ex.Message, ValueForLog(text), Source.Prefix(" from "));
        }
        // Reached only after a caught exception, so the caller gets its original text back.
        return text;
    }

    private static string ValueForLog(string text) {
        // Short single-line text is logged as it is.
        if (text.Length < 64 && text.IndexOfAny(crlf) == -1) {
            return text;
        }
        if (text.Length >= 64) {
            // Example: a 100-character text is cut to its first 64 characters plus "...".
            text = text.Substring(0, 64) + "...";
        }
        if (text.IndexOfAny(crlf) != -1) {
            // CR and LF are shown as \r and \n so the log entry stays on one line.
            text = text.Replace("\r", "\\r");
            text = text.Replace("\n", "\\n");
        }
        return text;
    }

    private static readonly char[] crlf = ['\r', '\n'];
}
