/*
 * Reverses the order of delimited parts: each part is trimmed, empty ones are dropped and the rest
 * are joined with OutputDelimiter. Example: "Smith, John" with ',' and " " gives "John Smith", and
 * "a,,b" gives "b a".
 */
namespace CalnoVia.Text;

public sealed class TransformReverseParts : ICustomStringTransform
{
    public TransformReverseParts(char inputDelimiter, string outputDelimiter)
    {
        InputDelimiter = inputDelimiter;
        OutputDelimiter = outputDelimiter;
    }

    public char InputDelimiter { get; }

    public string OutputDelimiter { get; }

    public string Transform(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        string[] parts = s.Split(InputDelimiter);
        // Without the delimiter the input comes back untouched, outer spaces included.
        if (parts.Length == 1)
            return s;

        var buffer = StringBuilderPool.Get(s.Length);

        try
        {
            int i = parts.Length;
            while (i-- > 0)
            {
                string partTrim = parts[i].Trim();

                if (partTrim.Length <= 0)
                    continue;

                // The separator goes only between kept parts, so the result never starts with one.
                if (buffer.Length > 0)
                    buffer.Append(OutputDelimiter);

                buffer.Append(partTrim);
            }

            return buffer.ToString();
        }
        finally
        {
            StringBuilderPool.Return(buffer);
        }
    }
}
