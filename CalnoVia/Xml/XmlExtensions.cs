using System;
using System.IO;
using System.Text;
using System.Xml;
using Environment = System.Environment;

namespace CalnoVia.Xml;

/// <summary>
/// System.Xml extensions for simplifying common operations.
/// </summary>
public static class XmlExtensions
{
    /// <summary>
    /// Shared by the int and long readers so both report the same message.
    /// </summary>
    internal const string kFormatAttributeNotNumeric = "Attribute {0} value ('{1}') is not numeric";
    /// <summary>
    /// Apostrophe is not in this set, so text containing only single quotes still counts as
    /// attribute-safe.
    /// </summary>
    private static readonly char[] nonAttributeCharacters = { '<', '>', '&', '"' };

    /// <summary>
    /// Appends the given child to the parent, returning the child.
    /// </summary>
    /// <param name="parent">Element to receive the new child.</param>
    /// <param name="child">New child element.</param>
    /// <returns>The child element.</returns>
    public static XmlElement AppendChildElement(this XmlElement parent, XmlElement child)
    {
        parent.AppendChild(child);
        return child;
    }

    /// <summary>
    /// Determines if the text can be safely place in a attribute value.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <returns><c>true</c> if text contains none of <c> &lt;, &gt;, &amp;, or \" </c>.</returns>
    public static bool CanBeAttributeValue(string text)
    {
        return text.IndexOfAny(nonAttributeCharacters) == -1;
    }

