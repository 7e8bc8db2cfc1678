using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;
using static CalnoVia.Text.StringExtensions;

namespace CalnoVia.Genealogy;

/// <summary>
///   Format citation parts in the classic style one normally finds
///   in footnotes, short footnotes, and bibliographies.
///   </summary>
public sealed class FormatSourceStandard : IPartsFormat
{
    const string _kSpace = " ";
    const string _kCommaSpace = ", ";

    /// <summary>
    ///   Name of the format.
    ///   </summary>
    public string Name
        => nameof(FormatSourceStandard);

    /// <summary>
    ///   Format the source using the given parts.
    ///   </summary>
    /// <param name="parts">
    ///   Source parts.
    ///   </param>
    /// <returns>
    ///   Formatted source citation.
    ///   </returns>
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
    ///   Format the source using the given parts and output format.
    ///   </summary>
    /// <param name="parts">
    ///   Source parts.
    ///   </param>
    /// <param name="formatType">
    ///   Output format.
    ///   </param>
    /// <returns>
    ///   Formatted source citation.
    ///   </returns>
    public string Format(INamedParts parts, PartsFormatType formatType)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts, formatType).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    ///   Format a source output citation (the most common usage)
    ///   and write output to the buffer.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Source parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        Emit e = new(sb);
        // A non-empty FullFootnote part replaces the assembled citation entirely. The indexer
        // result is dereferenced, so a missing part must come back non-null.
        if (parts["FullFootnote"]!.Length > 0)
        {
            e.Append(parts["FullFootnote"]);
            return sb;
        }

        e.Append(parts["Author"]);
        e.Append(_kCommaSpace, parts["Title"]);
        // Publication is wrapped in parentheses after a space, e.g. "Author, Title (Publication),
        // Page".
        e.Append(_kSpace, "(", parts["Publication"], ")");
        e.Append(_kCommaSpace, parts["Comment"]);
        e.Append(_kCommaSpace, parts["Page"]);
        e.Append(_kCommaSpace, parts["Note"]);
        e.Append(_kCommaSpace, parts["Text"]);
        return sb;
    }

    /// <summary>
    ///   Format a source according to the given output format.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Source parts.
    ///   </param>
    /// <param name="formatType">
    ///   Citation format type.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
    {
        // Any type other than ShortFootnote or Bibliography falls back to the full footnote.
        if (formatType == PartsFormatType.ShortFootnote)
        {
            return FormatShortFootnote(sb, parts);
        }

        if (formatType == PartsFormatType.Bibliography)
        {
            return FormatBibliography(sb, parts);
        }

        return Format(sb, parts);
    }

    /// <summary>
    ///   Format a source citation for a short footnote.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Source citation parts.
    ///   </param>
    /// <returns>
    ///   Output section.
    ///   </returns>
    public static StringBuilder FormatShortFootnote(StringBuilder sb, INamedParts parts)
    {
        Emit e = new(sb);
        // A non-empty ShortFootnote part overrides the assembled one, which is Author, Title and
        // Page only.
        if (parts["ShortFootnote"]!.Length > 0)
        {
            e.Append(parts["ShortFootnote"]);
            return sb;
        }

        e.Append(parts["Author"]);
        e.Append(_kCommaSpace, parts["Title"]);
        e.Append(_kCommaSpace, parts["Page"]);
        return sb;
    }

    /// <summary>
    ///   Format a source citation for a bibliography.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Source citation parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public static StringBuilder FormatBibliography(StringBuilder sb, INamedParts parts)
    {
        Emit e = new(sb);
        // A non-empty Bibliography part overrides the assembled one, which is Author, Title and
        // (Publication) with no page.
        if (parts["Bibliography"]!.Length > 0)
        {
            e.Append(parts["Bibliography"]);
            return sb;
        }

        e.Append(parts["Author"]);
        e.Append(_kCommaSpace, parts["Title"]);
        e.Append(_kSpace, "(", parts["Publication"], ")");
        return sb;
    }
}
