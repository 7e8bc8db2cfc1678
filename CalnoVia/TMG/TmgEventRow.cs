namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the EVENT table. I have renamed the columns for clarity.</summary>
public sealed class TmgEventRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the tag type ID associated with this event.</summary>
	[XBaseColumnAttribute(Field = "ETYPE", Index = 1)]
	public int TagTypeID { get; private set; }

	/// <summary>Gets the ID of the event's primary person.</summary>
	[XBaseColumnAttribute(Field = "PER1", Index = 2)]
	public int PER1 { get; private set; }

	/// <summary>Gets the ID of the event's secondary person.</summary>
	[XBaseColumnAttribute(Field = "PER2", Index = 3)]
	public int PER2 { get; private set; }

	/// <summary>Gets the date, in the default format.</summary>
	[XBaseColumnAttribute(Field = "EDATE", Index = 4)]
	public string Date { get; private set; }

	/// <summary>Gets the date, in a format that's suitable for sorting.</summary>
	[XBaseColumnAttribute(Field = "SRTDATE", Index = 5)]
	public string SortDate { get; private set; }

	/// <summary>Gets the place ID for the event.</summary>
	[XBaseColumnAttribute(Field = "PLACENUM", Index = 6)]
	public int PlaceID { get; private set; }

	/// <summary>Gets the note associated with this event.</summary>
	[XBaseColumnAttribute(Field = "EFOOT", Index = 7)]
	public string Note { get; private set; }

	/// <summary>Gets the record number of the event.</summary>
	[XBaseColumnAttribute(Field = "RECNO", Index = 8)]
	public int ID { get; private set; }

	/// <summary>Gets the sentence for the event.</summary>
	[XBaseColumnAttribute(Field = "SENTENCE", Index = 9)]
	public string Sentence { get; private set; }

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
