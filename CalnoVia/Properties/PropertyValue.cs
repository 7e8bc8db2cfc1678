using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// A key and its value, read from a value element (&lt;p k="key" v="value"/&gt;, or the value as
/// the element text) or given directly.
/// </summary>
public sealed class PropertyValue
{
    public PropertyValue(XmlElement element)
        : this(element.GetAttributeValue("k", ""), element.GetAttributeOrInnerText("v", ""))
    {
    }

    public PropertyValue(string key, string value)
    {
        Key = key;
        Value = value;
    }

    public string Key { get; }

    public string Value { get; }

    public override string ToString() => Key + "=" + Value;
}
