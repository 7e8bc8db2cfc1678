using System;
using System.Text;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Represents a color using Cyan, Magenta, Yellow, and Key (Black) tones.
    /// </summary>
    public struct ColorCmyk
    {
        double c;
        double m;
        double y;
        double k;
        /// <summary>
        /// Initializes a new ColorCmyk instance.
        /// </summary>
        /// <param name="cyan">A value ranging from 0 to 1 representing the intensity of cyan.</param>
        /// <param name="magenta">A value ranging from 0 to 1 representing the intensity of magenta.</param>
        /// <param name="yellow">A value ranging from 0 to 1 representing the intensity of yellow.</param>
        /// <param name="black">A value ranging from 0 to 1 representing the intensity of black.</param>
        public ColorCmyk(double cyan, double magenta, double yellow, double black)
        {
            // Each component is clamped to 0..1 on construction, so out-of-range inputs are
            // silently saturated rather than rejected.
            c = cyan.LimitToRange(0, 1);
            m = magenta.LimitToRange(0, 1);
            y = yellow.LimitToRange(0, 1);
            k = black.LimitToRange(0, 1);
        }
        /// <summary>
        /// Gets or sets the Cyan value of this CMYK color.  This value is limited from 0 to 1.
        /// </summary>
        public double C
        {
            readonly get { return c; }
            set { c = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Gets or sets the Magenta value of this CMYK color.  This value is limited from 0 to 1.
        /// </summary>
        public double M
        {
            readonly get { return m; }
            set { m = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Gets or sets the Yellow value of this CMYK color.  This value is limited from 0 to 1.
        /// </summary>
        public double Y
        {
            readonly get { return y; }
            set { y = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Gets or sets the Black value of this CMYK color.  This value is limited from 0 to 1.
        /// </summary>
        public double K
        {
            readonly get { return k; }
            set { k = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Explicitly converts a drawing color to a CMYK color.
        /// </summary>
        /// <param name="color">The drawing color.</param>
        public static explicit operator ColorCmyk(System.Drawing.Color color)
        {
            // K is derived as the smallest of C, M and Y, while C, M and Y themselves keep the
            // full inverted channel values and are not reduced by K.
            ColorCmyk cmyk = new();
            double maxC = 1;
            cmyk.C = (255 - color.R) / 255.0;
            // maxC tracks the minimum component so far, starting at 1 so any real component
            // replaces it.
            if (maxC > cmyk.C) { maxC = cmyk.C; }
            cmyk.M = (255 - color.G) / 255.0;
            if (maxC > cmyk.M) { maxC = cmyk.M; }
            cmyk.Y = (255 - color.B) / 255.0;
            if (maxC > cmyk.Y) { maxC = cmyk.Y; }
            // When K would be 0 it is left at its default of 0, so this branch only skips a
            // redundant assignment.
            if (maxC > 0)
            {
                cmyk.K = maxC;
            }
            return cmyk;
        }
        /// <summary>
        /// Explicitly converts a CMYK color to a drawing color.
        /// </summary>
        /// <param name="cmyk">The CMYK color.</param>
        public static explicit operator System.Drawing.Color(ColorCmyk cmyk)
        {
            // Only C, M and Y feed the result; K is ignored, so pure C, M, Y round-trip exactly,
            // e.g. C=0.2 gives red 204.
            int red = (int)Math.Round(255 * (1.0f - cmyk.C));
            int green = (int)Math.Round(255 * (1.0f - cmyk.M));
            int blue = (int)Math.Round(255 * (1.0f - cmyk.Y));

            // Arguments stay in 0..255 because C, M and Y are clamped to 0..1.
            return System.Drawing.Color.FromArgb(red, green, blue);
        }
        /// <summary>
        /// Returns the string representation of this color.
        /// </summary>
        public override readonly string ToString()
        {
            // Values are appended with the current culture's number format.
            StringBuilder sb = new();
            sb.Append("c=").Append(c).Append(", ");
            sb.Append("m=").Append(m).Append(", ");
            sb.Append("y=").Append(y).Append(", ");
            sb.Append("k=").Append(k);
            return sb.ToString();
        }
    }
}
