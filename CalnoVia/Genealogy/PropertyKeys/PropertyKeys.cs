/*
 * String keys for the property files read by criteria terms and date formatting. Each static class
 * is a group, and a key is the group name, a dot and the item name, as in
 * criteria-tag-note.operator. The more deeply indented constants under a key are the value strings
 * that key may hold. Grp lists the group names themselves, Property the top-level property names,
 * and Item the item.* keys. For instance, Item.Title is the item.title key that TermTagTagType
 * reads for its title.
 */
namespace Genealogy.PropertyKeys;

/// <summary>
/// Keys for an accent item; Number holds one of the strings "1" to "10", kept as text, not
/// integers.
/// </summary>
internal static class AccentItem
{
    public const string Number = "accent-item.number";
        public const string Number_1 = "1";
        public const string Number_2 = "2";
        public const string Number_3 = "3";
        public const string Number_4 = "4";
        public const string Number_5 = "5";
        public const string Number_6 = "6";
        public const string Number_7 = "7";
        public const string Number_8 = "8";
        public const string Number_9 = "9";
        public const string Number_10 = "10";
}

/// <summary>
/// Shared criteria keys used by many term types. They cover event and name acceptance, counts,
/// dates, DNA, gender, generation limits, inclusion, boolean and numeric operators, picklist,
/// primary image, subject and subtitles.
/// </summary>
internal static class Criteria
{
    public const string AcceptEvents = "criteria.accept-events";
    public const string AcceptNames = "criteria.accept-names";
    public const string AllowApproximate = "criteria.allow-approximate";
    public const string AttributeName = "criteria.attribute-name";
    public const string CountNumeric = "criteria.count-numeric";
    public const string CountYears = "criteria.count-years";
    public const string DateCount = "criteria.date-count";
    /// <summary>
    /// Value strings are short and unprefixed, unlike the keys, so the same text, such as equals
    /// and not-equal, recurs under other keys like CriteriaEventGroup.Operator.
    /// </summary>
    public const string DateOperator = "criteria.date-operator";
        public const string DateOperator_IsEmpty = "is-empty";
        public const string DateOperator_IsNotEmpty = "is-not-empty";
        public const string DateOperator_Before = "before";
        public const string DateOperator_Equals = "equals";
        public const string DateOperator_NotEqual = "not-equal";
        public const string DateOperator_SameMonth = "same-month";
        public const string DateOperator_SameYear = "same-year";
        public const string DateOperator_Between = "between";
        public const string DateOperator_After = "after";
        public const string DateOperator_Recent = "recent";
    /// <summary>
    /// Unit strings for the date unit key: days, weeks, months or years.
    /// </summary>
    public const string DateUnit = "criteria.date-unit";
        public const string DateUnit_Days = "days";
        public const string DateUnit_Weeks = "weeks";
        public const string DateUnit_Months = "months";
        public const string DateUnit_Years = "years";
    public const string DateValue1 = "criteria.date-value1";
    public const string DateValue2 = "criteria.date-value2";
    /// <summary>
    /// DNA type values mt, x and y.
    /// </summary>
    public const string DnaType = "criteria.dna-type";
        public const string DnaType_Mt = "mt";
        public const string DnaType_X = "x";
        public const string DnaType_Y = "y";
    /// <summary>
    /// Gender values; the two-gender forms exist in both orders, female-or-male and male-or-female,
    /// as separate strings.
    /// </summary>
    public const string Gender = "criteria.gender";
        public const string Gender_Female = "female";
        public const string Gender_FemaleOrMale = "female-or-male";
        public const string Gender_FemaleOrUnknown = "female-or-unknown";
        public const string Gender_Male = "male";
        public const string Gender_MaleOrFemale = "male-or-female";
        public const string Gender_MaleOrUnknown = "male-or-unknown";
        public const string Gender_Unknown = "unknown";
    /// <summary>
    /// GenerationsMax, GenerationsMin and MaxGenerations are three distinct keys with distinct
    /// strings.
    /// </summary>
    public const string GenerationsMax = "criteria.generations-max";
    public const string GenerationsMin = "criteria.generations-min";
    public const string IncludeSiblingSpouses = "criteria.include-sibling-spouses";
    public const string IncludeSiblings = "criteria.include-siblings";
    public const string IncludeSpouses = "criteria.include-spouses";
    public const string IncludeSubject = "criteria.include-subject";
    /// <summary>
    /// Included takes the value excluded or included.
    /// </summary>
    public const string Included = "criteria.included";
        public const string Included_Excluded = "excluded";
        public const string Included_Included = "included";
    public const string MaxGenerations = "criteria.max-generations";
    /// <summary>
    /// Boolean operator values and and or; OperatorNot takes any or all.
    /// </summary>
    public const string OperatorBoolean = "criteria.operator-boolean";
        public const string OperatorBoolean_And = "and";
        public const string OperatorBoolean_Or = "or";
    public const string OperatorNot = "criteria.operator-not";
        public const string OperatorNot_Any = "any";
        public const string OperatorNot_All = "all";
    /// <summary>
    /// Six numeric comparison values, spelled out in full, from less-than to greater-than.
    /// </summary>
    public const string OperatorNumeric = "criteria.operator-numeric";
        public const string OperatorNumeric_LessThan = "less-than";
        public const string OperatorNumeric_LessThanOrEqualTo = "less-than-or-equal-to";
        public const string OperatorNumeric_EqualTo = "equal-to";
        public const string OperatorNumeric_NotEqualTo = "not-equal-to";
        public const string OperatorNumeric_GreaterThanOrEqualTo = "greater-than-or-equal-to";
        public const string OperatorNumeric_GreaterThan = "greater-than";
    public const string Picklist = "criteria.picklist";
    /// <summary>
    /// PrimaryImage values are the strings true and false, not booleans.
    /// </summary>
    public const string PrimaryImage = "criteria.primary-image";
        public const string PrimaryImage_True = "true";
        public const string PrimaryImage_False = "false";
    public const string Subject = "criteria.subject";
    /// <summary>
    /// Subtitle keys for the all-tags, events and names variants.
    /// </summary>
    public const string SubtitleAllTags = "criteria.subtitle-all-tags";
    public const string SubtitleEvents = "criteria.subtitle-events";
    public const string SubtitleNames = "criteria.subtitle-names";
}

