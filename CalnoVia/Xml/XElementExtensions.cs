using System.Linq;
using System.Xml.Linq;

namespace CalnoVia.Xml;

/// <summary>
/// Convenience methods for extracting values from XElement
/// </summary>
public static class XElementExtensions
{
    /// <summary>
    /// Gets an element attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <returns>String value; empty string if the attribute is not present.</returns>
    public static string GetAttributeValue(this XElement element, string name)
        => element.Attribute(name)?.Value ?? string.Empty;

    /// <summary>
    /// Gets an element attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Default value if the attribute is not present.</param>
    public static string GetAttributeValue(this XElement element, string name, string defaultValue)
        => element.Attribute(name)?.Value ?? defaultValue;

    /// <summary>
    /// Gets an element attribute value as a boolean.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <returns>Boolean attribute value.  If the value does not start with 1, t, T, y or Y, the result will be false.  Missing attributes are assumed false.</returns>
    public static bool GetAttributeBoolean(this XElement element, string name) => GetAttributeBoolean(element, name, false);

    /// <summary>
    /// Gets an element attriubte value as a boolean.  Missing attributes will use the default value instead.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use for missing attributes.</param>
    public static bool GetAttributeBoolean(this XElement element, string name, bool defaultValue)
    {
        // A present but empty attribute is treated like a missing one and yields defaultValue.
        string s = element.Attribute(name)?.Value ?? string.Empty;
        if (!string.IsNullOrEmpty(s))
        {
            // Only the first character counts: "yes", "True" and "1" give true, while "no", "0"
            // and "false" give false.
            return "1TtYy".IndexOf(s[0]) != -1;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value as an integer.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <returns>Element attribute value as an integer.  Missing attributes are zero.</returns>
    public static int GetAttributeInteger(this XElement element, string name) => GetAttributeInteger(element, name, 0);

    /// <summary>
    /// Gets an element attribute value as an integer.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use when the attribute value is not present.</param>
    public static int GetAttributeInteger(this XElement element, string name, int defaultValue)
    {
        // An empty attribute counts as missing here and returns defaultValue. The XmlElement
        // overload throws on an empty value instead.
        string s = element.Attribute(name)?.Value ?? string.Empty;
        if (!string.IsNullOrEmpty(s))
        {
            // int.TryParse uses the current culture and accepts surrounding whitespace and a sign.
            // Values outside the int range fail and throw rather than wrap.
            if (!int.TryParse(s, out int value))
            {
                throw new System.FormatException($"Attribute {name} value ('{s}') is not numeric");
            }

            return value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value as an long.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <returns>Element attribute value as an long.  Missing attributes are zero.</returns>
    public static long GetAttributeLong(this XElement element, string name) => GetAttributeLong(element, name, 0);

    /// <summary>
    /// Gets an element attribute value as an long.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use when the attribute value is not present.</param>
    public static long GetAttributeLong(this XElement element, string name, int defaultValue)
    {
        // Same rules as GetAttributeInteger, parsed as long. The default parameter is an int,
        // widened to long on return.
        string s = element.Attribute(name)?.Value ?? string.Empty;
        if (!string.IsNullOrEmpty(s))
        {
            if (!long.TryParse(s, out long value))
            {
                throw new System.FormatException($"Attribute {name} value ('{s}') is not numeric");
            }

            return value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the text of a child element.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <returns>Attribute value if present, child element text, or empty string.</returns>
    public static string GetAttributeOrElementText(this XElement element, string name)
        => GetAttributeOrElementText(element, name, string.Empty);

    /// <summary>
    /// Gets an element attribute value or if missing, the text of a child element.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use of the attribute is not found.</param>
    /// <returns>Attribute value if present, otherwise the child element text, or the default value</returns>
    public static string GetAttributeOrElementText(this XElement element, string name, string defaultValue)
    {
        // An empty attribute falls through to the child element, so name="" together with
        // <name>x</name> yields "x".
        string s = GetAttributeValue(element, name, string.Empty);
        if (string.IsNullOrEmpty(s))
        {
            // Element(name) matches only a direct child with exactly that name. A present but
            // empty child returns "" rather than defaultValue.
            s = element.Element(name)?.Value ?? defaultValue;
        }

        return s;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <returns>Attribute value if present, otherwise the element inner text or an empty string if neither are present.</returns>
    public static string GetAttributeOrInnerText(this XElement element, string attributeName)
        => GetAttributeOrInnerText(element, attributeName, string.Empty);

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="defaultValue">Value to use if the attribute and inner text are not found.</param>
    /// <returns>Attribute value if present, otherwise the element inner text or the default value if neither are present.</returns>
    public static string GetAttributeOrInnerText(this XElement element, string attributeName, string defaultValue)
    {
        // An empty attribute falls through to element.Value, which joins all descendant text. For
        // example, <e>a<b>c</b></e> gives "ac".
        string s = GetAttributeValue(element, attributeName, string.Empty);
        if (CalnoVia.Text.StringExtensions.IsNullOrEmpty(s))
        {
            s = element.Value;
            // defaultValue applies only when both the attribute and the text are empty.
            if (string.IsNullOrEmpty(s))
            {
                s = defaultValue;
            }
        }

        return s;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner text or child node text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <returns>Attribute value if present, otherwise the element inner text or child node text or an empty string if none are present.</returns>
    public static string GetAttributeOrText(this XElement element, string attributeName)
        => GetAttributeOrText(element, attributeName, string.Empty);

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner text or child node text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="defaultValue">Value to use if the attribute, inner text and child text are not found.</param>
    /// <returns>Attribute value if present, otherwise the element inner text or child node text or the default value if neither are present.</returns>
    public static string GetAttributeOrText(this XElement element, string attributeName, string defaultValue)
    {
        string s = GetAttributeValue(element, attributeName, string.Empty);
        if (CalnoVia.Text.StringExtensions.IsNullOrEmpty(s))
        {
            // Unlike element.Value, only the first direct text or CDATA node is used, so
            // <e>a<b/>c</e> gives "a".
            s = GetChildNodeText(element);
            if (string.IsNullOrEmpty(s))
            {
                s = defaultValue;
            }
        }

        return s;
    }

    /// <summary>
    /// Gets the first element child node's text value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <returns>Text, CDATA or empty string.</returns>
    public static string GetChildNodeText(this XElement element) => GetChildNodeText(element, string.Empty);

    /// <summary>
    /// Gets the first element child node's text value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="defaultValue">Value to use if no text nodes found.</param>
    /// <returns>Text, CDATA or the default value.</returns>
    public static string GetChildNodeText(this XElement element, string defaultValue)
    {
        // Child elements and comments are skipped. defaultValue is used only when no direct text
        // or CDATA child exists, as with an empty element.
        string s = (element.Nodes().FirstOrDefault(x => (x.NodeType == System.Xml.XmlNodeType.Text) || (x.NodeType == System.Xml.XmlNodeType.CDATA)) as XText)?.Value
                   ?? defaultValue;

        return s;
    }
}
