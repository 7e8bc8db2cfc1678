namespace CalnoVia.Properties;

/// <summary>
/// A values document kept outside the properties file, loaded for editing and saved afterwards.
/// </summary>
public interface IExternalDocument
{
    XmlElement Load();

    void Save(XmlElement element);
}
