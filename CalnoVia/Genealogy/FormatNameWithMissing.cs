/*
 * Formats names in reading order like the standard formatter. When the given name or surname is
 * null or empty, it writes placeholder text supplied at construction instead. Middle initials and
 * the suffix delimiter are configurable. SortKey and Surname format types switch to a
 * surname-first, comma-separated layout; every other type, including Full as used by FormatN,
 * produces the reading-order layout. The string overloads borrow a pooled builder and return it
 * after copying out the result.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class FormatNameWithMissing : INameFormat, IPartsFormat {
    const string kSpace = " ";
    const string kCommaSpace = ", ";
    const int kNotFound = -1;
    const int kInitialBuilderLength = 64;

    readonly string _missingSurname;
    readonly string _missingGiven;

    public FormatNameWithMissing(string missingSurname, string missingGiven) {
        DelimiterForSuffix = kCommaSpace;
        _missingSurname = missingSurname;
        _missingGiven = missingGiven;
    }

    public string Name => nameof(FormatNameWithMissing);
    public string DelimiterForSuffix { get; set; }

    public bool SurnameIsFirst => false;

    public bool UseMiddleInitials { get; set; }

    public string Format(INamedParts parts) {
        var sb = StringBuilderPool.Get();
        try {
            return Format(sb, parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public string Format(INamedParts parts, PartsFormatType formatType) {
        var sb = StringBuilderPool.Get();
        try {
            return Format(sb, parts, formatType).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts) {
        var emit = new Emit(sb);
        emit.Append(parts["Title"]);

        // The placeholder test runs on the transformed given name when middle initials are on, so
        // the result of GetGivenAndMiddleInitials decides whether the placeholder appears.
        string given = UseMiddleInitials ? NameTransform.GetGivenAndMiddleInitials(parts["Given"], true) : parts["Given"];
        EmitPartOrMissing(emit, kSpace, given, _missingGiven);

        emit.Append(kSpace, FormatNameStandard.GetPartWithDelimiters("(\"", parts["Nickname"], "\")"));
        emit.Append(kSpace, parts["PreSurname"]);
        // An empty surname still fills the surname slot: with placeholder "?", a surname-less name
        // has "?" just before any suffix.
        EmitPartOrMissing(emit, kSpace, parts["Surname"], _missingSurname);

        emit.Append(DelimiterForSuffix, parts["Suffix"]);

        emit.Append(kSpace, FormatNameStandard.GetPartWithDelimiters("(", parts["Other"], ")"));

        return sb;
    }

    /// <summary>
    /// Writes the placeholder instead of a null or empty part, so that position is present in the
    /// output.
    /// </summary>
    static void EmitPartOrMissing(Emit emit, string prefix, string part, string missing) {
        if (String.IsNullOrEmpty(part)) {
            emit.Append(prefix, missing);
        } else {
            emit.Append(prefix, part);
        }
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        if ((formatType == PartsFormatType.SortKey) || (formatType == PartsFormatType.Surname)) {
            var emit = new Emit(sb);

            // The sort key begins with the pre-surname and the surname or its placeholder; this
            // path uses the raw Given, so UseMiddleInitials has no effect here.
            if (formatType == PartsFormatType.SortKey) {
                emit.Append(parts["PreSurname"]);
                EmitPartOrMissing(emit, kSpace, parts["Surname"], _missingSurname);
            }

            // In the Surname layout the given name starts the output; Emit writes no leading comma-space.
            EmitPartOrMissing(emit, kCommaSpace, parts["Given"], _missingGiven);

            // Each five-argument Append returns the separator for the next, carrying it through
            // suffix, nickname, the parenthesized title and other.
            string sepCommaSpace = kCommaSpace;
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, string.Empty, parts["Suffix"], string.Empty);
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(\"", parts["Nickname"], "\")"), string.Empty);
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, "(", parts["Title"], ")");
            emit.Append(sepCommaSpace, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(", parts["Other"], ")"), string.Empty);
            return sb;
        }

        return Format(sb, parts);
    }

    public string FormatN(TagName name) {
        var sb = StringBuilderPool.Get();
        try {
            return Format(sb, name.Parts, PartsFormatType.Full).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }
}
