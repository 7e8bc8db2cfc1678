/*
 * Finds http, https, ftp and ftps URLs in text and either rewrites each one in place through a
 * caller-supplied UrlReplacer or reports where the first one lies. Every scanner walks the text
 * one character at a time and stops only at h, H, f or F, where GetProtocol checks
 * case-insensitively for a scheme prefix. The character just before the URL decides how its end is
 * found: a quote, bracket, parenthesis, left guillemet or '<' selects FindEndOfDelimitedUrl,
 * anything else selects FindEndOfUrl. Most helpers exist twice, over a StringBuilder and over a
 * ReadOnlySpan<char>, with the same logic. Only the StringBuilder rewriting path skips HTML tags
 * and anchor elements.
 */
using System;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Html;

public static class ReplaceUrl
{
    /// <summary>
    /// Copies the text into a StringBuilder and rewrites it there; when nothing was replaced the
    /// original string instance is returned rather than a new copy.
    /// </summary>
    public static string ReplaceUrls(this string text, UrlReplacer replacer)
    {
        var sb = new StringBuilder(text);
        if (ReplaceUrls(sb, replacer) == 0)
            return text;
        else
            return sb.ToString();
    }

    /// <summary>
    /// Scheme found at a candidate position; None means the characters there do not start a URL.
    /// </summary>
    private enum UrlProtocol
    {
        None,
        Http,
        Https,
        Ftp,
        Ftps
    }

    private const char kLeftPointingDoubleAngle = '\u00AB';
    private const char kRightPointingDoubleAngle = '\u00BB';
    /// <summary>
    /// Returned by GetUrlDelimiter when the preceding character is not an opening delimiter, which
    /// selects the undelimited end search.
    /// </summary>
    private const char kNoDelimiter = '\0';
    
    /// <summary>
    /// Returns the number of URLs replaced; the builder grows or shrinks as replacements are
    /// inserted, and the loop reads sb.Length on every pass so it follows the current content.
    /// </summary>
    public static int ReplaceUrls(this StringBuilder sb, UrlReplacer replacer)
    {
        // Changes all URLs in the StringBuilder's string using the provided replacer function.

        int replacedCount = 0;
        int i = 0;
        while (i < sb.Length)
        {
            switch (sb[i])
            {
                case '<': // just in case a URL is part of HTML an attribute, pass over it
                    // A backslash before '<' makes it literal text, so only that character is
                    // passed; otherwise SkipPastHtml returns the index past the tag's '>', or past
                    // the closing </a> of an anchor, so attribute values and link text are not
                    // rewritten.
                    if (i > 0 && sb[i - 1] == '\\') // ignore escaped HTML
                        i++;
                    else // not escaped, assume HTML
                        i = SkipPastHtml(sb, i + 1); // continue after the tag
                    break;

                case 'H':
                case 'h':
                case 'f':
                case 'F':
                    var (protocol, urlLength) = GetProtocol(sb, i);
                    if (protocol != UrlProtocol.None)
                    {
                        int endOfUrl;
                        char delimiter = GetUrlDelimiter(sb, i);
                        if (delimiter == kNoDelimiter)
                            endOfUrl = FindEndOfUrl(sb, i);
                        else
                            endOfUrl = FindEndOfDelimitedUrl(sb, i, delimiter);

                        // endOfUrl is inclusive, hence the +1.
                        string url = sb.ToString(i, endOfUrl - i + 1);
                        if (url.Length > urlLength) // smallest URL has http:// followed by one character
                        {
                            // The replacement goes in at the same index the URL was removed from,
                            // so everything after it shifts by the length difference.
                            sb.Remove(i, url.Length);
                            // Call the provided function.
                            string replacementUrl = replacer(url);
                            sb.Insert(i, replacementUrl);
                            replacedCount++;

                            // Keep parsing.
                            i += replacementUrl.Length; // if we insert "\n\n" we don't want to parse those as the beginning of a URL
                        }
                        else // Guess it wasn't such a big url after all. Move along.
                            i += url.Length;
                    }
                    else
                        i++; // It was just the letter "h", "f", "F", or "H". Move along.
                    break;

                default:
                    i++; // look at the next character
                    break;
            }
        }

        return replacedCount;
    }

