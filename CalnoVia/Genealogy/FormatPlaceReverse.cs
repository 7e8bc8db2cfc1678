/*
 * Writes a place's parts in reverse order, country first, into a pooled or caller-supplied
 * StringBuilder. When the @Full part is non-empty, it is split on commas and its pieces are
 * written last to first, followed by Detail. Otherwise the separate parts are written from Country
 * down to Addressee. The noDetail flag drops Detail in both paths, and each Format call resets the
 * instance's single Emit writer onto the current buffer.
 */
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
///   Format a place in the classic sort-inverted manner, usually
///   for sorting but there are cases where it's
///   expected that "Germany, Berlin" will be the displayed output.
///   </summary>
public sealed class FormatPlaceReverse : IPartsFormat
{
    /// <summary>
    /// Shared by every Format call on this instance; Reset rebinds it to the buffer being written.
    /// </summary>
    readonly Emit _emit;
    readonly bool _noDetail;
    const string kCommaSpace = ", ";

    public FormatPlaceReverse()
        : this(false)
    {
    }

    public FormatPlaceReverse(bool noDetail)
    {
        _emit = new();
        _noDetail = noDetail;
        // Callers can replace the default ", " separator through the setter.
        Delimiter = kCommaSpace;
    }

    public string Delimiter
    {
        [DebuggerStepThrough]
        get;
        set;
    }

    /// <summary>
    ///   Name of formatter
    ///   </summary>
    public string Name
    {
        [DebuggerStepThrough]
        get => "FormatPlaceReverse";
    }

    public string Format(INamedParts parts)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// formatType is ignored here, so every use gets the same reversed output.
    /// </summary>
    public string Format(INamedParts parts, PartsFormatType formatType)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        _emit.Reset(sb);
        if (!string.IsNullOrEmpty(parts["@Full"]))
        {
            // Full is first, parts are reversed
            string[] names = parts["@Full"]!.Split(",");
            // Walking from the last piece means a @Full of "Berlin, Germany" emits "Germany"
            // before "Berlin", each piece trimmed.
            for (int i = names.Length - 1; i >= 0; i--)
            {
                _emit.Append(Delimiter, names[i].Trim());
            }

            if (!_noDetail)
            {
                // In the @Full path, Detail follows the reversed pieces rather than preceding
                // them.
                _emit.Append(Delimiter, parts["Detail"]);
            }
        }
        else
        {
            _emit.Append(parts["Country"]);
            _emit.Append(Delimiter, parts["State"]);
            _emit.Append(Delimiter, parts["City"]);
            _emit.Append(Delimiter, parts["Address3"]);
            _emit.Append(Delimiter, parts["Address2"]);
            _emit.Append(Delimiter, parts["Address1"]);
            if (!_noDetail)
            {
                _emit.Append(Delimiter, parts["Detail"]);
            }

            _emit.Append(Delimiter, parts["Addressee"]);
        }

        sb.Trim();
        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
        => Format(sb, parts);
}
