using System.Collections;

using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// All property definitions by key, in the order they were read. A definitions document has a root
/// element whose p children are definitions (see PropertyDefinition); a group's p children are its
/// members, and &lt;include href="file or resource:name"/&gt; children of the root bring in the p
/// elements of other documents.
/// </summary>
public sealed class PropertyDefinitions : IEnumerable<KeyValuePair<string, PropertyDefinition>>
{
    private readonly DictionaryMemberOrdered<string, PropertyDefinition> _definitions = new();

    /// <summary>
    /// Groups made but whose members are not loaded yet.
    /// </summary>
    private readonly Queue<PropertyDefinitionGroup> _groupsToLoad = new();

    public IDictionaryMember<string, PropertyDefinitionGroup> Groups { get; } = new DictionaryMemberOrdered<string, PropertyDefinitionGroup>();

    /// <summary>
    /// The definition of the key, or null when there is none.
    /// </summary>
    public PropertyDefinition? this[string key] => TryGetValue(key, out PropertyDefinition? pd) ? pd : null;

    public int Count => _definitions.Count;

    public bool ContainsKey(string key) => _definitions.ContainsKey(key);

    public bool TryGetValue(string key, out PropertyDefinition? definition)
    {
        if (_definitions.TryGetValue(key, out PropertyDefinition? pd))
        {
            definition = pd;
            return true;
        }
        definition = null;
        return false;
    }

    public PropertyDefinition GetProperty(string key)
    {
        if (!_definitions.TryGetValue(key, out PropertyDefinition? pd))
        {
            throw new KeyNotFoundException("Property " + key + " not found");
        }
        return pd;
    }

    public PropertyDefinitionGroup GetGroup(string key)
    {
        if (!Groups.TryGetValue(key, out PropertyDefinitionGroup? group))
        {
            throw new KeyNotFoundException("Property group " + key + " not found");
        }
        return group;
    }

    /// <summary>
    /// True when the key is that of a group, such as the key of an item of a tree.
    /// </summary>
    public bool IsDefinitionGroupItem(string key) => Groups.ContainsKey(key);

    /// <summary>
    /// Makes the definition of the element's type and adds it.
    /// </summary>
    public PropertyDefinition NewProperty(XmlElement p)
    {
        PropertyKeyNameType keyNameType = new(p);
        PropertyDefinition pd = keyNameType.Type switch
        {
            "boolean" => new PropertyDefinitionBoolean(p, this),
            "bound-list" => new PropertyDefinitionBoundList(p, this),
            "button" => new PropertyDefinitionButton(p, this),
            "color" => new PropertyDefinitionColor(p, this),
            "enum" => new PropertyDefinitionEnum(p, this),
            "enum-text" => new PropertyDefinitionEnumText(p, this),
            "file-path" => new PropertyDefinitionFilePath(p, this),
            "file-set" => new PropertyDefinitionFileSet(p, this),
            "folder" => new PropertyDefinitionFolder(p, this),
            "folder-path" => new PropertyDefinitionFolderPath(p, this),
            "group" => new PropertyDefinitionGroup(p, this),
            "hidden" => new PropertyDefinitionHidden(p, this),
            "image" => new PropertyDefinitionImage(p, this),
            "list" => new PropertyDefinitionList(p, this),
            "number" => new PropertyDefinitionNumber(p, this),
            "slider" => new PropertyDefinitionSlider(p, this),
            "subtitle" => new PropertyDefinitionSubTitle(p, this),
            "text" => new PropertyDefinitionText(p, this),
            "read-only" => new PropertyDefinitionTextReadOnly(p, this),
            "view-only" => new PropertyDefinitionTextViewOnly(p, this),
            "tree" => new PropertyDefinitionTree(p, this),
            "user" => new PropertyDefinitionUser(p, this),
            _ => throw new PropertiesXmlException($"Property {keyNameType.Key} has unknown type '{keyNameType.Type}'"),
        };

        try
        {
            _definitions.Add(pd.Key, pd);
        }
        catch (ArgumentException)
        {
            throw new PropertiesXmlException("Duplicate property key " + pd.Key);
        }

        if (pd is PropertyDefinitionGroup group)
        {
            _groupsToLoad.Enqueue(group);
        }
        return pd;
    }

    /// <summary>
    /// Loads a definitions file; includes are found relative to its folder.
    /// </summary>
    public void Load(string path)
    {
        XmlDocument document = new();
        document.Load(path);
        Load(document, new XmlResolveInclude(Path.GetDirectoryName(Path.GetFullPath(path)) ?? ""));
    }

    public void Load(XmlDocument document, IXmlResolveInclude resolver)
    {
        document.ResolveIncludes(resolver);
        if (document.DocumentElement is null)
        {
            return;
        }

        foreach (XmlNode node in document.DocumentElement.GetNodeList("p"))
        {
            NewProperty((XmlElement)node);
        }

        // Members load after all top-level definitions exist, so a group can name a definition
        // given later in the file; groups met among the members are loaded in turn.
        while (_groupsToLoad.Count > 0)
        {
            _groupsToLoad.Dequeue().LoadMembersOfGroup();
        }
    }

    public IEnumerator<KeyValuePair<string, PropertyDefinition>> GetEnumerator() => _definitions.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