    public static (int, int) GetUrlIndexAndLength(this ReadOnlySpan<char> s)
    {
        int i = 0;
        while (i < s.Length)
        {
            switch (s[i])
            {
                case 'H':
                case 'h':
                case 'f':
                case 'F':
                    var (protocol, urlLength) = GetProtocol(s, i);
                    if (protocol != UrlProtocol.None)
                    {
                        int endOfUrl;
                        char delimiter = GetUrlDelimiter(s, i);
                        if (delimiter == kNoDelimiter)
                            endOfUrl = FindEndOfUrl(s, i);
                        else
                            endOfUrl = FindEndOfDelimitedUrl(s, i, delimiter);

                        int length = endOfUrl - i + 1;
    
                        if (length > urlLength) // smallest URL has http:// followed by one character
                        {
                            return (i, length);
                        }
                        i += urlLength; // if we found a URL don't continue parsing it
                    }
                    else
                        i++;
                    break;
                default:
                    i++;
                    break;
            }
        }
        return (-1, 0);
    }

    /// <summary>
    /// Same search as GetUrlIndexAndLength, but returns the URL as a slice of the input, or an
    /// empty span; the slice shares the input's memory.
    /// </summary>
    public static ReadOnlySpan<char> GetUrl(this ReadOnlySpan<char> s)
    {
        int i = 0;
        while (i < s.Length)
        {
            switch (s[i])
            {
                case 'H':
                case 'h':
                case 'f':
                case 'F':
                    var (protocol, urlLength) = GetProtocol(s, i);
                    if (protocol != UrlProtocol.None)
                    {
                        int endOfUrl;
                        char delimiter = GetUrlDelimiter(s, i);
                        if (delimiter == kNoDelimiter)
                            endOfUrl = FindEndOfUrl(s, i);
                        else
                            endOfUrl = FindEndOfDelimitedUrl(s, i, delimiter);

                        int length = endOfUrl - i + 1;

                        if (length > urlLength) // smallest URL has http:// followed by one character
                        {
                            return s[i..(endOfUrl + 1)]; // end-version of substring is not inclusive
                        }
                        i += urlLength; // if we found a URL don't continue parsing it
                    }
                    else
                        i++;
                    break;
                default:
                    i++;
                    break;
            }
        }
        return [];
    }