/// <summary>
/// Keys for a citation-part term: the part, an operator, a comparand, and From, which chooses
/// citation, source or citation-or-source.
/// </summary>
internal static class CriteriaCitationPart
{
    public const string Comparand = "criteria-citation-part.comparand";
    public const string From = "criteria-citation-part.from";
        public const string From_CitationOrSource = "citation-or-source";
        public const string From_Citation = "citation";
        public const string From_Source = "source";
    public const string Operator = "criteria-citation-part.operator";
    public const string Part = "criteria-citation-part.part";
}

/// <summary>
/// Subtitle key for the event-count term.
/// </summary>
internal static class CriteriaEventCount
{
    public const string Subtitle = "criteria-event-count.subtitle";
}

/// <summary>
/// Event group term: Group holds a capitalized group name, unlike the lowercase values elsewhere,
/// and Operator is equals or not-equal.
/// </summary>
internal static class CriteriaEventGroup
{
    public const string Group = "criteria-event-group.group";
        public const string Group_Birth = "Birth";
        public const string Group_Baptism = "Baptism";
        public const string Group_Marriage = "Marriage";
        public const string Group_Divorce = "Divorce";
        public const string Group_Death = "Death";
        public const string Group_Burial = "Burial";
        public const string Group_Other = "Other";
        public const string Group_Internal = "Internal";
    public const string Operator = "criteria-event-group.operator";
        public const string Operator_Equals = "equals";
        public const string Operator_NotEqual = "not-equal";
}

