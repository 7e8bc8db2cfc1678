/*
 * A name tag whose value is a list of named parts, such as title, given name, surname and suffix.
 * These parts are rendered by a replaceable INameFormat. Three boolean properties share one byte
 * of flag bits. Setting Formatter to null makes it fall back to the shared StandardFormatter. The
 * Format overloads all lead to one method that uses the formatter passed in, or else the tag's
 * own, to write Parts for a format type; the string versions rent a pooled StringBuilder. Static
 * members provide a lazily built empty name, a surname index letter and the suffix delimiter held
 * by the standard formatter.
 */
using System;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	public sealed class TagName : Tag, IHasNamedParts
	{
		public const string kPartTitle = "Title";
		public const string kPartPrefix = "Prefix";
		public const string kPartGiven = "Given";
		public const string kPartNickname = "Nickname";
		public const string kPartNameUsed = "NameUsed";
		public const string kPartSurname = "Surname";
		public const string kPartPreSurname = "PreSurname";
		public const string kPartSuffix = "Suffix";
		public const string kPartOther = "Other";

		/// <summary>
		/// Every TagName without its own formatter shares this instance, so a change to its state,
		/// such as DelimiterForSuffix, affects all of them.
		/// </summary>
		public static readonly INameFormat StandardFormatter = new FormatNameStandard();
		private static TagName _empty;
		/// <summary>
		/// Bit flags: 0x1 for Excluded, 0x02 for InferGiven, 0x04 for InferSurname.
		/// </summary>
		private byte _flags;
		private const byte kExcluded = 0x1;
		private const byte kInferGiven = 0x02;
		private const byte kInferSurname = 0x04;

		private INameFormat _formatter;

		public TagName(GenTagType genTagType) : this(genTagType, null)
		{
		}

		public TagName(GenTagType genTagType, Person person) : base(genTagType)
		{
			_flags = 0;
			_formatter = StandardFormatter;
			this.Person = person;
			Parts = new NamedPartsList();
		}

		#region Properties
		public bool Excluded
		{
			get { return (_flags & kExcluded) != 0; }
			set
			{
				// Sets or clears only this bit; for example, flags 0x06 with Excluded set to true
				// become 0x07. The cast back to byte is needed because the bitwise operators
				// produce an int.
				_flags = value ? (byte)(_flags | kExcluded) : (byte)(_flags & ~kExcluded);
			}
		}

		public bool InferGiven
		{
			get { return (_flags & kInferGiven) != 0; }
			set
			{
				_flags = value ? (byte)(_flags | kInferGiven) : (byte)(_flags & ~kInferGiven);
			}
		}

		public bool InferSurname
		{
			get { return (_flags & kInferSurname) != 0; }
			set
			{
				_flags = value ? (byte)(_flags | kInferSurname) : (byte)(_flags & ~kInferSurname);
			}
		}

		public INamedParts Parts { get; }

		public INameFormat Formatter
		{
			get { return _formatter; }
			// Assigning null restores StandardFormatter, so this setter never leaves the format
			// methods without a formatter.
			set { _formatter = value ?? StandardFormatter; }
		}

		public Person Person { get; private set; }
		#endregion

		public StringBuilder Format(StringBuilder sb, IPartsFormat nameFormatter = null,
		                            PartsFormatType formatType = PartsFormatType.Normal)
		{
			// A non-null nameFormatter overrides the tag's own formatter for this call only.
			return (nameFormatter ?? _formatter).Format(sb, Parts, formatType);
		}
		
		/// <summary>
		/// Passing _formatter explicitly has the same effect as passing null.
		/// </summary>
		public string Format(PartsFormatType formatType)
		{
			return Format(_formatter, formatType);
		}
		
		public string Format(IPartsFormat nameFormatter = null, PartsFormatType formatType = PartsFormatType.Normal)
		{
			StringBuilder sb = StringBuilderPool.Get();
			
			try
			{
				return Format(sb, nameFormatter, formatType).ToString();
			}
			finally
			{
				StringBuilderPool.Return(sb);
			}
		}
		
		public StringBuilder Format(StringBuilder sb, PartsFormatType formatType)
		{
			return Format(sb, _formatter, formatType);
		}
		
		/// <summary>
		/// FormatN receives the whole tag, not just its parts.
		/// </summary>
		public string FormatN()
		{
			return _formatter.FormatN(this);
		}
		
		public StringBuilder FormatSort(StringBuilder sb, IPartsFormat nameFormatter = null)
		{
			return Format(sb, nameFormatter, PartsFormatType.Sort);
		}
		
		public string FormatSort(IPartsFormat nameFormatter = null)
		{
			return Format(nameFormatter, PartsFormatType.Sort);
		}
		
		public override StringBuilder Show(StringBuilder sb, bool showCitations)
		{
			base.Show(sb, false);
			sb.Append(' ');
			Parts.Show(sb).AppendLine();
			if (showCitations)
			{
				this.Citations.Show(sb, null);
			}
			this.Exhibits.Show(sb, "Tag", " ");
			return sb;
		}
		
		public override string ToString()
		{
			return Format();
		}
		
		/// <summary>
		/// Built on first access with a "NoName" tag type in the Name group and a principal role
		/// whose templates are all empty strings.
		/// </summary>
		public static TagName Empty
		{
			get
			{
				if (_empty == null)
				{
					GenTagType gtt = new GenTagType("NoName", TagGroup.Name);
					RoleTemplateString nullRts = new RoleTemplateString(string.Empty);
					Role role = new Role("principal") { AllTemplate = nullRts, MaleTemplate = nullRts, FemaleTemplate = nullRts };
					gtt.AddRole(role);
					_empty = new TagName(gtt);
				}
				
				return _empty;
			}
		}
		
		/// <summary>
		/// Returns the uppercased first letter, or the given fallback when the surname is null,
		/// empty or starts with a space; for example, "smith" gives 'S'.
		/// </summary>
		public static char SurnameIndexCharacter(string surname, char missingSurnameCharacter)
		{
			if (String.IsNullOrEmpty(surname) || surname[0] == ' ')
			{
				return missingSurnameCharacter;
			}
			return Char.ToUpper(surname[0]);
		}

		/// <summary>
		/// Passes through to StandardFormatter, so setting it changes the suffix delimiter for
		/// every tag that uses the standard formatter.
		/// </summary>
		public static string DelimiterForSuffix
		{
			get { return StandardFormatter.DelimiterForSuffix; }
			set { StandardFormatter.DelimiterForSuffix = value; }
		}
	}
}
