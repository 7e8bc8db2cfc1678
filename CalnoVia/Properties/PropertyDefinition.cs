using CalnoVia.Html;
using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Base of the property definitions read from a definitions element:
/// &lt;p k="group.subkey" name="Shown name" type="text" class="..."&gt; with optional &lt;dv&gt;
/// default values and &lt;enabled k op v&gt; conditions. Every attribute of the element can also
/// be read through Attributes.
/// </summary>
public abstract class PropertyDefinition
{
    public const string kClassAttribute = "class";
    public const string kSourceAttribute = "source";
    public const string kLocalizableAttribute = "localizable";
    public const string kEnabledElement = "enabled";

    protected PropertyDefinition(XmlElement p, PropertyDefinitions defs)
    {
        PropertyKeyNameType keyNameType = new(p);
        Key = keyNameType.Key;
        Type = keyNameType.Type;
        if (string.IsNullOrEmpty(Key))
        {
            throw new PropertiesXmlException("Property definition without a key: " + p.OuterXml);
        }

        Name = keyNameType.Name;
        if (string.IsNullOrEmpty(Name))
        {
            // No name given: the subkey stands in for it.
            NameFromSubKey = true;
            Name = SplitKeyIntoGroupAndSubkey().Subkey;
        }

        Class = p.GetAttributeValue(kClassAttribute, "");
        string source = p.GetAttributeValue(kSourceAttribute, "");
        Source = source.Length > 0 ? source : null;
        Localizable = p.GetAttributeBoolean(kLocalizableAttribute, true);

        Attributes = new NamedParts();
        foreach (XmlAttribute attribute in p.Attributes)
        {
            Attributes[attribute.Name] = attribute.Value;
        }

        LoadDefaults(p);
        _enabledDependencies = PropertyDependency.LoadDependencies(p, kEnabledElement, Key);
    }

    public string Key { get; }

    public string Name { get; protected set; }

    public string Type { get; }

    public string Class { get; }

    /// <summary>
    /// Name of a data list in the PropertiesContext that supplies the choices, or null.
    /// </summary>
    public string? Source { get; }

    /// <summary>
    /// All attributes of the definition element; a missing one reads as "".
    /// </summary>
    public NamedParts Attributes { get; }

    public virtual bool Visible { get; protected set; } = true;

    protected bool Localizable { get; }

    protected bool NameFromSubKey { get; }

    protected readonly PropertyDefaultValues defaults = new();

    private readonly List<PropertyDependency> _enabledDependencies;

    public string DefaultValue() => defaults.Value;

    protected void LoadDefaults(XmlElement p) => defaults.Load(p);

    /// <summary>
    /// The name of a handler type given in an attribute, or "" when there is none.
    /// </summary>
    protected string GetHandlerName(XmlElement p, string attributeName) => p.GetAttributeValue(attributeName, "").Trim();

    /// <summary>
    /// True when every enabled condition holds for the values of the context.
    /// </summary>
    public bool EvaluateEnabledDependency(PropertiesContext context)
        => PropertyDependency.EvaluateDependencies(context, _enabledDependencies);

    public PropertyKey SplitKeyIntoGroupAndSubkey() => new(Key);

    public virtual bool IsPath() => false;

    public virtual bool IsWritableValue(string propertyValue) => true;

    public virtual bool IsValidValue(string text) => true;

    public virtual bool IsContainer() => false;

    public virtual bool IsDeletable() => true;

    public virtual void Show(StringBuilder sb, bool showMembers = false)
    {
        sb.Append(ToString()).AppendLine();
    }

    /// <summary>
    /// Takes the shown name from a localization entry &lt;p k="key" v="name"/&gt;.
    /// </summary>
    public virtual void LocalizeUserInterface(XmlElement p)
    {
        string name = p.GetAttributeValue("v", "");
        if (name.Length > 0)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Takes localized values from a localization entry; the base definition has none.
    /// </summary>
    public virtual void LocalizeFileValues(XmlElement p)
    {
    }

    /// <summary>
    /// Writes the entry of a localization file for this definition.
    /// </summary>
    public virtual void AppendLocalizedXml(HtmlBuilder html)
    {
        if (Localizable)
        {
            html.Append("  <p k=\"{0}\" {1} />", Key, HtmlUtility.GetAttribute("v", NameFromSubKey ? "" : Name)).AppendLine("");
        }
    }

    public override string ToString() => $"{Type} {Key} \"{Name}\"";
}
