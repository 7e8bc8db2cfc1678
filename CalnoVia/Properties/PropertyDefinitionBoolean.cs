/*
 * Marks a property definition as boolean, adding nothing to what the base constructor reads.
 */
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionBoolean : PropertyDefinition
    {
        public PropertyDefinitionBoolean(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {

        }
    }
}
