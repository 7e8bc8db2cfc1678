namespace CalnoVia.Genealogy;

/// <summary>
/// The string table of the JSON person index: each distinct string gets a number from 1 up, and 0
/// stands for the empty string.
/// </summary>
public sealed class JsonStringCollection
{
    private readonly Dictionary<string, int> _numbers = new(StringComparer.Ordinal);

    public int AddString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0;
        }
        if (!_numbers.TryGetValue(text, out int number))
        {
            number = _numbers.Count + 1;
            _numbers.Add(text, number);
        }
        return number;
    }
}
