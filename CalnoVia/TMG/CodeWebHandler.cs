/*
 * Renders a web code as an HTML anchor built once in the constructor and appended on every Emit.
 */
using System.Diagnostics;
using System.Net;
using CalnoVia.Text;
using CalnoVia.VariableFormatter;
using VF = CalnoVia.VariableFormatter;

namespace CalnoVia.TMG
{
    internal sealed class CodeWebHandler : VF.IVariableHandler
    {
        private readonly string value;

        public CodeWebHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;

            (string url, string link, _) = parameters.SplitAt(';', '\\');

            // Empty link text falls back to the URL itself.
            if (string.IsNullOrEmpty(link))
            {
                link = url;
            }

            // URL and text are HTML-encoded separately for the attribute and the body.
            string href = WebUtility.HtmlEncode(url);
            string text = WebUtility.HtmlEncode(link);

            this.value = url.Contains("//")
                ? $"<a href=\"{href}\">{text}</a>"
                : $"<a href=\"http://{href}\">{text}</a>";
        }

        public bool IncludePrefix { [DebuggerStepThrough] get; set; }

        public VF.IVariableHandler Handler { get; }

        public bool Emit(FormatterContext context, string parameters)
        {
            _ = context.StringBuilder.Append(this.value);

            return true;
        }
    }
}
