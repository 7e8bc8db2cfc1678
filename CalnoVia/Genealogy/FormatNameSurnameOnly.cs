/*
 * Reduces a name to its pre-surname and surname, ignoring every other part, every format type and
 * the UseMiddleInitials setting. All public overloads, including the pooled-builder string ones,
 * route to the static FormatInt. Pre-surname "van" with surname "Dyke" is written in that order
 * with a space between them.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public class FormatNameSurnameOnly : INameFormat, IPartsFormat {
    const string kCommaSpace = ", ";
    const int kInitialBuilderLength = 64;
    const string kSpace = " ";

    public FormatNameSurnameOnly() {
        DelimiterForSuffix = string.Empty;
    }

    public string Name => nameof(FormatNameSurnameOnly);
    public string DelimiterForSuffix { get; set; }

    public bool SurnameIsFirst => true;

    public bool UseMiddleInitials { get; set; }

    public string Format(INamedParts parts) {
        var sb = StringBuilderPool.Get();
        try {
            return FormatInt(sb, parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public string Format(INamedParts parts, PartsFormatType formatType) {
        var sb = StringBuilderPool.Get();
        try {
            return FormatInt(sb, parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts) {
        return FormatInt(sb, parts);
    }

    /// <summary>
    /// Takes no part name, so it returns exactly what Format does.
    /// </summary>
    public StringBuilder FormatWithGivenPart(StringBuilder sb, INamedParts parts) {
        return FormatInt(sb, parts);
    }

    /// <summary>
    /// Static because it reads no instance settings; the pre-surname is appended first, so the
    /// space prefix is passed only with the surname.
    /// </summary>
    static StringBuilder FormatInt(StringBuilder sb, INamedParts parts) {
        var emit = new Emit(sb);
        emit.Append(parts["PreSurname"]);
        emit.Append(kSpace, parts["Surname"]);
        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        return Format(sb, parts);
    }

    public string FormatN(TagName name) {
        var sb = StringBuilderPool.Get();
        try {
            return FormatInt(sb, name.Parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }
}
