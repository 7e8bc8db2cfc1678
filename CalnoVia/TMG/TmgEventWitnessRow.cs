namespace CalnoVia.TMG;

using System;
using XBaseReader;

/// <summary>Represents a row from the EVENT WITNESS (E) table: one person's role in an event. I have renamed some columns for clarity.</summary>
public sealed class TmgEventWitnessRow : IXBaseRowClass
{
	public int IXRN { get; private set; }

	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the person number (PER_NO) of the witness.</summary>
	[XBaseColumnAttribute(Field = "EPER", Index = 1)]
	public int PersonNumber { get; private set; }

	/// <summary>Gets the record number of the event (G table).</summary>
	[XBaseColumnAttribute(Field = "GNUM", Index = 2)]
	public int EventID { get; private set; }

	/// <summary>Gets the role, such as "00001" for the principal role.</summary>
	[XBaseColumnAttribute(Field = "ROLE", Index = 3)]
	public string RoleName { get; private set; }

	[XBaseColumnAttribute(Field = "PRIMARY", Index = 4)]
	public bool Primary { get; private set; }

	[XBaseColumnAttribute(Field = "SEQUENCE", Index = 5)]
	public short Sequence { get; private set; }

	[XBaseColumnAttribute(Field = "WITMEMO", Index = 6)]
	public string Memo { get; private set; }

	/// <summary>Gets the witness's own sentence.</summary>
	[XBaseColumnAttribute(Field = "WSENTENCE", Index = 7)]
	public string Sentence { get; private set; }

	/// <summary>Gets the record number of the name (N table) used for the witness, or 0.</summary>
	[XBaseColumnAttribute(Field = "NAMEREC", Index = 8)]
	public int NameID { get; private set; }

	/// <summary>Gets the ID of the row, which is its record number.</summary>
	public int ID { get; private set; }

	public bool Skip { get; private set; }
}
