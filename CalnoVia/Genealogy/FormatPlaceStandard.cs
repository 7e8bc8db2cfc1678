using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
///   Format a place normally, using commas between parts.
///   </summary>
public sealed class FormatPlaceStandard : IPartsFormat
{
    /// <summary>
    /// Shared across calls through Reset, so one instance formats one place at a time.
    /// </summary>
    readonly Emit _emit;
    readonly bool _noDetail;
    const string kCommaSpace = ", ";

    /// <summary>
    ///   Create place standard formatter.
    ///   </summary>
    public FormatPlaceStandard()
        : this(false)
    {
    }

    public FormatPlaceStandard(bool noDetail)
    {
        _emit = new();
        _noDetail = noDetail;
    }

    /// <summary>
    ///   Name of formatter
    ///   </summary>
    public string Name
    {
        [DebuggerStepThrough]
        get => "FormatPlaceStandard";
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

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
    {
        return Format(sb, parts);
    }

    /// <summary>
    ///   Format the place.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Place components.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        _emit.Reset(sb);

        // If we have @Full, assume it is the preferred output
        // and doesn't need parsing
        if (!string.IsNullOrEmpty(parts["@Full"]))
        {
            if (!_noDetail)
            {
                _emit.Append(parts["Detail"]);
            }

            _emit.Append(kCommaSpace, parts["@Full"]);
        }
        else
        {
            // Order runs from smallest to largest: Addressee, Detail, address lines, City, State,
            // Country.
            _emit.Append(parts["Addressee"]);
            if (!_noDetail)
            {
                _emit.Append(kCommaSpace, parts["Detail"]);
            }
            _emit.Append(kCommaSpace, parts["Address1"]);
            _emit.Append(kCommaSpace, parts["Address2"]);
            _emit.Append(kCommaSpace, parts["Address3"]);
            _emit.Append(kCommaSpace, parts["City"]);
            _emit.Append(kCommaSpace, parts["State"]);
            _emit.Append(kCommaSpace, parts["Country"]);
        }

        return sb;
    }
}
