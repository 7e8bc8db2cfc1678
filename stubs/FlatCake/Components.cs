// Stand-in for the FlatCake themed-controls library (not served by any package registry):
// the glyph icon list, tool tip and tool strip renderer its callers use.
using System.Drawing;
using System.Windows.Forms;
using FlatCake.Drawing;

namespace FlatCake.Components
{
    /// <summary>
    /// An ImageList whose images are icon-font glyphs drawn from their hex code points. The glyph
    /// is drawn glyphWidth x glyphHeight inside each width x height image, placed by
    /// HorizontalAlignment.
    /// </summary>
    public class FlatFontIconList
    {
        private readonly int _glyphWidth;
        private readonly int _glyphHeight;

        public FlatFontIconList(int width, int height) : this(width, height, width, height)
        {
        }

        public FlatFontIconList(int width, int height, int glyphWidth, int glyphHeight)
        {
            _glyphWidth = glyphWidth;
            _glyphHeight = glyphHeight;
            ImageList = new ImageList
            {
                ColorDepth = ColorDepth.Depth32Bit,
                ImageSize = new Size(width, height),
            };
        }

        public Color BackColor { get; set; } = Color.Transparent;
        public Color ForeColor { get; set; } = Color.FromArgb(51, 51, 51);
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
        public ImageList ImageList { get; }

        /// <summary>Adds the glyph under key, replacing an image of the same key.</summary>
        public void Add(string glyphHex, string key)
        {
            Size size = ImageList.ImageSize;
            Bitmap bitmap = new(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(BackColor);
                int x = HorizontalAlignment switch
                {
                    HorizontalAlignment.Left => 0,
                    HorizontalAlignment.Right => size.Width - _glyphWidth,
                    _ => (size.Width - _glyphWidth) / 2,
                };
                Rectangle bounds = new(x, (size.Height - _glyphHeight) / 2, _glyphWidth, _glyphHeight);
                Glyphs.Draw(g, Glyphs.FromHex(glyphHex), bounds, ForeColor, Math.Min(_glyphWidth, _glyphHeight));
            }
            if (ImageList.Images.ContainsKey(key))
                ImageList.Images.RemoveByKey(key);
            ImageList.Images.Add(key, bitmap);
        }
    }

    /// <summary>A ToolTip in the themed colours.</summary>
    public class FlatToolTip : ToolTip
    {
        public FlatToolTip()
        {
        }

        public FlatToolTip(System.ComponentModel.IContainer container) : base(container)
        {
        }
    }
}

namespace FlatCake.Menu
{
    /// <summary>Flat renderer of menus and tool strips: plain background, no gradients.</summary>
    public class FlatToolStripRenderer : ToolStripProfessionalRenderer
    {
        public FlatToolStripRenderer() : base(new FlatColorTable())
        {
            RoundedEdges = false;
        }

        private sealed class FlatColorTable : ProfessionalColorTable
        {
            private static Color Back => Colors.FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);
            private static Color Hot => FlatOptions.Options.Mode == FlatMode.Dark
                ? Color.FromArgb(62, 62, 62) : Color.FromArgb(221, 232, 246);

            public override Color ToolStripGradientBegin => Back;
            public override Color ToolStripGradientMiddle => Back;
            public override Color ToolStripGradientEnd => Back;
            public override Color MenuStripGradientBegin => Back;
            public override Color MenuStripGradientEnd => Back;
            public override Color ToolStripBorder => Back;
            public override Color MenuItemSelected => Hot;
            public override Color MenuItemSelectedGradientBegin => Hot;
            public override Color MenuItemSelectedGradientEnd => Hot;
            public override Color ButtonSelectedGradientBegin => Hot;
            public override Color ButtonSelectedGradientMiddle => Hot;
            public override Color ButtonSelectedGradientEnd => Hot;
            public override Color ImageMarginGradientBegin => Back;
            public override Color ImageMarginGradientMiddle => Back;
            public override Color ImageMarginGradientEnd => Back;
        }
    }
}
