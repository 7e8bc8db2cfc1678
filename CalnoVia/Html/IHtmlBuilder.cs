/*
 * Declares a fluent HTML writer over an exposed StringBuilder, where most members return the
 * builder so calls can chain. The Get* members, GetScriptTag and RemoveTags instead return plain
 * strings that a caller can pass on, for example as the string attribute arguments of Tag or
 * TagOpen. Markup is written either whole through Tag or in steps through TagOpen, content and
 * TagClose. Length has a setter as well as a getter, so output can be cut back in place.
 */
using System.Text;

namespace CalnoVia.Html;

/// <summary>
/// Generates HTML documents.
/// </summary>
public interface IHtmlBuilder
{
    StringBuilder StringBuilder { get; }
    int Length { get; set; }

    IHtmlBuilder Append(string s);
    IHtmlBuilder Append(int n);
    IHtmlBuilder Append(char c);
    IHtmlBuilder AppendLine(string s = "");
    IHtmlBuilder Append(string format, params object[] args);
    IHtmlBuilder AppendFormat(string format, params object[] args);
    IHtmlBuilder Append(IHtmlBuilder html);
    IHtmlBuilder Append(StringBuilder source);
    /// <summary>
    /// Attribute names and values are ReadOnlySpan&lt;char&gt;, so a string converts implicitly and
    /// a slice can be passed without allocating a substring; the int overloads take numbers
    /// directly.
    /// </summary>
    IHtmlBuilder Attribute(ReadOnlySpan<char> name, ReadOnlySpan<char> value);
    IHtmlBuilder Attribute(ReadOnlySpan<char> name, int value);
    IHtmlBuilder AttributeKeyword(ReadOnlySpan<char> keyword);
    IHtmlBuilder AttributeNotEmpty(ReadOnlySpan<char> name, ReadOnlySpan<char> value);
    IHtmlBuilder AttributeClass(ReadOnlySpan<char> value);
    IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2);
    IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2, ReadOnlySpan<char> value3);
    IHtmlBuilder AttributeClass(ReadOnlySpan<char> value1, ReadOnlySpan<char> value2, ReadOnlySpan<char> value3, ReadOnlySpan<char> value4);
    IHtmlBuilder AttributeHRef(ReadOnlySpan<char> value);
    IHtmlBuilder AttributeId(ReadOnlySpan<char> value);
    IHtmlBuilder AttributeId(ReadOnlySpan<char> prefix, ReadOnlySpan<char> suffix);
    IHtmlBuilder AttributeId(ReadOnlySpan<char> prefix, int suffix);
    IHtmlBuilder AttributeSrc(ReadOnlySpan<char> value);
    IHtmlBuilder AttributeStyle(ReadOnlySpan<char> value);
    IHtmlBuilder AttributeTitle(ReadOnlySpan<char> value);
    /// <summary>
    /// AttributeStart, AttributeAdd and AttributeEnd build one attribute across several calls, with
    /// each added part joined by the delimiter, which defaults to a single space.
    /// </summary>
    IHtmlBuilder AttributeStart(ReadOnlySpan<char> name, ReadOnlySpan<char> value);
    IHtmlBuilder AttributeAdd(ReadOnlySpan<char> value, string delimiter = " ");
    IHtmlBuilder AttributeEnd();
    IHtmlBuilder AttributeEnd(ReadOnlySpan<char> value, string delimiter = " ");
    IHtmlBuilder Clear();
    IHtmlBuilder Comment(string s);
    IHtmlBuilder Comment(string format, params object[] args);
    IHtmlBuilder ConditionalAppend(char c);
    IHtmlBuilder ConditionalAppend(char c, char match);
    string GetAttribute(string name, string value);
    string GetClassAttribute(string className);
    string GetClassAttribute(string class1, string class2);
    string GetClassAttribute(params string[] classes);
    string GetEmailHRefAttribute(string emailAddress);
    string GetHRefAttribute(string url);
    string GetStyleAttribute(string value);
    string GetStyleAttribute(params string[] parameters);
    string GetStyleParameter(string name, string value);
    string GetScriptTag(string src);
    bool IsXHtml { get; set; }
    string RemoveTags(string text);
    /// <summary>
    /// The fixed overloads for one to three attributes sit beside the params form, so common calls
    /// don't need to build an array.
    /// </summary>
    IHtmlBuilder Tag(string elementName);
    IHtmlBuilder Tag(string elementName, string content);
    IHtmlBuilder Tag(string elementName, string content, string attribute);
    IHtmlBuilder Tag(string elementName, string content, string attribute1, string attribute2);
    IHtmlBuilder Tag(string elementName, string content, string attribute1, string attribute2, string attribute3);
    IHtmlBuilder Tag(string elementName, string content, params string[] attributes);
    IHtmlBuilder TagOpen(string elementName);
    IHtmlBuilder TagOpen(string elementName, string attribute);
    IHtmlBuilder TagOpen(string elementName, string attribute1, string attribute2);
    IHtmlBuilder TagOpen(string elementName, string attribute1, string attribute2, string attribute3);
    IHtmlBuilder TagOpen(string elementName, params string[] attributes);
    /// <summary>
    /// TagOpenStart and TagOpenEnd split an opening tag in two, which leaves room for Attribute
    /// calls in between.
    /// </summary>
    IHtmlBuilder TagOpenStart(string elementName);
    IHtmlBuilder TagOpenEnd();
    IHtmlBuilder TagClose();
    IHtmlBuilder Wrap(string prefix, string content, string suffix);
}