    /// <summary>
    /// Gets an element attribute value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use if attribute not present.</param>
    /// <returns>String attribute value or <paramref name="defaultValue" />.</returns>
    public static string GetAttributeValue(this XmlElement element, string name, string defaultValue = "")
    {
        // A present but empty attribute returns "", not defaultValue.
        if (element.Attributes.GetNamedItem(name) is XmlAttribute attribute)
        {
            return attribute.Value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value as a boolean.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use if the attribute isn't present.</param>
    /// <returns>Boolean attribute value.  If the value does not start with 1, t, T, y or Y, the result will be false.  Missing attributes will use <paramref name="defaultValue" />.</returns>
    public static bool GetAttributeBoolean(this XmlElement element, string name, bool defaultValue = false)
    {
        // A present but empty attribute uses defaultValue. Otherwise only the first character
        // decides: 1, t, T, y or Y give true.
        if (element.Attributes.GetNamedItem(name) is XmlAttribute attr && (attr.Value.Length > 0))
        {
            return "1TtYy".IndexOf(attr.Value[0]) != -1;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value as an integer.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use if the attribute isn't present.</param>
    /// <returns>Element attribute value as an integer.  Missing attributes will use <paramref name="defaultValue"/>.</returns>
    /// <exception cref="System.FormatException">Thrown if the attribute value is not numeric.</exception>
    public static int GetAttributeInteger(this XmlElement element, string name, int defaultValue = 0)
    {
        // Once the attribute exists, its value must parse. Empty, non-numeric or out-of-range text
        // throws FormatException instead of returning the default.
        if (element.Attributes.GetNamedItem(name) is XmlAttribute attr)
        {
            if (!int.TryParse(attr.Value, out int value))
            {
                throw new FormatException(string.Format(kFormatAttributeNotNumeric, name, attr.Value));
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
    /// <param name="defaultValue">Value to use with a missing attribute.</param>
    /// <returns>Given attribute value as an long or <paramref name="defaultValue"/> if missing.</returns>
    /// <exception cref="System.FormatException">Thrown if the attribute value is not numeric.</exception>
    public static long GetAttributeLong(this XmlElement element, string name, long defaultValue = 0)
    {
        if (element.Attributes.GetNamedItem(name) is XmlAttribute attr)
        {
            if (!long.TryParse(attr.Value, out long value))
            {
                throw new FormatException(string.Format(kFormatAttributeNotNumeric, name, attr.Value));
            }

            return value;
        }

        return defaultValue;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="defaultValue">Value to use if attribute and inner text are not present.</param>
    /// <returns>Attribute value if present</returns>
    public static string GetAttributeOrInnerText(this XmlElement element, string attributeName, string defaultValue = "")
    {
        // The attribute and inner text are tried in order, and an empty attribute counts as
        // missing. InnerText joins all descendant text, e.g. <e>a<b>c</b></e> gives "ac".
        var value = GetAttributeValue(element, attributeName) ?? "";
        if (string.IsNullOrEmpty(value))
        {
            value = element.InnerText;
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
        }

        return value;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the element inner XML.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="attributeName">Attribute name.</param>
    /// <param name="defaultValue">Value to use if attribute and inner text are not present.</param>
    /// <returns>Attribute value if present</returns>
    public static string GetAttributeOrInnerXml(this XmlElement element, string attributeName, string defaultValue = "")
    {
        var value = GetAttributeValue(element, attributeName) ?? "";
        if (string.IsNullOrEmpty(value))
        {
            // InnerXml keeps child markup, so <e>a<b/></e> yields "a<b />"-style text, not just
            // "a".
            value = element.InnerXml;
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
        }

        return value;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the element's first child node text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Value to use if attribute and text node are not present.</param>
    /// <returns>Attribute value if present, otherwise the element's first child node text or an empty string if neither are present.</returns>
    public static string GetAttributeOrText(this XmlElement element, string name, string defaultValue = "")
    {
        // A present attribute wins even when empty. This differs from GetAttributeOrInnerText,
        // which falls back on an empty attribute.
        if (element.Attributes.GetNamedItem(name) is XmlAttribute attribute)
        {
            return attribute.Value;
        }

        string s = element.GetChildNodeText();
        if (string.IsNullOrEmpty(s))
        {
            s = defaultValue;
        }

        return s;
    }

    /// <summary>
    /// Gets the first element child node's text value.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <returns>Text, CDATA or empty string.</returns>
    public static string GetChildNodeText(this XmlElement element)
    {
        // Stops at the first Text or CDATA child. Whitespace nodes, comments and elements are
        // skipped, so <e>a<b/>c</e> gives "a".
        foreach (XmlNode child in element.ChildNodes)
        {
            if ((child.NodeType == XmlNodeType.Text) || (child.NodeType == XmlNodeType.CDATA))
            {
                return child.Value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets an element attribute value or if missing, the text of a child element.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="defaultValue">Attribute value to use if not present.</param>
    /// <returns>Attribute value or element inner text if present, otherwise <paramref name="defaultValue"/>.</returns>
    public static string GetAttributeOrElementText(this XmlElement element, string name, string defaultValue = "")
    {
        // An empty attribute falls back to the child. The name is passed as an XPath selector, so
        // it may be a path as well as a plain name.
        string s = GetAttributeValue(element, name, "");
        if (string.IsNullOrEmpty(s))
        {
            s = element.GetChildValue(name, defaultValue);
        }

        return s;
    }

    /// <summary>
    /// Gets the first child matching the given name or XPath selector.
    /// </summary>
    /// <param name="parent">Element to begin search from.</param>
    /// <param name="childSelector">Element name or XPath selector expression.</param>
    /// <returns>Child XmlElement instance or <code>null</code>.</returns>
    public static XmlElement? GetChild(this XmlElement parent, string childSelector) => (XmlElement?)parent.SelectSingleNode(childSelector);

    /// <summary>
    /// Gets the first child element matching the given name and treats it as a string.
    /// </summary>
    /// <param name="parent">Element to begin search from.</param>
    /// <param name="childSelector">Element name or XPath selector expression.</param>
    /// <param name="defaultValue">Value returned if the element is not found.</param>
    /// <returns>Child element inner text if present, otherwise the <paramref name="defaultValue"/>.</returns>
    public static string GetChildValue(this XmlElement parent, string childSelector, string defaultValue = "")
    {
        string result = defaultValue;
        // The selector must pick an element. An attribute or text match fails the cast.
        var child = (XmlElement?)parent.SelectSingleNode(childSelector);
        if (child != null)
        {
            result = child.InnerText;
        }

        return result;
    }

    /// <summary>
    /// Get the the value of the first child element matching the given name and treats it as an integer.
    /// </summary>
    /// <param name="parent">Element to begin search from.</param>
    /// <param name="childSelector">Element name or XPath selector expression.</param>
    /// <param name="defaultValue">Value returned if element not nor or if its inner text is empty or non-numeric.</param>
    /// <returns>Integer conversion of the child element's inner text if present and numeric, otherwise the <paramref name="defaultValue"/>.</returns>
    public static int GetChildValueInt(this XmlElement parent, string childSelector, int defaultValue = 0)
    {
        // Never throws on the child's content. A missing child, empty text or unparsable text all
        // give defaultValue.
        int result = defaultValue;
        var child = (XmlElement?)parent.SelectSingleNode(childSelector);
        if (child != null)
        {
            string s = child.InnerText;
            if (!CalnoVia.Text.StringExtensions.IsNullOrEmpty(s))
            {
                if (!int.TryParse(s, out result))
                {
                    result = defaultValue;
                }

                return result;
            }
        }

        return result;
    }

    /// <summary>
    /// Sets a value for an element attribute or inner text.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="name">Attribute name.</param>
    /// <param name="value">Value.</param>
    /// <returns><code>true</code> if the value was set on the element attribute.  <code>false</code> if the value contains quotes or other illegal characters and is set in the inner text.</returns>
    public static bool SetAttributeOrInnerText(this XmlElement element, string name, string value)
    {
        // Decides where the value lives. True means the attribute holds it, and false means the
        // inner text holds it.
        if (CanBeAttributeValue(value))
        {
            element.SetAttribute(name, value);
            // Clears the first text node so an older text value does not sit beside the new
            // attribute.
            RemoveTextNode(element);
            return true;
        }

        // Removing the attribute matters because readers that check the attribute first would
        // otherwise return the stale attribute value.
        element.RemoveAttribute(name);
        // Setting InnerText replaces every child node, including child elements.
        element.InnerText = value;
        return false;
    }

    /// <summary>
    /// Gets the first child matching the given name or XPath selector and sets its value.
    /// </summary>
    /// <param name="parent">Element to begin search from.</param>
    /// <param name="childSelector">Element name or XPath selector expression.</param>
    /// <param name="value">Child value.</param>
    public static void SetChildValue(this XmlElement parent, string childSelector, string value)
    {
        var child = (XmlElement?)parent.SelectSingleNode(childSelector);
        if (child != null)
        {
            child.InnerText = value;
        }
    }

    /// <summary>
    /// Removes all child nodes.
    /// </summary>
    /// <param name="element">Element.</param>
    public static void RemoveChildNodes(this XmlElement element)
    {
        // IsEmpty = true drops all child nodes, and the element then serializes as <name/>.
        // Attributes are kept.
        element.IsEmpty = true;
    }

    /// <summary>
    /// Removes the first text node child (if present).
    /// </summary>
    /// <param name="element">Element.</param>
    /// <returns><code>XmlNode</code> that was removed or <code>null</code>.</returns>
    public static XmlNode? RemoveTextNode(this XmlElement element)
    {
        // Only the first XmlText child is removed. CDATA, whitespace and later text nodes stay.
        XmlNode? removed = null;
        foreach (object child in element.ChildNodes)
        {
            if (child is XmlText t)
            {
                removed = t;
                break;
            }
        }

        if (removed != null)
        {
            // Removal happens after the loop, so the ChildNodes enumeration is not changed while
            // it runs.
            element.RemoveChild(removed);
        }

        return removed;
    }

    /// <summary>
    /// Removes the element and appends the given value as text to its parent if non-empty, otherwise removes the parent.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="value">Replacement Value.</param>
    /// <remarks>
    /// <para>Example:
    /// <code>
    /// element1.ReplaceOrRemove("new value");
    /// element2.ReplaceOrRemove("");    // removes the element's parent (and with it the element)
    /// </code></para></remarks>
    public static void ReplaceOrRemove(this XmlElement element, string value)
    {
        // Nothing happens if the element's parent is not an XmlElement.
        var dom = element.OwnerDocument;
        if (element.ParentNode is XmlElement parent)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parent.RemoveChild(element);
                // The text is appended at the end of the parent, not at the removed element's
                // position. Siblings after it end up before the text.
                parent.AppendChild(dom.CreateTextNode(value));
            }
            else
            {
                // An empty value removes the whole parent. If the parent is the document element,
                // its parent is the document itself, so nothing is removed.
                if (parent.ParentNode is XmlElement ancestor)
                {
                    ancestor.RemoveChild(parent);
                }
            }
        }
    }

    /// <summary>
    /// Gets list of XML nodes matching given XPath expression.
    /// </summary>
    /// <param name="parent">The aparent of the node list</param>
    /// <param name="xpath">Document XPath expression.</param>
    /// <returns>XmlNodeList instance.</returns>
    /// <exception cref="ArgumentException">Thrown when return value is <code>null</code>.</exception>
    /// <exception cref="XPathException">Thrown on XPath error.</exception>
    public static XmlNodeList GetNodeList(this XmlNode parent, string xpath)
    {
        // Turns a null from SelectNodes into an exception so callers can enumerate the result
        // without null checks.
        return parent.SelectNodes(xpath) ?? throw new ArgumentException("GetNodeList returned null");
    }

    /// <summary>
    /// Gets first document element matching XPath expression or <code>null</code> if none match.
    /// </summary>
    /// <param name="parent">Node to start XPath query search</param>
    /// <param name="xpath">An XPath selector.</param>
    /// <returns>XmlElement instance or <code>null</code>.</returns>
    public static XmlElement? SelectSingleElement(this XmlNode parent, string xpath)
    {
        // A match that is an attribute or text node gives null, just like no match.
        if (parent.SelectSingleNode(xpath) is XmlElement ele)
        {
            return ele;
        }

        return null;
    }

    /// <summary>
    /// Converts a node to XML text, text may retain original line breaks.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <returns>Text version of node.</returns>
    public static string Beautify(this XmlNode node)
    {
        // NewLineHandling.Replace rewrites line breaks inside text to Environment.NewLine.
        var settings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = true,
            IndentChars = "  ",
            NewLineChars = Environment.NewLine,
            NewLineHandling = NewLineHandling.Replace
        };
        return node.Beautify(settings);
    }

    /// <summary>
    /// Converts a node to XML text according to given settings.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="settings">XmlWriterSettings.</param>
    /// <returns>Text version of node.</returns>
    public static string Beautify(this XmlNode node, XmlWriterSettings settings)
    {
        // The builder comes from a shared pool and is always given back in finally, even when
        // writing throws.
        var sb = Text.StringBuilderPool.Get();
        try
        {
            // The writer must be closed before reading sb, or buffered output would be missing
            // from the result.
            using (var writer = XmlWriter.Create(sb, settings))
            {
                node.WriteTo(writer);
                writer.Close();
            }

            // ToString must run before the builder goes back to the pool, since it may be reused.
            return sb.ToString();
        }
        finally
        {
            Text.StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// Returns this string quoted for use in an XPath expression.  Strings containing double-quotes are delimited with a single-quote and vice versa.
    /// </summary>
    /// <param name="s">String to quote.</param>
    /// <returns>Quoted version of this string.</returns>
    public static string XPathQuotedTerm(this string s)
    {
        // XPath 1.0 literals have no escape character, so the delimiter is chosen to be absent
        // from the text. For example, He said "hi" becomes 'He said "hi"'.
        if (s.IndexOf('"') == -1)
        {
            return $"\"{s}\"";
        }

        if (s.IndexOf('\'') == -1)
        {
            return $"'{s}'";
        }

        return "concat(\"" + s.Replace("\"", "\", '\"', \"") + "\")";
    }

    /// <summary>
    /// Writes a document to disk encoded as UTF-8.
    /// </summary>
    /// <param name="document">Document.</param>
    /// <param name="filePath">Path to file to be written.</param>
    public static void WriteToUtf8File(this XmlDocument document, string filePath)
    {
        // The bytes come from File.CreateText, which writes UTF-8 without a byte order mark.
        var settings = new XmlWriterSettings
        {
            Encoding = Encoding.UTF8,
            ConformanceLevel = ConformanceLevel.Document,
            OmitXmlDeclaration = false,
            CloseOutput = true,
            Indent = true,
            IndentChars = "  ",
            NewLineHandling = NewLineHandling.Replace
        };

        // An existing file is overwritten.
        using var sw = File.CreateText(filePath);
        // CloseOutput closes the StreamWriter together with the XmlWriter.
        using var writer = XmlWriter.Create(sw, settings);
        document.WriteContentTo(writer);
        writer.Close();
    }

    /// <summary>
    /// Resolve &lt;include&gt; elements in this XML document.
    /// </summary>
    /// <param name="document">XML document containing &lt;include&gt; elements.</param>
    /// <param name="resolver">IXmlResolveInclude resolver to handle resolving external references</param>
    public static void ResolveIncludes(this XmlDocument document, IXmlResolveInclude resolver)
    {
        // A document with no root element is left unchanged.
        if (document.DocumentElement == null)
        {
            return;
        }

        // The relative XPath finds only include elements that are direct children of the root.
        // Nested includes are left unresolved.
        foreach (XmlElement include in document.DocumentElement.GetNodeList("include"))
        {
            if (include.ParentNode != null)
            {
                string href = include.GetAttributeValue("href");
                // The resolver throws for a missing reference, and the exception leaves the
                // document partly resolved.
                XmlDocument resource = resolver.Resolve(href);

                if (resource.DocumentElement != null)
                {
                    // pos advances after each insert, so imported p elements keep their source
                    // order right after the include.
                    XmlElement pos = include;
                    // Only p elements that are direct children of the included root are copied.
                    // Other content is dropped.
                    foreach (XmlElement x in resource.DocumentElement.GetNodeList("p"))
                    {
                        // Nodes from another document must be imported with a deep copy before
                        // they can be inserted here.
                        var node = document.ImportNode(x, true);
                        pos = (XmlElement)include.ParentNode.InsertAfter(node, pos);
                    }

                    // The include element is removed only after its content has been inserted.
                    include.ParentNode.RemoveChild(include);
                }
            }
        }
    }
}
