using System.Text.RegularExpressions;

namespace CalnoVia.Html;

/// <summary>
/// Replaces email addresses in text; as with <see cref="ReplaceUrl"/>, HTML tags and existing
/// anchors are left alone.
/// </summary>
public static class EmailReplace
{
    // Group 1 matches an anchor element or any other tag, which are passed over.
    private static readonly Regex _emailRe = new(
        @"(<a\b[^>]*>.*?</a\s*>|<[^>]*>)|(?<mailbox>[A-Za-z0-9._%+-]+)@(?<host>[A-Za-z0-9-]+(?:\.[A-Za-z0-9-]+)+)",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>
    /// Turns each address into a mailto link, e.g. "x a@b.org" gives
    /// "x &lt;a href="mailto:a@b.org"&gt;a@b.org&lt;/a&gt;".
    /// </summary>
    public static string ReplaceEmails(string text)
    {
        return ReplaceEmails(text, MailToLink);
    }

    public static string ReplaceEmails(string text, EmailReplacer replacer)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        return _emailRe.Replace(text, m => m.Groups[1].Success
            ? m.Value
            : replacer(m.Groups["mailbox"].Value, m.Groups["host"].Value));
    }

    private static string MailToLink(string mailbox, string host)
    {
        string address = mailbox + "@" + host;
        return "<a " + HtmlUtility.GetHRefAttribute("mailto:" + address) + ">" + address + "</a>";
    }
}
