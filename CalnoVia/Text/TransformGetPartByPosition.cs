/*
 * Returns one trimmed field of a delimited string; a negative Index counts from the end, and an
 * index out of range gives "". Example: "a, b, c" with ',' and -1 yields "c". Null and empty input
 * pass through.
 */
namespace CalnoVia.Text;

public sealed class TransformGetPartByPosition : ICustomStringTransform
{
    public TransformGetPartByPosition(int index, char delimiter)
    {
        Index = index;
        Delimiter = delimiter;
    }

    public int Index { get; }

    public char Delimiter { get; }

    public string Transform(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        string[] parts = s.Split(Delimiter);

        int i = Index;
        if (i < 0)
            i = parts.Length + i;

        if ((i < 0) || (i >= parts.Length))
            return string.Empty;

        return parts[i].Trim();
    }
}
