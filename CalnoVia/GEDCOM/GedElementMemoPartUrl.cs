/*
 * Memo part that HTML-encodes its value and wraps it in an anchor when the raw text is an http,
 * https, ftp or mailto address, or a relative reference without a colon.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementMemoPartUrl {Tag,nq} {val,nq}")]
public class GedElementMemoPartUrl : GedElementMemoPart
{
    #region Methods (2) 

    // Protected Methods (1) 

    protected override string AdjustValue(string value)
    {
        string
            text = WebUtility.HtmlEncode(value);
        // Linkability is judged on the raw value, while the encoded text is used both as the href
        // and as the visible link text.
        return IsLinkable(value) ? $"<a href=\"{text}\">{text}</a>" : text;
    }

    // Private Methods (1) 

    private static bool IsLinkable(string value)
    {
        if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out Uri? uri))
        {
            return false;
        }
        if (!uri.IsAbsoluteUri)
        {
            // A relative reference is linked only when it holds no colon at all.
            return value.IndexOf(':') < 0;
        }
        return uri.Scheme == Uri.UriSchemeHttp
            || uri.Scheme == Uri.UriSchemeHttps
            || uri.Scheme == Uri.UriSchemeFtp
            || uri.Scheme == Uri.UriSchemeMailto;
    }

    #endregion Methods 
}
