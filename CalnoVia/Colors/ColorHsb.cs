using System;
using System.Text;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Represents a color using Hue, Saturation, and Brightness.
    /// </summary>
    public struct ColorHsb
    {
        double h;
        double s;
        double b;
        /// <summary>
        /// Initializes a new ColorHsb instance.
        /// </summary>
        /// <param name="hue">A value ranging from 0 to 1 representing the color.</param>
        /// <param name="saturation">A value ranging from 0 to 1 representing the amount of gray in the color.</param>
        /// <param name="bightness">A value ranging from 0 to 1 representing the amount of black in the color.</param>
        public ColorHsb(double hue, double saturation, double bightness)
        {
            // Hue is held as a fraction of a full turn, 0..1, not degrees.
            h = hue.LimitToRange(0, 1);
            s = saturation.LimitToRange(0, 1);
            b = bightness.LimitToRange(0, 1);
        }
        /// <summary>
        /// Gets or sets the hue of this ColorHsb instance.  This is value is limited from 0 to 1.
        /// </summary>
        public double H
        {
            readonly get { return h; }
            set { h = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Gets or sets the saturation of this ColorHsb instance.  This is value is limited from 0 to 1.
        /// </summary>
        public double S
        {
            readonly get { return s; }
            set { s = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Gets or sets the brightness of this ColorHsb instnace.  This is value is limited from 0 to 1.
        /// </summary>
        public double B
        {
            readonly get { return b; }
            set { b = value.LimitToRange(0, 1); }
        }
        /// <summary>
        /// Explictly converts a ColorHsb instance to a drawing color.
        /// </summary>
        /// <param name="hsb">The ColorHsb to convert to a System.Drawing.Color.</param>
        public static explicit operator System.Drawing.Color(ColorHsb hsb)
        {
            // max and min are the largest and smallest output channels; e.g. B=1, S=0.5 gives 255
            // and 128.
            int max = (int)Math.Round(hsb.B * 255);
            int min = (int)Math.Round((1.0d - hsb.S) * (hsb.B / 1.0d) * 255);
            // 1530 is 6 times 255, so a sixth of hue moves mid across the full max-min span.
            double d = (max - min) / 255.0d;
            int mid;
            // Each branch covers one sixth of the hue circle and places max, mid and min in that
            // sextant's channel order.
            if (hsb.H >= 0.000 && hsb.H <= (1.0d / 6.0d))
            {
                mid = (int)Math.Round((hsb.H - 0.000) * d * 1530 + min);
                return System.Drawing.Color.FromArgb(max, mid, min);
            }
            else if (hsb.H <= (2.0d / 6.0d))
            {
                mid = (int)Math.Round(-((hsb.H - (1.0d / 6.0d)) * d) * 1530 + max);
                return System.Drawing.Color.FromArgb(mid, max, min);
            }
            else if (hsb.H <= 0.5)
            {
                mid = (int)Math.Round((hsb.H - (2.0d / 6.0d)) * d * 1530 + min);
                return System.Drawing.Color.FromArgb(min, max, mid);
            }
            else if (hsb.H <= (4.0d / 6.0d))
            {
                mid = (int)Math.Round(-((hsb.H - 0.5) * d) * 1530 + max);
                return System.Drawing.Color.FromArgb(min, mid, max);
            }
            else if (hsb.H <= (5.0d / 6.0d))
            {
                mid = (int)Math.Round((hsb.H - (4.0d / 6.0d)) * d * 1530 + min);
                return System.Drawing.Color.FromArgb(mid, min, max);
            }
            else if (hsb.H <= 1)
            {
                mid = (int)Math.Round(-((hsb.H - (5.0d / 6.0d)) * d) * 1530 + max);
                return System.Drawing.Color.FromArgb(max, min, mid);
            }
            // Only reachable for a hue outside 0..1, such as NaN, which the setter lets through.
            return System.Drawing.Color.FromArgb(0, 0, 0);
        }
        /// <summary>
        /// Explictly converts a drawing color to a ColorHsb instance.
        /// </summary>
        /// <param name="color">The color to convert.</param>
        public static explicit operator ColorHsb(System.Drawing.Color color)
        {
            ColorHsb hsb = new();
            int maxColor, minColor;
            // When R equals G, G is taken as max and R as min, which only matters when they tie.
            if (color.R > color.G)
            {
                maxColor = color.R;
                minColor = color.G;
            }
            else
            {
                maxColor = color.G;
                minColor = color.R;
            }
            // B updates only one of max or min; this is sufficient because after the first step
            // max is at least min.
            if (color.B > maxColor)
            {
                maxColor = color.B;
            }
            else if (color.B < minColor)
            {
                minColor = color.B;
            }
            int fade = maxColor - minColor;

            // Brightness is the largest channel over 255.
            hsb.B = maxColor / 255.0d;

            // Black has no saturation; the check avoids dividing by zero.
            if (maxColor == 0)
            {
                hsb.S = 0;
            }
            else
            {
                hsb.S = (double)fade / (double)maxColor;
            }
            double q_slice;
            if (fade == 0)
            {
                // With all channels equal the hue terms reduce to 0, 120 or 240 degrees depending
                // on which branch matches first; for grays R matches, giving hue 0.
                q_slice = 0; // This might be a divide by 0.  Handle it here.
            }
            else
            {
                q_slice = 60.0d / fade;
            }
            if (maxColor == color.R)
            {
                if (color.G < color.B)
                {
                    // Adding 360 keeps hue non-negative when the red-max hue would be negative.
                    hsb.H = ((360.0d + (q_slice * (color.G - color.B))) / 360.0d);
                }
                else
                {
                    hsb.H = ((q_slice * (color.G - color.B)) / 360.0d);
                }
            }
            else if (maxColor == color.G)
            {
                hsb.H = ((120d + (q_slice * (color.B - color.R))) / 360.0d);
            }
            else if (maxColor == color.B)
            {
                hsb.H = ((240.0d + (q_slice * (color.R - color.G))) / 360.0d);
            }
            else
            {
                // Unreachable, since maxColor always equals one of the channels.
                hsb.H = 0;
            }
            return hsb;
        }
        /// <summary>
        /// Returns the string representation of this color.
        /// </summary>
        public override readonly string ToString()
        {
            StringBuilder sb = new();
            sb.Append("h=").Append(h).Append(", ");
            sb.Append("s=").Append(s).Append(", ");
            sb.Append("b=").Append(b);
            return sb.ToString();
        }
    }
}
