using CalnoVia.Html;
using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// The default value of a definition, from its &lt;dv&gt; children (the value in the v attribute
/// or the element text). Several dv elements are the lines of a multi-line default.
/// </summary>
public sealed class PropertyDefaultValues
{
    public const string kDefaultValueElement = "dv";

    private readonly List<string> _values = [];

    public int Count => _values.Count;

    public void Load(XmlElement p)
    {
        _values.Clear();
        foreach (XmlNode node in p.GetNodeList(kDefaultValueElement))
        {
            if (node is XmlElement dv)
            {
                _values.Add(dv.GetAttributeOrInnerText("v", ""));
            }
        }
    }

    public string Value => string.Join(Environment.NewLine, _values);

    /// <summary>
    /// Writes the dv elements of a localization file entry.
    /// </summary>
    public void AppendLocalizeXml(HtmlBuilder html)
    {
        foreach (string value in _values)
        {
            html.Append("    <dv {0} />", HtmlUtility.GetAttribute("v", value)).AppendLine("");
        }
    }
}
