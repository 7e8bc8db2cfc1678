namespace CalnoVia.TMG;

using System;
using System.Collections.Generic;
using XBaseReader;

/// <summary>Represents a row from the PERSON ($) table, with the project's custom flags as extra columns.</summary>
public sealed class TmgPersonRow : IXBaseRowClass, IXBaseExtraColumns
{
	/// <summary>The number of standard columns; custom flag columns are numbered from here.</summary>
	public const int FieldCount = 12;

	private List<KeyValuePair<string, string>>? _customFlags;

	public int IXRN { get; private set; }

	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the person number, which other tables use to refer to the person.</summary>
	[XBaseColumnAttribute(Field = "PER_NO", Index = 1)]
	public int PER_NO { get; private set; }

	/// <summary>Gets the ID number the user sees.</summary>
	[XBaseColumnAttribute(Field = "REF_ID", Index = 2)]
	public int REF_ID { get; private set; }

	[XBaseColumnAttribute(Field = "REFERENCE", Index = 3)]
	public string REFERENCE { get; private set; }

	[XBaseColumnAttribute(Field = "SEX", Index = 4)]
	public char SEX { get; private set; }

	/// <summary>Gets the living flag: 'Y', 'N' or '?'.</summary>
	[XBaseColumnAttribute(Field = "LIVING", Index = 5)]
	public char LIVING { get; private set; }

	[XBaseColumnAttribute(Field = "BIRTHORDER", Index = 6)]
	public string BIRTHORDER { get; private set; }

	[XBaseColumnAttribute(Field = "MULTIBIRTH", Index = 7)]
	public char MULTIBIRTH { get; private set; }

	[XBaseColumnAttribute(Field = "ADOPTED", Index = 8)]
	public char ADOPTED { get; private set; }

	[XBaseColumnAttribute(Field = "ANCE_INT", Index = 9)]
	public char ANCE_INT { get; private set; }

	[XBaseColumnAttribute(Field = "DESC_INT", Index = 10)]
	public char DESC_INT { get; private set; }

	[XBaseColumnAttribute(Field = "LAST_EDIT", Index = 11)]
	public DateTime? LAST_EDIT { get; private set; }

	/// <summary>Gets the ID of the row, which is the REF_ID.</summary>
	public int ID => REF_ID;

	public bool Skip { get; private set; }

	public int CustomFlagCount => _customFlags?.Count ?? 0;

	/// <summary>Gets the custom flag values, keyed by flag label.</summary>
	public IEnumerable<KeyValuePair<string, string>> CustomFlags => _customFlags ?? [];

	public void SetExtraColumn(ClassColumn column, string value)
	{
		_customFlags ??= [];
		_customFlags.Add(new KeyValuePair<string, string>(column.Label, value));
	}
}