/// <summary>
/// Event role term: operator and comparand keys.
/// </summary>
internal static class CriteriaEventRole
{
    public const string Comparand = "criteria-event-role.comparand";
    public const string Operator = "criteria-event-role.operator";
}

/// <summary>
/// CriteriaList_ ends in an underscore because a C# member cannot share its enclosing class's name.
/// </summary>
internal static class CriteriaList
{
    public const string CriteriaList_ = "criteria-list.criteria-list";
}

/// <summary>
/// Subtitle key for the name-count term.
/// </summary>
internal static class CriteriaNameCount
{
    public const string Subtitle = "criteria-name-count.subtitle";
}

/// <summary>
/// Age term: AgeType is at-death or if-alive.
/// </summary>
internal static class CriteriaPersonAge
{
    public const string AgeType = "criteria-person-age.age-type";
        public const string AgeType_AtDeath = "at-death";
        public const string AgeType_IfAlive = "if-alive";
}

/// <summary>
/// Person attribute term: operator and comparand keys.
/// </summary>
internal static class CriteriaPersonAttribute
{
    public const string Comparand = "criteria-person-attribute.comparand";
    public const string Operator = "criteria-person-attribute.operator";
}

/// <summary>
/// Person ID term: an operator key only.
/// </summary>
internal static class CriteriaPersonId
{
    public const string Operator = "criteria-person-id.operator";
}

/// <summary>
/// Source number term: an operator and the number to compare against.
/// </summary>
internal static class CriteriaSourceNumber
{
    public const string Operator = "criteria-source-number.operator";
    public const string SourceNumber = "criteria-source-number.source-number";
}

/// <summary>
/// Date restriction term. Its keys are named after date modifiers (about, after, before,
/// between-and and so on) and after precisions (year, year-month, year-month-day). It also has
/// empty, text, regular and unmodified, plus three subtitle keys for depth, presence and type.
/// </summary>
internal static class CriteriaTagDateRestriction
{
    public const string About = "criteria-tag-date-restriction.about";
    public const string After = "criteria-tag-date-restriction.after";
    public const string Before = "criteria-tag-date-restriction.before";
    public const string BetweenAnd = "criteria-tag-date-restriction.between-and";
    public const string Calculated = "criteria-tag-date-restriction.calculated";
    public const string Circa = "criteria-tag-date-restriction.circa";
    public const string EitherOr = "criteria-tag-date-restriction.either-or";
    public const string Empty = "criteria-tag-date-restriction.empty";
    public const string Estimated = "criteria-tag-date-restriction.estimated";
    public const string FromTo = "criteria-tag-date-restriction.from-to";
    public const string Interpreted = "criteria-tag-date-restriction.interpreted";
    public const string Regular = "criteria-tag-date-restriction.regular";
    public const string Say = "criteria-tag-date-restriction.say";
    public const string SubtitleDepth = "criteria-tag-date-restriction.subtitle-depth";
    public const string SubtitlePresence = "criteria-tag-date-restriction.subtitle-presence";
    public const string SubtitleType = "criteria-tag-date-restriction.subtitle-type";
    public const string Text = "criteria-tag-date-restriction.text";
    public const string To = "criteria-tag-date-restriction.to";
    public const string Unmodified = "criteria-tag-date-restriction.unmodified";
    public const string Year = "criteria-tag-date-restriction.year";
    public const string YearMonth = "criteria-tag-date-restriction.year-month";
    public const string YearMonthDay = "criteria-tag-date-restriction.year-month-day";
}

/// <summary>
/// Name part term: Part picks full-name, title, given, nickname, surname, suffix or other, which is
/// tested with an operator and a comparand.
/// </summary>
internal static class CriteriaTagNamePart
{
    public const string Comparand = "criteria-tag-name-part.comparand";
    public const string Operator = "criteria-tag-name-part.operator";
    public const string Part = "criteria-tag-name-part.part";
        public const string Part_FullName = "full-name";
        public const string Part_Title = "title";
        public const string Part_Given = "given";
        public const string Part_Nickname = "nickname";
        public const string Part_Surname = "surname";
        public const string Part_Suffix = "suffix";
        public const string Part_Other = "other";
}

