/*
 * Holds the string constants that the criteria dialogs use to read and write property values. In
 * the classes named after a group, plain members are property keys written as a group name, a dot
 * and a property name, while members named Key_Value hold the plain strings a property under that
 * key can take. Grp lists the group names themselves, and Property holds a few keys with no dot.
 * Because the members are const, handlers can use them as switch case labels, as
 * TermDateDialogHandler does for the date operators.
 */
namespace PropertyKeys{
	/// <summary>
	/// Key for the accent item number, followed by the value strings "1" through "10" listed for
	/// it; these are strings, not integers, so any comparison against them is a string comparison.
	/// </summary>
	internal static class AccentItem {
		internal const string Number = "accent-item.number";
		internal const string Number_1 = "1";
		internal const string Number_2 = "2";
		internal const string Number_3 = "3";
		internal const string Number_4 = "4";
		internal const string Number_5 = "5";
		internal const string Number_6 = "6";
		internal const string Number_7 = "7";
		internal const string Number_8 = "8";
		internal const string Number_9 = "9";
		internal const string Number_10 = "10";
	}

	/// <summary>
	/// Keys under the shared "criteria." prefix, mixed with value strings for several of them. A
	/// value constant follows its key and carries the key's member name as its prefix, so
	/// DateOperator_Before is a value of DateOperator.
	/// </summary>
	internal static class Criteria {
		internal const string AcceptEvents = "criteria.accept-events";
		internal const string AcceptNames = "criteria.accept-names";
		internal const string AllowApproximate = "criteria.allow-approximate";
		internal const string AttributeName = "criteria.attribute-name";
		internal const string CountNumeric = "criteria.count-numeric";
		internal const string CountYears = "criteria.count-years";
		/// <summary>
		/// Count paired with DateUnit: the recent operator needs both before TermDateDialogHandler
		/// lets the dialog save, and its title shows them as count then unit.
		/// </summary>
		internal const string DateCount = "criteria.date-count";
		/// <summary>
		/// TermDateDialogHandler switches on all ten of the date operator values below, in both
		/// CanSave and GetTitle. A new value added here reaches the default branch in both places,
		/// which CanSave accepts and GetTitle rejects with an ArgumentException.
		/// </summary>
		internal const string DateOperator = "criteria.date-operator";
		internal const string DateOperator_IsEmpty = "is-empty";
		internal const string DateOperator_IsNotEmpty = "is-not-empty";
		internal const string DateOperator_Before = "before";
		internal const string DateOperator_Equals = "equals";
		internal const string DateOperator_NotEqual = "not-equal";
		internal const string DateOperator_SameMonth = "same-month";
		internal const string DateOperator_SameYear = "same-year";
		internal const string DateOperator_Between = "between";
		internal const string DateOperator_After = "after";
		internal const string DateOperator_Recent = "recent";
		internal const string DateUnit = "criteria.date-unit";
		internal const string DateUnit_Days = "days";
		internal const string DateUnit_Weeks = "weeks";
		internal const string DateUnit_Months = "months";
		internal const string DateUnit_Years = "years";
		/// <summary>
		/// DateValue2 is read only for the between operator, whose title joins the two values with
		/// a hyphen; the other comparing operators use DateValue1 alone.
		/// </summary>
		internal const string DateValue1 = "criteria.date-value1";
		internal const string DateValue2 = "criteria.date-value2";
		internal const string DnaType = "criteria.dna-type";
		internal const string DnaType_Mt = "mt";
		internal const string DnaType_X = "x";
		internal const string DnaType_Y = "y";
		/// <summary>
		/// Gender values are compared as whole strings, so female-or-male and male-or-female are
		/// different values and never match each other.
		/// </summary>
		internal const string Gender = "criteria.gender";
		internal const string Gender_Female = "female";
		internal const string Gender_FemaleOrMale = "female-or-male";
		internal const string Gender_FemaleOrUnknown = "female-or-unknown";
		internal const string Gender_Male = "male";
		internal const string Gender_MaleOrFemale = "male-or-female";
		internal const string Gender_MaleOrUnknown = "male-or-unknown";
		internal const string Gender_Unknown = "unknown";
		/// <summary>
		/// GenerationsMax here and MaxGenerations below are separate keys with different strings;
		/// reading one never returns what was written to the other.
		/// </summary>
		internal const string GenerationsMax = "criteria.generations-max";
		internal const string GenerationsMin = "criteria.generations-min";
		internal const string IncludeSiblingSpouses = "criteria.include-sibling-spouses";
		internal const string IncludeSiblings = "criteria.include-siblings";
		internal const string IncludeSpouses = "criteria.include-spouses";
		internal const string IncludeSubject = "criteria.include-subject";
		internal const string Included = "criteria.included";
		internal const string Included_Excluded = "excluded";
		internal const string Included_Included = "included";
		internal const string MaxGenerations = "criteria.max-generations";
		/// <summary>
		/// The boolean joining values and the any/all values for the negation key are bare words,
		/// not prefixed keys.
		/// </summary>
		internal const string OperatorBoolean = "criteria.operator-boolean";
		internal const string OperatorBoolean_And = "and";
		internal const string OperatorBoolean_Or = "or";
		internal const string OperatorNot = "criteria.operator-not";
		internal const string OperatorNot_Any = "any";
		internal const string OperatorNot_All = "all";
		/// <summary>
		/// TermSourceNumberDialogHandler writes OperatorNumeric_EqualTo into
		/// CriteriaSourceNumber.Operator, so these values are also stored under the operator keys
		/// of other groups, and a rename here changes what those properties hold.
		/// </summary>
		internal const string OperatorNumeric = "criteria.operator-numeric";
		internal const string OperatorNumeric_LessThan = "less-than";
		internal const string OperatorNumeric_LessThanOrEqualTo = "less-than-or-equal-to";
		internal const string OperatorNumeric_EqualTo = "equal-to";
		internal const string OperatorNumeric_NotEqualTo = "not-equal-to";
		internal const string OperatorNumeric_GreaterThanOrEqualTo = "greater-than-or-equal-to";
		internal const string OperatorNumeric_GreaterThan = "greater-than";
		internal const string Picklist = "criteria.picklist";
		internal const string PrimaryImage = "criteria.primary-image";
		/// <summary>
		/// Primary image state is kept as the strings true and false, not as a bool.
		/// </summary>
		internal const string PrimaryImage_True = "true";
		internal const string PrimaryImage_False = "false";
		internal const string Subject = "criteria.subject";
		internal const string SubtitleAllTags = "criteria.subtitle-all-tags";
		internal const string SubtitleEvents = "criteria.subtitle-events";
		internal const string SubtitleNames = "criteria.subtitle-names";
	}
	/// <summary>
	/// TermCitationPartDialogHandler reads Part and Operator through their enum display names and
	/// Comparand as raw text to build its title; From has three value strings of its own.
	/// </summary>
	internal static class CriteriaCitationPart{
		internal const string Comparand = "criteria-citation-part.comparand";
		internal const string From = "criteria-citation-part.from";
		internal const string From_CitationOrSource = "citation-or-source";
		internal const string From_Citation = "citation";
		internal const string From_Source = "source";
		internal const string Operator = "criteria-citation-part.operator";
		internal const string Part = "criteria-citation-part.part";
	}
	internal static class CriteriaEventCount{
		internal const string Subtitle = "criteria-event-count.subtitle";
	}
	/// <summary>
	/// Unlike the other value strings in this file, the event group values start with a capital
	/// letter, so any case-sensitive comparison against a stored group must keep that case.
	/// </summary>
	internal static class CriteriaEventGroup{
		internal const string Group = "criteria-event-group.group";
		internal const string Group_Birth = "Birth";
		internal const string Group_Baptism = "Baptism";
		internal const string Group_Marriage = "Marriage";
		internal const string Group_Divorce = "Divorce";
		internal const string Group_Death = "Death";
		internal const string Group_Burial = "Burial";
		internal const string Group_Other = "Other";
		internal const string Group_Internal = "Internal";
		internal const string Operator = "criteria-event-group.operator";
		/// <summary>
		/// These two values have the same text as Criteria.DateOperator_Equals and
		/// DateOperator_NotEqual; only the key they are stored under tells the event group
		/// operators from the date operators.
		/// </summary>
		internal const string Operator_Equals = "equals";
		internal const string Operator_NotEqual = "not-equal";
	}
	internal static class CriteriaEventRole{
		internal const string Comparand = "criteria-event-role.comparand";
		internal const string Operator = "criteria-event-role.operator";
	}
	internal static class CriteriaList{
		/// <summary>
		/// The trailing underscore is needed because C# does not allow a member to have the same
		/// name as its enclosing class.
		/// </summary>
		internal const string CriteriaList_ = "criteria-list.criteria-list";
	}
	internal static class CriteriaNameCount{
		internal const string Subtitle = "criteria-name-count.subtitle";
	}
	internal static class CriteriaPersonAge{
		internal const string AgeType = "criteria-person-age.age-type";
		internal const string AgeType_AtDeath = "at-death";
		internal const string AgeType_IfAlive = "if-alive";
	}
	internal static class CriteriaPersonAttribute{
		internal const string Comparand = "criteria-person-attribute.comparand";
		internal const string Operator = "criteria-person-attribute.operator";
	}
	internal static class CriteriaPersonId{
		internal const string Operator = "criteria-person-id.operator";
	}
	/// <summary>
	/// TermSourceNumberDialogHandler sets Operator to the numeric equal-to value when a dialog
	/// opens with no title, and it builds its title from Operator and SourceNumber.
	/// </summary>
	internal static class CriteriaSourceNumber{
		internal const string Operator = "criteria-source-number.operator";
		internal const string SourceNumber = "criteria-source-number.source-number";
	}
	/// <summary>
	/// Every member here is a full key under the criteria-tag-date-restriction prefix; this class
	/// has no value strings.
	/// </summary>
	internal static class CriteriaTagDateRestriction{
		internal const string About = "criteria-tag-date-restriction.about";
		internal const string After = "criteria-tag-date-restriction.after";
		internal const string Before = "criteria-tag-date-restriction.before";
		internal const string BetweenAnd = "criteria-tag-date-restriction.between-and";
		internal const string Calculated = "criteria-tag-date-restriction.calculated";
		internal const string Circa = "criteria-tag-date-restriction.circa";
		internal const string EitherOr = "criteria-tag-date-restriction.either-or";
		internal const string Empty = "criteria-tag-date-restriction.empty";
		internal const string Estimated = "criteria-tag-date-restriction.estimated";
		internal const string FromTo = "criteria-tag-date-restriction.from-to";
		internal const string Interpreted = "criteria-tag-date-restriction.interpreted";
		internal const string Regular = "criteria-tag-date-restriction.regular";
		internal const string Say = "criteria-tag-date-restriction.say";
		internal const string SubtitleDepth = "criteria-tag-date-restriction.subtitle-depth";
		internal const string SubtitlePresence = "criteria-tag-date-restriction.subtitle-presence";
		internal const string SubtitleType = "criteria-tag-date-restriction.subtitle-type";
		internal const string Text = "criteria-tag-date-restriction.text";
		internal const string To = "criteria-tag-date-restriction.to";
		internal const string Unmodified = "criteria-tag-date-restriction.unmodified";
		internal const string Year = "criteria-tag-date-restriction.year";
		internal const string YearMonth = "criteria-tag-date-restriction.year-month";
		internal const string YearMonthDay = "criteria-tag-date-restriction.year-month-day";
	}
	/// <summary>
	/// TermNamePartDialogHandler spells out the Part, Operator and Comparand keys as its own string
	/// literals, so a change here must be copied there.
	/// </summary>
	internal static class CriteriaTagNamePart{
		internal const string Comparand = "criteria-tag-name-part.comparand";
		internal const string Operator = "criteria-tag-name-part.operator";
		internal const string Part = "criteria-tag-name-part.part";
		internal const string Part_FullName = "full-name";
		internal const string Part_Title = "title";
		internal const string Part_Given = "given";
		internal const string Part_Nickname = "nickname";
		internal const string Part_Surname = "surname";
		internal const string Part_Suffix = "suffix";
		internal const string Part_Other = "other";
	}
	/// <summary>
	/// TermTextDialogHandler repeats PartNumber as a literal and reads it whatever group key it was
	/// opened with. Operator and Comparand match the keys that handler builds when its group key is
	/// criteria-tag-note.
	/// </summary>
	internal static class CriteriaTagNote{
		internal const string Comparand = "criteria-tag-note.comparand";
		internal const string Operator = "criteria-tag-note.operator";
		internal const string PartNumber = "criteria-tag-note.part-number";
	}
	internal static class CriteriaTagParticipantIndex{
		internal const string Index = "criteria-tag-participant-index.index";
		internal const string Type = "criteria-tag-participant-index.type";
		internal const string Type_Principal = "principal";
		internal const string Type_Witness = "witness";
		internal const string Type_PrincipalOrWitness = "principal-or-witness";
	}
	internal static class CriteriaTagParticipants{
		internal const string Type = "criteria-tag-participants.type";
		internal const string Type_AllParticipants = "all-participants";
		internal const string Type_OtherParticipants = "other-participants";
		internal const string Type_AllPrincipals = "all-principals";
		internal const string Type_OtherPrincipals = "other-principals";
		internal const string Type_AllWitnesses = "all-witnesses";
		internal const string Type_OtherWitnesses = "other-witnesses";
	}
	/// <summary>
	/// CriteriaTagPlace, CriteriaTagPlace1 and CriteriaTagPlace2 share the operator and comparand
	/// suffixes, so a handler that appends .operator or .comparand to a group key reaches each of
	/// them, provided it gets the matching Grp name.
	/// </summary>
	internal static class CriteriaTagPlace{
		internal const string Comparand = "criteria-tag-place.comparand";
		internal const string Operator = "criteria-tag-place.operator";
	}
	internal static class CriteriaTagPlace1{
		internal const string Comparand = "criteria-tag-place1.comparand";
		internal const string Operator = "criteria-tag-place1.operator";
	}
	internal static class CriteriaTagPlace2{
		internal const string Comparand = "criteria-tag-place2.comparand";
		internal const string Operator = "criteria-tag-place2.operator";
	}
	internal static class CriteriaTagPlacePart{
		internal const string Comparand = "criteria-tag-place-part.comparand";
		internal const string Operator = "criteria-tag-place-part.operator";
		internal const string Part = "criteria-tag-place-part.part";
		/// <summary>
		/// The full and short parts begin with an at sign, unlike the address field names below;
		/// stored values must include that sign to match.
		/// </summary>
		internal const string Part_Full = "@full";
		internal const string Part_Short = "@short";
		internal const string Part_Detail = "detail";
		internal const string Part_Addressee = "addressee";
		internal const string Part_Address1 = "address1";
		internal const string Part_Address2 = "address2";
		internal const string Part_Address3 = "address3";
		internal const string Part_City = "city";
		internal const string Part_County = "county";
		internal const string Part_State = "state";
		internal const string Part_Country = "country";
		internal const string Part_Postal = "postal";
	}
	/// <summary>
	/// TermPlacePartByNumberDialogHandler reads Place, PartNumber and Operator through their enum
	/// display names and Comparand as raw text.
	/// </summary>
	internal static class CriteriaTagPlacePartByNumber{
		internal const string Comparand = "criteria-tag-place-part-by-number.comparand";
		internal const string Operator = "criteria-tag-place-part-by-number.operator";
		internal const string PartNumber = "criteria-tag-place-part-by-number.part-number";
		internal const string Place = "criteria-tag-place-part-by-number.place";
		internal const string Place_Place1 = "place1";
		internal const string Place_Place2 = "place2";
		internal const string Place_Place3 = "place3";
	}
	internal static class CriteriaTagText{
		internal const string Comparand = "criteria-tag-text.comparand";
		internal const string Operator = "criteria-tag-text.operator";
	}

