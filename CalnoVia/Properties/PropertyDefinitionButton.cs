using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Button that runs a handler (IPropertyButtonHandler named by the button-handler attribute, made
/// with the context and this definition). Attributes: icon, icon-only, async.
/// </summary>
public sealed class PropertyDefinitionButton : PropertyDefinition
{
    public PropertyDefinitionButton(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        IconText = p.GetAttributeValue("icon", string.Empty);
        IconOnly = p.GetAttributeBoolean("icon-only", false);
        IsAsync = p.GetAttributeBoolean("async", false);
        string handlerName = GetHandlerName(p, "button-handler");
        ButtonHandlerName = handlerName.Length > 0 ? handlerName : typeof(PropertyButtonHandlerDefault).FullName!;
    }

    public string IconText { get; }

    public bool IconOnly { get; }

    public bool IsAsync { get; }

    public string ButtonHandlerName { get; }
}
