/*
 * Defines row shapes for dBASE-style TMG tables: each XBaseColumn attribute pairs a property with
 * a DBF field name and column index, and the IXBaseRowClass interface lets a reader fill these
 * classes. TmgStringValue cleans TMG text in a fixed order. It first removes any text inside curly
 * braces, then reads a leading '-' or '--' exclusion marker. Depending on two flags, the marked
 * text is either blanked or returned without its marker. The static helpers can also be called on
 * their own: RemoveExcludedText handles only the marker, and RemoveBracedText handles only the
 * braces.
 */
using System;
using XBaseReader;

namespace CalnoVia.TMG;

/// <summary>
/// IXRN and Skip carry no XBaseColumn attribute, so no DBF field is bound to them through the
/// attribute mapping; every other property names its field and index explicitly.
/// </summary>
public sealed class TmgExhibitRow : IXBaseRowClass
{
	public int IXRN  { get; private set; }
	[XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
	/// <summary>Source ID</summary>
	[XBaseColumn(Field = "IDREF", Index = 1)] public int IDREF { get; private set; }
	/// <summary>Source/Evidence/Story/Repository identifier</summary>
	[XBaseColumn(Field = "RLTYPE", Index = 2)] public char ReferrerCode { get; private set; }
	[XBaseColumn(Field = "RLNUM", Index = 3)] public int ReferrerID { get; private set; }
	[XBaseColumn(Field = "XNAME", Index = 4)] public string XNAME { get; private set; }
	[XBaseColumn(Field = "VFILENAME", Index = 5)] public string VFILENAME { get; private set; }
	[XBaseColumn(Field = "IFILENAME", Index = 6)] public string IFILENAME { get; private set; }
	[XBaseColumn(Field = "AFILENAME", Index = 7)] public string AFILENAME { get; private set; }
	[XBaseColumn(Field = "TFILENAME", Index = 8)] public string TFILENAME { get; private set; }
	[XBaseColumn(Field = "REFERENCE", Index = 9)] public string REFERENCE { get; private set; }
	[XBaseColumn(Field = "TEXT", Index = 10)] public string Text { get; private set; }
	[XBaseColumn(Field = "DESCRIPT", Index = 11)] public string Description { get; private set; }
	///<summary>Related Individual 1 (IXRN).</summary>
	[XBaseColumn(Field = "RLPER1", Index = 12)] public int RLPER1 { get; private set; }
	///<summary>Related Individual 2 (IXRN).</summary>
	[XBaseColumn(Field = "RLPER2", Index = 13)] public int RLPER2 { get; private set; }
	///<summary>Classification of the relative groups (IXRN).</summary>
	[XBaseColumn(Field = "RLGTYPE", Index = 14)] public int RLGTYPE { get; private set; }
	///<summary>The primary thumbnail that is displayed to the user when the module is started.</summary>
	[XBaseColumn(Field = "PRIMARY", Index = 15)] public bool Primary { get; private set; }
	///<summary>The record ID</summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "That is how the TMG database is defined.")]
	[XBaseColumn(Field = "IDEXHIBIT", Index = 16)] public int ID { get; private set; }
	[XBaseColumn(Field = "CAPTION", Index = 17)] public string Caption { get; private set; }
	[XBaseColumn(Field = "SORTEXH", Index = 18)] public int Sequence { get; private set; }
	public bool Skip { get; private set; }
}

/// <summary>
/// Only DSID, Name and GroupNumber are attribute-bound, at indexes 0, 2 and 3; ID and Skip have no
/// column attribute.
/// </summary>
public sealed class TmgSourceElementsRow : IXBaseRowClass
{
	[XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
	[XBaseColumn(Field = "ELEMENT", Index = 2)] public string Name { get; private set; }
	/// <summary>GroupNum  - Source fields are arranged into groups. So for example, the four address fields (Address,City, State and Country) are part of a group with GroupNum==13. If GroupNum==0 element begins a new group.</summary>
	[XBaseColumn(Field = "GROUPNUM", Index = 3)] public int GroupNumber { get; private set; }
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "That is how the TMG database is defined.")]
	public int ID { get; private set; }
	public bool Skip { get; private set; }
}


