/*
 * Decides whether a person still flagged as living can be marked deceased, using year thresholds
 * counted back from today. AnalyzeNotLiving runs its checks in a fixed order: the person's own
 * principal events, then spouses' births and events, then descendants' events, then ancestors'
 * births. The ancestor check runs only when the person has no regular birth year. The first check
 * that succeeds calls SetDeceased with a trigger naming that check and returns false. YearBefore
 * is the shared date test, and both recursions are bounded by the depth constants.
 */
namespace CalnoVia.Genealogy
{
	/// <summary>
	/// Analyzes the possibility that the person is still living.
	/// </summary>
	public static class PersonLiving
	{
		private const int kOffsetToBaseThreshold = 100; // years before today
		private const int kOffsetPerGeneration = 60;  // years to separate generations
		/// <summary>
		/// Date-quality margins make a vague date prove death only when it falls that many years
		/// further back than an exact date would need to.
		/// </summary>
		private const int kAboutOffset = 10; // about is less solid than exactly
		private const int kEstimatedOffset = 25; // estimated is less solid than about
		private const int kSpouseOffset = 30; // years to separate spouses
		private const int kMaxAncestorDepth = 20; // sanity guard so the recursive analysis terminates
		private const int kMaxDescendantDepth = 5;

		/// <summary>
		/// Analyzes the not living.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <param name="OffsetToBaseThreshold">Years before today to treat as definitely dead.</param>
		/// <returns><see langword="true"/> if the person is still alive, might be alive, or OK to treat as alive; otherwise <see langword="false"/>.</returns>
		public static bool AnalyzeNotLiving(Person person, int OffsetToBaseThreshold = kOffsetToBaseThreshold)
		{
			if (person.Living)
			{
				// With the default offset of 100, the spouse check uses a threshold 130 years back
				// and the ancestor check starts 160 years back.
				int yearThreshold = DateTime.Today.Year - OffsetToBaseThreshold;
				if (EventBeforeThreshold(person, yearThreshold))
				{
					person.SetDeceased(DeceasedTrigger.OtherEvent);
					return false;
				}
				if (SpouseEventBeforeThreshold(person, yearThreshold - kSpouseOffset))
				{
					person.SetDeceased(DeceasedTrigger.SpouseEvent);
					return false;
				}
				if (DescendantEventBeforeThreshold(person, yearThreshold, 0))
				{
					person.SetDeceased(DeceasedTrigger.Descendant);
					return false;
				}
				// Zero means no regular birth year, and only then does the ancestor check run.
				int birthYear = (person.Birth?.Date != null && person.Birth.Date.IsRegular) ? person.Birth.Date.Year : 0;
				if (birthYear == 0 && AncestorBirthBeforeThreshold(person, yearThreshold - kOffsetPerGeneration, 0))
				{
					person.SetDeceased(DeceasedTrigger.AncestorBirth);
					return false;
				}
			}
			return person.Living;
		}

		private static bool YearBefore(Tag? tag, int year)
		{
			// Missing or irregular dates never count as evidence.
			if (tag?.Date == null || tag.Date.IsRegular == false)
			{
				return false;
			}
			var date = tag.Date;
			switch (date.RangeType)
			{
				case GenDateRangeType.Exact:
				case GenDateRangeType.Before:
				case GenDateRangeType.Calculated:
				case GenDateRangeType.Interpreted:
				case GenDateRangeType.To:
					// A zero year breaks out of the switch and ends up returning false.
					if (date.Date1.Year != 0)
					{
						return date.Date1.Year <= year;
					}
					break;
				case GenDateRangeType.About:
				case GenDateRangeType.Circa:
				case GenDateRangeType.Say:
					// With a threshold year of 1900, an about date of 1895 fails here because it
					// must be 1890 or earlier.
					return date.Date1.Year <= (year - kAboutOffset);
				case GenDateRangeType.Estimated:
					return date.Date1.Year <= (year - kEstimatedOffset);
				case GenDateRangeType.BetweenAnd:
				case GenDateRangeType.EitherOr:
				case GenDateRangeType.FromTo:
					// Two-date ranges are judged by their later year, so a range whose later year
					// is 1905 fails against a threshold of 1900.
					int latest = Math.Max(date.Date1.Year, date.Date2.Year);
					return latest > 0 && latest <= year;
			}
			return false;
		}
		private static bool EventBeforeThreshold(Person person, int thresholdYear)
		{
			for (int doIndex = 0; doIndex < person.Tags.Count; ++doIndex)
			{
				var tag = person.Tags[doIndex];

				// Tags in the Other group are ignored, and a matching tag counts only when this
				// person is its principal.
				if (tag.TagType.Group != TagGroup.Other)
				{
					if (YearBefore(person.Tags[doIndex], thresholdYear))
					{
						var participant = tag.Participants.Get(person);
						if (participant.IsPrincipal)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		private static bool SpouseEventBeforeThreshold(Person person, int thresholdYear)
		{
			for (int doIndex = 0; doIndex < person.Families.Count; ++doIndex)
			{
				var family = person.Families[doIndex];
				// Only families where the person is a parent are searched for a spouse.
				if (family.Participants.IsParent(person))
				{
					Participant? participant = family.Participants.GetSpouseOf(person);
					if (participant != null)
					{
						Tag? tag = participant.Person.Birth;
						if (YearBefore(tag, thresholdYear))
						{
							return true;
						}
						// Each spouse's own principal events are tested against the same shifted
						// threshold.
						if (EventBeforeThreshold(participant.Person, thresholdYear) == true)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		private static bool DescendantEventBeforeThreshold(Person person, int thresholdYear, int depth)
		{
			// Going past the descendant depth limit is treated as proof, so the result is true
			// rather than false.
			if (depth > kMaxDescendantDepth)
			{
				return true;
			}
			for (int doIndex = 0; doIndex < person.Families.Count; ++doIndex)
			{
				var family = person.Families[doIndex];
				if (family.Participants.IsParent(person))
				{
					// All children of a family are checked before any child's descendants are
					// searched.
					foreach (var participant in family.Participants)
					{
						if (participant.IsChild)
						{
							if (EventBeforeThreshold(participant.Person, thresholdYear))
							{
								return true;
							}
						}
					}
					foreach (var participant in family.Participants)
					{
						if (participant.IsChild)
						{
							if (DescendantEventBeforeThreshold(participant.Person, thresholdYear, depth + 1))
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		private static bool AncestorBirthBeforeThreshold(Person person, int thresholdYear, int depth)
		{
			if (depth > kMaxAncestorDepth)
			{
				return false;
			}
			// If this person has a regular birth that is not before the threshold plus one
			// generation, the line stops here.
			if (person.Birth?.Date != null && person.Birth.Date.IsRegular && YearBefore(person.Birth, thresholdYear + kOffsetPerGeneration) == false)
			{
				return false;
			}
			// Each step up the tree lowers the parents' threshold by another 60 years.
			if (YearBefore(person.Father?.Birth, thresholdYear))
			{
				return true;
			}
			if (YearBefore(person.Mother?.Birth, thresholdYear))
			{
				return true;
			}
			if (person.Father != null && AncestorBirthBeforeThreshold(person.Father, thresholdYear - kOffsetPerGeneration, depth + 1))
			{
				return true;
			}
			if (person.Mother != null && AncestorBirthBeforeThreshold(person.Mother, thresholdYear - kOffsetPerGeneration, depth + 1))
			{
				return true;
			}
			return false;
		}
	}
}
