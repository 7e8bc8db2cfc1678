/*
 * Builds a property group from an XML element. The constructor reads the container flag, icon,
 * padding and dialog handler attributes. It registers the group in the shared definitions under
 * its key, keeps the element and collects any initial-value children. LoadMembersOfGroup must be
 * called later: it turns each "p" child into a member, reusing a definition already registered
 * under that key or creating a new one, and picks the title key. It then drops the element, so a
 * second call throws. GetGroup, AssignInitialValues and GetTitle rely on what these two steps
 * gather.
 */
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public sealed class PropertyDefinitionGroup : PropertyDefinition
{
    /// <summary>
    /// Members are kept in insertion order, keyed by property key, and Groups holds the members
    /// that are themselves groups.
    /// </summary>
    public IDictionaryMember<string, PropertyDefinition> Properties = new DictionaryMemberOrdered<string, PropertyDefinition>();
    public IDictionaryMember<string, PropertyDefinitionGroup> Groups = new DictionaryMemberOrdered<string, PropertyDefinitionGroup>();

    public PropertyDefinitionGroup(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        _isContainer = p.GetAttributeValue("iscontainer", "0") == "1";
        IconText = p.GetAttributeValue("icon", string.Empty);
        // A missing padding attribute gives 4, but a non-numeric one makes int.Parse throw.
        PanelPadding = int.Parse(p.GetAttributeValue("padding", kDefaultPanelPadding.ToString()));
        DialogHandlerName = GetHandlerName(p, "dialog-handler");
        _definitions = propertyDefinitions;

        try
        {
            // A second group with the same key throws ArgumentException, which is logged and
            // rethrown, so construction fails.
            _definitions.Groups.Add(Key, this);
        }
        catch (ArgumentException)
        {
            log.Error("Duplicate property key '{0}'", Key);
            throw;
        }

        // The element is kept only until LoadMembersOfGroup reads the member elements.
        _propertyElement = p;
        LoadInitialValues(p);
    }

    public string IconText { get; private set; }

    public override bool IsContainer() => _isContainer;

    public int PanelPadding { get; private set; }

    public string DialogHandlerName { get; private set; }

    private void LoadInitialValues(XmlElement p)
    {
        XmlNodeList nodes = p.GetNodeList("initial-value");
        // With no initial-value children the list stays null, which AssignInitialValues treats as
        // nothing to assign.
        if (nodes.Count == 0)
            return;
        _initialValues = new List<PropertyValue>(nodes.Count);
        foreach (XmlElement iv in nodes)
            _initialValues.Add(new PropertyValue(iv));
    }

    public void LoadMembersOfGroup()
    {
        // This throws if called a second time, because the previous call cleared the element.
        if (_propertyElement is null)
            throw new InitializationException(nameof(_propertyElement));

        XmlNodeList nodes = _propertyElement.GetNodeList("p");

        foreach (XmlNode node in nodes)
        {
            // LoadChild can return a definition already registered in the shared definitions, so
            // one definition can belong to several groups.
            PropertyDefinition definition = LoadChild((XmlElement)node, _definitions);
            try
            {
                Properties.Add(definition.Key, definition);
            }
            catch (ArgumentException)
            {
                log.Error("Duplicate property key '{0}'", definition.Key);
                // A duplicate key inside this group is logged and skipped, so the first member
                // with that key is kept.
                continue;
            }

            if (definition is PropertyDefinitionGroup group)
                Groups.Add(definition.Key, group);
            else if (string.IsNullOrEmpty(_titlePropertyKey))
                _titlePropertyKey = definition.Key;
        }

        // An explicit title-property attribute overrides the key picked from the members, and the
        // value "self" makes GetTitle return the group's name.
        if (_propertyElement.HasAttribute("title-property"))
        {
            _titlePropertyKey = _propertyElement.GetAttributeValue("title-property", "");
        }

        // Clearing the element marks the members as loaded.
        _propertyElement = null;
    }

    private static PropertyDefinition LoadChild(XmlElement childElement, PropertyDefinitions propertyDefinitions)
    {
        // The lookup uses the key parsed from the child, and only an unknown key gets a new
        // definition through NewProperty.
        PropertyKeyNameType keyType = new(childElement);
        if (propertyDefinitions.TryGetValue(keyType.Key, out PropertyDefinition? pd) is false)
        {
            pd = propertyDefinitions.NewProperty(childElement);
        }

        return pd;
    }

    public PropertyDefinitionGroup GetGroup(string groupName)
    {
        // A missing key throws KeyNotFoundException, while a member that exists but is not a group
        // throws ArgumentException.
        if (Properties.TryGetValue(groupName, out PropertyDefinition? pd) is false)
            throw new KeyNotFoundException("Property " + groupName + " not found");
        if (pd is not PropertyDefinitionGroup group)
            throw new ArgumentException("Property " + groupName + " is not a group");
        return group;
    }

    public bool HasProperty(string key)
    {
        return Properties.ContainsKey(key);
    }

    public void AssignInitialValues(PropertiesContext context)
    {
        if (_initialValues is null)
            return;

        // context.File is checked only when there are values to set.
        if (context.File is null)
            throw new InitializationException(nameof(context.File));

        foreach (PropertyValue iv in _initialValues)
        {
            // Each value is written onto context.ParentElement, in the order the initial-value
            // elements appeared.
            context.File.SetPropertyValue(context.ParentElement, iv);
        }
    }

    public string GetTitle(PropertiesContext context, XmlElement element)
    {
        if (_titlePropertyKey == "self")
            return Name; // self

        if (context.File is null)
            throw new InitializationException(nameof(context.File));

        // A group with no non-group members and no title-property attribute has no title key, so
        // it throws here.
        if (_titlePropertyKey!.IsNullOrEmpty())
            throw new InitializationException(nameof(_titlePropertyKey));

        string? key = context.File.GetValueString(element, _titlePropertyKey);

        // For an enum title property, the stored value is treated as an enum key and mapped
        // through GetEnumNameByKey.
        if (context.Definitions[_titlePropertyKey] is PropertyDefinitionEnum enumDefinition)
            return enumDefinition.GetEnumNameByKey(key);
        return key;
    }

    public override void Show(StringBuilder sb, bool showMembers = false)
    {
        sb.Append(ToString()).AppendLine();
        // With showMembers true each member also prints its own members, so nested groups are
        // listed recursively.
        if (showMembers)
            foreach (KeyValuePair<string, PropertyDefinition> member in Properties)
                member.Value.Show(sb, true);
    }

    private readonly bool _isContainer;
    private readonly PropertyDefinitions _definitions;

    private XmlElement? _propertyElement;
    private List<PropertyValue>? _initialValues;

    private string? _titlePropertyKey;
    private const int kDefaultPanelPadding = 4;

    private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
}
