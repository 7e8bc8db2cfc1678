namespace CalnoVia.Properties;

/// <summary>
///     Provides the default filename transformation for property definitions.
/// </summary>
public sealed class PropertyFilenameHandlerDefault : IPropertyFilenameHandler
{
    /// <inheritdoc />
    public string Transform(string filepath)
    {
        // The setting file name is the path's file name without directory or extension, e.g.
        // "a/b/site.xml" gives "site".
        return Path.GetFileNameWithoutExtension(filepath);
    }
}
