/*
 * Produces a readable explanation of a criteria property. It builds the term tree from the XML
 * element, writes the definition name and a blank line, then has the root term explain itself from
 * depth 0.
 */
using System.Xml;
using System.Text;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;

public class TreeExplainer : IExplainHandler
{
    public string Explain(PropertiesContext context, PropertyDefinition definition, XmlElement element)
    {
        CriteriaTerm term = CriteriaTree.GetFilter(context, element);
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            sb.AppendLine(definition.Name).AppendLine();
            term.Explain(sb, 0);
            return sb.ToString();
        }
        finally
        {
            // The pooled builder goes back even if Explain throws; the string is taken before it
            // is returned.
            StringBuilderPool.Return(sb);
        }
    }
}
