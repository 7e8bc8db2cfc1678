/*
 * A list property that adds nothing to the tree property it inherits from.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionList : PropertyDefinitionTree
{
    public PropertyDefinitionList(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
    }
}
