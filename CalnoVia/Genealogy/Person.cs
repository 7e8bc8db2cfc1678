using System.Text;

using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// Person.
	/// </summary>
	public sealed class Person:IHasExhibits
	{
		/// <summary>
		/// Female gender code
		/// </summary>
		public const char Female = 'F';
		/// <summary>
		/// Male gender code
		/// </summary>
		public const char Male = 'M';
		/// <summary>
		/// Unknown gender code
		/// </summary>
		public const char Unknown = 'U';

		/// <summary>
		/// Created on first read by Attributes; Show checks this field directly so a person with no
		/// attributes never allocates one.
		/// </summary>
		private NamedParts? attributes = null;
		private Exhibits? exhibits = null;
		/// <summary>
		/// Left null until Families is read; GetFilteredFamilies tests this field first so querying
		/// a person with no families allocates nothing.
		/// </summary>
		private List<Family>? families = null;
		private List<Tag>? tags = null;

		private int _id;
		private char _gender;

		private DateTimeDepth _changeDate;

		/// <summary>
		/// Name.
		/// </summary>
		public TagName Name;
		/// <summary>
		/// Birth (if any).
		/// </summary>
		public TagEvent? Birth;
		/// <summary>
		/// Death (if any).
		/// </summary>
		public TagEvent? Death;
		/// <summary>
		/// Father.
		/// </summary>
		public Person? Father;
		/// <summary>
		/// Mother.
		/// </summary>
		public Person? Mother;
		/// <summary>
		/// Starts true and only SetDeceased clears it; nothing here sets it back to true.
		/// </summary>
		private bool _living;
		private DeceasedTrigger _deceasedTrigger;
		private PersonIncluded _included;
		private PersonLimited _limited;

		/// <summary>
		/// Initializes a new instance of the <see cref="Person"/> class.
		/// </summary>
		/// <param name="id">The id.</param>
		public Person(int id)
		{
			ID = id;
			// DateDepth.None marks "no change date"; Show skips printing it in that case.
			ChangeDate = new(DateTime.MinValue, DateDepth.None);
			_deceasedTrigger = DeceasedTrigger.None;
			// Everyone is presumed living until AnalyzeNotLiving or SetDeceased finds a reason
			// otherwise.
			_living = true;
			Name = TagName.Empty;
		}
		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		public int ID
		{
			get => _id;
			set { _id = value; }
		}
		/// <summary>
		/// Gets or sets the gender.
		/// </summary>
		/// <value>
		/// The gender.
		/// </value>
		public char Gender
		{
			get => _gender;
			set
			{
				// Input is case-insensitive: 'm' becomes Male, and any code other than M or F,
				// including ' ', is stored as Unknown.
				value = char.ToUpper(value);
				if (value == Male || value == Female)
				{
					_gender = value;
				}
				else
				{
					_gender = Unknown;
				}
			}
		}
		/// <summary>
		/// Gets or sets the last change date.
		/// </summary>
		/// <value>
		/// The last change date.
		/// </value>
		public DateTimeDepth ChangeDate
		{
			get => _changeDate;
			set { _changeDate = value; }
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <value>
		/// The attributes.
		/// </value>
		public NamedParts Attributes
		{
			get
			{
				if (attributes == null)
				{
					attributes = new();
				}
				return attributes;
			}
		}
		/// <summary>
		/// Gets the exhibits.
		/// </summary>
		/// <value>
		/// The exhibits.
		/// </value>
		public Exhibits Exhibits
		{
			get
			{
				if (exhibits == null)
				{
					exhibits = new();
				}
				return exhibits;
			}
		}
		/// <summary>
		/// Gets the families.
		/// </summary>
		/// <value>
		/// The list of <see cref="Family"/> in which this person is a member.
		/// </value>
		public List<Family> Families
		{
			get
			{
				if (families == null)
				{
					families = [];
				}
				return families;
			}
		}
		/// <summary>
		/// Gets the tags.
		/// </summary>
		/// <value>
		/// The list of <see cref="Tag"/> in which this person is a member.
		/// </value>
		public List<Tag> Tags
		{
			get
			{
				if (tags == null)
				{
					tags = [];
				}
				return tags;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Person"/> is living.
		/// </summary>
		/// <value>
		///   <c>true</c> if living; otherwise, <c>false</c>.
		/// </value>
		public bool Living => _living;
		/// <summary>
		/// Gets the type of the deceased trigger.
		/// </summary>
		/// <value>
		/// The type of the deceased trigger.
		/// </value>
		public DeceasedTrigger DeceasedTrigger => _deceasedTrigger;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Person"/> is included.
		/// </summary>
		/// <value>
		///   <c>true</c> if included; otherwise, <c>false</c>.
		/// </value>
		public PersonIncluded Included
		{
			get => _included;
			set { _included = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Person"/> is limited.
		/// </summary>
		/// <value>
		///   <c>true</c> if limited; otherwise, <c>false</c>.
		/// </value>
		public PersonLimited Limited
		{
			get => _limited;
			set { _limited = value; }
		}

		/// <summary>
		/// Adds the <see cref="Tag"/>.
		/// </summary>
		/// <param name="tag">The tag entry.</param>
		/// <returns>The individual and/or family marriage tag for the person.</returns>
		public Tag AddTag(Tag tag)
		{
			Tags.Add(tag);
			return tag;
		}

		/// <summary>
		/// Analyzes the not living.
		/// </summary>
		/// <returns><see langword="true"/> if the person is still alive, might be alive, or OK to treat as alive; otherwise <see langword="false"/>.</returns>
		public bool AnalyzeNotLiving()
		{
			// Uses a 100-year threshold: an event at or before the current year minus 100 marks
			// the person deceased.
			return PersonLiving.AnalyzeNotLiving(this, 100);
		}
		/// <summary>
		/// Sets the burial date.
		/// </summary>
		/// <returns><see langword="true"/> if the burial date has been set; otherwise, <see langword="false"/>.</returns>
		/// <remarks>
		/// The burial date may be set here and saved to allow sorting the deceased by date.
		/// </remarks>
		public bool SetBurialDate()
		{
			// A burial date is only derived when the death has a usable sort date of at least
			// Exact range type.
			if (Death?.SortDate == null || Death.SortDate.RangeType == GenDateRangeType.None)
			{
				return false;
			}
			if (Death.SortDate.RangeType < GenDateRangeType.Exact)
			{
				return false;
			}
			// Only the first burial tag where this person is a primary participant is considered.
			var burial = Tags.FirstOrDefault(tag => tag is TagEvent eventTag && eventTag.TagType.Group == TagGroup.Burial && eventTag.Participants.IsPrimaryFor(this)) as TagEvent;
			if (burial != null)
			{
				// An existing burial date is never overwritten; only a missing or None-range one
				// is filled from the death date.
				if (burial.SortDate == null || burial.SortDate.RangeType == GenDateRangeType.None)
				{
					if (Death.SortDate.TryMakeAfter(out GenDateRange? after))
					{
						burial.SortDate = after;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Sets the deceased.
		/// </summary>
		/// <param name="trigger">The trigger.</param>
		public void SetDeceased(DeceasedTrigger trigger)
		{
			// DeceasedTrigger.None is ignored so a call cannot mark someone dead without a reason.
			if (trigger != DeceasedTrigger.None)
			{
				_living = false;
				_deceasedTrigger = trigger;
			}
		}

		/// <summary>
		/// Sets the father or mother.
		/// </summary>
		/// <param name="parent">The parent.</param>
		public void SetPrimaryParent(Person parent)
		{
			// A parent of Unknown gender is not stored as either Father or Mother.
			if (parent.Gender == Male)
			{
				Father = parent;
			}
			else if (parent.Gender == Female)
			{
				Mother = parent;
			}
		}

		/// <summary>
		/// Gets the families where person is a child.
		/// </summary>
		/// <returns>
		/// List of <see cref="Family"/> records.
		/// </returns>
		public List<Family> GetFamiliesWhereChild()
		{
			return GetFilteredFamilies(true);
		}
		/// <summary>
		/// Gets the families where person is a parent.
		/// </summary>
		/// <returns>
		/// List of <see cref="Family"/> records.
		/// </returns>
		public List<Family> GetFamiliesWhereParent()
		{
			return GetFilteredFamilies(false);
		}
		private List<Family> GetFilteredFamilies(bool isChild)
		{
			List<Family> families = [];
			// Avoids creating the lazy list just to return an empty result.
			if (this.families == null)
			{
				return families;
			}
			foreach (Family family in Families)
			{
				// isChild true selects families where this person is a child; false selects all
				// others, where they are a parent.
				if (family.Participants.IsChild(this) == isChild)
				{
					families.Add(family);
				}
			}
			return families;
		}

		/// <summary>
		/// Shows the specified string builder.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="showAttributes">if set to <see langword="true"/> [show attributes].</param>
		/// <param name="showCitations">if set to <see langword="true"/> [show citations].</param>
		public void Show(StringBuilder sb, bool showAttributes, bool showCitations)
		{
			Name?.Format(sb);
			// L=Y or N shows the living flag, followed by the trigger that cleared it.
			sb.Append($", {Gender}, L={(_living ? "Y" : "N")}/{_deceasedTrigger.ToString()}, #{_id} ");
			ShowLifespan(sb).AppendLine();
			if (_changeDate.Depth != DateDepth.None)
			{
				sb.Append($" ChangeDate={ChangeDate}").AppendLine();
			}
			if (Father != null)
			{
				sb.Append(" Father* ");
				Father.Name.Format(sb).Append($" (#{Father.ID})").AppendLine();
			}
			if (Mother != null)
			{
				sb.Append(" Mother* ");
				Mother.Name.Format(sb).Append($" (#{Mother.ID})").AppendLine();
			}
			if (showAttributes && attributes != null)
			{
				if (attributes.Count > 0)
				{
					sb.AppendLine(" Attributes:");
				}
				foreach (var pair in attributes)
				{
					sb.Append($"  {pair.Key}={pair.Value}").AppendLine();
				}
			}
			// Reading Exhibits and Families here creates their empty containers if none existed
			// yet.
			Exhibits.Show(sb, "Person", "");

			foreach (var family in Families)
			{
				family.Show(sb);
			}

			sb.AppendLine().Append($"{Tags.Count} Tags").AppendLine();
			foreach (var tag in Tags)
			{
				tag.Show(sb, showCitations);
			}
		}
		private static readonly StandardLifespanFormat StandardLifespanFormatter = new();
		private StringBuilder ShowLifespan(StringBuilder sb)
		{
			StandardLifespanFormatter.Format(sb, Birth, Death);
			return sb;
		}
		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// The pooled builder must be returned in finally even if formatting throws, or the
			// pool loses it.
			var sb = Text.StringBuilderPool.Get();
			try
			{
				sb.Append($"ID={ID} ");
				Name?.Format(sb);
				return sb.ToString();
			}
			finally
			{
				Text.StringBuilderPool.Return(sb);
			}
		}
		/// <summary>
		/// Gets the Person # context string.
		/// </summary>
		/// <returns>
		/// Gets the Person # within a given context.
		/// </returns>
		public string GetContextString()
		{
			return $"Person #{_id} ";
		}
		/// <summary>
		/// Sorts the specified p.
		/// </summary>
		/// <param name="people">The people.</param>
		/// <param name="sortOption">The sort option.</param>
		/// <param name="culture">The culture.</param>
		public static void Sort(List<Person> people, string sortOption, System.Globalization.CultureInfo culture)
		{
			// Stored in a static so the Comparison delegates can read it; concurrent sorts with
			// different cultures would share it.
			ComparisonCulture = culture;
			Comparison<Person> comparison = sortOption switch
			{
				"by-birth" => CompareByBirth,
				"by-birth-desc" => CompareByBirthDescending,
				"by-id" => CompareById,
				"by-last-edited" => CompareByLastEdited,
				"by-name" => CompareByName,
				_ => CompareByBirth,
			};
			people.Sort(comparison);
		}
		/// <summary>
		/// Compares the person by birth date.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>
		/// Integer value indicating comparison results.
		/// </returns>
		public static int CompareByBirth(Person p1, Person p2)
		{
			// People without a birth sort date compare as the default date, so they group
			// together.
			GenDateRange sortBirth1 = p1.Birth?.SortDate ?? GenDate.genDefaultDate;
			GenDateRange sortBirth2 = p2.Birth?.SortDate ?? GenDate.genDefaultDate;
			int result = sortBirth1.CompareTo(sortBirth2);
			if (result == 0)
			{
				// Ties fall back to ID so the order is deterministic for equal dates.
				result = CompareById(p1, p2);
			}
			return result;
		}
		/// <summary>
		/// Compares the person by birth date descending.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>
		/// Integer value indicating comparison results.
		/// </returns>
		public static int CompareByBirthDescending(Person p1, Person p2)
		{
			GenDateRange sortBirth1 = p1.Birth?.SortDate ?? GenDate.genDefaultDate;
			GenDateRange sortBirth2 = p2.Birth?.SortDate ?? GenDate.genDefaultDate;
			// Operands are swapped for descending order, but ID ties stay ascending.
			int result = sortBirth2.CompareTo(sortBirth1);
			if (result == 0)
			{
				result = CompareById(p1, p2);
			}
			return result;
		}
		/// <summary>
		/// Compares the person by identifier.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>
		/// Integer value indicating comparison results.
		/// </returns>
		public static int CompareById(Person p1, Person p2)
		{
			if (p1 != null)
			{
				if (p2 != null)
				{
					return p1.ID.CompareTo(p2.ID);
				}
				// A null person sorts before any non-null one.
				return 1;
			}
			return -1;
		}
		/// <summary>
		/// Compares the person by late edit.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>
		/// Integer value indicating comparison results.
		/// </returns>
		public static int CompareByLastEdited(Person p1, Person p2)
		{
			// Newest edit first, because p2 is compared against p1.
			int result = p2.ChangeDate.DateTime.CompareTo(p1.ChangeDate.DateTime);
			if (result == 0)
			{
				result = CompareByName(p1, p2);
			}
			return result;
		}
		private static System.Globalization.CultureInfo ComparisonCulture
		{
			get; set;
		}

		/// <summary>
		/// Compares the person by name.
		/// </summary>
		/// <param name="p1">The p1.</param>
		/// <param name="p2">The p2.</param>
		/// <returns>
		/// Integer value indicating comparison results.
		/// </returns>
		public static int CompareByName(Person p1, Person p2)
		{
			TagName name1 = p1.Name;
			TagName name2 = p2.Name;
			if (name1 != null && name2 != null)
			{
				// Surname then given name, case-insensitive in the culture set by Sort.
				int result = string.Compare(name1.Parts[@"Surname"], name2.Parts[@"Surname"], true, ComparisonCulture);
				if (result != 0)
				{
					return result;
				}
				result = string.Compare(name1.Parts["Given"], name2.Parts["Given"], true, ComparisonCulture);
				if (result != 0)
				{
					return result;
				}
			}
			// Equal names are ordered by birth, then ID.
			return CompareByBirth(p1, p2);
		}
	}
}
