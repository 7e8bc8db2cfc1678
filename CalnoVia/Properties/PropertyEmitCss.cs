/*
 * Turns a property definition into CSS declaration text appended to a StringBuilder. Emit finds an
 * emitter in a static dictionary keyed by the property's Class string and built once when the type
 * initializes. It then defaults the CSS name to the key's subkey and lets the emitter read the
 * value from context.File for context.ParentElement. The emitters pass the value to shared
 * parameter writers, which skip empty and "inherit" values and put an optional " !important"
 * before the closing semicolon.
 */
using System.Reflection;
using System.Text;

using CalnoVia.Colors;
using CssColor = CalnoVia.Colors.CssColor;
using CalnoVia.Utility;

namespace CalnoVia.Properties;

public class PropertyEmitCss
{
    public static StringBuilder Emit(StringBuilder sb, PropertiesContext context, PropertyDefinition property,
        string name = "", bool important = false)
    {
        // This check runs first, so even a property with an empty Class fails when no file is
        // loaded.
        if (context.File == null)
        {
            throw new InitializationException("File");
        }

        var css = property.Class;
        // An empty or null Class means the property has no CSS form, and the builder is returned
        // untouched.
        if (string.IsNullOrEmpty(css))
        {
            return sb;
        }

        Emitter? e;
        // The lookup is case-sensitive. An unknown class is logged and skipped rather than thrown,
        // so one bad definition does not stop the rest of the output.
        if (!_renderDictionary.TryGetValue(css, out e))
        {
            log.Error("No emitter for property '{0}' class '{1}'", property.Key, css);
            return sb;
        }

        // Callers may pass an explicit CSS name; otherwise the subkey part of the property key is
        // used.
        if (string.IsNullOrEmpty(name))
        {
            name = property.SplitKeyIntoGroupAndSubkey().Subkey;
        }

        // The emitter's return value is ignored, because each emitter appends to and returns the
        // same builder.
        e(sb, context, property, name, important);

        return sb;
    }

    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

    private delegate StringBuilder Emitter(StringBuilder sb, PropertiesContext context, PropertyDefinition property,
        string subkey, bool important);

    private static readonly Dictionary<string, Emitter> _renderDictionary = InitializeEmiterDictionary();

    private static Dictionary<string, Emitter> InitializeEmiterDictionary()
    {
        var d = new Dictionary<string, Emitter>(8);

        // Keys here are the values PropertyDefinition.Class is matched against. "none" maps to a
        // no-op, so such properties are recognised but write nothing.
        d["color"] = EmitColor;
        d["enum"] = EmitEnum;
        d["none"] = EmitNothing;
        d["pixel-width"] = EmitPixelWidth;
        d["text"] = EmitText;

        return d;
    }

    private static StringBuilder EmitNothing(StringBuilder sb, PropertiesContext context,
        PropertyDefinition property, string subkey, bool important)
    {
        return sb;
    }


    private static StringBuilder EmitText(StringBuilder sb, PropertiesContext context, PropertyDefinition property,
        string subkey, bool important)
    {
        var parameterValue = context.File.GetValueString(context.ParentElement, property.Key);

        EmitParameter(sb, subkey, parameterValue, important);

        return sb;
    }

    private static StringBuilder EmitColor(StringBuilder sb, PropertiesContext context, PropertyDefinition property,
        string subkey, bool important)
    {
        // The value is read as a literal and passed through CssColor.ColorValue before output.
        var parameterValue = context.File.GetValueString(context.ParentElement, property.Key, asLiteral: true);

        // Perform the color transformation
        parameterValue = CssColor.ColorValue(parameterValue);

        // Now, do the parameter output
        EmitParameter(sb, subkey, parameterValue, important);

        return sb;
    }

    private static StringBuilder EmitPixelWidth(StringBuilder sb, PropertiesContext context,
        PropertyDefinition property, string subkey, bool important)
    {
        var parameterValue = context.File.GetValueString(context.ParentElement, property.Key);

        // Only a non-zero value gets a unit: "12" becomes "name:12px;", while "0" is written as
        // "name:0;" and an empty value writes nothing.
        if (parameterValue.Length > 0 && parameterValue != "0")
        {
            EmitPixelParameter(sb, subkey, parameterValue, important);
        }
        else
        {
            EmitParameter(sb, subkey, parameterValue, important);
        }

        return sb;
    }


    private static StringBuilder EmitEnum(StringBuilder sb, PropertiesContext context, PropertyDefinition property,
        string subkey, bool important)
    {
        var parameterValue = context.File.GetValueString(context.ParentElement, property.Key);

        EmitParameter(sb, subkey, parameterValue, important);

        return sb;
    }


    public static StringBuilder EmitParameter(StringBuilder sb, string parameterName,
        string parameterValue,
        bool important)
    {
        if (IncludeParameterValue(parameterValue))
        {
            sb.Append(parameterName).Append(':').Append(parameterValue);

            EmitImportant(sb, important);

            sb.Append(';');
        }

        return sb;
    }

    private static StringBuilder EmitPixelParameter(StringBuilder sb, string parameterName,
        string parameterValue,
        bool important)
    {
        if (IncludeParameterValue(parameterValue))
        {
            sb.Append(parameterName).Append(':').Append(parameterValue);

            sb.Append("px");

            EmitImportant(sb, important);

            sb.Append(';');
        }

        return sb;
    }

    public static StringBuilder EmitParameter(StringBuilder sb, string parameterName,
        string parameterValue, string unit,
        bool important)
    {
        if (IncludeParameterValue(parameterValue))
        {
            sb.Append(parameterName).Append(':').Append(parameterValue).Append(unit);

            EmitImportant(sb, important);

            sb.Append(';');
        }

        return sb;
    }

    /// <summary>
    /// The flag goes between the value and the semicolon, giving for example "color:red
    /// !important;".
    /// </summary>
    private static StringBuilder EmitImportant(StringBuilder sb, bool important)
    {
        if (important)
        {
            return sb.Append(" !important");
        }

        return sb;
    }

    private static bool IncludeParameterValue(string value)
    {
        // Empty values and the exact string "inherit" are dropped. The comparison is ordinal, so
        // "Inherit" would still be written.
        return value != "inherit" &&
               value != string.Empty;
    }
}
