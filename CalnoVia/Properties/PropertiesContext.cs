namespace CalnoVia.Properties;

/// <summary>
/// What the property editors, controls and handlers share: the definitions, the values file, the
/// element whose values are edited and the group shown. ShallowCopy gives the context of an item
/// editor; the window placements saved there are kept for the whole family of copies.
/// </summary>
public sealed class PropertiesContext
{
    public const string kRootGroupsKey = "root-groups";

    /// <summary>
    /// Editor window state, one holder shared by a context and its copies.
    /// </summary>
    private sealed class EditorWindowState
    {
        public string? ItemEditorWindowPlacement;
        public string? TextEditorWindowPlacement;
        public string? HtmlEditorWindowPlacement;
        public int EditorWindowSplitterDistance;
    }

    private EditorWindowState _windowState = new();
    private Dictionary<string, List<IPropertySourceListItem>> _dataLists = new();

    public PropertiesContext(PropertyDefinitions definitions, PropertyFile? file)
    {
        Definitions = definitions;
        File = file;
        ParentElement = file?.DocumentElement;
    }

    public PropertyDefinitions Definitions { get; }

    public PropertyFile? File { get; }

    /// <summary>
    /// The element whose p children hold the values edited: the file's root, or a tree item.
    /// </summary>
    public XmlElement? ParentElement { get; set; }

    /// <summary>
    /// Key of the definitions group shown.
    /// </summary>
    public string DefinitionsGroupKey { get; set; } = kRootGroupsKey;

    /// <summary>
    /// Key of the group of the form that shows this context.
    /// </summary>
    public string? FormGroupKey { get; set; }

    /// <summary>
    /// The context this one was copied from, or null.
    /// </summary>
    public PropertiesContext? ParentContext { get; private set; }

    /// <summary>
    /// Depth of the edited item in its tree (0 at the top), for "control.depth" conditions.
    /// </summary>
    public int DepthInTreeItem { get; set; }

    /// <summary>
    /// The PropertiesControl showing this context, while there is one.
    /// </summary>
    public object? PropertiesControl { get; set; }

    public FolderSet FolderSet { get; set; } = new();

    public Localizer Localizer { get; set; } = new();

    public IRelativePaths? Paths { get; set; }

    public bool HtmlEditorIsDefault { get; init; }

    /// <summary>
    /// Tells whether the file named by a property is in use elsewhere and may not be changed; with
    /// none set, no file is in use.
    /// </summary>
    public Func<string, bool>? ResourceInUseHandler { get; set; }

    public string? ItemEditorWindowPlacement
    {
        get => _windowState.ItemEditorWindowPlacement;
        set => _windowState.ItemEditorWindowPlacement = value;
    }

    public string? TextEditorWindowPlacement
    {
        get => _windowState.TextEditorWindowPlacement;
        set => _windowState.TextEditorWindowPlacement = value;
    }

    public string? HtmlEditorWindowPlacement
    {
        get => _windowState.HtmlEditorWindowPlacement;
        set => _windowState.HtmlEditorWindowPlacement = value;
    }

    public int EditorWindowSplitterDistance
    {
        get => _windowState.EditorWindowSplitterDistance;
        set => _windowState.EditorWindowSplitterDistance = value;
    }

    /// <summary>
    /// A copy sharing the definitions, file, data lists and window state, whose ParentContext is
    /// this context.
    /// </summary>
    public PropertiesContext ShallowCopy()
    {
        PropertiesContext copy = (PropertiesContext)MemberwiseClone();
        copy.ParentContext = this;
        return copy;
    }

    /// <summary>
    /// The shown name of the definition of the key, or the key when there is none.
    /// </summary>
    public string GetName(string key)
        => Definitions.TryGetValue(key, out PropertyDefinition? pd) ? pd!.Name : key;

    /// <summary>
    /// The text of a (localized) "strings-" definition, or the key when there is none.
    /// </summary>
    public string GetStringsValue(string key)
        => Definitions.TryGetValue(key, out PropertyDefinition? pd) ? pd!.Name : key;

    /// <summary>
    /// Names a list of choices for the enum and bound-list definitions whose source is the key;
    /// a second list under the same key takes the place of the first.
    /// </summary>
    public void AddDataList(string key, List<IPropertySourceListItem> list) => _dataLists[key] = list;

    /// <summary>
    /// The list named by the key; empty when none was added (e.g. no database is loaded yet).
    /// </summary>
    public List<IPropertySourceListItem> GetDataList(string key)
        => _dataLists.TryGetValue(key, out List<IPropertySourceListItem>? list) ? list : [];

    public bool ResourceInUse(string key) => ResourceInUseHandler?.Invoke(key) ?? false;
}
