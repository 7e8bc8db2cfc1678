using CalnoVia.Html;
using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Choice list. Its values are &lt;enum k="key" name="Shown name"/&gt; children (see
/// PropertyDefinitionEnumValue), each with optional &lt;enabled&gt; conditions. Attributes:
/// sort="asc|desc", mixed-case="1" (keys match with case), source="data list name".
/// </summary>
public class PropertyDefinitionEnum : PropertyDefinition
{
    public const string kEnumValueElement = "enum";

    private readonly DictionaryMemberOrdered<string, PropertyDefinitionEnumValue> _enums = new();

    public PropertyDefinitionEnum(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        MixedCase = p.GetAttributeBoolean("mixed-case", false);

        string sortAttr = p.GetAttributeValue("sort", "none");
        if (sortAttr.EqualsIgnoreCase("asc"))
        {
            SortDirection = SortDirection.Ascending;
        }
        else if (sortAttr.EqualsIgnoreCase("desc"))
        {
            SortDirection = SortDirection.Descending;
        }
        else
        {
            SortDirection = SortDirection.None;
        }

        foreach (XmlNode node in p.GetNodeList(kEnumValueElement))
        {
            PropertyDefinitionEnumValue value = new((XmlElement)node);
            try
            {
                _enums.Add(value.Key, value);
            }
            catch (ArgumentException)
            {
                throw new PropertiesXmlException($"Duplicate enum value '{value.Key}' in property {Key}");
            }
        }
    }

    public bool MixedCase { get; }

    public SortDirection SortDirection { get; }

    public DictionaryMemberOrdered<string, PropertyDefinitionEnumValue> GetEnums() => _enums;

    /// <summary>
    /// The values whose enabled conditions hold for the context, in definition order.
    /// </summary>
    public List<PropertyDefinitionEnumItem> GetEnabledEnumItems(PropertiesContext context)
    {
        List<PropertyDefinitionEnumItem> items = new(_enums.Count);
        foreach (KeyValuePair<string, PropertyDefinitionEnumValue> e in _enums)
        {
            if (e.Value.EvaluateEnabledDependency(context))
            {
                items.Add(new PropertyDefinitionEnumItem(e.Value.Name, e.Value));
            }
        }
        return items;
    }

    /// <summary>
    /// The shown name of a value, or the key itself when it is not one of the values.
    /// </summary>
    public string GetEnumNameByKey(string key)
    {
        if (_enums.TryGetValue(key, out PropertyDefinitionEnumValue? value))
        {
            return value.Name;
        }
        foreach (KeyValuePair<string, PropertyDefinitionEnumValue> e in _enums)
        {
            if (!MixedCase && e.Key.EqualsIgnoreCase(key))
            {
                return e.Value.Name;
            }
        }
        return key;
    }

    /// <summary>
    /// Also takes the value names from &lt;enum k v&gt; children of the localization entry.
    /// </summary>
    public override void LocalizeUserInterface(XmlElement p)
    {
        base.LocalizeUserInterface(p);
        foreach (XmlNode node in p.GetNodeList(kEnumValueElement))
        {
            XmlElement e = (XmlElement)node;
            string name = e.GetAttributeValue("v", "");
            if (name.Length > 0 && _enums.TryGetValue(e.GetAttributeValue("k", ""), out PropertyDefinitionEnumValue? value)
                && value.Localizable)
            {
                value.Name = name;
            }
        }
    }

    public override void AppendLocalizedXml(HtmlBuilder html)
    {
        if (!Localizable)
        {
            return;
        }
        html.Append("  <p k=\"{0}\" {1}>", Key, HtmlUtility.GetAttribute("v", NameFromSubKey ? "" : Name)).AppendLine("");
        foreach (KeyValuePair<string, PropertyDefinitionEnumValue> e in _enums)
        {
            if (e.Value.Localizable)
            {
                html.Append("    <enum k=\"{0}\" {1} />", e.Key, HtmlUtility.GetAttribute("v", e.Value.Name)).AppendLine("");
            }
        }
        html.Append("  </p>").AppendLine("");
    }
}
