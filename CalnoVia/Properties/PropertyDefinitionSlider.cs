/*
 * Reads a slider's range and step sizes from XML attributes. Without attributes the range runs
 * from 0 to 100, with small ticks of 1 and large ticks of 10.
 */
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public sealed class PropertyDefinitionSlider : PropertyDefinition
{
    public PropertyDefinitionSlider(XmlElement p, PropertyDefinitions propertyDefinitions)
        : base(p, propertyDefinitions)
    {
        LowValue = p.GetAttributeInteger("low-value", 0);
        HighValue = p.GetAttributeInteger("high-value", 100);
        SmallTick = p.GetAttributeInteger("small-tick", 1);
        LargeTick = p.GetAttributeInteger("large-tick", 10);
    }

    public int HighValue { get; private set; }

    public int LowValue { get; private set; }

    public int LargeTick { get; private set; }

    public int SmallTick { get; private set; }
}
