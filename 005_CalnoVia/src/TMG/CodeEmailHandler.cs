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

            if (string.IsNullOrEmpty(link))
            {
                link = url;
            }

            if (url.StartsWithIgnoreCase("mailto:"))
            {
                url = url[7..];
            }

            string href = WebUtility.HtmlEncode(link);
            string text = WebUtility.HtmlEncode(url);

            this.value = link.StartsWithIgnoreCase("mailto:")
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
