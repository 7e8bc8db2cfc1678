/*
 * Configures a text property from XML: its line count, an optional validator handler loaded by
 * name, and a placeholder key. It reloads its defaults when its file values are localized and
 * writes its localizable form as a "p" element.
 */
using CalnoVia.Html;
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public class PropertyDefinitionText : PropertyDefinition
{
    public PropertyDefinitionText(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        Lines = p.GetAttributeInteger("lines", 1);
        // Line counts below 1 are raised to 1, so lines="0" gives a single line.
        if (Lines < 1)
            Lines = 1;
        if (Class.EqualsIgnoreCase("password"))
            Lines = 1; // a password can only have one line

        string name = GetHandlerName(p, "validator");
        if (!string.IsNullOrEmpty(name))
            _validator = HandlerLoader<IPropertyValidator>.GetHandler(name);
        PlaceholderKey = p.GetAttribute("placeholderkey", string.Empty);
    }

    public int Lines { get; protected set; }
    public string PlaceholderKey { get; set; }

    public override void LocalizeFileValues(XmlElement p)
    {
        base.LocalizeFileValues(p);
        // Defaults are reloaded only when the element has "dv" children.
        if (p.GetNodeList("dv").Count > 0)
        {
            LoadDefaults(p);
        }
    }

    public override void AppendLocalizedXml(HtmlBuilder html)
    {
        if (Localizable)
        {
            // When NameFromSubKey is set, the v attribute is built from an empty string instead of
            // the name.
            html.Append("  <p k=\"{0}\" {1}", Key, HtmlUtility.GetAttribute("v", NameFromSubKey ? "" : Name));
            // Defaults are written as nested content only for classes other than "string" that
            // have at least one default. Otherwise the element is self-closed.
            if (!Class.Equals("string") && (defaults.Count > 0))
            {
                html.Append('>').AppendLine("");
                defaults.AppendLocalizeXml(html);
                html.Append("  </p>").AppendLine("");
            }
            else
            {
                html.AppendLine(" />");
            }
        }
    }

    public override bool IsValidValue(string text)
        => _validator is null || _validator.IsValid(text);

    private readonly IPropertyValidator? _validator;
}
