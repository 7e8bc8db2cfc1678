/*
 * Renders a source's named parts as text, one "Key:[value]" entry per non-empty part, passed to
 * Emit with a newline-and-four-space prefix. Three key lists fix which parts appear and in what
 * order: full, short footnote and bibliography. The string overloads borrow a pooled
 * StringBuilder, fill it through the StringBuilder overloads and hand it back afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed partial class FormatSourceWithNames
    : IPartsFormat {
    #region IPartsFormat

    public string Name { get; } = "FormatSourceWithNames";

    public string Format(INamedParts parts) {
        var sb = StringBuilderPool.Get();
        try {
            // ToString runs before the finally block returns the builder to the pool, so the
            // result is copied out before the builder can be reused.
            return this.Format(sb, parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public string Format(
        INamedParts parts,
        PartsFormatType formatType
    ) {
        var sb = StringBuilderPool.Get();
        try {
            return this.Format(sb, parts, formatType).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// The full keys come first in fixed order, then any other keys the parts hold. Distinct drops
    /// repeats, so parts keyed {Title, Extra} give the eight full keys followed by Extra.
    /// </summary>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
        => this.FormatWithPartNames(sb, parts,
                _partsFull.Concat(parts.Keys).Distinct().ToArray());

    /// <summary>
    /// Any format type other than ShortFootnote or Bibliography uses the full layout.
    /// </summary>
    public StringBuilder Format(
        StringBuilder sb,
        INamedParts parts,
        PartsFormatType formatType
    ) => formatType switch {
            PartsFormatType.ShortFootnote => this.FormatShortFootnote(sb, parts),
            PartsFormatType.Bibliography => this.FormatBibliography(sb, parts),
            _ => this.Format(sb, parts)
        };

    public StringBuilder FormatShortFootnote(
            StringBuilder sb,
            INamedParts parts)
        => this.FormatWithPartNames(sb, parts,
                _partsShort);

    public StringBuilder FormatBibliography(
            StringBuilder sb,
            INamedParts parts)
        => this.FormatWithPartNames(sb, parts,
                _partsBibliography);

    #endregion
    #region Singleton private class

    private const string kCommaSpace = ", ";
    private readonly string kNewlinePrefix
        = Environment.NewLine + "    ";
    private static readonly string[] _partsFull = [
        "_ID", "_TYPE", "Author", "Title", "Page",
        "Publication", "Note", "Text"
    ];

    private static readonly string[] _partsShort = [
        "_ID", "_TYPE", "Author", "Title", "Page"
    ];

    private static readonly string[] _partsBibliography = [
        "_ID", "_TYPE", "Author", "Title", "Publication"
    ];

    private StringBuilder FormatWithPartNames(
        StringBuilder sb,
        INamedParts parts,
        string[] partNames
    ) {
        Emit emit = new(sb);
        for (int i = 0; i < partNames.Length; i++) {
            var key = partNames[i];
            var value = parts[key];
            // Null or empty parts are skipped, so missing keys produce no entry.
            if (string.IsNullOrEmpty(value)) continue;
            // "A\r\nB\nC" becomes "A, B, C", keeping each entry on one line.
            value = NewLineRe().Replace(value, kCommaSpace);
            // Each part after the first starts on a new line indented four spaces.
            emit.Append(kNewlinePrefix,
                key + ":[", value, "]");
        }
        return sb;
    }

    private static readonly Regex _newLineRe = new(@"\r\n?|\n");
    private static Regex NewLineRe() => _newLineRe;

    #endregion
}
