using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CalnoVia.Text;

/// <summary>
/// String, span and StringBuilder extensions used throughout the library and its programs.
/// </summary>
public static partial class StringExtensions
{
    /// <summary>True when both strings are equal ignoring case; two nulls are equal.</summary>
    public static bool EqualsIgnoreCase(this string? s, string? other)
    {
        return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this string? s)
    {
        return string.IsNullOrEmpty(s);
    }

    public static string ValueOrEmptyIfNull(this string? s)
    {
        return s ?? string.Empty;
    }

    #region IgnoreCase family

    public static bool StartsWithIgnoreCase(this string? s, string value)
    {
        return s is not null && s.StartsWith(value, StringComparison.OrdinalIgnoreCase);
    }

    public static bool StartsWithIgnoreCase(this StringBuilder sb, string value)
    {
        if (sb.Length < value.Length)
            return false;
        for (int i = 0; i < value.Length; i++)
        {
            if (char.ToUpperInvariant(sb[i]) != char.ToUpperInvariant(value[i]))
                return false;
        }

        return true;
    }

    public static bool EndsWithIgnoreCase(this string? s, string value)
    {
        return s is not null && s.EndsWith(value, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ContainsIgnoreCase(this string? s, string value)
    {
        return s is not null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) != -1;
    }

    public static int IndexOfIgnoreCase(this string? s, string value)
    {
        return s is null ? -1 : s.IndexOf(value, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Index of the first item equal to <paramref name="value"/> ignoring case, or -1.</summary>
    public static int IndexOfIgnoreCase(this IList<string> list, string value)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (string.Equals(list[i], value, StringComparison.OrdinalIgnoreCase))
                return i;
        }

        return -1;
    }

    public static bool ContainsIgnoreCase(this IEnumerable<string> items, string value)
    {
        return items.Any(item => string.Equals(item, value, StringComparison.OrdinalIgnoreCase));
    }

    public static string ReplaceIgnoreCase(this string s, string oldValue, string newValue)
    {
        int index = s.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase);
        if (index == -1 || oldValue.Length == 0)
            return s;

        var sb = new StringBuilder(s.Length);
        int start = 0;
        while (index != -1)
        {
            sb.Append(s, start, index - start).Append(newValue);
            start = index + oldValue.Length;
            index = s.IndexOf(oldValue, start, StringComparison.OrdinalIgnoreCase);
        }

        return sb.Append(s, start, s.Length - start).ToString();
    }

    #endregion

    #region Splitting

    /// <summary>
    /// Splits at the first <paramref name="separator"/>: the text before it, the text after it and
    /// its index. Without the separator the whole text comes first, the second part is empty and
    /// the index is -1.
    /// </summary>
    public static SplitAtResult SplitAt(this string s, char separator)
    {
        int index = s.IndexOf(separator);
        return index == -1
            ? new SplitAtResult(s, string.Empty, -1)
            : new SplitAtResult(s.Substring(0, index), s.Substring(index + 1), index);
    }

    /// <summary>
    /// Splits at the first <paramref name="separator"/> not preceded by <paramref name="escape"/>.
    /// Escapes stay in both parts, so the second part can be split again the same way.
    /// </summary>
    public static SplitAtResult SplitAt(this string s, char separator, char escape)
    {
        int index = IndexOfUnescaped(s, separator, escape);
        return index == -1
            ? new SplitAtResult(s, string.Empty, -1)
            : new SplitAtResult(s.Substring(0, index), s.Substring(index + 1), index);
    }

    public static SplitAtResult SplitAt(this string s, string separator)
    {
        int index = s.IndexOf(separator, StringComparison.Ordinal);
        return index == -1
            ? new SplitAtResult(s, string.Empty, -1)
            : new SplitAtResult(s.Substring(0, index), s.Substring(index + separator.Length), index);
    }

    public static SplitAtAsSpanResult SplitAtAsSpan(this string s, string separator)
    {
        return s.AsSpan().SplitAtAsSpan(separator);
    }

    public static SplitAtAsSpanResult SplitAtAsSpan(this ReadOnlySpan<char> s, string separator)
    {
        int index = s.IndexOf(separator.AsSpan(), StringComparison.Ordinal);
        return index == -1
            ? new SplitAtAsSpanResult(s, ReadOnlySpan<char>.Empty, -1)
            : new SplitAtAsSpanResult(s.Slice(0, index), s.Slice(index + separator.Length), index);
    }

