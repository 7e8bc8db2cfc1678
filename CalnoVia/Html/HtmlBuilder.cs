/*
 * Appends HTML text to a StringBuilder that can be shared with the caller, who can read or
 * truncate it through StringBuilder and Length. Start tags can be written in one call (Tag,
 * TagOpen) or piecewise: TagOpenStart leaves the start tag open so Attribute* calls can add to it,
 * and the next tag call writes the closing '>' first. Open element names are kept on a stack so
 * TagClose needs no name. Multi-valued attributes are built with AttributeStart, AttributeAdd and
 * AttributeEnd, which count written values to place delimiters. The Get* methods only return
 * attribute or tag strings and write nothing.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace CalnoVia.Html;

/// <summary>
/// Writes HTML into a StringBuilder, its own or the caller's. Attribute arguments of the tag
/// methods are ready-made name="value" strings (see <see cref="HtmlUtility"/>); null or empty ones
/// are skipped. Content passed to Tag is written as it is, not encoded, and no newlines are added.
/// </summary>
public class HtmlBuilder : IHtmlBuilder
{
    /// <summary>
    /// Strips anything from '&lt;' to the next '&gt;', e.g. "a&lt;b&gt;c&lt;/b&gt;" gives "ac".
    /// </summary>
    private static readonly Regex _tagRe = new("<[^>]*>");

    /// <summary>
    /// Elements that have no end tag.
    /// </summary>
    private static readonly HashSet<string> _voidElements = new(StringComparer.OrdinalIgnoreCase)
    {
        "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "source", "track", "wbr"
    };

    private readonly StringBuilder _sb;
    /// <summary>
    /// Names pushed by TagOpenStart and popped by TagClose; Tag pushes nothing, as it writes its
    /// end tag itself.
    /// </summary>
    private readonly Stack<string> _openElements = new();
    /// <summary>
    /// True from TagOpenStart until the next Tag, TagOpenStart, TagOpenEnd or TagClose; plain
    /// Append calls leave it set, so they write inside the start tag.
    /// </summary>
    private bool _startTagOpen;
    /// <summary>
    /// Values written so far into the attribute begun by AttributeStart; zero means no delimiter
    /// goes before the next value.
    /// </summary>
    private int _attributeValues;

    public HtmlBuilder()
        : this(new StringBuilder())
    {
    }

    public HtmlBuilder(StringBuilder sb)
    {
        _sb = sb;
    }

    public StringBuilder StringBuilder => _sb;

    public int Length
    {
        get => _sb.Length;
        // Truncating rolls back text only; the open-element stack and _startTagOpen are left as
        // they are.
        set => _sb.Length = value;
    }

    /// <summary>
    /// Only affects void elements written by Tag: "&lt;br/&gt;" when true, "&lt;br&gt;" when false.
    /// </summary>
    public bool IsXHtml { get; set; }

    public override string ToString() => _sb.ToString();

    public IHtmlBuilder Append(string s)
    {
        _sb.Append(s);
        return this;
    }

    public IHtmlBuilder Append(int n)
    {
        _sb.Append(n);
        return this;
    }

    public IHtmlBuilder Append(char c)
    {
        _sb.Append(c);
        return this;
    }

    public IHtmlBuilder AppendLine(string s = "")
    {
        _sb.AppendLine(s);
        return this;
    }

    public IHtmlBuilder Append(string format, params object[] args)
    {
        return AppendFormat(format, args);
    }

    public IHtmlBuilder AppendFormat(string format, params object[] args)
    {
        _sb.AppendFormat(format, args);
        return this;
    }

    public IHtmlBuilder Append(IHtmlBuilder html)
    {
        // Copies the other builder's text only; its open elements and open start tag are not
        // carried over.
        _sb.Append(html.StringBuilder);
        return this;
    }

    public IHtmlBuilder Append(StringBuilder source)
    {
        _sb.Append(source);
        return this;
    }

    /// <summary>
    /// The value is encoded, the name is not; the attribute lands after whatever was written last,
    /// so call it while a start tag is open, e.g.
    /// TagOpenStart("a").AttributeHRef("x.html").TagOpenEnd() gives &lt;a href="x.html"&gt;.
    /// </summary>
    public IHtmlBuilder Attribute(ReadOnlySpan<char> name, ReadOnlySpan<char> value)
    {
        _sb.Append(' ').Append(name).Append("=\"");
        HtmlUtility.AppendEncoded(_sb, value);
        _sb.Append('"');
        return this;
    }

    public IHtmlBuilder Attribute(ReadOnlySpan<char> name, int value)
    {
        _sb.Append(' ').Append(name).Append("=\"").Append(value).Append('"');
        return this;
    }

    public IHtmlBuilder AttributeKeyword(ReadOnlySpan<char> keyword)
    {
        _sb.Append(' ').Append(keyword);
        return this;
    }

    public IHtmlBuilder AttributeNotEmpty(ReadOnlySpan<char> name, ReadOnlySpan<char> value)
    {
        // An empty value writes nothing at all, not name="".
        return value.IsEmpty ? this : Attribute(name, value);
    }

    public IHtmlBuilder AttributeClass(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeClass.AsSpan(), value);
    }

    public IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2)
    {
        // Empty values drop out: ("a", "") gives class="a", ("", "b") gives class="b", both empty
        // give class="".
        return AttributeStart(HtmlConstants.kAttributeClass.AsSpan(), value1).AttributeEnd(value2);
    }

    public IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2, ReadOnlySpan<char> value3)
    {
        return AttributeStart(HtmlConstants.kAttributeClass.AsSpan(), value1).AttributeAdd(value2).AttributeEnd(value3);
    }

    public IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2, ReadOnlySpan<char> value3, ReadOnlySpan<char> value4)
    {
        return AttributeStart(HtmlConstants.kAttributeClass.AsSpan(), value1).AttributeAdd(value2).AttributeAdd(value3).AttributeEnd(value4);
    }

    public IHtmlBuilder AttributeHRef(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeHRef.AsSpan(), value);
    }

    public IHtmlBuilder AttributeId(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeId.AsSpan(), value);
    }

    public IHtmlBuilder AttributeId(ReadOnlySpan<char> prefix, ReadOnlySpan<char> suffix)
    {
        // The empty delimiter joins the parts directly, e.g. ("item", "3") gives id="item3".
        return AttributeStart(HtmlConstants.kAttributeId.AsSpan(), prefix).AttributeEnd(suffix, string.Empty);
    }

    public IHtmlBuilder AttributeId(ReadOnlySpan<char> prefix, int suffix)
    {
        return AttributeId(prefix, suffix.ToString().AsSpan());
    }

    public IHtmlBuilder AttributeSrc(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeSrc.AsSpan(), value);
    }

    public IHtmlBuilder AttributeStyle(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeStyle.AsSpan(), value);
    }

    public IHtmlBuilder AttributeTitle(ReadOnlySpan<char> value)
    {
        return Attribute(HtmlConstants.kAttributeTitle.AsSpan(), value);
    }

    public IHtmlBuilder AttributeStart(ReadOnlySpan<char> name, ReadOnlySpan<char> value)
    {
        _sb.Append(' ').Append(name).Append("=\"");
        // Reset so the first value gets no delimiter before it.
        _attributeValues = 0;
        return AttributeAdd(value);
    }

    /// <summary>
    /// Empty values are skipped, so no doubled delimiters are written.
    /// </summary>
    public IHtmlBuilder AttributeAdd(ReadOnlySpan<char> value, string delimiter = " ")
    {
        if (!value.IsEmpty)
        {
            // Values "a", "", "b" give "a b": the empty one neither counts nor adds a delimiter.
            if (_attributeValues > 0)
                _sb.Append(delimiter);
            HtmlUtility.AppendEncoded(_sb, value);
            _attributeValues++;
        }
        return this;
    }

    public IHtmlBuilder AttributeEnd()
    {
        _sb.Append('"');
        // Reset here too, so a later AttributeAdd outside any attribute writes no leading
        // delimiter.
        _attributeValues = 0;
        return this;
    }

    public IHtmlBuilder AttributeEnd(ReadOnlySpan<char> value, string delimiter = " ")
    {
        return AttributeAdd(value, delimiter).AttributeEnd();
    }

    public IHtmlBuilder Clear()
    {
        _sb.Clear();
        _openElements.Clear();
        // Dropping the open start tag keeps the next tag from being preceded by a stray '>'.
        _startTagOpen = false;
        return this;
    }

    public IHtmlBuilder Comment(string s)
    {
        // The text is written unescaped.
        _sb.Append("<!-- ").Append(s).Append(" -->");
        return this;
    }

    public IHtmlBuilder Comment(string format, params object[] args)
    {
        return Comment(string.Format(format, args));
    }

    /// <summary>
    /// Appends c unless the output is empty or already ends with c.
    /// </summary>
    public IHtmlBuilder ConditionalAppend(char c)
    {
        return ConditionalAppend(c, c);
    }

    /// <summary>
    /// Appends c unless the output is empty or already ends with match.
    /// </summary>
    public IHtmlBuilder ConditionalAppend(char c, char match)
    {
        // "x" followed by ConditionalAppend(' ') gives "x "; a second call adds nothing, and on
        // empty output nothing is written.
        if (_sb.Length > 0 && _sb[_sb.Length - 1] != match)
            _sb.Append(c);
        return this;
    }

    public string GetAttribute(string name, string value)
    {
        return HtmlUtility.GetAttribute(name, value);
    }

    public string GetClassAttribute(string className)
    {
        return HtmlUtility.GetClassAttribute(className);
    }

    public string GetClassAttribute(string class1, string class2)
    {
        return GetClassAttribute(new[] { class1, class2 });
    }

    public string GetClassAttribute(params string[] classes)
    {
        // Null and empty names drop out: ("a", null, "b") gives a class of "a b".
        return HtmlUtility.GetClassAttribute(string.Join(" ", classes.Where(c => !string.IsNullOrEmpty(c))));
    }

    public string GetEmailHRefAttribute(string emailAddress)
    {
        return HtmlUtility.GetHRefAttribute("mailto:" + emailAddress);
    }

    public string GetHRefAttribute(string url)
    {
        return HtmlUtility.GetHRefAttribute(url);
    }

    public string GetStyleAttribute(string value)
    {
        return HtmlUtility.GetAttribute(HtmlConstants.kAttributeStyle, value);
    }

    /// <summary>
    /// Joins parameters made by <see cref="GetStyleParameter"/> into one style attribute.
    /// </summary>
    public string GetStyleAttribute(params string[] parameters)
    {
        // ("color:red", "", "margin:0") gives "color:red;margin:0".
        return GetStyleAttribute(string.Join(";", parameters.Where(p => !string.IsNullOrEmpty(p))));
    }

    public string GetStyleParameter(string name, string value)
    {
        return name + ":" + value;
    }

    public string GetScriptTag(string src)
    {
        // Always written with an explicit end tag, whatever IsXHtml is.
        return "<" + HtmlConstants.kElementScript + " " + HtmlUtility.GetAttribute(HtmlConstants.kAttributeSrc, src) + "></" + HtmlConstants.kElementScript + ">";
    }

    public string RemoveTags(string text)
    {
        return _tagRe.Replace(text, string.Empty);
    }

    /// <summary>
    /// Writes an element without content: a void element such as br as a single tag, any other as
    /// an empty start and end tag pair.
    /// </summary>
    public IHtmlBuilder Tag(string elementName)
    {
        return Tag(elementName, string.Empty, Array.Empty<string>());
    }

    public IHtmlBuilder Tag(string elementName, string content)
    {
        return Tag(elementName, content, Array.Empty<string>());
    }

    public IHtmlBuilder Tag(string elementName, string content, string attribute)
    {
        return Tag(elementName, content, new[] { attribute });
    }

    public IHtmlBuilder Tag(string elementName, string content, string attribute1, string attribute2)
    {
        return Tag(elementName, content, new[] { attribute1, attribute2 });
    }

    public IHtmlBuilder Tag(string elementName, string content, string attribute1, string attribute2, string attribute3)
    {
        return Tag(elementName, content, new[] { attribute1, attribute2, attribute3 });
    }

    public IHtmlBuilder Tag(string elementName, string content, params string[] attributes)
    {
        // Closes a start tag left open by TagOpenStart before this element begins inside it.
        EndStartTag();
        _sb.Append('<').Append(elementName);
        AppendAttributes(attributes);
        // Both conditions are needed: "br" gives a single tag, "div" with no content gives
        // "<div></div>", and "br" with content gives a start and end tag pair.
        if (string.IsNullOrEmpty(content) && _voidElements.Contains(elementName))
        {
            _sb.Append(IsXHtml ? "/>" : ">");
        }
        else
        {
            _sb.Append('>').Append(content).Append("</").Append(elementName).Append('>');
        }
        return this;
    }

    public IHtmlBuilder TagOpen(string elementName)
    {
        return TagOpen(elementName, Array.Empty<string>());
    }

    public IHtmlBuilder TagOpen(string elementName, string attribute)
    {
        return TagOpen(elementName, new[] { attribute });
    }

    public IHtmlBuilder TagOpen(string elementName, string attribute1, string attribute2)
    {
        return TagOpen(elementName, new[] { attribute1, attribute2 });
    }

    public IHtmlBuilder TagOpen(string elementName, string attribute1, string attribute2, string attribute3)
    {
        return TagOpen(elementName, new[] { attribute1, attribute2, attribute3 });
    }

    public IHtmlBuilder TagOpen(string elementName, params string[] attributes)
    {
        // Pushes the name, so every TagOpen needs a matching TagClose.
        TagOpenStart(elementName);
        AppendAttributes(attributes);
        return TagOpenEnd();
    }

    public IHtmlBuilder TagOpenStart(string elementName)
    {
        EndStartTag();
        _sb.Append('<').Append(elementName);
        _openElements.Push(elementName);
        _startTagOpen = true;
        return this;
    }

    public IHtmlBuilder TagOpenEnd()
    {
        EndStartTag();
        return this;
    }

    /// <summary>
    /// Closes the most recently opened element.
    /// </summary>
    public IHtmlBuilder TagClose()
    {
        // TagOpenStart("p") directly followed by TagClose() gives "<p></p>".
        EndStartTag();
        // Stack.Pop throws InvalidOperationException when no element is open.
        string elementName = _openElements.Pop();
        _sb.Append("</").Append(elementName).Append('>');
        return this;
    }

    public IHtmlBuilder Wrap(string prefix, string content, string suffix)
    {
        // Prefix, content and suffix are written as they are, without encoding.
        _sb.Append(prefix).Append(content).Append(suffix);
        return this;
    }

    private void AppendAttributes(string[] attributes)
    {
        foreach (string attribute in attributes)
        {
            // Each attribute gets its own leading space; null and empty ones are skipped, so
            // callers can pass string.Empty for an absent attribute.
            if (!string.IsNullOrEmpty(attribute))
                _sb.Append(' ').Append(attribute);
        }
    }

    /// <summary>
    /// Ends a start tag left open by TagOpenStart.
    /// </summary>
    private void EndStartTag()
    {
        if (_startTagOpen)
        {
            _sb.Append('>');
            _startTagOpen = false;
        }
    }
}
