/*
 * Defines six color axes, three HSB and three RGB, and an unrecognized-axis message.
 */
namespace CalnoVia.Colors
{
    public enum ColorAxis
    {
        Hue,
        Saturation,
        Brightness,
        Red,
        Green,
        Blue
    }
    public static class ColorConstants
    {
        public const string kUnrecognizedColorAxis = "Unexpected ColorAxis value";
    }
}
