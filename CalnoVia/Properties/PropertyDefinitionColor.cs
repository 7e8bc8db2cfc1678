/*
 * Reads a colour property definition from XML, adding whether the theme is shown, which is on when
 * the attribute is absent.
 */
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionColor : PropertyDefinition
    {
        public PropertyDefinitionColor(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {
            ShowTheme = p.GetAttributeBoolean("show-theme", true);
        }

        public bool ShowTheme { get; private set; }
    }
}
