using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Criteria term for checking the ancestor generation of a person relative to a subject
/// </summary>
[DebuggerDisplay("{_itemTitle}")]
internal sealed class TermAncestorGen : CriteriaTerm
{
    private readonly int _max;
    private readonly int _min;
    private readonly RelativeGeneration _relativeGen;

    /// <summary>
    /// Create a new ancestor generation criteria term
    /// </summary>
    /// <param name="context">Global properties</param>
    /// <param name="valueElement">XML containing term context</param>
    public TermAncestorGen(PropertiesContext context, XmlElement valueElement)
    {
        // The title becomes "Ancestor Generation: ..." unless it already starts with that text.
        SetItemTitle("Ancestor Generation", context.File.GetValueString(valueElement, "item.title"));

        int subjectId = context.File.GetValueInt(valueElement, "criteria.subject", false);
        bool includeSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-spouses", false);

        // Both bounds are inclusive; min 1 and max 2 select parents and grandparents.
        _min = context.File.GetValueInt(valueElement, "criteria.generations-min", false);
        _max = context.File.GetValueInt(valueElement, "criteria.generations-max", false);

        // Only the ancestor direction is used, so generation counts parents upward.
        _relativeGen = Database.RelativeGenerations.GetRelativeGeneration(subjectId, RelativeGeneration.Direction.Ancestors, includeSpouses);
    }

    /// <summary>
    /// Evaluate a person
    /// </summary>
    /// <param name="person">Person to evaluate</param>
    /// <returns>True if the criteria is met</returns>
    public override bool Evaluate(Person person)
    {
        // Unrelated people return -1, so they match only when min is not above -1.
        int gen = _relativeGen.Generation(person.ID);
        // A min above max makes the term match nobody.
        return gen >= _min && gen <= _max;
    }

    /// <summary>
    /// Create an explanation of how the term works
    /// </summary>
    /// <param name="sb">Builder to store the explanation in</param>
    /// <param name="depth">Indentation depth</param>
    public override void Explain(StringBuilder sb, int depth)
    {
        base.Explain(sb, depth);
        AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_relativeGen.SubjectId.ToString());
        AppendPrefix(sb, depth + 1).Append("Min: ").AppendLine(_min.ToString());
        AppendPrefix(sb, depth + 1).Append("Max: ").AppendLine(_max.ToString());
    }
}
