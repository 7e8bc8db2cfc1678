namespace CalnoVia.Text;

/// <summary>
/// Ends a sentence in formatted text: the ending goes after the last visible character (before
/// trailing spaces, control characters and markup tags) and replaces clause punctuation there, so
/// "Smith, " becomes "Smith. ". Also strips the formatter's escapes and its signal characters
/// (the "\0" fence and "\u0001" to "\u0003") from finished text.
/// </summary>
public sealed class EndOfSentence(string clausePunctuation, string endingPunctuation)
{
    private const char kEscape = '\\';
    private const char kLastSignal = '\u0003';

    public string ClausePunctuation { get; } = clausePunctuation;

    public string EndingPunctuation { get; } = endingPunctuation;

    public void AddEndingText(StringBuilder sb, string text)
    {
        int i = sb.Length;
        while (i > 0)
        {
            char ch = sb[i - 1];
            if (ch <= ' ')
            {
                --i;
                continue;
            }

            if (ch == '>')
            {
                int open = sb.LastIndexOf('<', i - 1);
                if (open != -1)
                {
                    i = open > 0 && sb[open - 1] == kEscape ? open - 1 : open;
                    continue;
                }
            }

            break;
        }

        if (i > 0 && ClausePunctuation.IndexOf(sb[i - 1]) != -1 && (i < 2 || sb[i - 2] != kEscape))
        {
            sb.Remove(--i, 1);
        }

        sb.Insert(i, text);
    }

    public static void RemoveSignalCharacters(StringBuilder sb, bool removeLowBinary, bool removeEscapes)
    {
        RemoveSignalCharacters(sb, 0, removeLowBinary, removeEscapes);
    }

    /// <summary>
    /// From <paramref name="start"/> on, drops each '\' escape (keeping the character it escapes)
    /// and, when <paramref name="removeLowBinary"/>, the signal characters "\0" to "\u0003".
    /// </summary>
    public static void RemoveSignalCharacters(StringBuilder sb, int start, bool removeLowBinary, bool removeEscapes)
    {
        int to = start;
        for (int from = start; from < sb.Length; from++)
        {
            char ch = sb[from];
            if (removeEscapes && ch == kEscape)
            {
                if (++from == sb.Length)
                    break;
                sb[to++] = sb[from];
            }
            else if (!(removeLowBinary && ch <= kLastSignal))
            {
                sb[to++] = ch;
            }
        }

        sb.Length = to;
    }
}

internal static class StringBuilderSearch
{
    public static int LastIndexOf(this StringBuilder sb, char value, int before)
    {
        for (int i = before - 1; i >= 0; i--)
        {
            if (sb[i] == value)
                return i;
        }

        return -1;
    }
}
