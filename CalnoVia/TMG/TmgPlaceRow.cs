namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the PLACE table. I have renamed some of the columns for clarity.</summary>
public sealed class TmgPlaceRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the record number of the record associated with this place.</summary>
	[XBaseColumnAttribute(Field = "RECNO", Index = 1)]
	public int ID { get; private set; }

	/// <summary>Gets the place style ID.</summary>
	[XBaseColumnAttribute(Field = "STYLEID", Index = 2)]
	public short StyleID { get; private set; }

	/// <summary>Gets the comment associated with the place.</summary>
	[XBaseColumnAttribute(Field = "COMMENT", Index = 3)]
	public string Comment { get; private set; }

	/// <summary>Gets the short form of the place.</summary>
	[XBaseColumnAttribute(Field = "SHORTPLACE", Index = 4)]
	public string ShortPlace { get; private set; }

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
