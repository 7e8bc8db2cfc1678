/*
 * Reads an image property's file filter, folder, force-path flag and maximum display width and
 * height from XML attributes. A size of -1 means the attribute was absent.
 */
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public sealed class PropertyDefinitionImage : PropertyDefinition
{
    public PropertyDefinitionImage(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        Filter = p.GetAttributeValue("filter", "");
        FolderPath = GetFolderPath(p);
        ForceFolderPath = p.GetAttributeBoolean("force-path", false);
        MaxDisplayWidth = p.GetAttributeInteger("display-width", -1);
        MaxDisplayHeight = p.GetAttributeInteger("display-height", -1);
    }

    public string Filter { get; private set; }

    public string FolderPath { get; private set; }

    public bool ForceFolderPath { get; private set; }

    public int MaxDisplayHeight { get; private set; }

    public int MaxDisplayWidth { get; private set; }

    private static string GetFolderPath(XmlElement p)
    {
        // An empty folder-path falls back to the user's Documents folder. A relative one is
        // resolved against the application's base directory, so "images" becomes
        // BaseDirectory\images. A rooted path is kept as given.
        string folder = p.GetAttributeValue("folder-path", "");
        if (folder.IsNullOrEmpty())
        {
            folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }
        else if (!Path.IsPathRooted(folder))
        {
            folder = Path.Combine(ApplicationInformation.RtPath.BaseDirectory, folder);
        }

        return folder;
    }
}
