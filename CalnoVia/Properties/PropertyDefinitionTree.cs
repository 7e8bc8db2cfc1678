using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Tree of items, each item the values of one group. The groups an item may be made from are the
/// keys of the tree's p children (&lt;p k="group-key"/&gt;). Attributes: icon, checkbox,
/// show-icon, root-lines, track-changes, explain-handler.
/// </summary>
public class PropertyDefinitionTree : PropertyDefinition
{
    public PropertyDefinitionTree(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        List<string> keys = [];
        foreach (XmlNode node in p.GetNodeList("p"))
        {
            keys.Add(new PropertyKeyNameType((XmlElement)node).Key);
        }
        AllowedMemberGroupKeys = keys;

        IconText = p.GetAttributeValue("icon", string.Empty);
        ShowCheckbox = p.GetAttributeBoolean("checkbox", false);
        ShowIcon = p.GetAttributeBoolean("show-icon", true);
        ShowRootLines = p.GetAttributeBoolean("root-lines", true);
        TrackChanges = p.GetAttributeBoolean("track-changes", false);
        ExplainHandlerName = GetHandlerName(p, "explain-handler");
    }

    public IReadOnlyList<string> AllowedMemberGroupKeys { get; }

    public string IconText { get; }

    public bool ShowCheckbox { get; }

    public bool ShowIcon { get; }

    public bool ShowRootLines { get; }

    public bool TrackChanges { get; }

    public string ExplainHandlerName { get; }
}
