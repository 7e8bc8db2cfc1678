/*
 * Renders an email code as an HTML mailto anchor. The markup is built once in the constructor and
 * appended unchanged on every Emit.
 */
using System.Diagnostics;
using System.Net;
using CalnoVia.Text;
using CalnoVia.VariableFormatter;
using VF = CalnoVia.VariableFormatter;

namespace CalnoVia.TMG
{
    internal sealed class CodeEMailHandler : VF.IVariableHandler
    {
        private readonly string value;

        public CodeEMailHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;

            (string url, string link, _) = parameters.SplitAt(';', '\\');

            if (url.StartsWithIgnoreCase("mailto:"))
            {
                // Drops the seven-character "mailto:" prefix so it is not doubled below.
                url = url[7..];
            }

            // Empty link text falls back to the address itself.
            if (string.IsNullOrEmpty(link))
            {
                link = url;
            }

            // Address and text are HTML-encoded separately for the attribute and the body.
            string href = WebUtility.HtmlEncode(url);
            string text = WebUtility.HtmlEncode(link);

            // Since one prefix was stripped, this branch is taken only when the input repeated it,
            // as in "mailto:mailto:a@b".
            this.value = url.StartsWithIgnoreCase("mailto:")
                ? $"<a href=\"{href}\">{text}</a>"
                : $"<a href=\"mailto:{href}\">{text}</a>";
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
