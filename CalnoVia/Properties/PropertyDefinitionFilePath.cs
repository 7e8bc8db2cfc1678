/*
 * Reads a file-path text property from XML, adding a filter string and a reset flag, and reports
 * itself as a path.
 */
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionFilePath : PropertyDefinitionText
    {
        public PropertyDefinitionFilePath(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {
            Filter = p.GetAttributeValue("filter", "");
            AllowReset = p.GetAttributeBoolean("reset", false);
        }

        /// <summary>
        /// Unlike the other properties, this one is not read from XML; it is set from outside
        /// through the public setter.
        /// </summary>
        public string DefaultFolderPath { get; set; }

        public string Filter { get; private set; }

        public bool AllowReset { get; private set; }

        public override bool IsPath()
        {
            return true;
        }
    }
}
