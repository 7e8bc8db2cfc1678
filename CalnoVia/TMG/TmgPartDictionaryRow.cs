namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the PART_DICTIONARY table. I have renamed some columns for clarity.</summary>
public sealed class TmgPartDictionaryRow : IXBaseRowClass
{
	/// <summary>Gets the unique ID of the value.</summary>
	[XBaseColumnAttribute(Field = "UID", Index = 0)]
	public int UID { get; private set; }

	/// <summary>Gets the value.</summary>
	[XBaseColumnAttribute(Field = "VALUE", Index = 1)]
	public string VALUE { get; private set; }

	/// <summary>Gets the ID of the row. This is the UID property.</summary>
	public int ID => this.UID;

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
