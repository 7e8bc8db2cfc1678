using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// The key, name and type attributes of a definition element: &lt;p k="group.subkey" name="Shown
/// name" type="text"/&gt;. The name is empty when the element gives none.
/// </summary>
public sealed class PropertyKeyNameType
{
    public const string kKeyAttribute = "k";
    public const string kNameAttribute = "name";
    public const string kTypeAttribute = "type";

    public PropertyKeyNameType(XmlElement p)
    {
        Key = p.GetAttributeValue(kKeyAttribute, "");
        Name = p.GetAttributeValue(kNameAttribute, "");
        Type = p.GetAttributeValue(kTypeAttribute, "");
    }

    public string Key { get; }

    public string Name { get; }

    public string Type { get; }
}
