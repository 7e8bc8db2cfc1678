namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the PARENT table. I have renamed some columns for clarity.</summary>
public sealed class TmgRelationshipRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the record number of the child.</summary>
	[XBaseColumnAttribute(Field = "CHILD", Index = 1)]
	public int ChildNo { get; private set; }

	/// <summary>Gets the record number of the parent.</summary>
	[XBaseColumnAttribute(Field = "PARENT", Index = 2)]
	public int ParentNo { get; private set; }

	/// <summary>Gets the tag type ID for the relationship, indicating whether or not this is a father or mother.</summary>
	[XBaseColumnAttribute(Field = "PTYPE", Index = 3)]
	public int TagTypeID { get; private set; }

	/// <summary>Gets the note that's attached to the relationship.</summary>
	[XBaseColumnAttribute(Field = "PNOTE", Index = 4)]
	public string PNOTE { get; private set; }

	/// <summary>Gets the record number of the record.</summary>
	[XBaseColumnAttribute(Field = "RECNO", Index = 5)]
	public int ID { get; private set; }

	/// <summary>Gets a value indicating whether or not the relationship is the primary one.</summary>
	[XBaseColumnAttribute(Field = "PRIMARY", Index = 6)]
	public bool Primary { get; private set; }

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
