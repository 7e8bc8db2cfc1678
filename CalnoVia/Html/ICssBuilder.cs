/*
 * Declares a fluent CSS writer over an exposed StringBuilder, where the append, comment, property,
 * parameter and selector members each return the builder so calls can chain.
 */
using System.Text;

namespace CalnoVia.Html;

/// <summary>
/// Generates Cascading Style Sheets (CSS) documents.
/// </summary>
public interface ICssBuilder
{
    StringBuilder StringBuilder { get; }
    ICssBuilder Append(string s);
    ICssBuilder Append(char c);
    ICssBuilder Append(int n);
    ICssBuilder Append(double n);
    ICssBuilder AppendLine(string s = "");
    ICssBuilder Append(string format, params object[] args);
    ICssBuilder AppendFormat(string format, params object[] args);

    ICssBuilder Comment(string s);
    ICssBuilder Comment(string format, params object[] args);
    ICssBuilder FromProperty(string key, bool important = false);
    ICssBuilder FromProperty(string name, string key, bool important = false);
    ICssBuilder Parameter(string name, string value, bool important = false);
    ICssBuilder Parameter(string name, string value, string unit, bool important = false);
    ICssBuilder Parameter(string name, double value, string unit, bool important = false);
    ICssBuilder Parameter(string name, int value, string unit, bool important = false);

    ICssBuilder SelectorOpen(string selector);
    ICssBuilder SelectorClose();

    /// <summary>
    /// Unlike the other members, the Number overloads return a string rather than the builder, so
    /// they don't chain and the caller must append their result.
    /// </summary>
    string Number(double value, string unit);
    string Number(int value, string unit);
}
