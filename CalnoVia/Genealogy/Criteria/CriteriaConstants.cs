/*
 * Holds the fixed string keys used by the genealogy criteria code: a tab prefix, the keys for
 * criteria trees and person-level terms, the keys for event and name tag terms, and the date
 * operator words. It declares only constants, so there is no state and no call order. Because
 * these are const, C# copies each value into every assembly that reads it, so a changed value
 * reaches callers only after they are recompiled.
 */
namespace CalnoVia.Genealogy.Criteria {
  /// <summary>
  /// Being static, it cannot be instantiated and only holds the const fields below.
  /// </summary>
  public static class CriteriaConstants {

    /// <summary>
    /// A single tab character; putting it before a line of text indents that line by one tab stop.
    /// </summary>
    public const string kExplainPrefix = "\t";

    /// <summary>
    /// Twenty-three distinct keys, each starting with "criteria-"; the first three name trees, and
    /// the rest name terms about ancestry, person fields, primary events and counts.
    /// </summary>
    public const string kCriteriaTree        = "criteria-tree",
                        kCriteriaTreeEvents  = "criteria-tree-events",
                        kCriteriaTreeNames   = "criteria-tree-names",
                        //--
                        kTermAncestorGen      = "criteria-ancestor-generations",
                        kTermAncestorOf       = "criteria-ancestor-of",
                        kTermAndOr            = "criteria-and-or",
                        kTermCousinWithinGen  = "criteria-cousin-within-generations",
                        kTermDescendantGen    = "criteria-descendant-generations",
                        kTermDescendantOf     = "criteria-descendant-of",
                        kTermDnaDescendant    = "criteria-dna-desc",
                        kTermPersonAge        = "criteria-person-age",
                        kTermPersonAttribute  = "criteria-person-attribute",
                        kTermPersonDead       = "criteria-person-dead",
                        kTermPersonIncluded   = "criteria-person-included",
                        kTermPersonGender     = "criteria-person-gender",
                        kTermPersonId         = "criteria-person-id",
                        kTermPersonLastEdited = "criteria-person-last-edited",
                        kTermPersonLiving     = "criteria-person-living",
                        kTermPrimaryBirth     = "criteria-primary-birth",
                        kTermPrimaryDeath     = "criteria-primary-death",
                        kTermPrimaryImage     = "criteria-primary-image",
                        kTermEventCount       = "criteria-event-count",
                        kTermNameCount        = "criteria-name-count";
    /// <summary>
    /// Sixteen distinct keys, also prefixed "criteria-"; for the event type, name type, principal
    /// and role entries the value's word order differs from the constant name, so search by value
    /// as well as by name.
    /// </summary>
    public const string kCriteriaTermTagAge       = "criteria-tag-age",
                        kCriteriaTermTagDate      = "criteria-tag-date",
                        kCriteriaTermEventGroup   = "criteria-event-group",
                        kCriteriaTermTagNamePart  = "criteria-tag-name-part",
                        kCriteriaTermTagNote      = "criteria-tag-note",
                        kCriteriaTermTagParticipants = "criteria-tag-participants",
                        kCriteriaTermTagPlace     = "criteria-tag-place",
                        kCriteriaTermTagPlacePart = "criteria-tag-place-part",
                        kCriteriaTermTagPlace1    = "criteria-tag-place1",
                        kCriteriaTermTagPlace2    = "criteria-tag-place2",
                        kCriteriaTermTagPrimary   = "criteria-tag-primary",
                        kCriteriaTermTagText      = "criteria-tag-text",
                        kCriteriaTermTagEventType = "criteria-event-tag-type",
                        kCriteriaTermTagNameType  = "criteria-name-tag-type",
                        kCriteriaTermTagPrincipal = "criteria-event-principal",
                        kCriteriaTermTagRole      = "criteria-event-role";

    /// <summary>
    /// Ten date operator words, all lowercase and hyphenated, without the "criteria-" prefix the
    /// keys above use.
    /// </summary>
    public const string kDateOperatorBefore       = "before",
                        kDateOperatorEquals       = "equals",
                        kDateOperatorNotEqual     = "not-equal",
                        kDateOperatorIsEmpty      = "is-empty",
                        kDateOperatorIsNotEmpty   = "is-not-empty",
                        kDateOperatorSameMonth    = "same-month",
                        kDateOperatorSameYear     = "same-year",
                        kDateOperatorBetween      = "between",
                        kDateOperatorAfter        = "after",
                        kDateOperatorRecent       = "recent";

    } //End static class

  } //End namespace