public sealed class TmgSourceTypesRow : IXBaseRowClass
{
	public int IXRN { get; private set; }
	[XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
	///<summary>Record ID for the source set descriptor record in the SourceElements.DBF table that contains the fields for this source type.</summary>
	[XBaseColumn(Field = "RULESET", Index = 1)] public int RuleSet { get; private set; }
	///<summary>Unique identifier for each source type. Custom types are higher than 200.
	/// The first TMG predefined type is 0.</summary>
	[XBaseColumn(Field = "SOURTYPE", Index = 2)] public int SourType { get; private set; }
	///<summary>ID of the Source Type that this source should be transformed to when merged into another dataset.</summary>
	[XBaseColumn(Field = "TRANS_TO", Index = 3)] public int Trans_To { get; private set; }
	[XBaseColumn(Field = "NAME", Index = 4)] public string Name { get; private set; }
	[XBaseColumn(Field = "FOOT", Index = 5)] public string FOOT { get; private set; }
	[XBaseColumn(Field = "SHORT", Index = 6)] public string SHORT { get; private set; }
	[XBaseColumn(Field = "BIB", Index = 7)] public string BIB { get; private set; }
	[XBaseColumn(Field = "CUSTFOOT", Index = 8)] public string CUSTFOOT { get; private set; }
	[XBaseColumn(Field = "CUSTSHORT", Index = 9)] public string CUSTSHORT { get; private set; }
	[XBaseColumn(Field = "CUSTBIB", Index = 10)] public string CUSTBIB { get; private set; }
	[XBaseColumn(Field = "PRIMARY", Index = 11)] public bool Primary { get; private set; }
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "That is how the TMG database is defined.")]
	public int ID { get; private set; }
	public bool Skip { get; private set; }
}

public sealed class TmgCustomFlagsRow : IXBaseRowClass
{
	public int IXRN { get; private set; }
	[XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
	[XBaseColumn(Field = "FLAGLABEL", Index = 1)] public string Label { get; private set; }
	[XBaseColumn(Field = "FLAGFIELD", Index = 2)] public string FieldName { get; private set; }
	[XBaseColumn(Field = "FLAGVALUE", Index = 3)] public string Value { get; private set; }
	[XBaseColumn(Field = "SEQUENCE", Index = 4)] public int Sequence { get; private set; }
	[XBaseColumn(Field = "DESCRIPT", Index = 5)] public string Description { get; private set; }
	[XBaseColumn(Field = "ACTIVE", Index = 6)] public bool Active { get; private set; }
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "That is how the TMG database is defined.")]
	public int ID => -1;
	public bool Skip { get; private set; }
}

public sealed class TmgDatasetsRow : IXBaseRowClass
{
	public int IXRN { get; private set; }
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1720:Identifier contains type name", Justification = "That is how the TMG database is defined.")]
	[XBaseColumn(Field = "DSID", Index = 0)] public int ID { get; private set; }
	[XBaseColumn(Field = "DSNAME", Index = 1)] public string Name { get; private set; }
	[XBaseColumn(Field = "DSLOCATION", Index = 2)] public string OriginalLocation { get; private set; }
	[XBaseColumn(Field = "DCOMMENT", Index = 3)] public string Comment { get; private set; }
	[XBaseColumn(Field = "NAMESTYLE", Index = 4)] public short NameStyle { get; private set; }
	[XBaseColumn(Field = "PLACESTYLE", Index = 5)] public short PlaceStyle { get; private set; }
	public bool Skip { get; private set; }
}




/// <summary>
/// The debugger shows the exclusion kind, the cleaned value and the raw value together, so marker
/// handling can be checked at a glance.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{" + nameof(Exclusion) + "}, {" + nameof(Value) + "}, {" + nameof(RawValue) + "}")]
public struct TmgStringValue
{
	public enum TextExclusion
	{
		None,
		Single,
		Double,
	}
	
	public const char kExcludeChar = '-';
	public const string kDoubleExclude = "--";
	public const string kSingleExclude = "-";
	/// <summary>
	/// Braces are stripped before the marker check, so a brace group that precedes the dash does
	/// not hide it. For example, "{x}-Smith" becomes "-Smith" and is then treated as
	/// single-excluded.
	/// </summary>
	public TmgStringValue(string value, bool excludeSingleExcluded, bool excludeDoubleExcluded)
	{
		value = RemoveBracedText(value);
		this.RawValue = value;
		// Null, empty or unmarked text is kept as is with Exclusion None; in that case RawValue
		// and Value hold the same brace-stripped string.
		if (string.IsNullOrEmpty(value) || value[0] != kExcludeChar)
		{
			this.Value = value;
			Exclusion = TextExclusion.None;
			return;
		}
		
		(this.Value, Exclusion) = RemoveExcludedTextInt(value, excludeSingleExcluded, excludeDoubleExcluded);
		// A double-excluded value also loses its RawValue. For example, "--Smith" with
		// excludeDoubleExcluded false gives Value "Smith", Exclusion Double and RawValue "". With
		// a single dash, RawValue keeps the dash.
		if (Exclusion == TextExclusion.Double)
		{
			this.RawValue = string.Empty;
		}
	}
	
