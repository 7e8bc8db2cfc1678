/*
 * Holds one choice of an enum property: its key, its display name, whether it is localizable, and
 * the dependencies that decide whether it is enabled.
 */
using CalnoVia.Text;
using CalnoVia.Xml;
using System.Collections.Generic;
using System.Xml;

namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionEnumValue
    {
        public string Key { get; private set; }
        public string Name { get; set; }
        public bool Localizable { get; private set; }
        /// <summary>
        /// Filled once by a constructor, so HasDependencies and EvaluateEnabledDependency always
        /// read the same list.
        /// </summary>
        private readonly List<PropertyDependency> enabledDependencies;

        public PropertyDefinitionEnumValue(XmlElement enumElement)
        {
            Name = enumElement.GetAttributeOrElementText("name", "");

            string keyAttr = enumElement.GetAttributeValue("k", "");

            Key = keyAttr;
            // With k="" and name="Red", Key becomes "Red" and Localizable is false; with k="red",
            // Key is "red" and Localizable is true; if both are empty, Key stays empty and
            // Localizable is true.
            if (string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Name))
            {
                Key = Name;
                Localizable = false;
            }
            else
            {
                Localizable = true;
            }

            // This runs after the name fallback, so dependencies are loaded under the final Key.
            enabledDependencies = PropertyDependency.LoadDependencies(enumElement, "enabled", Key);
        }

        public PropertyDefinitionEnumValue(string key, string name, bool localizable)
        {
            Name = name;
            Key = key;
            Localizable = localizable;
            // Built in code, this value starts with no dependencies, so HasDependencies is false.
            enabledDependencies = [];
        }

        public bool HasDependencies
        {
            get
            {
                return enabledDependencies.Count > 0;
            }
        }

        public bool EvaluateEnabledDependency(PropertiesContext context)
        {
            return PropertyDependency.EvaluateDependencies(context, enabledDependencies);
        }
    }
}
