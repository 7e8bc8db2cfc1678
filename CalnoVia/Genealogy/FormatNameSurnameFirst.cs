/*
 * Formats names surname first: pre-surname and surname, then title, the given name or a chosen
 * substitute part, nickname, suffix and other. These are joined by a separator threaded through
 * successive Emit calls. Every public overload, whatever formatType it receives, funnels into
 * FormatInt with "Given" unless FormatWithGivenPart names another part. The string overloads
 * borrow and return a pooled builder.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public class FormatNameSurnameFirst : INameFormat, IPartsFormat {
    const string kSpace = " ";
    const string kCommaSpace = ", ";
    const int kNotFound = -1;

    const int kInitialBuilderLength = 64;

    public FormatNameSurnameFirst() {
        DelimiterForSuffix = kCommaSpace;
    }

    public string Name => nameof(FormatNameSurnameFirst);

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
            return FormatInt(sb, parts, "Given").ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public string Format(INamedParts parts, PartsFormatType formatType) {
        var sb = StringBuilderPool.Get();
        try {
            return FormatInt(sb, parts, "Given").ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts) {
        return FormatInt(sb, parts, "Given");
    }

    public StringBuilder FormatWithGivenPart(StringBuilder sb, INamedParts parts, string partName) {
        return FormatInt(sb, parts, partName);
    }

    StringBuilder FormatInt(StringBuilder sb, INamedParts parts, string partName) {
        // Computed up front so the initials form serves both the Given case and the fallback when
        // a substitute part is empty.
        string given = UseMiddleInitials ? NameTransform.GetGivenAndMiddleInitials(parts["Given"], true) : parts["Given"];

        var emit = new Emit(sb);
        emit.Append(parts["PreSurname"]);
        emit.Append(kSpace, parts["Surname"]);

        // The returned separator is handed to each following Append, so later parts continue the
        // same tail.
        string tail = emit.Append(kCommaSpace, kSpace, string.Empty, parts["Title"], string.Empty);

        // Cases: partName Given with a value writes given; another part with a value writes that
        // part; another part that is empty falls back to given; an empty Given writes nothing
        // here.
        string name = parts[partName];
        if (name.IsNullOrEmpty() == false) {
            if (partName.Equals("Given")) {
                tail = emit.Append(tail, kSpace, string.Empty, given, string.Empty);
            } else {
                tail = emit.Append(tail, kSpace, string.Empty, name, string.Empty);
            }
        } else if (!partName.Equals("Given")) {
            tail = emit.Append(tail, kSpace, string.Empty, given, string.Empty);
        }

        // The nickname appears only in the Given layout, never alongside a substitute part.
        if (partName.Equals("Given")) {
            tail = emit.Append(tail, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(\"", parts["Nickname"], "\")"), string.Empty);
        }

        tail = emit.Append(tail, kSpace, string.Empty, parts["Suffix"], string.Empty);
        emit.Append(tail, kSpace, string.Empty, FormatNameStandard.GetPartWithDelimiters("(", parts["Other"], ")"), string.Empty);

        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        return Format(sb, parts);
    }

    public string FormatN(TagName name) {
        var sb = StringBuilderPool.Get();
        try {
            return FormatInt(sb, name.Parts, "Given").ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }
}