/// <summary>
/// Note term: operator, comparand and a part number.
/// </summary>
internal static class CriteriaTagNote
{
    public const string Comparand = "criteria-tag-note.comparand";
    public const string Operator = "criteria-tag-note.operator";
    public const string PartNumber = "criteria-tag-note.part-number";
}

/// <summary>
/// Participant index term: Index plus Type, which is principal, witness or principal-or-witness.
/// </summary>
internal static class CriteriaTagParticipantIndex
{
    public const string Index = "criteria-tag-participant-index.index";
    public const string Type = "criteria-tag-participant-index.type";
        public const string Type_Principal = "principal";
        public const string Type_Witness = "witness";
        public const string Type_PrincipalOrWitness = "principal-or-witness";
}

/// <summary>
/// Participants term: Type chooses all or other among participants, principals or witnesses, giving
/// six values in all.
/// </summary>
internal static class CriteriaTagParticipants
{
    public const string Type = "criteria-tag-participants.type";
        public const string Type_AllParticipants = "all-participants";
        public const string Type_OtherParticipants = "other-participants";
        public const string Type_AllPrincipals = "all-principals";
        public const string Type_OtherPrincipals = "other-principals";
        public const string Type_AllWitnesses = "all-witnesses";
        public const string Type_OtherWitnesses = "other-witnesses";
}

/// <summary>
/// Place term keys; CriteriaTagPlace1 and CriteriaTagPlace2 below repeat the same pattern with
/// place1 and place2 in the key.
/// </summary>
internal static class CriteriaTagPlace
{
    public const string Comparand = "criteria-tag-place.comparand";
    public const string Operator = "criteria-tag-place.operator";
}

internal static class CriteriaTagPlace1
{
    public const string Comparand = "criteria-tag-place1.comparand";
    public const string Operator = "criteria-tag-place1.operator";
}

internal static class CriteriaTagPlace2
{
    public const string Comparand = "criteria-tag-place2.comparand";
    public const string Operator = "criteria-tag-place2.operator";
}

internal static class CriteriaTagPlacePart
{
    public const string Comparand = "criteria-tag-place-part.comparand";
    public const string Operator = "criteria-tag-place-part.operator";
    public const string Part = "criteria-tag-place-part.part";
        public const string Part_Full = "@full";
        public const string Part_Short = "@short";
        public const string Part_Detail = "detail";
        public const string Part_Addressee = "addressee";
        public const string Part_Address1 = "address1";
        public const string Part_Address2 = "address2";
        public const string Part_Address3 = "address3";
        public const string Part_City = "city";
        public const string Part_County = "county";
        public const string Part_State = "state";
        public const string Part_Country = "country";
        public const string Part_Postal = "postal";
}

/// <summary>
/// Place part by number: a part number, an operator, a comparand, and Place, which chooses place1,
/// place2 or place3.
/// </summary>
internal static class CriteriaTagPlacePartByNumber
{
    public const string Comparand = "criteria-tag-place-part-by-number.comparand";
    public const string Operator = "criteria-tag-place-part-by-number.operator";
    public const string PartNumber = "criteria-tag-place-part-by-number.part-number";
    public const string Place = "criteria-tag-place-part-by-number.place";
        public const string Place_Place1 = "place1";
        public const string Place_Place2 = "place2";
        public const string Place_Place3 = "place3";
}

/// <summary>
/// Text term: operator and comparand keys.
/// </summary>
internal static class CriteriaTagText
{
    public const string Comparand = "criteria-tag-text.comparand";
    public const string Operator = "criteria-tag-text.operator";
}

