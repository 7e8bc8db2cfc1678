using System;
using System.Drawing;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Provides static luminence methods.
    /// </summary>
    public static class Luminence
    {
        /// <summary>
        /// Gets a contrasting color to the one given, based on the luminence of the original.
        /// </summary>
        /// <param name="color">The original (background) color.</param>
        public static Color GetContrastingColor(Color color)
        {
            // Black or white is chosen by whichever gives the higher WCAG contrast ratio against
            // the given background.
            var blackContrast = LuminosityContrast(Color.Black, color);
            var whiteContrast = LuminosityContrast(Color.White, color);
            // On an exact tie white is chosen.
            if (blackContrast > whiteContrast)
                return Color.Black;
            else
                return Color.White;
        }

        // https://www.w3.org/TR/2008/REC-WCAG20-20081211/#contrast-ratiodef
        private static double LuminosityContrast(Color foreground, Color background)
        {
            // The ratio can range from 1 to 21 (commonly written 1:1 to 21:1).
            double rLum = RelativeLuminance(foreground.R, foreground.G, foreground.B);
            // The ratio is symmetric, so argument order does not matter; the brighter luminance is
            // always the numerator.
            double lLum = RelativeLuminance(background.R, background.G, background.B);

            // The 0.05 offsets keep the ratio finite for black, e.g. white on black gives 1.05 /
            // 0.05 = 21.
            return rLum > lLum ? (rLum + 0.05) / (lLum + 0.05) :
                                 (lLum + 0.05) / (rLum + 0.05);
        }

        // https://www.w3.org/TR/WCAG20/#relativeluminancedef
        private static double RelativeLuminance(byte r, byte g, byte b)
        {
            // For the sRGB colorspace, the relative luminance of a color is defined as L = 0.2126 * R + 0.7152 * G + 0.0722 * B
            // Where R , G and B are defined as:
            double rsrgb = r / 255.0;
            // Each channel is scaled to 0..1 before linearising.
            double rg = g / 255.0;
            double rb = b / 255.0;

            // if R sRGB <= 0.03928 then R = R sRGB /12.92 else R = ((R sRGB +0.055)/1.055) ^ 2.4
            double R = rsrgb <= 0.03928 ? rsrgb / 12.92 : Math.Pow((rsrgb + 0.055) / 1.055, 2.4);

            // if G sRGB <= 0.03928 then G = G sRGB /12.92 else G = ((G sRGB +0.055)/1.055) ^ 2.4
            double G = rg <= 0.03928 ? rg / 12.92 : Math.Pow((rg + 0.055) / 1.055, 2.4);

            // if B sRGB <= 0.03928 then B = B sRGB /12.92 else B = ((B sRGB +0.055)/1.055) ^ 2.4
            double B = rb <= 0.03928 ? rb / 12.92 : Math.Pow((rb + 0.055) / 1.055, 2.4);

            // and sRGB is defined as:
            // sRGB = R8bit / 255

            return 0.2126 * R + 0.7152 * G + 0.0722 * B;
        }
    }
}
