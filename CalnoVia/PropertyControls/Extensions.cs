/*
 * Sizes a single-line TextBox to its font: font height scaled by line spacing over em height, in
 * integer pixels, plus two for a FixedSingle border, never below MinimumSize.
 */
using System;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public static class Extensions
    {
        [Obsolete("FlatTextBox manages its own height, and we should use that in place of TextBox.")]
        public static void SetHeight(this TextBox textBox)
        {
            var fontFamily = textBox.Font.FontFamily;
            var lineSpacing = fontFamily.GetLineSpacing(textBox.Font.Style);
            var emHeight = fontFamily.GetEmHeight(textBox.Font.Style);
            var height = (textBox.Font.Height * lineSpacing / emHeight) + ((textBox.BorderStyle == BorderStyle.FixedSingle) ? 2 : 0);

            if (height < textBox.MinimumSize.Height) height = textBox.MinimumSize.Height;
            // Grows whenever too short, but shrinks only when more than five pixels too tall,
            // avoiding refreshes for small differences.
            if (textBox.Height < height || Math.Abs(textBox.Height - height) > 5)
            {
                textBox.Height = height;
                textBox.Refresh();
            }
        }
    }
}
