/*
 * Formats a person's name parts as one string with the surname wrapped in slashes. When the given
 * name or surname is null or empty, it writes placeholder text supplied at construction instead.
 * The string-returning overloads borrow a builder from StringBuilderPool, fill it through the
 * builder overloads and return it to the pool. The builder overloads write each part through Emit
 * in a fixed order. Only the SortKey and Surname format types take the surname-first path; every
 * other type falls through to the full layout.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class FormatNameForGendex : IPartsFormat {
    const string kSpace = " ";
    const string kCommaSpace = ", ";
    const int kNotFound = -1;
    const int kInitialBuilderLength = 64;

    static readonly char[] partDelimiters = new[] { '\"', '\'', '(' };

    readonly string _missingSurname;
    readonly string _missingGiven;

    public FormatNameForGendex(string missingSurname, string missingGiven) {
        _missingSurname = missingSurname;
        _missingGiven = missingGiven;
    }

    public string Name => "FormatNameForGendex";

    /// <summary>
    /// Writes the placeholder instead of a null or empty part, so the given-name position still
    /// appears in the output.
    /// </summary>
    static void EmitPartOrMissing(Emit emit, string prefix, string part, string missing) {
        if (String.IsNullOrEmpty(part)) {
            emit.Append(prefix, missing);
        } else {
            emit.Append(prefix, part);
        }
    }

    /// <summary>
    /// Works like EmitPartOrMissing but encloses the value in slashes: an empty surname with
    /// placeholder "?" is written as /?/ after the prefix.
    /// </summary>
    static void EmitSurnameOrMissing(Emit emit, string prefix, string part, string missing) {
        if (String.IsNullOrEmpty(part)) {
            emit.Append(prefix, "/", missing, "/");
        } else {
            emit.Append(prefix, "/", part, "/");
        }
    }

    public string Format(INamedParts parts) {
        var sb = StringBuilderPool.Get();
        try {
            // ToString copies the text out before the finally block returns the builder to the
            // pool, where it may be handed to another caller.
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

    /// <summary>
    /// Full layout order is title, given (or its placeholder), nickname, pre-surname, slashed
    /// surname, comma-separated suffix, then the parenthesized other part.
    /// </summary>
    public StringBuilder Format(StringBuilder sb, INamedParts parts) {
        var emit = new Emit(sb);
        emit.Append(parts["Title"]);

        EmitPartOrMissing(emit, kSpace, parts["Given"], _missingGiven);
        // The nickname is wrapped in a parenthesis and quotes unless it already contains a double
        // quote, apostrophe or opening parenthesis: "Jack" becomes ("Jack").
        emit.Append(kSpace, FormatNameStandard.GetPartWithDelimiters("(\"", parts["Nickname"], "\")"));

        emit.Append(kSpace, parts["PreSurname"]);
        EmitSurnameOrMissing(emit, kSpace, parts["Surname"], _missingSurname);

        emit.Append(kCommaSpace, parts["Suffix"]);

        emit.Append(kSpace, FormatNameStandard.GetPartWithDelimiters("(", parts["Other"], ")"));

        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        if ((formatType == PartsFormatType.SortKey) || (formatType == PartsFormatType.Surname)) {
            var emit = new Emit(sb);

            // Surname layout starts with the given name (Emit writes no leading separator);
            // SortKey adds pre-surname and surname first.
            if (formatType == PartsFormatType.SortKey) {
                emit.Append(parts["PreSurname"]);
                EmitPartOrMissing(emit, kSpace, parts["Surname"], _missingSurname);
            }

            EmitPartOrMissing(emit, kCommaSpace, parts["Given"], _missingGiven);

            // Each five-argument Append returns the separator handed to the next call, so the
            // separator state carries from suffix through nickname and title to other.
            string sepCommaSpace = kCommaSpace;
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, string.Empty, parts["Suffix"], string.Empty);
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(\"", parts["Nickname"], "\")"), string.Empty);
            // In the sort layouts the title is parenthesized and trails the name, whereas the full
            // layout opens with it unwrapped.
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, "(", parts["Title"], ")");
            emit.Append(sepCommaSpace, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(", parts["Other"], ")"), string.Empty);
            return sb;
        }

        return Format(sb, parts);
    }

    /// <summary>
    /// Full is neither SortKey nor Surname, so this always reaches the full layout.
    /// </summary>
    public string FormatN(TagName name) {
        var sb = StringBuilderPool.Get();
        try {
            return Format(sb, name.Parts, PartsFormatType.Full).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }
}
