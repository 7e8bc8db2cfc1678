/*
 * Combinable single-bit style flags; the eight single flags fill every bit of the byte.
 */
using CalnoVia.Utility;
using System;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF;
[Flags]
public enum StyleProperties : byte
{
	None = 0,
	Bold = 1,
	Italic = 2,
	Underline = 4,
	StrikeThrough = 8,
	FontFamily = 16,
	FontSize = 32,
	Color = 64,
	BackgroundColor = 128,
	/// <summary>
	/// Equals 240: 16 + 32 + 64 + 128.
	/// </summary>
	Span = FontFamily | FontSize | Color | BackgroundColor,
}
