using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Criteria for determining the subjects or citations to include
/// </summary>
public class CriteriaTree : CriteriaTerm
{
    // All criteria nodes joined by AND
    private readonly TermAndOr? _andTerm;

    /// <summary>
    /// Create a new filter from the XML
    /// </summary>
    /// <param name="propertiesContext">Properties context</param>
    /// <param name="valueElement">Element containing filter definition</param>
    public CriteriaTree(PropertiesContext propertiesContext, XmlElement valueElement)
    {
        // Top-level terms are always joined with AND regardless of how the element is configured.
        _andTerm = new TermAndOr(propertiesContext, valueElement, true) { IsAnd = true };

        // An empty tree is dropped so the null checks below accept everything instead of
        // evaluating an empty AND.
        if (_andTerm.Count == 0)
        {
            _andTerm = null;
        }
    }

    /// <summary>
    /// Check if a person matches the filter (AND)
    /// </summary>
    /// <param name="person">The person to check</param>
    /// <returns>True if the person matches</returns>
    public override bool Evaluate(Person person)
    {
        // With no terms every person matches.
        return _andTerm == null || _andTerm.Evaluate(person);
    }

    /// <summary>
    /// Check if a tag matches the filter
    /// </summary>
    /// <param name="person">Person the tag belongs to</param>
    /// <param name="tag">The tag to check</param>
    /// <returns>True if the tag matches</returns>
    public override bool Evaluate(Person person, Tag tag)
    {
        // With no terms every tag matches.
        return _andTerm == null || _andTerm.Evaluate(person, tag);
    }

    /// <summary>
    /// Check if a citation matches the filter
    /// </summary>
    /// <param name="citation">The citation to check</param>
    /// <returns>True if the citation matches</returns>
    public override bool Evaluate(Citation citation)
    {
        // With no terms every citation matches.
        return _andTerm == null || _andTerm.Evaluate(citation);
    }

    /// <summary>
    /// Describe how the filter works
    /// </summary>
    /// <param name="sb">StringBuilder to append to</param>
    /// <param name="depth">Number of indents</param>
    public override void Explain(System.Text.StringBuilder sb, int depth)
    {
        // Writes nothing when the tree has no terms.
        _andTerm?.Explain(sb, depth);
    }

    /// <summary>
    /// Create a new filter from the XML
    /// </summary>
    /// <param name="propertiesContext">The properties context</param>
    /// <param name="criteriaElement">XML representing the filter, or null to accept all</param>
    public static CriteriaTerm GetFilter(PropertiesContext propertiesContext, XmlElement? criteriaElement)
    {
        if (criteriaElement is null)
        {
            // A missing element means accept all, so callers never receive null.
            return new TermTrue();
        }

        return CriteriaFactory.NewTerm(propertiesContext, criteriaElement);
    }
}
