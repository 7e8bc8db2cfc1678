/*
 * A dialog for editing a ContactInformation's first name, last name, email address and
 * FranksConstant value, with its own vertical layout and a clipboard paste helper. InitializeForm
 * has to run before the dialog is shown, because it supplies the localized texts and the object
 * that OK writes back to. OK trims the four box values, stores them on that object and calls Save.
 * Cancel only closes. The OK button is enabled only while all four boxes contain text, and this is
 * rechecked on every text change. Theme colors follow FlatOptions.Options, which is subscribed to
 * in the constructor and unsubscribed from in Dispose.
 */
using System.ComponentModel;
using FlatCake;
using FlatCake.Colors;
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public class FormLicense : Form
{
    /// <summary>
    /// Set by InitializeForm; while it is still null, SaveValues writes nothing.
    /// </summary>
    private ContactInformation? _instanceKey;

    private IContainer? components = null;
    private FlatButton ButtonPaste;
    private FlatButton ButtonCancel;
    private FlatButton ButtonOk;
    private FlatLabel labelFirstName;
    private FlatTextBox textBoxFirstName;
    private FlatLabel labelLastName;
    private FlatTextBox textBoxLastName;
    private FlatLabel labelEmailAddress;
    private FlatTextBox textBoxEmailAddress;
    private FlatLabel labelSerialNumber;
    private FlatTextBox textBoxSerialNumber;

    public FormLicense()
    {
        InitializeComponent();

        if (ApplicationInformation.FormIcon is Icon icon)
        {
            Icon = icon;
        }

        // The boxes are still empty here, so OK starts disabled.
        EnableControls();

        // The options object keeps a reference to this form through this handler until Dispose
        // removes it.
        FlatOptions.Options.Changed += FlatCake_Changed;

        UpdateFontsAndColors();
    }

    private void FlatCake_Changed(object? sender, EventArgs e) => UpdateFontsAndColors();

    private void UpdateFontsAndColors() => FlatOptions.Options.SetWindowMode(this);

    protected override void OnLayout(LayoutEventArgs levent)
    {
        // Positions and widths are recomputed before the base layout on every layout pass, so they
        // always match the current client width.
        LayoutControls();

        base.OnLayout(levent);
    }

    /// <summary>
    /// Stacks each label and box under the control before it, with 3 extra pixels above each label
    /// except the first. It then puts OK at the left, Paste at the right and Cancel between them,
    /// and finally fits the form height to the button row.
    /// </summary>
    private void LayoutControls()
    {
        MoveAndSize(labelFirstName, null);
        MoveAndSize(textBoxFirstName, labelFirstName);
        MoveAndSize(labelLastName, textBoxFirstName, extraSpace: true);
        MoveAndSize(textBoxLastName, labelLastName);
        MoveAndSize(labelEmailAddress, textBoxLastName, extraSpace: true);
        MoveAndSize(textBoxEmailAddress, labelEmailAddress);
        MoveAndSize(labelSerialNumber, textBoxEmailAddress, extraSpace: true);
        MoveAndSize(textBoxSerialNumber, labelSerialNumber);

        ScaleButtonAndMove(ButtonPaste, right: textBoxSerialNumber.Left + textBoxSerialNumber.Width);
        ScaleButtonAndMove(ButtonOk, right: textBoxSerialNumber.Left + ButtonOk.Width);

        // With client width 354 and left 15, the boxes are 324 wide, so Paste spans 239 to 339 and
        // OK spans 15 to 115. That gives space = (239 - 115 - 100) / 2 = 12, and Cancel's left
        // edge ends at 227 - 100 = 127.
        var space = (ButtonPaste.Left - (ButtonOk.Left + ButtonOk.Width) - ButtonOk.Width) / 2;
        ButtonCancel.Left = ButtonOk.Left + ButtonOk.Width + space;
        ScaleButtonAndMove(ButtonCancel, ButtonPaste.Left - space);

        // The buttons sit below the serial box by Cancel's top margin plus 3 pixels.
        var top = textBoxSerialNumber.Top + textBoxSerialNumber.Height + ButtonCancel.Margin.Top + 3;
        ButtonOk.Top = top;
        ButtonCancel.Top = top;
        ButtonPaste.Top = top;

        // Makes the gap below the buttons equal to the gap to their right, for example 354 - 339 =
        // 15 pixels.
        ClientSize = new Size(ClientSize.Width, ButtonPaste.Bottom + (ClientSize.Width - ButtonPaste.Right));
    }

    /// <summary>
    /// Only sets Left, so that the control's current width ends exactly at right.
    /// </summary>
    private static void ScaleButtonAndMove(Control control, int right)
    {
        control.Left = right - control.Width;
    }

    /// <summary>
    /// Keeps the control's own Left. The first control also keeps its Top, and each later one goes
    /// below previousControl's bottom plus both margins.
    /// </summary>
    private void MoveAndSize(Control control, Control? previousControl, bool extraSpace = false)
    {
        var top = 0;

        var topMargin = extraSpace ? 3 : 0;
        if (previousControl == null)
        {
            top = control.Top;
        }
        else
        {
            top = previousControl.Top + previousControl.Height + topMargin;
            top += previousControl.Margin.Bottom;
            top += control.Margin.Top;
        }

        var left = control.Left;
        control.Location = new Point(left, top);

        // Leaves a right margin equal to the left one; for example, a left of 15 in a client width
        // of 354 gives a width of 324.
        var width = ClientSize.Width - left * 2;

        if (control is FlatTextBox)
        {
            // TextBox does sizing differently.
            control.Width = width;
        }
        else
        {
            control.Size = new Size(width, control.Height);
        }
    }

    /// <summary>
    /// The instance is edited in place when OK is clicked. Setting the box texts raises
    /// TextChanged, so OK becomes enabled when all four values are already filled.
    /// </summary>
    public void InitializeForm(PropertiesContext propertiesContext, ContactInformation instanceKey)
    {
        Text = propertiesContext.GetName("ui.license-form-title");
        labelFirstName.Text = propertiesContext.GetName("ui.license-form-first-name-label");
        labelLastName.Text = propertiesContext.GetName("ui.license-form-last-name-label");
        labelEmailAddress.Text = propertiesContext.GetName("ui.license-form-email-address-label");
        labelSerialNumber.Text = propertiesContext.GetName("ui.license-form-serial-number-label");

        _instanceKey = instanceKey;
        textBoxFirstName.Text = instanceKey.FirstName;
        textBoxLastName.Text = instanceKey.LastName;
        textBoxEmailAddress.Text = instanceKey.EmailAddress;
        textBoxSerialNumber.Text = instanceKey.FranksConstant;

        ButtonOk.Text = propertiesContext.GetName("ui.button-ok");
        ButtonCancel.Text = propertiesContext.GetName("ui.button-cancel");
    }

    [Browsable(false)]
    public override Color BackColor => FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);

    private void ButtonOk_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
        SaveValues();
        Close();
    }

    /// <summary>
    /// Values are trimmed before they are stored and before Save is called.
    /// </summary>
    private void SaveValues()
    {
        if (_instanceKey != null)
        {
            _instanceKey.FirstName = textBoxFirstName.Text.Trim();
            _instanceKey.LastName = textBoxLastName.Text.Trim();
            _instanceKey.EmailAddress = textBoxEmailAddress.Text.Trim();
            _instanceKey.FranksConstant = textBoxSerialNumber.Text.Trim();
            _instanceKey.Save();
        }
    }

    private void ButtonCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Text containing a tab is split on tabs and filled into the boxes in order: "A\tB\tC\tD"
    /// fills all four, extra values are ignored, and boxes with no value are left unchanged.
    /// Otherwise, if the text contains "First Name" (a case-sensitive check), it is read line by
    /// line as labelled values.
    /// </summary>
    private void ButtonPaste_Click(object? sender, EventArgs e)
    {
        if (Clipboard.ContainsText())
        {
            var clipboardText = Clipboard.GetText();
            if (clipboardText.IndexOf('\t') != -1)
            {
                var textBoxes = new[] { textBoxFirstName, textBoxLastName, textBoxEmailAddress, textBoxSerialNumber };
                var values = clipboardText.Split('\t');
                
                for (var i = 0; i < values.Length && i < textBoxes.Length; i++)
                {
                    var textBox = textBoxes[i];
                    var value = values[i].Trim();
                    textBox.Text = value;
                }
            }
            else if (clipboardText.IndexOf("First Name") != -1)
            {
                var lines = clipboardText.ReadLines();

                foreach (var line in lines)
                {
                    // Keys are compared in lower case, and lines whose key matches no case are
                    // ignored.
                    var (key, value, _) = line.ToString().SplitAt(':');
                    key = key.Trim().ToLower();
                    value = value.Trim();
                    switch (key.Trim().ToLower())
                    {
                        case "first name":
                            textBoxFirstName.Text = value;
                            break;

                        case "last name":
                            textBoxLastName.Text = value;
                            break;

                        case "e-mail":
                        case "email address":
                            textBoxEmailAddress.Text = value;
                            break;

                        case "serial number":
                            textBoxSerialNumber.Text = value;
                            break;
                    }
                }
            }
        }
    }

    private void TextBox_TextChanged(object? sender, EventArgs e) => EnableControls();

    private void EnableControls()
    {
        // The lengths are checked untrimmed, so whitespace-only text counts as filled.
        ButtonOk.Enabled = textBoxFirstName.Text.Length > 0 && textBoxLastName.Text.Length > 0 &&
                           textBoxEmailAddress.Text.Length > 0 && textBoxSerialNumber.Text.Length > 0;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            FlatOptions.Options.Changed -= FlatCake_Changed;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// These locations and widths are only starting values; LayoutControls recomputes every Top and
    /// Width, as well as the button positions.
    /// </summary>
    private void InitializeComponent()
    {
        ButtonPaste = new FlatButton();
        ButtonCancel = new FlatButton();
        ButtonOk = new FlatButton();
        labelFirstName = new FlatLabel();
        textBoxFirstName = new FlatTextBox();
        labelLastName = new FlatLabel();
        textBoxLastName = new FlatTextBox();
        labelEmailAddress = new FlatLabel();
        textBoxEmailAddress = new FlatTextBox();
        labelSerialNumber = new FlatLabel();
        textBoxSerialNumber = new FlatTextBox();
        SuspendLayout();
        // 
        // ButtonPaste
        // 
        ButtonPaste.AutoSize = true;
        ButtonPaste.Highlight = false;
        ButtonPaste.Location = new Point(236, 359);
        ButtonPaste.Margin = new Padding(0, 20, 0, 20);
        ButtonPaste.MaximumSize = new Size(100, 0);
        ButtonPaste.MinimumSize = new Size(100, 32);
        ButtonPaste.Name = "ButtonPaste";
        ButtonPaste.Size = new Size(100, 34);
        ButtonPaste.TabIndex = 10;
        ButtonPaste.Text = "&Paste All";
        ButtonPaste.Click += ButtonPaste_Click;
        // 
        // ButtonCancel
        // 
        ButtonCancel.AutoSize = true;
        ButtonCancel.DialogResult = DialogResult.Cancel;
        ButtonCancel.Highlight = false;
        ButtonCancel.Location = new Point(126, 359);
        ButtonCancel.Margin = new Padding(0, 20, 0, 20);
        ButtonCancel.MaximumSize = new Size(100, 0);
        ButtonCancel.MinimumSize = new Size(100, 32);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new Size(100, 34);
        ButtonCancel.TabIndex = 9;
        ButtonCancel.Text = "&Cancel";
        ButtonCancel.Click += ButtonCancel_Click;
        // 
        // ButtonOk
        // 
        ButtonOk.AutoSize = true;
        ButtonOk.Highlight = false;
        ButtonOk.Location = new Point(15, 359);
        ButtonOk.MaximumSize = new Size(100, 0);
        ButtonOk.MinimumSize = new Size(100, 32);
        ButtonOk.Name = "ButtonOk";
        ButtonOk.Size = new Size(100, 34);
        ButtonOk.TabIndex = 8;
        ButtonOk.Text = "&OK";
        ButtonOk.Click += ButtonOk_Click;
        // 
        // labelFirstName
        // 
        labelFirstName.AutoSize = true;
        labelFirstName.Location = new Point(12, 21);
        labelFirstName.Margin = new Padding(0, 12, 0, 0);
        labelFirstName.Name = "labelFirstName";
        labelFirstName.Size = new Size(78, 19);
        labelFirstName.StaticFontSize = 10F;
        labelFirstName.TabIndex = 0;
        labelFirstName.Text = "&First Name:";
        // 
        // textBoxFirstName
        // 
        textBoxFirstName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textBoxFirstName.AutoSize = false;
        textBoxFirstName.Location = new Point(15, 49);
        textBoxFirstName.Name = "textBoxFirstName";
        textBoxFirstName.Size = new Size(327, 29);
        textBoxFirstName.TabIndex = 1;
        textBoxFirstName.TextChanged += TextBox_TextChanged;
        // 
        // labelLastName
        // 
        labelLastName.AutoSize = true;
        labelLastName.Location = new Point(12, 105);
        labelLastName.Margin = new Padding(0, 12, 0, 0);
        labelLastName.Name = "labelLastName";
        labelLastName.Size = new Size(77, 19);
        labelLastName.StaticFontSize = 10F;
        labelLastName.TabIndex = 2;
        labelLastName.Text = "&Last Name:";
        // 
        // textBoxLastName
        // 
        textBoxLastName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textBoxLastName.AutoSize = false;
        textBoxLastName.Location = new Point(15, 136);
        textBoxLastName.Name = "textBoxLastName";
        textBoxLastName.Size = new Size(321, 29);
        textBoxLastName.TabIndex = 3;
        textBoxLastName.TextChanged += TextBox_TextChanged;
        // 
        // labelEmailAddress
        // 
        labelEmailAddress.AutoSize = true;
        labelEmailAddress.Location = new Point(12, 192);
        labelEmailAddress.Margin = new Padding(0, 12, 0, 0);
        labelEmailAddress.Name = "labelEmailAddress";
        labelEmailAddress.Size = new Size(97, 19);
        labelEmailAddress.StaticFontSize = 10F;
        labelEmailAddress.TabIndex = 4;
        labelEmailAddress.Text = "&Email Address:";
        // 
        // textBoxEmailAddress
        // 
        textBoxEmailAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textBoxEmailAddress.AutoSize = false;
        textBoxEmailAddress.Location = new Point(15, 223);
        textBoxEmailAddress.Name = "textBoxEmailAddress";
        textBoxEmailAddress.Size = new Size(321, 29);
        textBoxEmailAddress.TabIndex = 5;
        textBoxEmailAddress.TextChanged += TextBox_TextChanged;
        // 
        // labelSerialNumber
        // 
        labelSerialNumber.AutoSize = true;
        labelSerialNumber.Location = new Point(12, 270);
        labelSerialNumber.Margin = new Padding(0, 3, 0, 0);
        labelSerialNumber.Name = "labelSerialNumber";
        labelSerialNumber.Size = new Size(98, 19);
        labelSerialNumber.StaticFontSize = 10F;
        labelSerialNumber.TabIndex = 6;
        labelSerialNumber.Text = "&Serial Number:";
        // 
        // textBoxSerialNumber
        // 
        textBoxSerialNumber.AutoSize = false;
        textBoxSerialNumber.Location = new Point(15, 301);
        textBoxSerialNumber.Name = "textBoxSerialNumber";
        textBoxSerialNumber.Size = new Size(321, 29);
        textBoxSerialNumber.TabIndex = 7;
        textBoxSerialNumber.TextChanged += TextBox_TextChanged;
        // 
        // FormLicense
        // 
        AcceptButton = ButtonOk;
        CancelButton = ButtonCancel;
        ClientSize = new Size(354, 403);
        ControlBox = false;
        Controls.Add(labelFirstName);
        Controls.Add(textBoxFirstName);
        Controls.Add(labelLastName);
        Controls.Add(textBoxLastName);
        Controls.Add(labelEmailAddress);
        Controls.Add(textBoxEmailAddress);
        Controls.Add(labelSerialNumber);
        Controls.Add(textBoxSerialNumber);
        Controls.Add(ButtonPaste);
        Controls.Add(ButtonOk);
        Controls.Add(ButtonCancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = "FormLicense";
        Text = "FormLicense";
        ResumeLayout(false);
        PerformLayout();
    }
}