/// <summary>
/// Group names, each the prefix of that group's keys, as criteria-tag-note is for
/// CriteriaTagNote.Operator. Some, like criteria-name-tag-type, also appear as an element's k
/// attribute, which TermTagTagType tests.
/// </summary>
internal static class Grp
{
    public const string AccentItem = "accent-item";
    public const string AccentItems = "accent-items";
    public const string Criteria = "criteria";
    public const string CriteriaAncestorGenerations = "criteria-ancestor-generations";
    public const string CriteriaAncestorOf = "criteria-ancestor-of";
    public const string CriteriaAndOr = "criteria-and-or";
    public const string CriteriaCitationCount = "criteria-citation-count";
    public const string CriteriaCitationPart = "criteria-citation-part";
    public const string CriteriaCousinWithinGenerations = "criteria-cousin-within-generations";
    public const string CriteriaDescendantGenerations = "criteria-descendant-generations";
    public const string CriteriaDescendantOf = "criteria-descendant-of";
    public const string CriteriaDnaDesc = "criteria-dna-desc";
    public const string CriteriaEventCount = "criteria-event-count";
    public const string CriteriaEventGroup = "criteria-event-group";
    public const string CriteriaEventPrincipal = "criteria-event-principal";
    public const string CriteriaEventRole = "criteria-event-role";
    public const string CriteriaEventTagType = "criteria-event-tag-type";
    public const string CriteriaItem = "criteria-item";
    public const string CriteriaList = "criteria-list";
    public const string CriteriaNameCount = "criteria-name-count";
    public const string CriteriaNameTagType = "criteria-name-tag-type";
    public const string CriteriaNot = "criteria-not";
    public const string CriteriaPersonAge = "criteria-person-age";
    public const string CriteriaPersonAttribute = "criteria-person-attribute";
    public const string CriteriaPersonDead = "criteria-person-dead";
    public const string CriteriaPersonGender = "criteria-person-gender";
    public const string CriteriaPersonId = "criteria-person-id";
    public const string CriteriaPersonIncluded = "criteria-person-included";
    public const string CriteriaPersonLastEdited = "criteria-person-last-edited";
    public const string CriteriaPersonLiving = "criteria-person-living";
    public const string CriteriaPrimaryBirth = "criteria-primary-birth";
    public const string CriteriaPrimaryDeath = "criteria-primary-death";
    public const string CriteriaPrimaryImage = "criteria-primary-image";
    public const string CriteriaSourceNumber = "criteria-source-number";
    public const string CriteriaTagAge = "criteria-tag-age";
    public const string CriteriaTagDate = "criteria-tag-date";
    public const string CriteriaTagDateRestriction = "criteria-tag-date-restriction";
    public const string CriteriaTagNamePart = "criteria-tag-name-part";
    public const string CriteriaTagNote = "criteria-tag-note";
    public const string CriteriaTagParticipantIndex = "criteria-tag-participant-index";
    public const string CriteriaTagParticipants = "criteria-tag-participants";
    public const string CriteriaTagPlace = "criteria-tag-place";
    public const string CriteriaTagPlacePart = "criteria-tag-place-part";
    public const string CriteriaTagPlacePartByNumber = "criteria-tag-place-part-by-number";
    public const string CriteriaTagPlace1 = "criteria-tag-place1";
    public const string CriteriaTagPlace2 = "criteria-tag-place2";
    public const string CriteriaTagPrimary = "criteria-tag-primary";
    public const string CriteriaTagText = "criteria-tag-text";
    public const string Item = "item";
    public const string StringsDates = "strings-dates";
    public const string StringsDatesDays = "strings-dates-days";
    public const string StringsDatesEra = "strings-dates-era";
    public const string StringsDatesLabels = "strings-dates-labels";
    public const string StringsDatesModifiers = "strings-dates-modifiers";
    public const string StringsDatesMonths = "strings-dates-months";
    public const string StringsDatesPrepositions = "strings-dates-prepositions";
}

