namespace CalnoVia.Properties;

/// <summary>
/// Turns a file path of a file set into the name shown and stored for it.
/// </summary>
public interface IPropertyFilenameHandler
{
    string Transform(string filepath);
}