    /// <summary>Splits once at the first <paramref name="separator"/>; without it After is empty and Index -1.</summary>
    public static SplitOnceResult SplitOnceAt(this string s, string separator)
    {
        int index = s.IndexOf(separator, StringComparison.Ordinal);
        return index == -1
            ? new SplitOnceResult(-1, s, string.Empty)
            : new SplitOnceResult(index, s.Substring(0, index), s.Substring(index + separator.Length));
    }

    /// <summary>Splits once at the first unescaped <paramref name="separator"/>; escapes are kept.</summary>
    public static SplitOnceResult SplitOnceAt(this StringBuilder sb, char separator, char escape)
    {
        string s = sb.ToString();
        int index = IndexOfUnescaped(s, separator, escape);
        return index == -1
            ? new SplitOnceResult(-1, s, string.Empty)
            : new SplitOnceResult(index, s.Substring(0, index), s.Substring(index + 1));
    }

    private static int IndexOfUnescaped(string s, char separator, char escape)
    {
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == escape)
                ++i;
            else if (c == separator)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Cuts the first section from <paramref name="start"/> through <paramref name="end"/> out of
    /// the text: the remainder and the section (markers included; empty when there is none).
    /// </summary>
    public static (string Remainder, string Substring) RemoveSubstring(this string s, string start, string end)
    {
        int i1 = s.IndexOf(start, StringComparison.OrdinalIgnoreCase);
        if (i1 == -1)
            return (s, string.Empty);
        int i2 = s.IndexOf(end, i1 + start.Length, StringComparison.OrdinalIgnoreCase);
        if (i2 == -1)
            return (s, string.Empty);
        i2 += end.Length;
        return (s.Substring(0, i1) + s.Substring(i2), s.Substring(i1, i2 - i1));
    }

    #endregion

    #region Lines

    /// <summary>Lines of the text split at CR LF, LF or CR.</summary>
    public static LineSplitEnumerator ReadLines(this string? s)
    {
        return new LineSplitEnumerator((s ?? string.Empty).AsSpan());
    }

    public static string[] SplitLines(this string? s)
    {
        var lines = new List<string>();
        foreach (var line in s.ReadLines())
            lines.Add(line.ToString());
        return lines.ToArray();
    }

    public static string GetFirstLine(this string s)
    {
        foreach (var line in s.ReadLines())
            return line.ToString();
        return string.Empty;
    }

    /// <summary>Zero-based number of the first line that starts with <paramref name="value"/>, or -1.</summary>
    public static int LineThatStartsWith(this string s, string value)
    {
        int n = 0;
        foreach (var line in s.ReadLines())
        {
            if (line.StartsWith(value.AsSpan(), StringComparison.Ordinal))
                return n;
            ++n;
        }

        return -1;
    }

    #endregion

    #region Quotes, prefixes and suffixes

    public static bool IsQuoted(this string s, char quote)
    {
        return s.IsQuoted(quote, quote);
    }

    public static bool IsQuoted(this string s, char open, char close)
    {
        return s.Length >= 2 && s[0] == open && s[s.Length - 1] == close;
    }

    public static bool IsQuoted(this ReadOnlySpan<char> s, char quote)
    {
        return s.Length >= 2 && s[0] == quote && s[s.Length - 1] == quote;
    }

    /// <summary>The text without its enclosing quotes; unquoted text is returned as it is.</summary>
    public static string RemoveQuotes(this string s, char quote)
    {
        return s.IsQuoted(quote) ? s.Substring(1, s.Length - 2) : s;
    }

    /// <summary><paramref name="prefix"/> + text, or empty when the text is empty.</summary>
    public static string Prefix(this string? s, string prefix)
    {
        return string.IsNullOrEmpty(s) ? string.Empty : prefix + s;
    }

    /// <summary><paramref name="prefix"/> + text + <paramref name="suffix"/>, or empty when the text is empty.</summary>
    public static string Wrap(this string? s, string prefix, string suffix = "")
    {
        return string.IsNullOrEmpty(s) ? string.Empty : prefix + s + suffix;
    }

    /// <summary>Joins two non-empty values with the delimiter; an empty one is skipped.</summary>
    public static string AppendWithDelimiter(this string? s, string delimiter, string? value)
    {
        if (string.IsNullOrEmpty(value))
            return s ?? string.Empty;
        if (string.IsNullOrEmpty(s))
            return value;
        return s + delimiter + value;
    }

    /// <summary>
    /// The text before the first (or, when <paramref name="fromLast"/>, the last) occurrence of
    /// <paramref name="value"/>; unchanged when it is absent.
    /// </summary>
    public static string RemoveFrom(this string s, string value, bool fromLast = false)
    {
        int index = fromLast
            ? s.LastIndexOf(value, StringComparison.Ordinal)
            : s.IndexOf(value, StringComparison.Ordinal);
        return index == -1 ? s : s.Substring(0, index);
    }

