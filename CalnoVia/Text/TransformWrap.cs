namespace CalnoVia.Text;

public sealed class TransformWrap : ICustomStringTransform
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TransformWrap" /> class.
    /// </summary>
    /// <param name="prefix">The prefix.</param>
    /// <param name="suffix">The suffix.</param>
    public TransformWrap(string prefix, string suffix)
    {
        Prefix = prefix;
        Suffix = suffix;
    }

    public string Prefix { get; }

    public string Suffix { get; }

    public string Transform(string s)
    {
        // Empty or null input is not wrapped, so an empty value never becomes just the prefix and
        // suffix.
        return string.IsNullOrEmpty(s) ? s : Prefix + s + Suffix;
    }
}
