/*
 * Checks typed text against a numeric property's isdecimal and allownegative attributes, each of
 * which is enabled only by the value "1".
 */
using CalnoVia.Xml;
using System.Globalization;

namespace CalnoVia.Properties;

public sealed class PropertyDefinitionNumber : PropertyDefinition
{
    public PropertyDefinitionNumber(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        IsDecimal = p.GetAttributeValue("isdecimal", "0") == "1";
        AllowNegative = p.GetAttributeValue("allownegative", "0") == "1";
    }

    public bool IsDecimal { get; private set; }

    public bool AllowNegative { get; private set; }

    public override bool IsValidValue(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            // The classes that call this function expect empty as valid
            return true;
        }
        if (IsDecimal)
        {
            return ValidDecimal(text);
        }

        // Whole numbers are checked by IsAllDigits, which is given AllowNegative.
        return text.IsAllDigits(AllowNegative);
    }

    private bool ValidDecimal(string text)
    {
        if (AllowNegative)
        {
            // A lone "-" passes so that a negative number can be typed a character at a time.
            // Parsing uses the current culture's separators.
            if (text.Equals("-") || decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _))
            {
                return true;
            }
            return false;
        }

        // Without negatives a decimal must parse and be above zero, so "0" and "0.0" fail while
        // "0.5" passes.
        return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal result) && result > decimal.Zero;
    }
}