    public static string RemovePrefix(this string s, string prefix)
    {
        return s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? s.Substring(prefix.Length) : s;
    }

    public static string RemoveSuffix(this string s, string suffix)
    {
        return s.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) ? s.Substring(0, s.Length - suffix.Length) : s;
    }

    /// <summary>The text after the first occurrence of <paramref name="value"/> (ignoring case), or the whole text.</summary>
    public static string GetSuffixAfter(this string s, string value)
    {
        int index = s.IndexOf(value, StringComparison.OrdinalIgnoreCase);
        return index == -1 ? s : s.Substring(index + value.Length);
    }

    #endregion

    #region Characters

    public static bool IsAllDigits(this string? s, bool allowNegative = false)
    {
        if (string.IsNullOrEmpty(s))
            return false;
        int start = allowNegative && s[0] == '-' ? 1 : 0;
        if (start == s.Length)
            return false;
        for (int i = start; i < s.Length; i++)
        {
            if (s[i] < '0' || s[i] > '9')
                return false;
        }

        return true;
    }

    public static bool IsHex(this string? s)
    {
        if (string.IsNullOrEmpty(s))
            return false;
        foreach (char c in s)
        {
            if (!Uri.IsHexDigit(c))
                return false;
        }

        return true;
    }

    public static bool IsHttpUrl(this string? s)
    {
        return s.StartsWithIgnoreCase("http://") || s.StartsWithIgnoreCase("https://");
    }

    /// <summary>The text without any of the characters in <paramref name="characters"/>.</summary>
    public static string RemoveCharacters(this string s, string characters)
    {
        var sb = new StringBuilder(s.Length);
        foreach (char c in s)
        {
            if (characters.IndexOf(c) == -1)
                sb.Append(c);
        }

        return sb.ToString();
    }

    /// <summary>The first character that is not white space, or '\0'.</summary>
    public static char GetFirstNonSpace(this string s)
    {
        foreach (char c in s)
        {
            if (!char.IsWhiteSpace(c))
                return c;
        }

        return '\0';
    }

    public static string Repeat(this char c, int count)
    {
        return count <= 0 ? string.Empty : new string(c, count);
    }

    public static string CapitalizeFirstLetter(this string s)
    {
        if (string.IsNullOrEmpty(s) || char.IsUpper(s[0]))
            return s;
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    /// <summary>Lower-cases the letters that follow a letter: "SMITH" gives "Smith".</summary>
    public static string LCFL(this string s)
    {
        return new LowerCaseFollowingLetter(string.Empty, false).ChangeCase(s);
    }

    public static int ParseInt(this string s, int start, int length)
    {
        return int.Parse(s.Substring(start, length), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }

    /// <summary>Both '\' and '/' become the platform's directory separator.</summary>
    public static string AdjustSeparatorCharactor(this string s)
    {
        return s.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>The text without the formatter's '\' escapes from <paramref name="start"/> on; "\\" gives "\".</summary>
    public static string RemoveEscapes(this string s, int start)
    {
        if (s.IndexOf('\\', start) == -1)
            return s;
        var sb = new StringBuilder(s, 0, start, s.Length);
        for (int i = start; i < s.Length; i++)
        {
            if (s[i] == '\\')
                ++i;
            if (i < s.Length)
                sb.Append(s[i]);
        }

        return sb.ToString();
    }

    public static string GetInternedOrAdd(this string? s)
    {
        // Null (a participant with no role or label) stays null.
        return s is null ? null! : string.Intern(s);
    }

    #endregion

    #region StringBuilder

    public static bool EndsWith(this StringBuilder sb, string value)
    {
        if (sb.Length < value.Length)
            return false;
        int offset = sb.Length - value.Length;
        for (int i = 0; i < value.Length; i++)
        {
            if (sb[offset + i] != value[i])
                return false;
        }

        return true;
    }

    public static int IndexOf(this StringBuilder sb, char value, int start = 0)
    {
        for (int i = start; i < sb.Length; i++)
        {
            if (sb[i] == value)
                return i;
        }

        return -1;
    }

    public static int IndexOf(this StringBuilder sb, string value, int start = 0, bool caseSensitive = true)
    {
        for (int i = start; i <= sb.Length - value.Length; i++)
        {
            int j = 0;
            while (j < value.Length
                   && (caseSensitive
                       ? sb[i + j] == value[j]
                       : char.ToUpperInvariant(sb[i + j]) == char.ToUpperInvariant(value[j])))
            {
                ++j;
            }

            if (j == value.Length)
                return i;
        }

        return -1;
    }

    /// <summary>Removes white space from both ends of the builder.</summary>
    public static StringBuilder Trim(this StringBuilder sb)
    {
        int end = sb.Length;
        while (end > 0 && char.IsWhiteSpace(sb[end - 1]))
            --end;
        sb.Length = end;
        int start = 0;
        while (start < sb.Length && char.IsWhiteSpace(sb[start]))
            ++start;
        return sb.Remove(0, start);
    }

    public static StringBuilder AppendRepeat(this StringBuilder sb, string value, int count)
    {
        for (int i = 0; i < count; i++)
            sb.Append(value);
        return sb;
    }

    /// <summary>
    /// The builder's characters laid into the mask: each '*' takes the next character, any other
    /// mask character is copied, so "0123abcd" with "****-****" gives "0123-abcd".
    /// </summary>
    public static string FormatWithMask(this StringBuilder sb, string mask)
    {
        var result = new StringBuilder(mask.Length);
        int next = 0;
        foreach (char m in mask)
        {
            if (m != '*')
                result.Append(m);
            else if (next < sb.Length)
                result.Append(sb[next++]);
        }

        return result.ToString();
    }

    public static StringBuilder JsonAppend(this StringBuilder sb, int value)
    {
        return sb.Append(value.ToString(CultureInfo.InvariantCulture));
    }

    public static StringBuilder JsonAppend(this StringBuilder sb, char separator, int value)
    {
        return sb.Append(separator).JsonAppend(value);
    }

    /// <summary>Appends "key":"value" as a JSON object member.</summary>
    public static StringBuilder JsonFieldEncode(this StringBuilder sb, string key, string value)
    {
        return sb.Append('"').Append(System.Text.Json.JsonEncodedText.Encode(key).ToString())
            .Append("\":\"").Append(System.Text.Json.JsonEncodedText.Encode(value ?? string.Empty).ToString()).Append('"');
    }

    /// <summary>The members of the JSON object in the builder (as written by JsonFieldEncode) as named parts.</summary>
    public static INamedParts JsonFieldsDecode(this StringBuilder sb)
    {
        var parts = new NamedParts();
        using var document = System.Text.Json.JsonDocument.Parse(sb.ToString());
        foreach (var property in document.RootElement.EnumerateObject())
            parts[property.Name] = property.Value.GetString() ?? string.Empty;
        return parts;
    }

    public static void RemoveSignalCharacters(this StringBuilder sb, int start, bool removeLowBinary, bool removeEscapes)
    {
        EndOfSentence.RemoveSignalCharacters(sb, start, removeLowBinary, removeEscapes);
    }

    public static void RemoveSignalCharacters(this StringBuilder sb, bool removeLowBinary, bool removeEscapes)
    {
        EndOfSentence.RemoveSignalCharacters(sb, removeLowBinary, removeEscapes);
    }

    #endregion
}

/// <summary>
/// Result of <see cref="StringExtensions.SplitAt(string, char)"/>: the text before and after the
/// separator and its index (-1 when absent). Deconstructs into two or three parts.
/// </summary>
public readonly struct SplitAtResult(string before, string after, int index)
{
    public string Item1 { get; } = before;
    public string Item2 { get; } = after;
    public int Item3 { get; } = index;

    public void Deconstruct(out string before, out string after)
    {
        before = Item1;
        after = Item2;
    }

    public void Deconstruct(out string before, out string after, out int index)
    {
        before = Item1;
        after = Item2;
        index = Item3;
    }
}

/// <summary>Enumerates the lines of a span (CR LF, LF or CR end a line) without allocating.</summary>
public ref struct LineSplitEnumerator(ReadOnlySpan<char> text)
{
    private ReadOnlySpan<char> _rest = text;
    private bool _done = false;

    public ReadOnlySpan<char> Current { get; private set; }

    public LineSplitEnumerator GetEnumerator() => this;

    public bool MoveNext()
    {
        if (_done)
            return false;
        int index = _rest.IndexOfAny('\r', '\n');
        if (index == -1)
        {
            Current = _rest;
            _done = true;
            return true;
        }

        Current = _rest.Slice(0, index);
        int skip = _rest[index] == '\r' && index + 1 < _rest.Length && _rest[index + 1] == '\n' ? 2 : 1;
        _rest = _rest.Slice(index + skip);
        return true;
    }
}
