/*
 * Extension helpers that write property elements as text lines such as <p k="key" v="value" />, in
 * self-closing, opening and closing forms. There is also an XmlNode helper that appends a
 * PropertyElement's underlying Element node.
 */
using System.Text;
using System.Xml;

namespace CalnoVia.Properties;

public static class PropertyExtensions
{
    public static StringBuilder AppendPropertyTag(this StringBuilder sb, string key)
    {
        return sb.Append("<p k=\"").Append(key).AppendLine("\" v=\"\" />");
    }

    public static StringBuilder AppendPropertyTag(this StringBuilder sb, string key, string value)
    {
        return sb.Append("<p k=\"").Append(key).Append("\" v=\"").Append(value).AppendLine("\" />");
    }

    public static StringBuilder AppendPropertyTagOpen(this StringBuilder sb, string key)
    {
        return sb.Append("<p k=\"").Append(key).AppendLine("\" v=\"\">");
    }

    /// <summary>
    /// When isOpen is true, an o="1" attribute is added before the closing '&gt;'.
    /// </summary>
    public static StringBuilder AppendPropertyTagOpen(this StringBuilder sb, string key, bool isOpen)
    {
        sb.Append("<p k=\"").Append(key).AppendLine("\" v=\"\"");

        if (isOpen)
        {
            sb.Append(" o=\"1\"");
        }

        return sb.AppendLine(">");
    }

    public static StringBuilder AppendPropertyTagOpen(this StringBuilder sb, string key, string value)
    {
        return sb.Append("<p k=\"").Append(key).Append("\" v=\"").Append(value).AppendLine("\">");
    }

    /// <summary>
    /// This pairs with the AppendPropertyTagOpen overloads to close a nested element.
    /// </summary>
    public static StringBuilder AppendPropertyTagClose(this StringBuilder sb)
    {
        return sb.AppendLine("</p>");
    }

    public static XmlNode AppendChild(this XmlNode node, PropertyElement child)
    {
        return node.AppendChild(child.Element);
    }
}
