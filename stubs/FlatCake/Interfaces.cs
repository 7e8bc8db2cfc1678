// Stand-in for the FlatCake themed-controls library (not served by any package registry):
// the item interfaces, border styles and symbols its callers use.
using System.Drawing;

namespace FlatCake.Interfaces
{
    /// <summary>A drop-down item with a caption and an optional image.</summary>
    public interface IImage
    {
        Image? Image { get; }
        string Text { get; }
    }
}

namespace FlatCake.Binding
{
    /// <summary>A list item whose check mark is bound to Enabled.</summary>
    public interface IBoundListItem
    {
        string Key { get; set; }
        string Text { get; set; }
        string ToolTip { get; set; }
        bool Enabled { get; set; }
    }
}

namespace FlatCake.Drawing
{
    public enum FlatLabelBorderStyle
    {
        None,
        FixedSingle,
    }

    public enum FlatIconShape
    {
        None,
        Circle,
    }

    public enum FlatIconSymbol
    {
        None,
        Info,
        Error,
        Question,
        Exclamation,
    }
}
