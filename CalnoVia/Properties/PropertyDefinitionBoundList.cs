/*
 * Reads a bound-list property definition from XML, adding whether it is enabled by default and how
 * it sorts.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;
using System.Xml;

namespace CalnoVia.Properties
{
    public class PropertyDefinitionBoundList : PropertyDefinition
    {
        public PropertyDefinitionBoundList(XmlElement p, PropertyDefinitions propertyDefinitions)
            : base(p, propertyDefinitions)
        {

            // Only the exact string "1" enables it, so "true" or "0" leaves it disabled, while a
            // missing attribute counts as "1".
            EnabledByDefault = p.GetAttributeValue("enabled", "1") == "1";

            // "asc" and "desc" are compared with EqualsIgnoreCase; any other text, including the
            // "none" default, falls to SortDirection.None.
            string sortAttr = p.GetAttributeValue("sort", "none");
            if (sortAttr.EqualsIgnoreCase("asc"))
            {
                SortDirection = SortDirection.Ascending;
            }
            else if (sortAttr.EqualsIgnoreCase("desc"))
            {
                SortDirection = SortDirection.Descending;
            }
            else
            {
                SortDirection = SortDirection.None;
            }
        }

        public SortDirection SortDirection { get; private set; }

        public bool EnabledByDefault { get; private set; }

        /// <summary>
        /// Only the empty string is writable; "x" and null both return false.
        /// </summary>
        public override bool IsWritableValue(string propertyValue)
        {
            /* defined but not set */
            return propertyValue == string.Empty;
        }
    }
}
