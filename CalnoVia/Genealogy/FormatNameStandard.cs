/*
 * Formats name parts in reading order: title, given, nickname, pre-surname, surname, suffix,
 * other. For the SortKey and Surname format types it switches to a surname-first order with comma
 * separators. Two variants either drop the nickname or replace the given name with another named
 * part. GetPartWithDelimiters and PartDelimiters are shared with the other name formatters to wrap
 * the nickname and other parts only when they are not already delimited. The string overloads
 * borrow a pooled builder and return it in a finally block after copying out the text.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public class FormatNameStandard : INameFormat, IPartsFormat {
    /// <summary>
    /// A part that already contains a double quote, apostrophe or opening parenthesis counts as
    /// delimited and is left unwrapped.
    /// </summary>
    internal static readonly char[] PartDelimiters = new[] { '\"', '\'', '(' };

    const string kSpace = " ";
    const string kCommaSpace = ", ";
    const int kNotFound = -1;

    const int kInitialBuilderLength = 64;

    public FormatNameStandard() {
        DelimiterForSuffix = kCommaSpace;
    }

    public string Name => nameof(FormatNameStandard);
    public string DelimiterForSuffix { get; set; }

    public bool SurnameIsFirst => true;

    bool useMiddle;

    public bool UseMiddleInitials {
        get => useMiddle;
        set => useMiddle = value;
    }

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
        // Given goes through NameTransform.GetGivenAndMiddleInitials only when UseMiddleInitials
        // is set; otherwise it is written unchanged.
        if (UseMiddleInitials) {
            string given = NameTransform.GetGivenAndMiddleInitials(parts["Given"], true);
            emit.Append(kSpace, given);
        } else {
            emit.Append(kSpace, parts["Given"]);
        }

        emit.Append(kSpace, GetPartWithDelimiters("(\"", parts["Nickname"], "\")"));
        emit.Append(kSpace, parts["PreSurname"]);
        emit.Append(kSpace, parts["Surname"]);
        // DelimiterForSuffix is comma-space unless a caller has replaced it.
        emit.Append(DelimiterForSuffix, parts["Suffix"]);
        emit.Append(kSpace, GetPartWithDelimiters("(", parts["Other"], ")"));
        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        // SortKey starts with pre-surname and surname and puts the given name after a comma-space;
        // Surname starts directly with the given name; any other type falls through to the full
        // layout.
        if ((formatType == PartsFormatType.SortKey) || (formatType == PartsFormatType.Surname)) {
            var emit = new Emit(sb);
            if (formatType == PartsFormatType.SortKey) {
                emit.Append(parts["PreSurname"]);
                emit.Append(kSpace, parts["Surname"]);
            }

            emit.Append(kCommaSpace, parts["Given"]);

            string sepCommaSpace = kCommaSpace;
            // The separator returned by each five-argument Append is passed to the next one; the
            // two-argument nickname call in between neither reads nor updates it.
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, string.Empty, parts["Suffix"], string.Empty);
            emit.Append(kSpace, GetPartWithDelimiters("(\"", parts["Nickname"], "\")"));
            // The title is parenthesized here, unlike the full layout, where it leads unwrapped.
            sepCommaSpace = emit.Append(sepCommaSpace, kSpace, "(", parts["Title"], ")");
            emit.Append(sepCommaSpace, kSpace, string.Empty, GetPartWithDelimiters("(", parts["Other"], ")"), string.Empty);
            return sb;
        }

        return Format(sb, parts);
    }

    public string FormatN(TagName name) {
        var sb = StringBuilderPool.Get();
        try {
            return Format(sb, name.Parts).ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// Writes the value of partName in place of Given when that value is non-empty and falls back
    /// to Given otherwise; no nickname is written and middle initials are not applied.
    /// </summary>
    public StringBuilder FormatWithGivenPart(StringBuilder sb, INamedParts parts, string partName) {
        var emit = new Emit(sb);
        emit.Append(parts["Title"]);
        string name = parts[partName];
        if (name.IsNullOrEmpty() == false) {
            emit.Append(kSpace, name);
        } else {
            emit.Append(kSpace, parts["Given"]);
        }

        emit.Append(kSpace, parts["PreSurname"]);
        emit.Append(kSpace, parts["Surname"]);
        emit.Append(DelimiterForSuffix, parts["Suffix"]);
        emit.Append(kSpace, GetPartWithDelimiters("(", parts["Other"], ")"));
        return sb;
    }

    /// <summary>
    /// Same order as the full layout minus the nickname, including the UseMiddleInitials switch.
    /// </summary>
    public StringBuilder FormatWithoutNickname(StringBuilder sb, INamedParts parts) {
        var emit = new Emit(sb);
        emit.Append(parts["Title"]);

        if (UseMiddleInitials) {
            string given = NameTransform.GetGivenAndMiddleInitials(parts["Given"], true);
            emit.Append(kSpace, given);
        } else {
            emit.Append(kSpace, parts["Given"]);
        }

        emit.Append(kSpace, parts["PreSurname"]);
        emit.Append(kSpace, parts["Surname"]);
        emit.Append(DelimiterForSuffix, parts["Suffix"]);
        emit.Append(kSpace, GetPartWithDelimiters("(", parts["Other"], ")"));
        return sb;
    }

    /// <summary>
    /// Requires a non-null part. With prefix (" and suffix "), "Bill" gives ("Bill"), while 'Bill'
    /// or an empty part is returned unchanged.
    /// </summary>
    public static string GetPartWithDelimiters(string prefix, string part, string suffix) {
        if ((part.Length > 0) && (part.IndexOfAny(PartDelimiters) == kNotFound)) {
            return prefix + part + suffix;
        } else {
            return part;
        }
    }
}
