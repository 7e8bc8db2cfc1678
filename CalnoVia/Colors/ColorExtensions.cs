using System;
using System.Drawing;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Provides a set of extensions to use with Color values.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// Returns a color which is the same hue and saturation from the given color but with a new brightness.
        /// </summary>
        /// <param name="color">The Color whose hue and saturation will be used.</param>
        /// <param name="brightness">The new brightess value.</param>
        public static Color SetBrightness(Color color, double brightness)
        {
            // Every helper here goes through HSB and back, so results carry the rounding of both
            // conversions.
            ColorHsb hsb = (ColorHsb)color;
            hsb.B = brightness;
            return (Color)hsb;
        }
        /// <summary>
        /// Returns a color modified by a given factor.
        /// </summary>
        /// <param name="color">The Color to modify.</param>
        /// <param name="brightness">The factor to apply.</param>
        public static Color ModifyBrightness(Color color, double brightness)
        {
            // The product is clamped to 0..1 by the B setter, so factors above 1 stop at full
            // brightness, e.g. B 0.8 times 1.5 gives 1.
            ColorHsb hsb = (ColorHsb)color;
            hsb.B = hsb.B * brightness;
            return (Color)hsb;
        }
        /// <summary>
        /// Returns a color which is the same hue and brightness from the given color but with a new saturation.
        /// </summary>
        /// <param name="color">The Color whose hue and brightness will be used.</param>
        /// <param name="saturation">The new saturation value.</param>
        public static Color SetSaturation(Color color, double saturation)
        {
            ColorHsb hsb = (ColorHsb)color;
            hsb.S = saturation;
            return (Color)hsb;
        }
        /// <summary>
        /// Returns a color modified by a given factor.
        /// </summary>
        /// <param name="color">The Color to modify.</param>
        /// <param name="saturation">The factor to apply.</param>
        public static Color ModifySaturation(Color color, double saturation)
        {
            // As with brightness, the scaled saturation is clamped to 0..1.
            ColorHsb hsb = (ColorHsb)color;
            hsb.S = hsb.S * saturation;
            return (Color)hsb;
        }
        /// <summary>
        /// Returns a color which is the same brightness and saturation from the given color but with a new hue.
        /// </summary>
        /// <param name="color">The Color whose brightness and saturation will be used.</param>
        /// <param name="hue">The new hue value.</param>
        public static Color SetHue(Color color, double hue)
        {
            ColorHsb hsb = (ColorHsb)color;
            hsb.H = hue;
            return (Color)hsb;
        }
        /// <summary>
        /// Returns a color modified by a given factor.
        /// </summary>
        /// <param name="color">The Color to modify.</param>
        /// <param name="hue">The factor to apply.</param>
        public static Color ModifyHue(Color color, double hue)
        {
            // Hue is scaled, not shifted, and clamped to 0..1, so a factor greater than 1 can pin
            // red-to-magenta hues at 1 instead of wrapping.
            ColorHsb hsb = (ColorHsb)color;
            hsb.H = hsb.H * hue;
            return (Color)hsb;
        }

        #region Deprecated
        /// <summary>
        /// Converts the given drawing color to a cyan, magenta, yellow, black color.
        /// This method is obsolete, please use (ColorCmyk) casting instead.
        /// </summary>
        /// <param name="color">A drawing colors.</param>
        [Obsolete("RGB_to_CMYK is deprecated, use (ColorCmyk) cast instead.", true)]
        public static ColorCmyk RGB_to_CMYK(Color color)
        {
            // Same algorithm as the explicit ColorCmyk operator; kept only behind an error-level
            // Obsolete attribute.
            ColorCmyk cmyk = new();
            double maxC = 1;
            cmyk.C = (255 - color.R) / 255.0;
            if (maxC > cmyk.C) { maxC = cmyk.C; }
            cmyk.M = (255 - color.G) / 255.0;
            if (maxC > cmyk.M) { maxC = cmyk.M; }
            cmyk.Y = (255 - color.B) / 255.0;
            if (maxC > cmyk.Y) { maxC = cmyk.Y; }
            if (maxC > 0)
            {
                cmyk.K = maxC;
            }
            return cmyk;
        }
        /// <summary>
        /// Converts the given cyan, magenta, yellow, black color to drawing color.
        /// This method is obsolete, please use (Color) casting instead.
        /// </summary>
        /// <param name="cmyk">A CMYK color.</param>
        [Obsolete("CmykToRgb is deprecated, use (Color) cast instead.", true)]
        public static Color CmykToRgb(ColorCmyk cmyk)
        {
            // Same algorithm as the explicit Color operator on ColorCmyk; K is ignored here too.
            int red = (int)Math.Round(255 * (1.0f - cmyk.C));
            int green = (int)Math.Round(255 * (1.0f - cmyk.M));
            int blue = (int)Math.Round(255 * (1.0f - cmyk.Y));

            return Color.FromArgb(red, green, blue);
        }
        #endregion
        /// <summary>
        /// Returns the nearest Web Safe color to the given color.  Web safe colors use only 6 shades each of red, green, and blue.
        /// </summary>
        /// <param name="color">The original color.</param>
        public static Color GetNearestWebSafeColor(Color color)
        {
            // Each channel snaps to the nearest of six steps 0, 51, 102, 153, 204, 255; e.g. R=130
            // gives 2.55, rounds to 3, yields 153.
            int red = (int)(Math.Round((color.R / 255.0) * 5) / 5.0 * 255);
            int green = (int)(Math.Round((color.G / 255.0) * 5) / 5.0 * 255);
            int blue = (int)(Math.Round((color.B / 255.0) * 5) / 5.0 *255);
            return Color.FromArgb(red, green, blue);
        }
        /// <summary>
        /// Gets the hex value for the given colors.
        /// </summary>
        /// <param name="color">A .net color value.</param>
        public static string ToHex(this Color color)
        {
            // Masking drops the alpha byte, and X6 pads to six digits, e.g. ARGB FF00000A becomes
            // 00000A.
            return (color.ToArgb() & 0xFFFFFF).ToString("X6");
        }
        /// <summary>
        /// Limits this value to the given range.  If value is less than then range
        /// then the function returns the range minimum.  Likewise if the value is
        /// greater than the range then the range max is returned.
        /// </summary>
        /// <param name="value">The value to limit.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        public static int LimitToRange(this int value, int min, int max)
        {
            // Comparison with <= and >= means min is returned when min exceeds max, before max is
            // checked.
            if (value <= min) return min;
            if (value >= max) return max;
            return value;
        }
        /// <summary>
        /// Limits this value to the given range.  If value is less than then range
        /// then the function returns the range minimum.  Likewise if the value is
        /// greater than the range then the range max is returned.
        /// </summary>
        /// <param name="value">The value to limit.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        public static double LimitToRange(this double value, double min, double max)
        {
            // NaN fails both comparisons and is returned unchanged.
            if (value <= min) return min;
            if (value >= max) return max;
            return value;
        }
    }
}
