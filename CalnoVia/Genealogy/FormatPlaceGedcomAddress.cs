using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
///   Format a place as for GEDCOM ADDR tag.
///   </summary>
public sealed class FormatPlaceGedcomAddress : IPartsFormat
{
    /// <summary>
    /// Reset with the caller's builder on every call, so one instance must not format two places at
    /// once.
    /// </summary>
    readonly Emit _emit;
    const string kCommaSpace = ", ";

    /// <summary>
    ///   Creates a FormatPlaceGedcomAddress instance.
    ///   </summary>
    public FormatPlaceGedcomAddress()
        => _emit = new();

    /// <summary>
    ///   Get the formatter name.
    ///   </summary>
    public string Name
    {
        [DebuggerStepThrough]
        get => "FormatPlaceGedcomAddress";
    }

    /// <summary>
    ///   Format a place.
    ///   </summary>
    /// <param name="parts">
    ///   Name parts
    ///   </param>
    /// <returns>
    ///   Formatted place.
    ///   </returns>
    public string Format(INamedParts parts)
    {
        StringBuilder sb = StringBuilderPool.Get(64);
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
    ///   Format a place using the specified format type.
    ///   </summary>
    /// <param name="parts">
    ///   Name parts.
    ///   </param>
    /// <param name="formatType">
    ///   Format type 
    ///   </param>
    /// <returns>
    ///   Formatted place.
    ///   </returns>
    public string Format(INamedParts parts, PartsFormatType formatType)
    {
        // The format type is ignored; every use gets the same address layout.
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            // Currently, output name, short footnote, and bibliography all resolve to
            // the same place format.
            return Format(sb, parts).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    ///   Format a place and write output to the buffer.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer
    ///   </param>
    /// <param name="parts">
    ///   Name parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
    {
        return Format(sb, parts);
    }

    /// <summary>
    ///   Format a place and write output to the buffer.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer
    ///   </param>
    /// <param name="parts">
    ///   Name parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        return Format(sb, parts, string.Empty);
    }

    public string Format(INamedParts parts, string addressee)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts, addressee).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    StringBuilder Format(StringBuilder sb, INamedParts parts, string addressee)
    {
        string nl = Environment.NewLine;
        _emit.Reset(sb);
        // An Addressee part takes precedence over the addressee argument.
        string add = parts["Addressee"];
        if (add.IsNullOrEmpty())
        {
            add = addressee;
        }

        _emit.Append(add);
        _emit.Append(nl, parts["Detail"]);
        _emit.Append(nl, parts["Address1"]);
        _emit.Append(nl, parts["Address2"]);
        _emit.Append(nl, parts["Address3"]);

        // The value returned by Append becomes the separator before the next part, so City, State
        // and Country share a line separated by ", ".
        nl = _emit.Append(nl, kCommaSpace, "", parts["City"]!, "");
        nl = _emit.Append(nl, kCommaSpace, "", parts["State"]!, "");
        _emit.Append(nl, kCommaSpace, "", parts["Country"]!, "");

        return sb;
    }
}
