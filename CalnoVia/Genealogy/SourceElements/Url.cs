/*
 * Wraps a source's URL value in an HTML anchor when the WRAP parameter is given. Any other
 * parameter is rejected and adds no transform. The link text is HTML-encoded, and the href keeps
 * relative values or the http, https, ftp, mailto and file schemes.
 */
using System;
using System.Net;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.SourceElements
{
    class Url : ITransformedSourceElement
    {
        public Url(StringTransforms transforms)
        {
        }

        public bool AddParameter(StringTransforms transforms, string parameter)
        {
            bool result = true;
            if (parameter == "WRAP")
            {
                transforms.Add(WrapAnchorHtml);
            }
            else
            {
                result = false;
            }
            return result;
        }

        private string WrapAnchorHtml(string s)
        {
            return "<a href=\"" + GetEncodedHref(s) + "\">" + WebUtility.HtmlEncode(s) + "</a>";
        }

        /// <summary>
        /// Whitespace and control characters are dropped only for the scheme test. A colon before
        /// any '/', '?' or '#' marks a scheme, which must be one of the listed ones or the href is
        /// empty, so "news:x" gives "". "a/b:c" counts as relative and comes back HTML-encoded.
        /// </summary>
        private static string GetEncodedHref(string url)
        {
            var compact = new StringBuilder(url.Length);
            foreach (char c in url)
            {
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                {
                    compact.Append(c);
                }
            }
            string value = compact.ToString();
            int colon = value.IndexOf(':');
            int delimiter = value.IndexOfAny(new[] { '/', '?', '#' });
            if (colon >= 0 && (delimiter == -1 || colon < delimiter))
            {
                if (!Uri.TryCreate(value, UriKind.Absolute, out Uri uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps &&
                     uri.Scheme != Uri.UriSchemeFtp && uri.Scheme != Uri.UriSchemeMailto &&
                     uri.Scheme != Uri.UriSchemeFile))
                {
                    return string.Empty;
                }
            }
            return WebUtility.HtmlEncode(url);
        }

    }
}
