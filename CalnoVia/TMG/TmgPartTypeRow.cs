namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the PARTU table. I have renamed some of the columns for clarity.</summary>
public sealed class TmgPartTypeRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the record number for the record.</summary>
	[XBaseColumnAttribute(Field = "ID", Index = 1)]
	public int ID { get; private set; }

	/// <summary>Gets the ID of the type of the value.</summary>
	[XBaseColumnAttribute(Field = "TYPE", Index = 2)]
	public short FieldIndex { get; private set; }

	/// <summary>Gets the value of the field for the individual.</summary>
	[XBaseColumnAttribute(Field = "VALUE", Index = 3)]
	public string Value { get; private set; }

	/// <summary>Sets the value of the field for the individual.</summary>
	/// <param name="value">New value.</param>
	public void SetValue(string value) => this.Value = value;

	/// <summary>Gets a value indicating whether or not the value is a system value.</summary>
	[XBaseColumnAttribute(Field = "SYSTEM", Index = 4)]
	public bool System { get; private set; }

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
