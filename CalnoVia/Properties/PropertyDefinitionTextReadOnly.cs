/*
 * A text property whose value is never writable. Localizing its user interface also localizes its
 * file values, which may reload its defaults.
 */
namespace CalnoVia.Properties;

public sealed class PropertyDefinitionTextReadOnly : PropertyDefinitionText
{
    public PropertyDefinitionTextReadOnly(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
    }

    public override bool IsWritableValue(string propertyValue)
    {
        return false;
    }

    public override void LocalizeUserInterface(XmlElement p)
    {
        base.LocalizeUserInterface(p);
        LocalizeFileValues(p);
    }
}
