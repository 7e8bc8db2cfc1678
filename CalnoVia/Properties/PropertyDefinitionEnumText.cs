/*
 * A text enum definition that takes everything from the PropertyDefinitionEnum base constructor.
 */
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionEnumText : PropertyDefinitionEnum
    {
        public PropertyDefinitionEnumText(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {

        }
    }
}
