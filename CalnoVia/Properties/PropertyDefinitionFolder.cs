/*
 * Reads a folder property definition from XML.
 */
using CalnoVia.Xml;
using System;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionFolder : PropertyDefinition
    {
        public PropertyDefinitionFolder(XmlElement p, PropertyDefinitions propertyDefinitions) : base(p, propertyDefinitions)
        {
            // Only "1" turns this on, so "true" counts as false.
            AddInherit = p.GetAttributeValue("addinherit", "0") == "1";
            ImageFileName = p.GetAttributeValue("image", "");
            ParentFolderName = p.GetAttributeValue("parent", "");
            // AddInherit and ImageFileName are already set when this check throws, and the message
            // uses Key from the base constructor.
            if (string.IsNullOrEmpty(ParentFolderName))
            {
                throw new ArgumentException("Missing or invalid XML attribute parent for property " + Key);
            }
        }

        public bool AddInherit { get; private set; }

        public string ImageFileName { get; private set; }

        public string ParentFolderName { get; private set; }
    }
}
