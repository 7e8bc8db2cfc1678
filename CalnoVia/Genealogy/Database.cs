/*
 * Holds the loaded genealogy data in process-wide static state: people, sources, repositories, tag
 * types and relative-generation criteria. Clear rebuilds that state with empty collections.
 * Assigning People or Sources raises PeopleChanged or SourcesChanged. The name picklist is built
 * lazily from People and cached until Picklist is set to null. GetAllExhibits walks people, their
 * tags, the tags' citations and then the sources to gather every exhibit list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Genealogy.Criteria;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	public static class Database
	{
		public const string kGedcomSourceFH = "Family Historian";
		public const string kGedcomSourceLFT = "Legacy";
		public const string kGedcomSourceGS = "GedSite";
		public const string kGedcomSourceRM = "RootsMagic";
		public const string kGedcomSourceRT = "rootstrust";
		public const string kGedcomSourceTMG = "TMG";
		public const string kDirectSourceTMG = "TMG Project";

		public const string kAttributeNames = "attributes";

		/// <summary>
		/// Calls Clear so every collection is non-null before first use.
		/// </summary>
		static Database()
		{
			SourceApplication = string.Empty;
			SourceApplicationVersion = string.Empty;
			Clear();
		}

		/// <summary>
		/// Assigns People and Sources through their properties, so calling Clear raises
		/// PeopleChanged and SourcesChanged. Setting Picklist to null makes the next read rebuild
		/// it. SourceApplication, SourceApplicationVersion and NameCount keep their values.
		/// </summary>
		[MemberNotNull(nameof(MissingSurname))]
		[MemberNotNull(nameof(People))]
		[MemberNotNull(nameof(people))]
		[MemberNotNull(nameof(RelativeGenerations))]
		[MemberNotNull(nameof(Repositories))]
		[MemberNotNull(nameof(Sources))]
		[MemberNotNull(nameof(sources))]
		[MemberNotNull(nameof(TagTypes))]
		public static void Clear()
		{
			HasFamilyExhibits = false;
			MissingSurname = "?";
			People = [];
			Picklist = null;
			Repositories = [];
			RelativeGenerations = new RelativeGenerations();
			Sources = [];
			TagTypes = new GenTagTypes();
		}

		public static List<Exhibit> GetAllExhibits()
		{
			// The order is each person's own exhibits, then each tag's, then that tag's
			// citations', and finally each source's.
			List<Exhibit> exhibits = [];
			foreach (Person person in People)
			{
				exhibits.Add(person.Exhibits);
				foreach (Tag tag in person.Tags)
				{
					exhibits.Add(tag.Exhibits);
					foreach (Citation citation in tag.Citations)
					{
						exhibits.Add(citation.Exhibits);
					}
				}
			}

			foreach (Source source in Sources)
			{
				exhibits.Add(source.Exhibits);
			}

			return exhibits;
		}

		public static bool HasFamilyExhibits { get; set; }

		public static string MissingSurname { get; set; } = null!;

		public static int NameCount { get; set; }

		public static IndexById<Person> People
		{
			get => people;
			[MemberNotNull(nameof(people))]
			set
			{
				people = value;
				// Raised after the field is replaced, so handlers already see the new collection.
				PeopleChanged?.Invoke();
			}
		}

		public static event Action? PeopleChanged;

		public static string SourceApplication { get; set; }

		public static string SourceApplicationVersion { get; set; }

		public static IndexById<Source> Sources
		{
			get => sources;
			[MemberNotNull(nameof(sources))]
			set
			{
				sources = value;
				SourcesChanged?.Invoke();
			}
		}

		public static List<PicklistEntry> Picklist
		{
			// Built on the first read and reused afterwards. Assign null after People changes to
			// force a rebuild.
			get => picklist ??= GetPicklist();
			set => picklist = value;
		}

		private static List<PicklistEntry> GetPicklist()
		{
			// Makes one entry per name tag rather than one per person. NameCount only presizes the
			// list.
			List<PicklistEntry> picklist = new(NameCount);
			if (People is null) return picklist;
			foreach (Person person in People)
			{
				for (int i = 0; i < person.Tags.Count; i++)
				{
					if (person.Tags[i] is not TagName name) continue;
					string label = name.FormatSort();
					// If the formatter puts the surname first and the surname is empty,
					// MissingSurname is put in front, so "John" with the default "?" becomes "?,
					// John".
					if (name.Formatter.SurnameIsFirst && name.Parts["Surname"].IsNullOrEmpty())
						label = MissingSurname + ", " + label;
					// A missing birth or death event gives year 0.
					int birthYear = person.Birth != null ? person.Birth.Date.Year : 0;
					int deathYear = person.Death != null ? person.Death.Date.Year : 0;
					// The flag marks whether this tag is the person's main Name, so alternate
					// names can be told apart.
					PicklistEntry item = new(person.ID, label, name == person.Name, birthYear, deathYear);
					picklist.Add(item);
				}
			}
			picklist.Sort();
			return picklist;
		}

		internal static RelativeGenerations RelativeGenerations { get; private set; } = null!;

		public static IndexById<Repository> Repositories { get; set; } = null!;

		public static void ResetCriteria()
		{
			// Replaces only the relative-generation criteria. The people and sources stay loaded.
			RelativeGenerations = new();
		}
		public static event Action? SourcesChanged;

		public static GenTagTypes TagTypes { get; set; } = null!;

		private static IndexById<Person> people = null!;
		private static IndexById<Source> sources = null!;
		private static List<PicklistEntry> picklist = null!;
	}
}
