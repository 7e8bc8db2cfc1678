/*
 * Builds a criteria term object from an XML element by mapping a string key to the matching term
 * class, handing the same properties context and element to that class's constructor. The key
 * comes either from the element's "k" attribute or from the caller. Several keys share one class,
 * so the key alone does not survive in the type chosen. An unrecognised key raises an exception
 * instead of yielding a term.
 */
using CalnoVia.Xml;
using System;
using System.Xml;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Holds only static methods and keeps no state, so calls need no set-up or ordering.
/// </summary>
public sealed class CriteriaFactory
{
    /// <summary>
    /// Reads the key from the element's own "k" attribute, then delegates to the three-argument
    /// overload with that same element.
    /// </summary>
    public static CriteriaTerm NewTerm(CalnoVia.Properties.PropertiesContext propertiesContext, XmlElement valueElement)
    {
        var criteriaItemKey =
            valueElement.GetAttributeValue("k", "");
        return NewTerm(propertiesContext, valueElement, criteriaItemKey);
    }

    /// <summary>
    /// Lets the caller choose the key apart from the element's attribute; the element is still
    /// passed whole to the chosen constructor.
    /// </summary>
    public static CriteriaTerm NewTerm(CalnoVia.Properties.PropertiesContext propertiesContext, XmlElement valueElement, string criteriaItemKey)
    {
        // Matching is exact and case-sensitive, and several keys map to one class. All four tree
        // keys give a CriteriaTree. Birth and death give a TermPrimaryEvent. The event and name
        // tag-type keys both give a TermTagTagType. Note, place, place1, place2, event role and
        // tag text all give a TermTagText. For example, "criteria-tag-place1" produces a
        // TermTagText. A key with different casing, such as "Criteria-Not", matches nothing and
        // reaches the throwing default arm, whose message quotes the key.
        CriteriaTerm term = criteriaItemKey switch
        {
            "criteria-tree-citations" => new CriteriaTree(propertiesContext, valueElement),
            "criteria-tree" => new CriteriaTree(propertiesContext, valueElement),
            "criteria-tree-events" => new CriteriaTree(propertiesContext, valueElement),
            "criteria-tree-names" => new CriteriaTree(propertiesContext, valueElement),
            "criteria-and-or" => new TermAndOr(propertiesContext, valueElement),
            "criteria-not" => new TermNot(propertiesContext, valueElement),
            "criteria-ancestor-generations" => new TermAncestorGen(propertiesContext, valueElement),
            "criteria-ancestor-of" => new TermAncestorOf(propertiesContext, valueElement),
            "criteria-citation-count" => new TermTagCitationCount(propertiesContext, valueElement),
            "criteria-citation-part" => new TermCitationPart(propertiesContext, valueElement),
            "criteria-cousin-within-generations" => new TermCousinWithinGen(propertiesContext, valueElement),
            "criteria-descendant-generations" => new TermDescendantGen(propertiesContext, valueElement),
            "criteria-descendant-of" => new TermDescendantOf(propertiesContext, valueElement),
            "criteria-dna-desc" => new TermDnaDescendant(propertiesContext, valueElement),
            "criteria-person-age" => new TermPersonAge(propertiesContext, valueElement),
            "criteria-person-attribute" => new TermPersonAttribute(propertiesContext, valueElement),
            "criteria-person-dead" => new TermPersonDead(propertiesContext, valueElement),
            "criteria-person-gender" => new TermPersonGender(propertiesContext, valueElement),
            "criteria-person-id" => new TermPersonId(propertiesContext, valueElement),
            "criteria-person-included" => new TermPersonIncluded(propertiesContext, valueElement),
            "criteria-person-last-edited" => new TermPersonLastEdited(propertiesContext, valueElement),
            "criteria-person-living" => new TermPersonLiving(propertiesContext, valueElement),
            "criteria-primary-birth" => new TermPrimaryEvent(propertiesContext, valueElement),
            "criteria-primary-death" => new TermPrimaryEvent(propertiesContext, valueElement),
            "criteria-primary-image" => new TermPersonImage(propertiesContext, valueElement),
            "criteria-event-count" => new TermEventCount(propertiesContext, valueElement),
            "criteria-name-count" => new TermNameCount(propertiesContext, valueElement),
            "criteria-tag-age" => new TermTagAge(propertiesContext, valueElement),
            "criteria-tag-date" => new TermTagDate(propertiesContext, valueElement),
            "criteria-tag-date-restriction" => new TermTagDateRestriction(propertiesContext, valueElement),
            "criteria-event-group" => new TermTagGroup(propertiesContext, valueElement),
            "criteria-event-tag-type" => new TermTagTagType(propertiesContext, valueElement),
            "criteria-tag-name-part" => new TermTagNamePart(propertiesContext, valueElement),
            "criteria-name-tag-type" => new TermTagTagType(propertiesContext, valueElement),
            "criteria-tag-note" => new TermTagText(propertiesContext, valueElement),
            "criteria-tag-participants" => new TermTagParticipants(propertiesContext, valueElement),
            "criteria-tag-participant-index" => new TermTagParticipantIndex(propertiesContext, valueElement),
            "criteria-tag-place" => new TermTagText(propertiesContext, valueElement),
            "criteria-tag-place-part" => new TermTagPlacePart(propertiesContext, valueElement),
            "criteria-tag-place-part-by-number" => new TermTagPlacePartByNumber(propertiesContext, valueElement),
            "criteria-tag-place1" => new TermTagText(propertiesContext, valueElement),
            "criteria-tag-place2" => new TermTagText(propertiesContext, valueElement),
            "criteria-tag-primary" => new TermTagPrimary(propertiesContext, valueElement),
            "criteria-event-principal" => new TermTagPrincipal(propertiesContext, valueElement),
            "criteria-event-role" => new TermTagText(propertiesContext, valueElement),
            "criteria-tag-text" => new TermTagText(propertiesContext, valueElement),
            "criteria-source-number" => new TermSourceNumber(propertiesContext, valueElement),
            _ => throw new ArgumentException("No class for criteria item '" + criteriaItemKey + "'"),
        };
        // Every arm either constructs a new term or throws, so a value returned here is never
        // null.
        return term;
    }
}