	/// <summary>
	/// Each group name equals the prefix before the dot in the keys of its class; for example,
	/// CriteriaTagNote plus .operator gives CriteriaTagNote.Operator. Handlers that append a suffix
	/// to the group key they receive, such as TermAttributeDialogHandler and TermTextDialogHandler,
	/// produce these keys only when they are given a matching group name.
	/// </summary>
	internal static class Grp {
		internal const string AccentItem = "accent-item";
		internal const string AccentItems = "accent-items";
		internal const string Criteria = "criteria";
		internal const string CriteriaAncestorGenerations = "criteria-ancestor-generations";
		internal const string CriteriaAncestorOf = "criteria-ancestor-of";
		internal const string CriteriaAndOr = "criteria-and-or";
		internal const string CriteriaCitationCount = "criteria-citation-count";
		internal const string CriteriaCitationPart = "criteria-citation-part";
		internal const string CriteriaCousinWithinGenerations = "criteria-cousin-within-generations";
		internal const string CriteriaDescendantGenerations = "criteria-descendant-generations";
		internal const string CriteriaDescendantOf = "criteria-descendant-of";
		internal const string CriteriaDnaDesc = "criteria-dna-desc";
		internal const string CriteriaEventCount = "criteria-event-count";
		internal const string CriteriaEventGroup = "criteria-event-group";
		internal const string CriteriaEventPrincipal = "criteria-event-principal";
		internal const string CriteriaEventRole = "criteria-event-role";
		internal const string CriteriaEventTagType = "criteria-event-tag-type";
		internal const string CriteriaItem = "criteria-item";
		internal const string CriteriaList = "criteria-list";
		internal const string CriteriaNameCount = "criteria-name-count";
		internal const string CriteriaNameTagType = "criteria-name-tag-type";
		internal const string CriteriaNot = "criteria-not";
		internal const string CriteriaPersonAge = "criteria-person-age";
		internal const string CriteriaPersonAttribute = "criteria-person-attribute";
		internal const string CriteriaPersonDead = "criteria-person-dead";
		internal const string CriteriaPersonGender = "criteria-person-gender";
		internal const string CriteriaPersonId = "criteria-person-id";
		internal const string CriteriaPersonIncluded = "criteria-person-included";
		internal const string CriteriaPersonLastEdited = "criteria-person-last-edited";
		internal const string CriteriaPersonLiving = "criteria-person-living";
		internal const string CriteriaPrimaryBirth = "criteria-primary-birth";
		internal const string CriteriaPrimaryDeath = "criteria-primary-death";
		internal const string CriteriaPrimaryImage = "criteria-primary-image";
		internal const string CriteriaSourceNumber = "criteria-source-number";
		internal const string CriteriaTagAge = "criteria-tag-age";
		internal const string CriteriaTagDate = "criteria-tag-date";
		internal const string CriteriaTagDateRestriction = "criteria-tag-date-restriction";
		internal const string CriteriaTagNamePart = "criteria-tag-name-part";
		internal const string CriteriaTagNote = "criteria-tag-note";
		internal const string CriteriaTagParticipantIndex = "criteria-tag-participant-index";
		internal const string CriteriaTagParticipants = "criteria-tag-participants";
		internal const string CriteriaTagPlace = "criteria-tag-place";
		internal const string CriteriaTagPlacePart = "criteria-tag-place-part";
		internal const string CriteriaTagPlacePartByNumber = "criteria-tag-place-part-by-number";
		internal const string CriteriaTagPlace1 = "criteria-tag-place1";
		internal const string CriteriaTagPlace2 = "criteria-tag-place2";
		internal const string CriteriaTagPrimary = "criteria-tag-primary";
		internal const string CriteriaTagText = "criteria-tag-text";
	}

	/// <summary>
	/// Keys with no group prefix and no dot.
	/// </summary>
	internal static class Property {
		internal const string AccentItemsList = "accent-items-list";
		internal const string CriteriaTree = "criteria-tree";
		internal const string CriteriaTreeCitations = "criteria-tree-citations";
		internal const string CriteriaTreeEvents = "criteria-tree-events";
		internal const string CriteriaTreeNames = "criteria-tree-names";
	}
}
