/*
 * Interns strings: GetOrAdd hands back the one stored instance for each ordinal-equal value, so
 * equal strings share one reference. Strings that are empty or longer than maxLength bypass the
 * table and come back unchanged.
 */
using System.Collections;

namespace CalnoVia.Text;

public sealed class StringTable : IEnumerable<string>
{
    private readonly int maxLength;
    private readonly HashSet<string> strings;

    /// <summary>
    /// capacity only sizes the initial HashSet; it does not cap how many strings are stored.
    /// </summary>
    public StringTable(int capacity = 128, int maxStringLength = 128)
    {
        this.maxLength = maxStringLength;
        this.strings = new HashSet<string>(capacity, StringComparer.Ordinal);
    }

    public string GetOrAdd(string s)
    {
        // Example: with the default limit of 128, a 200-character string is returned as passed and
        // is not added.
        if ((s.Length > 0) && (s.Length <= maxLength))
        {
            if (!strings.TryGetValue(s, out string? a))
            {
                strings.Add(s);
                a = s;
            }
            return a;
        }
        return s;
    }

    public bool Contains(string s)
    {
        return strings.Contains(s);
    }

    public int Count => strings.Count;

    public bool Remove(string s)
    {
        return strings.Remove(s);
    }

    public System.Collections.Generic.IEnumerator<string> GetEnumerator()
    {
        return strings.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return strings.GetEnumerator();
    }
}
