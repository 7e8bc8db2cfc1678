/*
 * Reads a folder-path text property from XML, adding a reset flag that is off by default, and
 * reports itself as a path.
 */
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionFolderPath : PropertyDefinitionText
    {
        public PropertyDefinitionFolderPath(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {
            AllowReset = p.GetAttributeBoolean("reset", false);
        }

        public bool AllowReset { get; private set; }

        public override bool IsPath()
        {
            return true;
        }
    }
}
