/*
 * List entry for FlatCake lists that shows Text, also through ToString, with an optional Image and
 * a Tag for a caller value such as an enum key.
 */
using System.Drawing;
using FlatCake.Interfaces;

namespace CalnoVia.PropertyControls
{
    public sealed class ListDataItem : IImage
    {
        public Image? Image { get; set; } 
        public string Text { get; }
        public object? Tag { get; set; } = null;

        public ListDataItem(string text)
        {
            Text = text;
        }

        public override string ToString() => Text;
    }
}
