namespace CalnoVia.Text;

// StringBuilder members the 004 Html files call (TextToGrid, ReplaceUrl).
public static partial class StringExtensions
{
    // EndsWith and IndexOf(StringBuilder, string, int, bool) are in StringExtensions.cs (lib001).

    private static bool CharEquals(char a, char b, bool caseSensitive)
    {
        return caseSensitive ? a == b : char.ToUpperInvariant(a) == char.ToUpperInvariant(b);
    }
}
