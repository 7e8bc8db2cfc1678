namespace CalnoVia.Properties;

/// <summary>
/// Describes in words the values of a tree; named by a tree definition's explain-handler attribute.
/// </summary>
public interface IExplainHandler
{
    string Explain(PropertiesContext context, PropertyDefinition definition, XmlElement treeValueElement);
}
