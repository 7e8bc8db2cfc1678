/*
 * Builds compact JSON-style fragments for a person: an identity array holding group, page, ID and
 * encoded years, a names array holding numbers from a shared string collection, and a gender
 * letter. NameStrings, MissingGiven and MissingSurname are required and are read while names are
 * appended. The constructor picks how each name is split into three parts, which AppendName writes
 * in array order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

public sealed class JsonBuilder
{
	private delegate string[] GetNameParts(TagName name);

	private const char kComma = ',';

	private const string kSpace = " ";

	private const int kYearConstant = 2100;

	/// <summary>
	/// Positions within the three-element arrays that the name splitters return: surname first,
	/// then given, then other.
	/// </summary>
	private const int kSurnamePart = 0;

	private const int kGivenPart = 1;

	private const int kOtherPart = 2;

	private readonly GetNameParts getNameParts;

	public const char kIdentityVariable = 'u';

	public const char kNameVariable = 'n';

	private const char kGenderVariable = 'g';

	private JsonStringCollection _nameStrings;

	private string _missingGiven;

	private string _missingSurname;

	public JsonBuilder()
		: this(forIndex: true)
	{
	}

	/// <summary>
	/// forIndex true, which the parameterless constructor passes, selects the GetNamePartsTest
	/// split.
	/// </summary>
	public JsonBuilder(bool forIndex)
	{
		if (forIndex)
		{
			getNameParts = GetNamePartsTest;
		}
		else
		{
			getNameParts = GetNamePartsGivenFirst;
		}
	}

	public required JsonStringCollection NameStrings
	{
		[DebuggerStepThrough]
		get
		{
			return _nameStrings;
		}
		set
		{
			_nameStrings = value;
		}
	}

	public required string MissingGiven
	{
		[DebuggerStepThrough]
		get
		{
			return _missingGiven;
		}
		set
		{
			_missingGiven = value;
		}
	}

	public required string MissingSurname
	{
		[DebuggerStepThrough]
		get
		{
			return _missingSurname;
		}
		set
		{
			_missingSurname = value;
		}
	}

	public StringBuilder AppendNames(StringBuilder sb, Person person, List<TagName> otherNames)
	{
		// Names are assembled in a pooled builder and copied into sb inside an n:[...] wrapper;
		// the finally block always returns the builder to the pool.
		StringBuilder stringBuilder = StringBuilderPool.Get();
		try
		{
			AppendName(stringBuilder, person.Name);
			if (otherNames != null)
			{
				for (int i = 0; i < otherNames.Count; i++)
				{
					// Each extra name is a further comma-separated array after the person's own
					// name, e.g. n:[[3,5],[3,7,9]].
					stringBuilder.Append(kComma);
					AppendName(stringBuilder, otherNames[i]);
				}
			}
			if (stringBuilder.Length > 0)
			{
				sb.Append(kNameVariable).Append(":[");
				sb.Append(stringBuilder);
				sb.Append(']');
			}
			return sb;
		}
		finally
		{
			StringBuilderPool.Return(stringBuilder);
		}
	}

	private StringBuilder AppendName(StringBuilder sb, TagName name)
	{
		string[] namePartsGivenFirst = getNameParts(name);
		sb.Append('[');
		for (int i = 0; i < namePartsGivenFirst.Length; i++)
		{
			string text = namePartsGivenFirst[i];
			// Decoding "&amp;" first means "A &amp; B" and "A & B" share one string number.
			text = text.Replace("&amp;", "&");
			// A part that is empty after decoding gets 0 instead of a string number. The first two
			// positions are always written so that surname and given keep fixed slots, while a
			// third part that comes out as 0 is left out entirely.
			int value = 0;
			if (!string.IsNullOrEmpty(text))
			{
				value = NameStrings.AddString(text);
			}
			switch (i)
			{
			case 0:
				sb.JsonAppend(value);
				break;
			case 1:
				sb.JsonAppend(kComma, value);
				break;
			default:
				if (value != 0)
				{
					sb.JsonAppend(kComma, value);
				}
				break;
			}
		}
		sb.Append(']');
		return sb;
	}

	private string[] GetNamePartsGivenFirst(TagName name)
	{
		// Given-first split: title, given (or MissingGiven) and the quoted nickname form the given
		// part; pre-surname and surname form the surname part; suffix and the bracketed other text
		// form the last part.
		string[] array = new string[3];
		Emit emit = new Emit();
		emit.Append(name.Parts["Title"]);
		emit.AppendMissing(" ", name.Parts["Given"], MissingGiven);
		emit.Append(" ", FormatNameStandard.GetPartWithDelimiters("(\"", name.Parts["Nickname"], "\")"));
		array[kGivenPart] = emit.ToString();
		emit.Clear();
		emit.Append(name.Parts["PreSurname"]);
		emit.AppendMissing(" ", name.Parts["Surname"], MissingSurname);
		array[kSurnamePart] = emit.ToString();
		emit.Clear();
		emit.Append(name.Parts["Suffix"]);
		emit.Append(" ", FormatNameStandard.GetPartWithDelimiters("(", name.Parts["Other"], ")"));
		array[kOtherPart] = emit.ToString();
		return array;
	}

	private string[] GetNamePartsTest(TagName name)
	{
		// Index split: the given part holds only the given name or MissingGiven. Suffix, quoted
		// nickname, title in parentheses and bracketed other text are joined with spaces into the
		// last part.
		string[] array = new string[3];
		Emit emit = new Emit();
		emit.Append(name.Parts["PreSurname"]);
		emit.AppendMissing(" ", name.Parts["Surname"], MissingSurname);
		array[kSurnamePart] = emit.ToString();
		emit.Clear();
		emit.AppendMissing(string.Empty, name.Parts["Given"], MissingGiven);
		array[kGivenPart] = emit.ToString();
		emit.Clear();
		emit.Append(" ", string.Empty, name.Parts["Suffix"], string.Empty);
		emit.Append(" ", string.Empty, FormatNameStandard.GetPartWithDelimiters("(\"", name.Parts["Nickname"], "\")"), string.Empty);
		emit.Append(" ", "(", name.Parts["Title"], ")");
		emit.Append(" ", string.Empty, FormatNameStandard.GetPartWithDelimiters("(", name.Parts["Other"], ")"), string.Empty);
		array[kOtherPart] = emit.ToString();
		return array;
	}

	public StringBuilder AppendIdentity(StringBuilder sb, Person person, PersonGroupAndPage groupAndPage)
	{
		sb.Append(kIdentityVariable).Append(":[");
		// A person who is not included gets a single comma in place of group and page, so the ID
		// still lands in the third slot: u:[1,4,ID...] versus u:[,,ID...].
		if (person.Included == PersonIncluded.Included)
		{
			sb.JsonAppend(groupAndPage.Group);
			sb.JsonAppend(kComma, groupAndPage.Page);
		}
		else
		{
			sb.Append(kComma);
		}
		sb.JsonAppend(kComma, person.ID);
		AppendYears(sb, person);
		sb.Append(']');
		return sb;
	}

	private static StringBuilder AppendYears(StringBuilder sb, Person person)
	{
		// Limited persons get no year slots at all.
		if (person.Limited == PersonLimited.Limited)
		{
			return sb;
		}
		string year = GetYear(person.Birth);
		string year2 = GetYear(person.Death);
		// If only a death year exists, the birth slot is left empty, giving ",,250"; a birth year
		// alone gives ",250".
		if (year.Length > 0 || year2.Length > 0)
		{
			sb.Append(kComma);
			if (year.Length > 0)
			{
				sb.Append(year);
			}
			if (year2.Length > 0)
			{
				sb.Append(kComma).Append(year2);
			}
		}
		return sb;
	}

	private static string GetYear(TagEvent? tagEvent)
	{
		// A date whose range type is Unassigned gives no year.
		if (tagEvent?.Date != null && tagEvent.Date.RangeType != GenDateRangeType.Unassigned)
		{
			int year = tagEvent.Date.Year;
			// The year is stored as 2100 minus the year, e.g. 1850 becomes 250; years after 2100
			// come out negative.
			year = kYearConstant - year;
			return year.ToString("d");
		}
		return string.Empty;
	}

	public StringBuilder AppendGender(StringBuilder sb, Person person)
	{
		sb.Append(kGenderVariable).Append(':');
		// The gender character is lowercased before it is appended.
		sb.JsonAppend(char.ToLower(person.Gender));
		return sb;
	}
}
