/*
 * Builds localized date vocabulary from string properties: month names, date modifiers, event
 * labels and the BCE marker. Each property value may hold several "||"-separated parts. Part 0 is
 * the full form and part 1 the abbreviation. For a second date, parts 2 and 3 are read instead.
 * Lowercase and uppercase copies are made once up front so callers can match or emit text without
 * converting each time.
 */
using System;
using System.Linq;

using CalnoVia.Properties;

namespace CalnoVia.Genealogy
{
	public sealed class DateInformationFromStrings : IGenDateFormatInformation
	{
		private const string kSeparator= "||";

		public DateInformationFromStrings(PropertiesContext propertiesContext, bool forDate2 = false)
		{
			// Reads keys "strings-dates-months.m00" through "m12", giving 13 entries at indices 0
			// to 12.
			Months = GetStrings(propertiesContext, "strings-dates-months", "m", 0, 12);
			MonthsLowercase = Months.Select(s => s.ToLower()).ToArray();
			MonthsUppercase = Months.Select(s => s.ToUpper()).ToArray();
			MonthAbbreviations = GetStrings(propertiesContext, "strings-dates-months", "m", 1, 12);
			MonthAbbreviationsLowercase = MonthAbbreviations.Select(s => s.ToLower()).ToArray();
			MonthAbbreviationsUppercase = MonthAbbreviations.Select(s => s.ToUpper()).ToArray();

			// For the second date the modifiers shift two parts along. Full names come from part 2
			// and abbreviations from part 3.
			int diff = (forDate2) ? 2 : 0;
			Modifiers = GetStrings(propertiesContext, "strings-dates-modifiers", "m", 0 + diff, 15);
			// The leading-space trim has to run before the case variants are derived, or the
			// copies would keep the space.
			if (forDate2)
			{
				FixModifiers(Modifiers);
			}
			ModifiersLowercase = Modifiers.Select(s => s.ToLower()).ToArray();
			ModifiersUppercase = Modifiers.Select(s => s.ToUpper()).ToArray();
			ModifierAbbreviations = GetStrings(propertiesContext, "strings-dates-modifiers", "m", 1 + diff, 15);
			if (forDate2)
			{
				FixModifiers(ModifierAbbreviations);
			}
			ModifierAbbreviationsLowercase = ModifierAbbreviations.Select(s => s.ToLower()).ToArray();
			ModifierAbbreviationsUppercase = ModifierAbbreviations.Select(s => s.ToUpper()).ToArray();

			// Labels use the same split as the lists: part 0 is the full label and part 1 the
			// abbreviation.
			BirthLabel = GetString(propertiesContext, "strings-dates-labels.lifespan-birth", 0);
			BirthLabelAbbreviation = GetString(propertiesContext, "strings-dates-labels.lifespan-birth", 1);
			MarriageLabel = GetString(propertiesContext, "strings-dates-labels.marriage", 0);
			MarriageLabelAbbreviation = GetString(propertiesContext, "strings-dates-labels.marriage", 1);
			DeathLabel = GetString(propertiesContext, "strings-dates-labels.lifespan-death", 0);
			DeathLabelAbbreviation = GetString(propertiesContext, "strings-dates-labels.lifespan-death", 1);

			// Taken as the whole value, without splitting on the separator.
			BCE = propertiesContext.GetStringsValue("strings-dates-era.before-common-era");
		}

		public string BCE { get; private set; }

		public string[] Modifiers { get; private set; }
		public string[] ModifiersLowercase { get; private set; }
		public string[] ModifiersUppercase { get; private set; }

		public string[] ModifierAbbreviations { get; private set; }
		public string[] ModifierAbbreviationsLowercase { get; private set; }
		public string[] ModifierAbbreviationsUppercase { get; private set; }

		public string[] Months { get; private set; }
		public string[] MonthsLowercase { get; private set; }
		public string[] MonthsUppercase { get; private set; }

		public string[] MonthAbbreviations { get; private set; }
		public string[] MonthAbbreviationsLowercase { get; private set; }
		public string[] MonthAbbreviationsUppercase { get; private set; }

		public string BirthLabel { get; private set; }
		public string BirthLabelAbbreviation { get; private set; }

		public string MarriageLabel { get; private set; }
		public string MarriageLabelAbbreviation { get; private set; }

		public string DeathLabel { get; private set; }
		public string DeathLabelAbbreviation { get; private set; }

		private static void FixModifiers(string[] modifiers)
		{
			// From index 13 to the end, removes exactly one leading space from each entry, so " x"
			// becomes "x". Entries before 13 are left as read.
			for (int i = 13; i < modifiers.Length; i++)
			{
				if (modifiers[i][0] == ' ')
				{
					modifiers[i] = modifiers[i][1..];
				}
			}
		}

		private static string[] GetStrings(PropertiesContext propertiesContext,
			string group, string keyPrefix, int part, int last
		)
		{
			// Sized last + 1, so modifiers with last = 15 give 16 entries.
			string[] strings = new string[last + 1];
			for (int i = 0; i <= last; i++)
			{
				// The index is zero-padded to two digits, for example
				// "strings-dates-modifiers.m07".
				string key = $"{group}.{keyPrefix}{i:00}";
				string value = propertiesContext.GetStringsValue(key);
				// A lookup that returns its own key is treated as an absent string and becomes
				// empty.
				if (value.Equals(key)) value = string.Empty;
				strings[i] = GetPart(value, part);
			}
			return strings;
		}
		private static string GetString(PropertiesContext propertiesContext, string key, int part)
		{
			string value = propertiesContext.GetStringsValue(key);
			if (value.Equals(key)) value = string.Empty;
			return GetPart(value, part);
		}

		private static string GetPart(string value, int part)
		{
			// For "January||Jan", part 1 gives "Jan". Part 2 gives an empty string because only
			// two parts exist.
			string[] parts = value.Split(kSeparator);
			if (parts.Length > part)
			{
				return parts[part];
			}
			return string.Empty;
		}
	}
}
