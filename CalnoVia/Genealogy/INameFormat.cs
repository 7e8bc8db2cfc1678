/*
 * Name format settings (suffix delimiter, surname order, middle initials) plus FormatN, which
 * formats a name tag that may be null.
 */
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public interface INameFormat : IPartsFormat
{
    public string DelimiterForSuffix { get; set; }

    bool SurnameIsFirst { get; }

    public bool UseMiddleInitials { get; set; }

    string FormatN(TagName? name);
}
