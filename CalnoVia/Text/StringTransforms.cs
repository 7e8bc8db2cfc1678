/*
 * Runs an ordered list of string-to-string delegates front to back in Transform.
 * ICustomStringTransform objects are stored as delegates bound to their Transform method, so both
 * kinds share one list.
 */
namespace CalnoVia.Text;

public sealed class StringTransforms
{
    public delegate string StringTransform(string s);
    private readonly List<StringTransform> _transforms;

    public StringTransforms() => _transforms = [];

    /// <summary>
    /// Add is AddAtEnd under another name.
    /// </summary>
    public void Add(StringTransform transformer)
    {
        AddAtEnd(transformer);
    }

    public void Add(ICustomStringTransform transformer)
    {
        AddAtEnd(new StringTransform(transformer.Transform));
    }

    public void AddAtEnd(ICustomStringTransform transformer)
    {
        _transforms.Add(new StringTransform(transformer.Transform));
    }

    public void AddAtEnd(StringTransform transformer)
    {
        _transforms.Add(transformer);
    }

    public void AddAtStart(StringTransform transformer)
    {
        // Inserting at index 0 makes this run before every transform added earlier.
        _transforms.Insert(0, transformer);
    }

    public void AddAtStart(ICustomStringTransform transformer)
    {
        _transforms.Insert(0, new StringTransform(transformer.Transform));
    }

    public string Transform(string s)
    {
        // Null becomes an empty string, so the first delegate never receives null.
        if (string.IsNullOrEmpty(s))
            s = string.Empty;

        if (_transforms.Count == 0)
            return s;

        for (int i = 0; i < _transforms.Count; i++)
            s = _transforms[i].Invoke(s);

        return s;
    }
}