	/// <summary>
	/// Forwards with the double-exclusion flag set to false, so '--' text keeps its content without
	/// the two dashes and is only tagged Double.
	/// </summary>
	public TmgStringValue(string value, bool allowSingleExcluded)
		: this(value, allowSingleExcluded, false)
	{
	}
	
	
	
	/// <summary>
	/// Called only after the constructor has checked that value is non-empty and starts with '-',
	/// so value[0] is always readable here.
	/// </summary>
	private static (string text, TextExclusion whichExclusion) RemoveExcludedTextInt(
		string value, bool excludeSingleExcluded, bool excludeDoubleExcluded)
	{
		// The two-dash case is tested first so that '--' is not taken as a single dash followed by
		// text starting with '-'. For example, "--" alone slices to an empty string.
		if (value.Length > 1 && value[0] == kExcludeChar && value[1] == kExcludeChar)
		{
			if (excludeDoubleExcluded)
				return (string.Empty, TextExclusion.Double);
			return (value[2..], TextExclusion.Double);
		}

		if (value[0] == kExcludeChar)
		{
			if (excludeSingleExcluded)
				return (string.Empty, TextExclusion.Single);
			return (value[1..], TextExclusion.Single);
		}
		return (value, TextExclusion.None);
	}
	/// <summary>
	/// Applies the same marker rules as the constructor but does no brace stripping and does not
	/// report which marker was found. For example, "-Jones" gives "" when excludeSingleExcluded is
	/// true, and "Jones" when it is false.
	/// </summary>
	public static string RemoveExcludedText(
		string text, bool excludeSingleExcluded, bool excludeDoubleExcluded)
	{
		if (string.IsNullOrEmpty(text) || text[0] != kExcludeChar)
			return text;

		if (text.Length > 1 && text[1] == kExcludeChar)
		{
			if (excludeDoubleExcluded)
				return string.Empty;
			return text.Substring(2);
		}

		if (excludeSingleExcluded)
			return string.Empty;
		return text.Substring(1);
	}
	
	public static string RemoveBracedText(string text)
	{
		// Text without '{' is returned unchanged, so backslashes and stray '}' in it are left
		// alone too.
		if (string.IsNullOrEmpty(text) || text.IndexOf('{') == -1)
			return text;
		
		int bracedDepth = 0;
		// The pooled builder is sized to the input length, which the output can never exceed.
		var builder = CalnoVia.Text.StringBuilderPool.Get(text.Length);

		try
		{
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];

				switch (c)
				{
				case '{':
					bracedDepth += 1;
					break;

				case '}':
					// A '}' with no open brace is dropped and the depth stays at zero, so
					// unbalanced input cannot drive the depth negative.
					if (bracedDepth > 0)
						bracedDepth -= 1;
					break;

				// Handle escape sequences: \X
				case '\\':
					// Outside braces, a backslash is copied together with the next character, so
					// "\{" stays literal and opens no group. A trailing backslash, or any
					// backslash inside braces, is dropped. In that case the next character is
					// still handled on the following pass, so a '}' after it can still close the
					// group.
					if (bracedDepth == 0 && i < text.Length - 1)
					{
						builder.Append(c); // backslash
						// The pre-increment moves the loop past the escaped character, so it is
						// never tested as a brace.
						builder.Append(text[++i]); // next character
					}
					break;

				default:
					if (bracedDepth == 0)
						builder.Append(c);
					break;
				}
			}

			// ToString runs before the finally block gives the builder back to the pool, so the
			// result is built before the builder can be reused. For example, "a{b{c}d}e" gives
			// "ae".
			return builder.ToString();
		}
		finally
		{
			CalnoVia.Text.StringBuilderPool.Return(builder);
		}
	}
	
	
	
	
	
	/// <summary>The value excluding any '-' characters used for exclusion, and for only `--` characters excluding any outside of braces.</summary>
	public string Value { get; private set; }
	/// <summary>1 = single, 2 = double</summary>
	public TextExclusion Exclusion { get; private set; }
	/// <summary>
	/// Holds the brace-stripped text with any single dash still in place. It is empty for
	/// double-excluded values, so it is not the exact input string.
	/// </summary>
	public string RawValue { get; private set; }
	
	/// <summary>
	/// Both flags are derived from Exclusion, so at most one of them is true.
	/// </summary>
	public readonly bool SingleExcluded => Exclusion == TextExclusion.Single;
	public readonly bool DoubleExcluded => Exclusion == TextExclusion.Double;
}
