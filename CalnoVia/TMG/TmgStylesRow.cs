namespace CalnoVia.TMG;

using System;
using System.Linq;
using XBaseReader;

/// <summary>Represents a row from the STYLES table. I have renamed some of the columns for clarity.</summary>
public sealed class TmgStylesRow : IXBaseRowClass
{
	/// <summary>Gets the index of the row within the source file.</summary>
	public int IXRN { get; private set; }

	/// <summary>Gets the DSID.</summary>
	[XBaseColumnAttribute(Field = "DSID", Index = 0)]
	public short DSID { get; private set; }

	/// <summary>Gets the style ID.</summary>
	[XBaseColumnAttribute(Field = "STYLEID", Index = 1)]
	public int ID { get; private set; }

	/// <summary>Gets the style name.</summary>
	[XBaseColumnAttribute(Field = "STYLENAME", Index = 2)]
	public string Name { get; private set; }

	/// <summary>Gets the labels that should appear for fields in the editor. These are delimited by line feeds.</summary>
	[XBaseColumnAttribute(Field = "ST_DISPLAY", Index = 3)]
	public string Labels { get; private set; }

	/// <summary>Gets the output template for placenames.</summary>
	[XBaseColumnAttribute(Field = "ST_OUTPUT", Index = 4)]
	public string OutputTemplate { get; private set; }

	/// <summary>Gets a character for the type of place.</summary>
	[XBaseColumnAttribute(Field = "GROUP", Index = 5)]
	public char TypeCode { get; private set; }

	/// <summary>Gets a template for the formatting of surname fields for sorting.</summary>
	[XBaseColumnAttribute(Field = "SRNAMESORT", Index = 6)]
	public string SurnameSortTemplate { get; private set; }

	/// <summary>Gets a template for formatting surnames.</summary>
	[XBaseColumnAttribute(Field = "SRNAMEDISP", Index = 7)]
	public string SurnameDisplayTemplate { get; private set; }

	/// <summary>Gets a template for formatting given names for sorting.</summary>
	[XBaseColumnAttribute(Field = "GVNAMESORT", Index = 8)]
	public string GivenNameSortTemplate { get; private set; }

	/// <summary>Gets a template for formatting given names.</summary>
	[XBaseColumnAttribute(Field = "GVNAMEDISP", Index = 9)]
	public string GivenNameDisplayTemplate { get; private set; }

	/// <summary>Gets a template for formatting the "others" field.</summary>
	[XBaseColumnAttribute(Field = "OTHERDISP", Index = 10)]
	public string OtherDisplayTemplate { get; private set; }

	/// <summary>Gets a value indicating whether or not the row should be skipped.</summary>
	public bool Skip { get; private set; }
}
