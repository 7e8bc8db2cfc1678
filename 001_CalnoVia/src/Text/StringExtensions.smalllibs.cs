namespace CalnoVia.Text;

// StringBuilder members the 004 Html files call (TextToGrid, ReplaceUrl).
public static partial class StringExtensions
{
    /// <summary>True when the builder's text ends with value (ordinal).</summary>
    public static bool EndsWith(this StringBuilder sb, string value)
    {
        if (value.Length > sb.Length)
            return false;
        int start = sb.Length - value.Length;
        for (int i = 0; i < value.Length; i++)
        {
            if (sb[start + i] != value[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Index of the first occurrence of value at or after startIndex, or -1; caseSensitive false
    /// compares ignoring case (invariant).
    /// </summary>
    public static int IndexOf(this StringBuilder sb, string value, int startIndex, bool caseSensitive)
    {
        for (int i = startIndex; i <= sb.Length - value.Length; i++)
        {
            int j = 0;
            while (j < value.Length && CharEquals(sb[i + j], value[j], caseSensitive))
                j++;
            if (j == value.Length)
                return i;
        }
        return -1;
    }

    private static bool CharEquals(char a, char b, bool caseSensitive)
    {
        return caseSensitive ? a == b : char.ToUpperInvariant(a) == char.ToUpperInvariant(b);
    }
}
