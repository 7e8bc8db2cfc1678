/*
 * A property shown by a user control, whose handler name comes from the user-control-handler
 * attribute.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionUser : PropertyDefinition
{
    public PropertyDefinitionUser(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        HandlerName = GetHandlerName(p, "user-control-handler");
    }

    public string HandlerName { get; private set; }
}
