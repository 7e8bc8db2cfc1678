namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonFilter
	/// </summary>
	public sealed class PersonFilter
	{
		/// <summary>
		/// Indexed by PersonFilterGroup; the four prefixes must stay in the enum's order.
		/// </summary>
		private static readonly string[] filterKeys = ["inc-unl-", "inc-lim-", "exc-unl-", "exc-lim-"];
		/// <summary>
		/// Indexed by PersonFilterArea; the seven keys must stay in the enum's order.
		/// </summary>
		private static readonly string[] areaKeys = ["princ-bdb", "princ-marriage", "princ-other", "witness", "parent", "child", "prim-img"];
		/// <summary>
		/// Rows are person groups (4) and columns are areas (7); all start false, so everything is
		/// hidden until set.
		/// </summary>
		private readonly bool[,] _options = new bool[4, 7];
		/// <summary>
		/// Maps [Included, Limited] to a group, so both enums must have values 0 and 1.
		/// </summary>
		private readonly PersonFilterGroup[,] _groups = new PersonFilterGroup[2, 2];

		/// <summary>
		/// Initializes a new instance of the <see cref="PersonFilter"/> class.
		/// </summary>
		/// <param name="initializer">The initializer.</param>
		public PersonFilter(IPersonFilterInitializer initializer)
		{
			InitializeGroups();
			// A null initializer leaves every option false.
			initializer?.Initialize(this);
		}
		/// <summary>
		/// Sets the filter.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="area">The area.</param>
		/// <param name="value">if set to <see langword="true"/> [value].</param>
		public void SetFilter(PersonFilterGroup group, PersonFilterArea area, bool value)
		{
			_options[(int)group, (int)area] = value;
		}
		/// <summary>
		/// Gets the filter key.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="area">The area.</param>
		/// <returns>
		/// The string key which should match a value found in the filter dictionary entries of the query string.
		/// </returns>
		public string GetFilterKey(PersonFilterGroup group, PersonFilterArea area)
		{
			// For example, group 0 and area 1 give "inc-unl-princ-marriage".
			return filterKeys[(int)group] + areaKeys[(int)area];
		}
		private void InitializeGroups()
		{
			_groups[0, 0] = PersonFilterGroup.IncludedUnlimited;
			_groups[0, 1] = PersonFilterGroup.IncludedLimited;
			_groups[1, 0] = PersonFilterGroup.ExcludedUnlimited;
			_groups[1, 1] = PersonFilterGroup.ExcludedLimited;
		}

		/// <summary>
		/// Determines whether [Tag] [show tag] for the specified [participant].
		/// </summary>
		/// <param name="participant">The participant.</param>
		/// <param name="tag">The tag.</param>
		/// <returns>
		///   <see langword="true" /> if [show tag] for the specified [tag]; otherwise, <see langword="false" />.
		/// </returns>
		public bool ShowTag(Participant participant, Tag tag)
		{
			// Internal tags are always shown, regardless of the person's group.
			if (tag.TagType.Group == TagGroup.Internal)
			{
				return true;
			}
			int personClass = GetPersonGroup(participant.Person);
			int tagClass = GetIntArea(tag, participant);
			bool result = _options[personClass, tagClass];
			// A non-principal is only shown if some principal of the same tag is also allowed to
			// show it.
			if (result && !participant.IsPrincipal)
			{
				return TagIsShownForAPrincipal(tag);
			}
			return result;
		}
		/// <summary>
		/// Determines whether [show tag FSN] for the specified person.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <returns>
		///   <see langword="true" /> if [show tag FSN] for the specified person; otherwise, <see langword="false" />.
		/// </returns>
		public bool ShowTagFsn(Person person)
		{
			int result = GetPersonGroup(person);
			// Column 1 is the PrincipalMarriage area.
			int tagClass = 1;
			return _options[result, tagClass];
		}
		/// <summary>
		/// Determines whether [show person by area] for the specified person.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <param name="area">The area.</param>
		/// <returns>
		///   <see langword="true" /> if [show tag FSN] for the specified person; otherwise, <see langword="false" />.
		/// </returns>
		public bool ShowPersonByArea(Person person, PersonFilterArea area)
		{
			int result = GetPersonGroup(person);
			return _options[result, (int)area];
		}
		private bool TagIsShownForAPrincipal(Tag tag)
		{
			int principalCount = 0;
			int unlimitedArea = GetIntAreaFromTagGroup(tag.TagType.Group);
			foreach (var principal in tag.Participants)
			{
				if (principal.IsPrincipal)
				{
					principalCount++;
					int personClass = GetPersonGroup(principal.Person);
					if (_options[personClass, unlimitedArea])
					{
						return true;
					}
				}
			}
			// A tag with no principals stays visible; otherwise every principal has been denied.
			return principalCount == 0;
		}
		private static int GetIntArea(Tag tag, Participant participant)
		{
			if (participant.IsPrincipal)
			{
				return GetIntAreaFromTagGroup(tag.TagType.Group);
			}
			return (int)PersonFilterArea.Witness;
		}
		private static int GetIntAreaFromTagGroup(TagGroup tagGroup)
		{
			return (int)GetAreaFromTagGroup(tagGroup);
		}
		private static PersonFilterArea GetAreaFromTagGroup(TagGroup tagGroup)
		{
			PersonFilterArea area;
			switch (tagGroup)
			{
				case TagGroup.Birth:
				case TagGroup.Death:
				case TagGroup.Burial:
					area = PersonFilterArea.PrincipalBDB;
					break;
				case TagGroup.Marriage:
				case TagGroup.Divorce:
					area = PersonFilterArea.PrincipalMarriage;
					break;
				default:
					area = PersonFilterArea.PrincipalOther;
					break;
			}
			return area;
		}
		private int GetPersonGroup(Person person)
		{
			var personClass = _groups[(int)person.Included, (int)person.Limited];
			return (int)personClass;
		}
		/// <summary>
		/// Gets the area by participant.
		/// </summary>
		/// <param name="participant">The participant.</param>
		/// <param name="tagGroup">The tag group.</param>
		/// <returns>The correct area.</returns>
		public PersonFilterArea GetAreaByParticipant(Participant participant, TagGroup tagGroup)
		{
			// Child is checked before Parent and Principal, so a participant flagged as both is
			// treated as a child.
			if (participant.IsChild)
			{
				return PersonFilterArea.Child;
			}
			if (participant.IsParent)
			{
				return PersonFilterArea.Parent;
			}
			if (participant.IsPrincipal)
			{
				return GetAreaFromTagGroup(tagGroup);
			}
			return PersonFilterArea.Witness;
		}
	}
}
