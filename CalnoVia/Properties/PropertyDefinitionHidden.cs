/*
 * Defines a property that is never visible: Visible always reads false and setting it has no
 * effect.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionHidden : PropertyDefinition
{
    public PropertyDefinitionHidden(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
    }

    public override bool Visible
    {
        get => false;
        protected set { }
    }
}
