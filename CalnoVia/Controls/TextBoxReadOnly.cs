using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalnoVia.Controls;

/// <summary>
/// Borderless, always read-only text box whose height follows its font instead of auto-sizing.
/// </summary>
public class TextBoxReadOnly : TextBox
{
    public TextBoxReadOnly()
    {
        base.BorderStyle = BorderStyle.None;
        base.ReadOnly = true;
        AutoSize = false;
    }

    public new BorderStyle BorderStyle
    {
        // hides the base property
        get => base.BorderStyle;
        // Setting this does nothing, so the designer or callers cannot bring the border back.
        set { }
    }

    public new bool ReadOnly
    {
        // hides the base property
        get => base.ReadOnly;
        set { }
    }

    protected override void OnFontChanged(EventArgs e)
    {
        // set the height a little higher than the font, so we don't clip.
        Height = Font.Height + 7;

        base.OnFontChanged(e);
    }
}
