using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Choice among the files with one extension found in a sub folder (parent) of the context's
/// folder set. Attributes: parent, extension, include-extension, image-height, addinherit,
/// name-handler (an IPropertyFilenameHandler).
/// </summary>
public sealed class PropertyDefinitionFileSet : PropertyDefinition
{
    public PropertyDefinitionFileSet(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        AddInherit = p.GetAttributeValue("addinherit", "0") == "1";
        Extension = p.GetAttributeValue("extension", "");
        IncludeExtension = p.GetAttributeBoolean("include-extension", false);
        ImageHeight = p.GetAttributeInteger("image-height", 0);
        ParentFolderName = p.GetAttributeValue("parent", "");
        if (string.IsNullOrEmpty(ParentFolderName))
        {
            throw new ArgumentException("Missing or invalid XML attribute parent for property " + Key);
        }
        string handlerName = GetHandlerName(p, "name-handler");
        NameHandlerName = handlerName.Length > 0 ? handlerName : typeof(PropertyFilenameHandlerDefault).FullName!;
    }

    public bool AddInherit { get; }

    public string Extension { get; }

    public bool IncludeExtension { get; }

    public int ImageHeight { get; }

    public string ParentFolderName { get; }

    public string NameHandlerName { get; }
}
