/*
 * A view-only text property that changes nothing in the text property it derives from.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionTextViewOnly : PropertyDefinitionText
{
    public PropertyDefinitionTextViewOnly(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
    }
}
