namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the PART table. I have renamed some of the columns for clarity.</summary>
public sealed class TmgPartValueRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the unique ID of the value associated with the record.</summary>
	[XBaseColumnAttribute(Field = "UID", Index = 1)]
	public int UID { get; private set; }

	/// <summary>Gets the type ID for the value.</summary>
	[XBaseColumnAttribute(Field = "TYPE", Index = 2)]
	public short FieldIndex { get; private set; }

	/// <summary>Gets the ID of the record associated with the value.</summary>
	[XBaseColumnAttribute(Field = "ID", Index = 3)]
	public int TID { get; private set; }

	/// <summary>Gets the record number within DATA.</summary>
	[XBaseColumnAttribute(Field = "RECNO", Index = 4)]
	public int RecordID { get; private set; }

	/// <summary>Gets the ID of the row. This is always -1.</summary>
	public int ID => -1;

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
