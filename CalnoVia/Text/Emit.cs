namespace CalnoVia.Text;

/// <summary>
/// Appends the parts of a formatted value to a builder. Null or empty parts are skipped, and a
/// part's prefix (separator) is written only once something has been emitted since the
/// constructor or the last Reset, so no separator leads or doubles.
/// </summary>
public sealed class Emit
{
    private StringBuilder _sb;
    private bool _emitted;

    /// <summary>
    /// Emits to a builder of its own, read back with ToString.
    /// </summary>
    public Emit()
        : this(new StringBuilder())
    {
    }

    public Emit(StringBuilder sb)
    {
        _sb = sb;
    }

    /// <summary>
    /// Starts again: the next part gets no prefix.
    /// </summary>
    public void Reset()
    {
        _emitted = false;
    }

    public void Reset(StringBuilder sb)
    {
        _sb = sb;
        _emitted = false;
    }

    /// <summary>
    /// Empties the builder and starts again.
    /// </summary>
    public void Clear()
    {
        _sb.Clear();
        _emitted = false;
    }

    public override string ToString() => _sb.ToString();

    public void Append(string? part)
    {
        Append(string.Empty, string.Empty, part, string.Empty);
    }

    public void Append(string prefix, string? part)
    {
        Append(prefix, string.Empty, part, string.Empty);
    }

    /// <summary>
    /// Writes prefix (when something was emitted before), before, part and after; nothing when
    /// part is empty.
    /// </summary>
    public void Append(string prefix, string before, string? part, string after)
    {
        if (string.IsNullOrEmpty(part))
        {
            return;
        }
        if (_emitted)
        {
            _sb.Append(prefix);
        }
        _sb.Append(before).Append(part).Append(after);
        _emitted = true;
    }

    /// <summary>
    /// Like Append(prefix, before, part, after) with separator; returns nextSeparator when the part
    /// was written, else separator, for the caller to pass to the next part.
    /// </summary>
    public string Append(string separator, string nextSeparator, string before, string? part, string after)
    {
        if (string.IsNullOrEmpty(part))
        {
            return separator;
        }
        Append(separator, before, part, after);
        return nextSeparator;
    }

    /// <summary>
    /// Appends part, or missing in its place when part is empty.
    /// </summary>
    public void AppendMissing(string prefix, string? part, string? missing)
    {
        Append(prefix, string.IsNullOrEmpty(part) ? missing : part);
    }
}