/// <summary>
/// Item keys: the enabled flag, whether to show the title, the title, and TitleViewonly.
/// </summary>
internal static class Item
{
    public const string Enabled = "item.enabled";
    public const string ShowTitle = "item.show-title";
    public const string Title = "item.title";
    public const string TitleViewonly = "item.title-viewonly";
}

/// <summary>
/// Top-level property names: the accent item list, the plain criteria tree, and its citation, event
/// and name forms.
/// </summary>
internal static class Property
{
    public const string AccentItemsList = "accent-items-list";
    public const string CriteriaTree = "criteria-tree";
    public const string CriteriaTreeCitations = "criteria-tree-citations";
    public const string CriteriaTreeEvents = "criteria-tree-events";
    public const string CriteriaTreeNames = "criteria-tree-names";
}

/// <summary>
/// Seven day keys, d0 to d6.
/// </summary>
internal static class StringsDatesDays
{
    public const string D0 = "strings-dates-days.d0";
    public const string D1 = "strings-dates-days.d1";
    public const string D2 = "strings-dates-days.d2";
    public const string D3 = "strings-dates-days.d3";
    public const string D4 = "strings-dates-days.d4";
    public const string D5 = "strings-dates-days.d5";
    public const string D6 = "strings-dates-days.d6";
}

/// <summary>
/// Key for the before-common-era string.
/// </summary>
internal static class StringsDatesEra
{
    public const string BeforeCommonEra = "strings-dates-era.before-common-era";
}

/// <summary>
/// Label keys for lifespan birth, lifespan death and marriage.
/// </summary>
internal static class StringsDatesLabels
{
    public const string LifespanBirth = "strings-dates-labels.lifespan-birth";
    public const string LifespanDeath = "strings-dates-labels.lifespan-death";
    public const string Marriage = "strings-dates-labels.marriage";
}

/// <summary>
/// Date modifier string keys, each named by a two-digit number.
/// </summary>
internal static class StringsDatesModifiers
{
    public const string M02 = "strings-dates-modifiers.m02";
    public const string M03 = "strings-dates-modifiers.m03";
    public const string M04 = "strings-dates-modifiers.m04";
    public const string M05 = "strings-dates-modifiers.m05";
    public const string M06 = "strings-dates-modifiers.m06";
    public const string M07 = "strings-dates-modifiers.m07";
    public const string M08 = "strings-dates-modifiers.m08";
    public const string M09 = "strings-dates-modifiers.m09";
    public const string M10 = "strings-dates-modifiers.m10";
    public const string M11 = "strings-dates-modifiers.m11";
    public const string M13 = "strings-dates-modifiers.m13";
    public const string M14 = "strings-dates-modifiers.m14";
    public const string M15 = "strings-dates-modifiers.m15";
}

/// <summary>
/// Month name keys, m01 through m12.
/// </summary>
internal static class StringsDatesMonths
{
    public const string M01 = "strings-dates-months.m01";
    public const string M02 = "strings-dates-months.m02";
    public const string M03 = "strings-dates-months.m03";
    public const string M04 = "strings-dates-months.m04";
    public const string M05 = "strings-dates-months.m05";
    public const string M06 = "strings-dates-months.m06";
    public const string M07 = "strings-dates-months.m07";
    public const string M08 = "strings-dates-months.m08";
    public const string M09 = "strings-dates-months.m09";
    public const string M10 = "strings-dates-months.m10";
    public const string M11 = "strings-dates-months.m11";
    public const string M12 = "strings-dates-months.m12";
}

/// <summary>
/// Preposition keys for use before a day, a month or a year.
/// </summary>
internal static class StringsDatesPrepositions
{
    public const string BeforeDay = "strings-dates-prepositions.before-day";
    public const string BeforeMonth = "strings-dates-prepositions.before-month";
    public const string BeforeYear = "strings-dates-prepositions.before-year";
}
