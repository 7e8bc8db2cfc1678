/*
 * Builds GEDCOM-style name strings with the surname between slashes, turning any slash inside a
 * part into an underscore. Each optional part is gated by its Include flag, and the constructor
 * sets all of those flags true. PrefixInSurname decides whether the pre-surname goes inside the
 * slashes. The suffix passes through a SuffixValue that is rebuilt when SuffixComma changes, and
 * the suffix's first character picks its separator. The string overloads wrap the builder overload
 * with a pooled builder, and formatType does not alter the output.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public class FormatNameGedcom : INameFormat, IPartsFormat {
    const string kSpace = " ";
    const string kCommaSpace = ", ";
    const char kComma = ',';
    const int kNotFound = -1;
    const int kInitialBuilderLength = 64;

    /// <summary>
    /// Created in the constructor and replaced only when SuffixComma takes a different value; the
    /// SuffixComma getter and GetSuffix dereference it without a null check.
    /// </summary>
    SuffixValue? suffixValue;

    public FormatNameGedcom() {
        DelimiterForSuffix = kCommaSpace;
        suffixValue = new SuffixValue(SuffixComma.Insert);
        IncludeNickname = true;
        IncludeOther = true;
        IncludePrefix = true;
        IncludePreSurname = true;
        IncludeSuffix = true;
        IncludeTitle = true;
    }

    public string DelimiterForSuffix { get; set; }
    public bool IncludeTitle { get; set; }
    public bool IncludePrefix { get; set; }
    public bool IncludeNickname { get; set; }
    public bool IncludePreSurname { get; set; }
    public bool IncludeSuffix { get; set; }
    public bool IncludeOther { get; set; }

    public SuffixComma SuffixComma {
        get => suffixValue!.SuffixComma;
        set {
            // Comparing first avoids building a new SuffixValue when the setting is unchanged.
            if (suffixValue?.SuffixComma != value) {
                suffixValue = new SuffixValue(value);
            }
        }
    }

    public string Name => nameof(FormatNameGedcom);

    bool prefixInSurname;

    public bool PrefixInSurname {
        get => prefixInSurname;
        set => prefixInSurname = value;
    }

    public bool SurnameIsFirst => false;

    public bool UseMiddleInitials { get; set; }

    /// <summary>
    /// Slashes delimit the surname in a GEDCOM name, so "Smith/Jones" becomes "Smith_Jones"; value
    /// must be non-null.
    /// </summary>
    public string AdjustPart(string value) {
        if (value.IndexOf('/') != kNotFound) {
            return value.Replace('/', '_');
        } else {
            return value;
        }
    }

    /// <summary>
    /// The delimiter test runs on the raw part before slash replacement: "Bill" becomes ("Bill"),
    /// 'Bill' or (Bill) is only slash-adjusted, and an empty part gives an empty string.
    /// </summary>
    public string AdjustDelimitedPart(string prefix, string part, string suffix) {
        if (part.Length > 0) {
            if (part.IndexOfAny(FormatNameStandard.PartDelimiters) == kNotFound) {
                return prefix + AdjustPart(part) + suffix;
            } else {
                return AdjustPart(part);
            }
        } else {
            return string.Empty;
        }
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

    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType) {
        return Format(sb, parts);
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts) {
        var emit = new Text.Emit(sb);

        if (IncludeTitle) {
            emit.Append(AdjustPart(parts["Title"]));
        }

        if (IncludePrefix) {
            emit.Append(kCommaSpace, AdjustPart(parts["Prefix"]));
        }

        emit.Append(kSpace, AdjustPart(parts["Given"]));

        if (IncludeNickname) {
            emit.Append(kSpace, AdjustDelimitedPart("(\"", parts["Nickname"], "\")"));
        }

        // With PrefixInSurname set, pre-surname "van" and surname "Dyke" are written as /van
        // Dyke/; otherwise as van /Dyke/, with the pre-surname outside the slashes.
        string preSurname = IncludePreSurname ? AdjustPart(parts["PreSurname"]) : "";
        if (prefixInSurname && !Text.StringExtensions.IsNullOrEmpty(preSurname)) {
            emit.Append(" /");
            emit.Append(preSurname);
            emit.Append(kSpace, AdjustPart(parts["Surname"]));
            emit.Append("/");
        } else {
            emit.Append(kSpace, preSurname);
            emit.Append(" /");
            emit.Append(AdjustPart(parts["Surname"]));
            emit.Append("/");
        }

        if (IncludeSuffix) {
            string suffix = GetSuffix(parts);
            // A suffix that comes back from SuffixValue starting with a comma is written directly
            // after the closing slash; any other suffix is set off by a space.
            if (String.IsNullOrEmpty(suffix) == false) {
                if (suffix[0] == kComma) {
                    emit.Append(suffix);
                } else {
                    emit.Append(kSpace, suffix);
                }
            }
        }

        if (IncludeOther) {
            emit.Append(kSpace, AdjustDelimitedPart("(", parts["Other"], ")"));
        }

        return sb;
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
    /// Slash replacement happens before SuffixValue sees the text, so its comma handling works on
    /// the adjusted suffix.
    /// </summary>
    public string GetSuffix(INamedParts parts) {
        string suffix = AdjustPart(parts["Suffix"]);
        return suffixValue!.GetValue(suffix);
    }
}
