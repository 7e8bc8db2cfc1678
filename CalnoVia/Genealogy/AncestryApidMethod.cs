/*
 * Bit flags for citation detail, memo, reference and source element; Any sets all four bits,
 * giving 0xF.
 */
using System;

namespace CalnoVia.Genealogy;

[Flags]
public enum AncestryApidMethod
{
    None,
    CitationDetail = 0x1,
    CitationMemo = 0x2,
    CitationReference = 0x4,
    SourceElement = 0x8,
    Any = CitationDetail | CitationMemo | CitationReference | SourceElement
}
