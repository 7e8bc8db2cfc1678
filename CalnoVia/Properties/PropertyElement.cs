/*
 * Builds property XML elements. With a key it makes a "p" element carrying the key; without one it
 * makes an "items" element. A non-empty value goes to "v" through SetAttributeOrInnerText. The
 * constructors that take children append each non-null child's element, so a tree can be built in
 * one nested expression.
 */
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public class PropertyElement
{
    public PropertyElement(XmlDocument owner, string key, string value)
    {
        if (string.IsNullOrEmpty(key) is false)
        {
            Element = owner.CreateElement("p");
            Element.SetAttribute("k", key);
        }
        else
        {
            Element = owner.CreateElement("items");
        }

        // An empty value adds nothing, so the child-taking constructors start with a bare element.
        if (string.IsNullOrEmpty(value) is false)
        {
            Element.SetAttributeOrInnerText("v", value);
        }
    }

    /// <summary>
    /// The int value is turned into text with ToString before being stored.
    /// </summary>
    public PropertyElement(XmlDocument owner, string key, int value)
        : this(owner, key, value.ToString())
    {
    }

    public PropertyElement(XmlDocument owner, string key, params PropertyElement[] children)
        : this(owner, key, string.Empty)
    {
        for (int i = 0; i < children.Length; i++)
            if (children[i] is not null)
                Element.AppendChild(children[i].Element);
    }

    public PropertyElement(XmlDocument owner, params PropertyElement[] children)
        : this(owner, string.Empty, string.Empty)
    {
        for (int i = 0; i < children.Length; i++)
            if (children[i] is not null)
                Element.AppendChild(children[i].Element);
    }

    public XmlElement Element { get; }
}
