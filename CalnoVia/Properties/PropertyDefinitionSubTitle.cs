/*
 * A subtitle property with no settings beyond the base definition.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionSubTitle : PropertyDefinition
{
    public PropertyDefinitionSubTitle(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
    }
}
