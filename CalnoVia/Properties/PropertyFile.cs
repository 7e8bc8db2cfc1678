using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// The values document: a root &lt;p version="..."&gt; holding &lt;p k="group.subkey" v="value"/&gt;
/// elements (a value that can't be an attribute is the element text). A tree value is a p element
/// whose p children are its items, each holding the values of its own group. A key with no value
/// element reads as the default value of its definition.
/// </summary>
public sealed class PropertyFile
{
    public const string kValueElement = "p";
    public const string kKeyAttribute = "k";
    public const string kValueAttribute = "v";
    public const string kVersionAttribute = "version";

    /// <summary>
    /// Most "@key" references followed when reading a value as a literal, so a loop ends.
    /// </summary>
    private const int kMaximumReferences = 10;

    private readonly PropertyDefinitions _definitions;
    private XmlDocument _document;

    public PropertyFile(PropertyDefinitions definitions)
    {
        _definitions = definitions;
        _document = new XmlDocument();
        _document.AppendChild(_document.CreateElement(kValueElement));
    }

    public PropertyFile(PropertyDefinitions definitions, XmlDocument document)
    {
        _definitions = definitions;
        _document = document;
    }

    public XmlElement? DocumentElement => _document.DocumentElement;

    /// <summary>
    /// Set when a value is written; cleared by Load and Save.
    /// </summary>
    public bool Changed { get; set; }

    public static PropertyFile Load(string path, PropertyDefinitions definitions)
    {
        PropertyFile file = new(definitions);
        file.Load(path);
        return file;
    }

    public void Load(string path)
    {
        XmlDocument document = new();
        document.Load(path);
        _document = document;
        Changed = false;
    }

    public void Save(string path)
    {
        _document.WriteToUtf8File(path);
        Changed = false;
    }

    public string GetVersionString() => DocumentElement?.GetAttributeValue(kVersionAttribute, "") ?? "";

    public string GetValueString(string key, bool asLiteral = false)
        => GetValueString(DocumentElement!, key, asLiteral);

    public string GetValueString(XmlElement parent, string group, string subkey, bool asLiteral)
        => GetValueString(parent, PropertyKey.Combine(group, subkey), asLiteral);

    /// <summary>
    /// The value of the key under the parent element, or the definition's default value when the
    /// parent has none. As a literal, a value "@other.key" is replaced by the value of other.key.
    /// </summary>
    public string GetValueString(XmlElement parent, string key, bool asLiteral = false)
    {
        string value = GetStoredOrDefaultValue(parent, key);
        for (int i = 0; asLiteral && i < kMaximumReferences && value.Length > 1 && value[0] == '@'; i++)
        {
            value = GetStoredOrDefaultValue(DocumentElement!, value.Substring(1));
        }
        return value;
    }

    /// <summary>
    /// The value as a whole number; a missing or unreadable value gives 0, or throws when required.
    /// </summary>
    public int GetValueInt(XmlElement parent, string key, bool required = true)
    {
        string value = GetValueString(parent, key);
        if (int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int result))
        {
            return result;
        }
        if (required)
        {
            throw new PropertiesXmlException($"Property {key} has no whole number value ('{value}')");
        }
        return 0;
    }

    public bool GetValueBoolean(string key, bool required = true)
        => GetValueBoolean(DocumentElement!, key, required);

    /// <summary>
    /// True for the value "1" (as a boolean control stores it); a missing value gives false, or
    /// throws when required.
    /// </summary>
    public bool GetValueBoolean(XmlElement parent, string key, bool required = true)
    {
        string value = GetValueString(parent, key);
        if (value.Length == 0 && required)
        {
            throw new PropertiesXmlException($"Property {key} has no value");
        }
        return value == "1";
    }

    /// <summary>
    /// The value element of the key among the parent's children, or null.
    /// </summary>
    public XmlElement? GetValueElement(XmlElement parent, string key)
    {
        foreach (XmlNode node in parent.ChildNodes)
        {
            if (node is XmlElement element && element.Name == kValueElement && element.GetAttribute(kKeyAttribute) == key)
            {
                return element;
            }
        }
        return null;
    }

    public XmlElement SetPropertyValue(XmlElement parent, PropertyValue value)
        => SetPropertyValue(parent, value.Key, value.Value);

    /// <summary>
    /// Writes the value of the key under the parent, adding its element when there is none; marks
    /// the file changed when anything differs.
    /// </summary>
    public XmlElement SetPropertyValue(XmlElement parent, string key, string value)
    {
        XmlElement? element = GetValueElement(parent, key);
        if (element is null)
        {
            element = parent.OwnerDocument!.CreateElement(kValueElement);
            element.SetAttribute(kKeyAttribute, key);
            element.SetAttributeOrInnerText(kValueAttribute, value);
            parent.AppendChild(element);
            Changed = true;
        }
        else if (GetStoredValue(element) != value)
        {
            element.SetAttributeOrInnerText(kValueAttribute, value);
            Changed = true;
        }
        return element;
    }

    private string GetStoredOrDefaultValue(XmlElement parent, string key)
    {
        XmlElement? element = GetValueElement(parent, key);
        if (element is not null)
        {
            return GetStoredValue(element);
        }
        return _definitions[key]?.DefaultValue() ?? string.Empty;
    }

    /// <summary>
    /// The v attribute, or the element's own text when the value could not be an attribute.
    /// </summary>
    private static string GetStoredValue(XmlElement element)
    {
        if (element.HasAttribute(kValueAttribute))
        {
            return element.GetAttribute(kValueAttribute);
        }
        StringBuilder sb = new();
        foreach (XmlNode node in element.ChildNodes)
        {
            if (node is XmlText or XmlCDataSection or XmlSignificantWhitespace)
            {
                sb.Append(node.Value);
            }
        }
        return sb.ToString();
    }
}
