/*
 * Bit flags for exhibit page placement; EmbedLeft, EmbedCenter and EmbedRight each also set Embed,
 * so EmbedLeft is 0x3.
 */
using System;

namespace CalnoVia.Genealogy;

[Flags]
public enum ExhibitPage
{
    Default = 0,
    Embed = 0x0001,
    EmbedLeft = 0x0002 | Embed,
    EmbedCenter = 0x0004 | Embed,
    EmbedRight = 0x0008 | Embed,
    Link = 0x0010,
    Scale = 0x0020,
    Ignore = 0x0080,
}
