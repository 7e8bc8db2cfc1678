using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Criteria for Tags in PersonTable
/// </summary>
public sealed class TagPredicateCriteria :
    ITagPredicate,
    ITagSetPredicateFactory,
    ITagSetPredicate
{
    // Filter settings saved for filtering each person's tags
    private readonly CriteriaTerm? _eventFilter;
    private readonly CriteriaTerm? _nameFilter;

    /// <summary>
    /// Create a new filter
    /// </summary>
    /// <param name="propertiesContext">Properties context.</param>
    /// <param name="parent">XML containing the filter definition</param>
    public TagPredicateCriteria(PropertiesContext propertiesContext, XmlElement parent)
    {
        // When events are not accepted the filter stays null and every event tag is rejected.
        if (propertiesContext.File.GetValueBoolean(parent, "criteria.accept-events", false))
        {
            XmlElement? eventsElement = parent.SelectSingleElement("p[@k='criteria-tree-events']");
            // A missing tree element becomes a filter that accepts all events.
            _eventFilter = CriteriaTree.GetFilter(propertiesContext, eventsElement);
        }

        // When names are not accepted the filter stays null and every name tag is rejected.
        if (propertiesContext.File.GetValueBoolean(parent, "criteria.accept-names", false))
        {
            XmlElement? namesElement = parent.SelectSingleElement("p[@k='criteria-tree-names']");
            _nameFilter = CriteriaTree.GetFilter(propertiesContext, namesElement);
        }
    }

    /// <summary>
    /// Create a local filter based on this general one
    /// </summary>
    /// <returns>A local filter</returns>
    public ITagSetPredicate GetPredicate()
    {
        // The filter keeps no per-use state, so the same instance serves as the local predicate.
        return this;
    }

    /// <summary>
    /// Filter a tag
    /// </summary>
    /// <param name="participant">Tag subject</param>
    /// <param name="tag">Tag to check</param>
    /// <returns>true if the tag should be included</returns>
    public bool Filter(Participant participant, Tag tag)
    {
        // Tags that are neither events nor names are always excluded.
        return tag switch
        {
            TagEvent tagEvent => FilterEvent(participant, tagEvent),
            TagName tagName => FilterName(participant, tagName),
            _ => false
        };
    }

    /// <summary>
    /// Filter a tag
    /// </summary>
    /// <param name="participant">Tag subject</param>
    /// <param name="tag">Tag to check</param>
    /// <returns>true if the tag should be included</returns>
    public bool Filter(Participant participant, TagSetTag tag)
    {
        // Same rules as the Tag overload, applied to the tag inside the set entry.
        return tag.Tag switch
        {
            TagEvent tagEvent => FilterEvent(participant, tagEvent),
            TagName tagName => FilterName(participant, tagName),
            _ => false
        };
    }

    // Check event versus filter
    private bool FilterEvent(Participant subject, TagEvent tagEvent)
    {
        // A null filter means events were not enabled, so the event is excluded.
        return _eventFilter?.Evaluate(subject.Person, tagEvent) ?? false;
    }

    // Check name versus filter
    private bool FilterName(Participant subject, TagName tagName)
    {
        // A null filter means names were not enabled, so the name is excluded.
        return _nameFilter?.Evaluate(subject.Person, tagName) ?? false;
    }
}