    /// <summary>
    /// String form of GetUrl: scans span views of the string and returns the first URL as a new
    /// substring, or string.Empty.
    /// </summary>
    public static string FindUrl(this string s)
    {
        int i = 0;
        while (i < s.Length)
        {
            switch (s[i])
            {
                case 'H':
                case 'h':
                case 'f':
                case 'F':
                    var (protocol, urlLength) = GetProtocol(s.AsSpan(), i);
                    if (protocol != UrlProtocol.None)
                    {
                        int endOfUrl;
                        char delimiter = GetUrlDelimiter(s.AsSpan(), i);
                        if (delimiter == kNoDelimiter)
                            endOfUrl = FindEndOfUrl(s.AsSpan(), i);
                        else
                            endOfUrl = FindEndOfDelimitedUrl(s.AsSpan(), i, delimiter);

                        var length = endOfUrl - i + 1;

                        if (length > urlLength) // smallest URL has http:// followed by one character
                        {
                            return s[i..(endOfUrl + 1)]; // end-version of substring is not inclusive
                        }
                        i += urlLength; // if we found a URL don't continue parsing it
                    }
                    else
                        i++;
                    break;
                default:
                    i++;
                    break;
            }            
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the inclusive index of the last URL character. Whitespace and '&lt;' end the URL
    /// before them; punctuation ends it only when it is the last character or is followed by
    /// whitespace, so "a.com/x.html" keeps its dots while "a.com, then" loses the comma. Running
    /// off the end returns the last index.
    /// </summary>
    private static int FindEndOfUrl(StringBuilder sb, int startIndex)
    {
        // True when the punctuation at offset is the final character or the next one is a space,
        // CR, LF or tab.
        bool EndsWithPunctuation (int offset)
        {
            if (offset < sb.Length - 1)
            {
                if (" \r\n\t".IndexOf (sb[offset + 1]) != -1)
                    return true;
            }
            else if (offset == sb.Length - 1)
                return true;

            return false;
        }

        var i = startIndex;
        for (; i < sb.Length; i++)
        {
            switch (sb[i])
            {
                case '\r': case '\n': case '\t': case ' ': case '<':
                    return i - 1;

                case ':': case '.': case ',': case '?': case '!':
                    if (EndsWithPunctuation (i))
                        return i - 1;
                    break;

                case ';':
                    // if the punctuation is part of an HTML entity, then keep it
                    if (i > 3 && sb[i-3] == '&' && sb[i-2] == 'g' && sb[i-1] == 't')
                        return i - 4; // came across inside a URL so we should probably stop
                    else if (EndsWithPunctuation (i))
                        return i - 1;
                    break;
                }
        }
        return i - 1;
    }

    private static int FindEndOfUrl(ReadOnlySpan<char> text, int startIndex)
    {
        bool EndsWithPunctuation(ReadOnlySpan<char> e, int offset)
        {
            if (offset < e.Length - 1)
            {
                if (" \r\n\t".IndexOf(e[offset + 1]) != -1)
                    return true;
            }
            else if (offset == e.Length - 1)
                return true;

            return false;
        }

        var i = startIndex;
        for (; i < text.Length; i++)
        {
            switch (text[i])
            {
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                case '<':
                    return i - 1;

                case ':':
                case '.':
                case ',':
                case '?':
                case '!':
                    if (EndsWithPunctuation(text, i))
                        return i - 1;
                    break;

                case ';':
                    // if the punctuation is part of an HTML entity, then keep it
                    if (i > 3 && text[i - 3] == '&' && text[i - 2] == 'g' && text[i - 1] == 't')
                        return i - 4; // came across inside a URL so we should probably stop
                    else if (EndsWithPunctuation(text, i))
                        return i - 1;
                    break;
            }
        }
        return i - 1;
    }

    /// <summary>
    /// Finds the inclusive end of a URL preceded by delimiter. Whitespace always ends it; otherwise
    /// only the matching closer does: the same quote, ']' for '[', the right guillemet for the left
    /// one, '&gt;' for '&lt;', and for '(' the ')' that brings the count, started at 1, to zero, so
    /// nested parentheses stay inside. With no closer the URL runs to the end.
    /// </summary>
    private static int FindEndOfDelimitedUrl(StringBuilder sb, int startIndex, char delimiter)
    {
        int parenCount = 1;
        var i = startIndex;
        for (; i < sb.Length; i++)
        {
            switch (sb[i])
            {
                case '\r': case '\n': case '\t': case ' ':
                    return i - 1;
                case '"':
                    if (delimiter == '\"')
                        return i - 1;
                    break;
                case '\'':
                    if (delimiter == '\'')
                        return i - 1;
                    break;
                case '(':
                    if (delimiter == '(')
                        parenCount++;
                    break;
                case ')':
                    if (delimiter == '(')
                    {
                        parenCount--;
                        if (parenCount == 0)
                            return i - 1;
                    }
                    break;
                case kRightPointingDoubleAngle:
                    if (delimiter == kLeftPointingDoubleAngle)
                        return i - 1;
                    break;
                case ']':
                    if (delimiter == '[')
                        return i - 1;
                    break;
                case '>':
                    if (delimiter == '<')
                    {
                        if (i > 1 && sb[i-1] == '\\')
                            return i - 2;
                        else
                            return i - 1;
                    }
                    break;
            }
        }
        return i - 1;
    }

    private static int FindEndOfDelimitedUrl(ReadOnlySpan<char> text, int startIndex, char delimiter)
    {
        int parenCount = 1;
        var i = startIndex;
        for (; i < text.Length; i++)
        {
            switch (text[i])
            {
                case '\r':
                case '\n':
                case '\t':
                case ' ':
                    return i - 1;
                case '"':
                    if (delimiter == '\"')
                        return i - 1;
                    break;
                case '\'':
                    if (delimiter == '\'')
                        return i - 1;
                    break;
                case '(':
                    if (delimiter == '(')
                        parenCount++;
                    break;
                case ')':
                    if (delimiter == '(')
                    {
                        parenCount--;
                        if (parenCount == 0)
                            return i - 1;
                    }
                    break;
                case kRightPointingDoubleAngle:
                    if (delimiter == kLeftPointingDoubleAngle)
                        return i - 1;
                    break;
                case ']':
                    if (delimiter == '[')
                        return i - 1;
                    break;
                case '>':
                    if (delimiter == '<')
                    {
                        if (i > 1 && text[i - 1] == '\\')
                            return i - 2;
                        else
                            return i - 1;
                    }
                    break;
            }
        }
        return i - 1;
    }

    /// <summary>
    /// Returns the character before startIndex when it is an opening delimiter, otherwise
    /// kNoDelimiter; a URL at index 0 never has one.
    /// </summary>
    private static char GetUrlDelimiter(StringBuilder sb, int startIndex)
    {
        if (startIndex > 0)
        {
            int offset = startIndex - 1;
            switch(sb[offset])
            {
                case '\"':
                case '\'':
                case '(':
                case '[':
                case '\u00AB':
                case '<':
                    return sb[offset];
            }
        }
        return kNoDelimiter;
    }

    private static char GetUrlDelimiter(ReadOnlySpan<char> text, int startIndex)
    {
        if (startIndex > 0)
        {
            int offset = startIndex - 1;
            switch (text[offset])
            {
                case '\"':
                case '\'':
                case '(':
                case '[':
                case '\u00AB':
                case '<':
                    return text[offset];
            }
        }
        return kNoDelimiter;
    }

    /// <summary>
    /// Compares case-insensitively under the invariant culture. The loop also stops at the end of
    /// the text, so a target cut off there still matches: a lone trailing "h" reports Http, and the
    /// caller's length check rejects the one-character candidate.
    /// </summary>
    private static bool IsMatch(ReadOnlySpan<char> target, StringBuilder sb, int sbIndex)
    {
        for (int i = 0; i < target.Length && sbIndex < sb.Length; i++, sbIndex++)
        {
            if (char.ToLower(sb[sbIndex], System.Globalization.CultureInfo.InvariantCulture) != char.ToLower(target[i], System.Globalization.CultureInfo.InvariantCulture))
                return false;
        }

        return true;
    }

    private static bool IsMatch(ReadOnlySpan<char> target, ReadOnlySpan<char> text, int sbIndex)
    {
        for (int i = 0; i < target.Length && sbIndex < text.Length; i++, sbIndex++)
        {
            if (char.ToLower(text[sbIndex], System.Globalization.CultureInfo.InvariantCulture) != char.ToLower(target[i], System.Globalization.CultureInfo.InvariantCulture))
                return false;
        }

        return true;
    }

    private static (UrlProtocol protocol, int length) GetProtocol(StringBuilder sb, int index)
    {
        if (IsMatch("http", sb, index))
        {
            if (IsMatch("://", sb, index + 4))
                return (UrlProtocol.Http, 7);
            else if (IsMatch("s://", sb, index + 4))
                return (UrlProtocol.Https, 8);
            else
                return (UrlProtocol.None, 0);
        }
        else if (IsMatch("ftp", sb, index))
        {
            if (IsMatch("://", sb, index + 3))
                return (UrlProtocol.Ftp, 6);
            else if (IsMatch("s://", sb, index + 3))
                return (UrlProtocol.Ftps, 7);
        }
        return (UrlProtocol.None, 0);
    }

    private static (UrlProtocol protocol, int length) GetProtocol(ReadOnlySpan<char> text, int index)
    {
        if (IsMatch("http", text, index))
        {
            if (IsMatch("://", text, index + 4))
                return (UrlProtocol.Http, 7);
            else if (IsMatch("s://", text, index + 4))
                return (UrlProtocol.Https, 8);
            else
                return (UrlProtocol.None, 0);
        }
        else if (IsMatch("ftp", text, index))
        {
            if (IsMatch("://", text, index + 3))
                return (UrlProtocol.Ftp, 6);
            else if (IsMatch("s://", text, index + 3))
                return (UrlProtocol.Ftps, 7);
        }
        return (UrlProtocol.None, 0);
    }


    /// <summary>
    /// Called with the index after '&lt;'; finds the next '&gt;' or the end of text and returns the
    /// index after it. A tag starting "a " or "A " extends the skip to the closing &lt;/a&gt;.
    /// </summary>
    private static int SkipPastHtml(StringBuilder sb, int index)
    {
        int startIndex = index;
        for (; index < sb.Length; index++)
        {
            if (sb[index] == '>')
                break;
        }

        // check for hyperlink and then skip all extra stuff
        if (index > startIndex + 1 && sb[startIndex + 1] == ' ') // "<a " indicates the beginning of an anchor tag
        {
            if (sb[startIndex] == 'a' ||  sb[startIndex] == 'A')
                index = SkipUntilEndOfAElement(sb, index);
        }
        return index + 1;
    }

    /// <summary>
    /// Returns the index of the '&gt;' in the next case-sensitive "&lt;/a&gt;", so SkipPastHtml's
    /// +1 lands just past the element; without one the opening tag's '&gt;' is kept.
    /// </summary>
    private static int SkipUntilEndOfAElement(StringBuilder sb, int index)
    {
        int indexOfEndTag = sb.IndexOf("</a>", index, caseSensitive: true);
        if (indexOfEndTag != -1)
            return indexOfEndTag + 3;
        return index;
    }
}
