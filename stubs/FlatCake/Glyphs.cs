// Stand-in for the FlatCake themed-controls library (not served by any package registry):
// draws the icon-font glyphs (hex code points such as "E8E5") its buttons and icon lists show.
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;

namespace FlatCake.Drawing
{
    internal static class Glyphs
    {
        private const string kIconFontName = "Segoe MDL2 Assets";
        private static bool? _iconFontInstalled;

        private static bool IconFontInstalled
        {
            get
            {
                _iconFontInstalled ??= new InstalledFontCollection().Families
                    .Any(f => f.Name.Equals(kIconFontName, StringComparison.OrdinalIgnoreCase));
                return _iconFontInstalled.Value;
            }
        }

        /// <summary>The glyph for a hex code point; empty when the text is no hex number.</summary>
        public static string FromHex(string? hex)
        {
            if (string.IsNullOrEmpty(hex)
                || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                return string.Empty;
            return char.ConvertFromUtf32(code);
        }

        /// <summary>
        /// Draws the glyph centred in bounds. Where the icon font is missing (other systems) a
        /// dot stands in, so the icon keeps its place.
        /// </summary>
        public static void Draw(Graphics g, string glyph, Rectangle bounds, Color color, int size,
            StringAlignment alignment = StringAlignment.Center)
        {
            if (glyph.Length == 0 || bounds.Width <= 0 || bounds.Height <= 0)
                return;
            if (IconFontInstalled)
            {
                using Font font = new(kIconFontName, size, GraphicsUnit.Pixel);
                using SolidBrush brush = new(color);
                using StringFormat format = new() { Alignment = alignment, LineAlignment = StringAlignment.Center };
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.DrawString(glyph, font, brush, bounds, format);
                return;
            }
            int side = Math.Max(2, Math.Min(size, Math.Min(bounds.Width, bounds.Height)) / 2);
            int x = alignment switch
            {
                StringAlignment.Near => bounds.X,
                StringAlignment.Far => bounds.Right - side,
                _ => bounds.X + (bounds.Width - side) / 2,
            };
            Rectangle mark = new(x, bounds.Y + (bounds.Height - side) / 2, side, side);
            using SolidBrush dot = new(color);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.FillEllipse(dot, mark);
        }
    }
}
