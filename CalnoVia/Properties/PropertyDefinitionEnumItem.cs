/*
 * Pairs a display name with its enum value, and the name doubles as the string form for lists.
 */
namespace CalnoVia.Properties
{
    public sealed class PropertyDefinitionEnumItem
    {
        public PropertyDefinitionEnumItem(string name, PropertyDefinitionEnumValue value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public PropertyDefinitionEnumValue Value { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
