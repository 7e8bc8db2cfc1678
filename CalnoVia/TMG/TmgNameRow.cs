namespace CalnoVia.TMG;

using System;
using XBaseReader;

/// <summary>Represents a row from the NAME (N) table. I have renamed some columns for clarity.</summary>
public sealed class TmgNameRow : IXBaseRowClass
{
	public int IXRN { get; private set; }

	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the person number (PER_NO) of the person named.</summary>
	[XBaseColumnAttribute(Field = "NPER", Index = 1)]
	public int PersonNumber { get; private set; }

	/// <summary>Gets the tag type of the name.</summary>
	[XBaseColumnAttribute(Field = "ALTYPE", Index = 2)]
	public int TagTypeID { get; private set; }

	[XBaseColumnAttribute(Field = "NDATE", Index = 3)]
	public string Date { get; private set; }

	[XBaseColumnAttribute(Field = "SNDATE", Index = 4)]
	public string SortDate { get; private set; }

	[XBaseColumnAttribute(Field = "PRIMARY", Index = 5)]
	public bool Primary { get; private set; }

	[XBaseColumnAttribute(Field = "NNOTE", Index = 6)]
	public string Note { get; private set; }

	[XBaseColumnAttribute(Field = "STYLEID", Index = 7)]
	public short StyleID { get; private set; }

	[XBaseColumnAttribute(Field = "RECNO", Index = 8)]
	public int ID { get; private set; }

	[XBaseColumnAttribute(Field = "SENTENCE", Index = 9)]
	public string Sentence { get; private set; }

	/// <summary>Gets a value indicating whether the given name is inferred rather than recorded.</summary>
	[XBaseColumnAttribute(Field = "INFERGIVEN", Index = 10)]
	public bool InferGiven { get; private set; }

	/// <summary>Gets a value indicating whether the surname is inferred rather than recorded.</summary>
	[XBaseColumnAttribute(Field = "INFERSURN", Index = 11)]
	public bool InferSurname { get; private set; }

	public bool Skip { get; private set; }

	public override string ToString()
		=> $"Name record {ID}: person {PersonNumber}, type {TagTypeID}, primary {Primary}, date '{Date}', style {StyleID}";
}
