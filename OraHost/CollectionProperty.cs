/*
 * Builds the record for one collection from a JSON property whose value is an array of template
 * elements. The "u" field of each element decides where it goes: the text templates, the auto-type
 * templates, or the parent reference. Elements of any other type are ignored. Instances sort by
 * repository and then by name. CollectionReport.Load fills Children later, once every collection
 * has been read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

sealed class CollectionProperty : IComparable<CollectionProperty>
{
    /// <summary>
    /// collectionName pairs the report index with the display name, and Load numbers that index
    /// from 1. Parent stays empty unless a Property element has "r" equal to "parent".
    /// </summary>
    public CollectionProperty(string propertyName, KeyValuePair<int, string> collectionName, string repositoryName, JsonProperty property)
    {
        ID = propertyName;
        Index = collectionName.Key;
        Name = collectionName.Value;
        Parent = string.Empty;
        Repository = repositoryName;
        _textTemplates = [];
        _autoTypeTemplates = [];
        _children = [];

        foreach(var templateElement in property.Value.EnumerateArray())
        {
            var templateType = (OraTemplateType)templateElement.GetProperty("u").GetInt32();
            switch (templateType)
            {
                case OraTemplateType.Text or OraTemplateType.AutoType:
                    var templates = templateType == OraTemplateType.Text ? _textTemplates : _autoTypeTemplates;
                    // Because the index is the list count taken before the add, each list numbers
                    // its templates 0, 1, 2 in array order.
                    var template = new CollectionTemplate(templateElement, templateType, templates.Count);

                    templates.Add(template);
                    break;

                case OraTemplateType.Property:
                    if (templateElement.GetProperty("r").GetString() == "parent")
                    {
                        Parent = templateElement.GetProperty("t").GetString() ?? "";
                    }
                    break;
            }
        }
    }

    public IReadOnlyList<CollectionTemplate> AutoTypeTemplates => _autoTypeTemplates;
    public List<CollectionProperty> Children => _children;
    public string ID { get; }
    public int Index { get; }
    public string Name { get; }
    public string Parent { get; }
    public string Repository { get; }
    public IReadOnlyList<CollectionTemplate> TextTemplates => _textTemplates;


    /// <summary>
    /// Load leaves collections where this is false out of the report, but it still registers them
    /// by ID.
    /// </summary>
    public bool HasProperties => _textTemplates.Count + _autoTypeTemplates.Count > 0 || !Parent.IsNullOrEmpty();

    /// <summary>
    /// A null other returns 1, so nulls sort before every instance; otherwise ties on repository
    /// fall through to the name.
    /// </summary>
    public int CompareTo([AllowNull] CollectionProperty other)
    {
        if (other == null)
        {
            return 1;
        }

        var result = Repository.CompareTo(other.Repository);

        if (result != 0)
        {
            return result;
        }

        return Name.CompareTo(other.Name);
    }

    private readonly List<CollectionTemplate> _autoTypeTemplates;
    private readonly List<CollectionTemplate> _textTemplates;
    private readonly List<CollectionProperty> _children;
}
