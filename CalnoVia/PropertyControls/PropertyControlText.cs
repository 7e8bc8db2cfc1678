/*
 * Provides an editable text property row: a right-aligned label beside a text box whose contents
 * are read and written through PropertyValue. The constructor sets password masking, single or
 * multi-line mode from the definition's Type and Lines, placeholder text and height. Each text
 * change removes Environment.NewLine from single-line boxes unless a property is loading, then
 * calls DoPropertyValueChanged. Validation cancels edits the definition rejects, and OnLayout
 * keeps the label at LabelWidth with the box filling the remaining width.
 */
using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls;

public class PropertyControlText : PropertyControl
{
	private readonly PropertyDefinitionText					_pdText;
	private readonly TextBoxPropertyEventHandlers			_textEventHandlers;
	/// <summary>
	/// Assigning textbox.Text inside Textbox_TextChanged raises TextChanged again; this flag makes
	/// that nested call do nothing, so DoPropertyValueChanged runs once per edit.
	/// </summary>
	private bool											_textChanging;
	private string?											_placeholderKey;
	private System.ComponentModel.IContainer?				components = null;
	private FlatTextBox										textbox = null!;
	private FlatLabel										label = null!;
	
	/// <summary>
	/// Creates a property control based upon a text box.
	/// </summary>
	/// <param name="pc">The properties context.</param>
	/// <param name="pd">The text property definition.</param>
	public PropertyControlText(PropertiesContext pc, 
		PropertyDefinitionText pd) : base(pc, pd)
	{
		InitializeComponent();
		CanRestoreDefault = true;
		SetLabelText(label, _pd.Name);
		_pdText = pd;
		if (_pdText.Class.EqualsIgnoreCase("password"))
			textbox.UseSystemPasswordChar = true;

		_textEventHandlers = new (this, textbox);
		textbox.ScrollBars	= ScrollBars.None;

		// A "color" type stays single-line even when Lines is above 1.
		if (_pdText.Type == "color")
			textbox.Multiline = false;
		else
			textbox.Multiline = _pdText.Lines > 1;
		
		if (textbox.Multiline)
		{
			if (_pdText.Lines > 1)
			{
				textbox.AutoSize = false;
				textbox.ScrollBars = ScrollBars.Vertical;
			}
			else
			{
				textbox.AutoSize = true;
				textbox.ScrollBars = ScrollBars.None;
			}
		}
		_placeholderKey = _pdText.PlaceholderKey;
		SetPlaceholderText();
		AdjustHeight();
	}

	private void AdjustHeight()
	{
		var needHeight = (int) (_pdText.Lines * 1.4 * Font.Height);	// Must use extra padding for lines.
		if (textbox.Height != needHeight)
			if (textbox.MinimumSize.Height < needHeight)
				textbox.Height = needHeight;
		// The control is as tall as the taller of the label and the text box.
		var h = Math.Max(label.Height, textbox.Height);
		if (Height != h)
			Height = h;
	}
	/// <inheritdoc />
	public override string PropertyValue
	{
		get => textbox.Text;
		set
		{
			if (!textbox.Multiline)
			{
				// While a property is loading, its value is stored with newlines kept.
				if (!loadingProperty)
					value = value.Replace(Environment.NewLine, string.Empty);
			}

			textbox.Text = value;
		}
	}
	protected override void OnLayout(LayoutEventArgs e)
	{
		label.MaximumSize = new Size(LabelWidth, 0);
		label.MinimumSize = label.MaximumSize;
		textbox.Left = LabelWidth;
		textbox.Width = ClientRectangle.Width - textbox.Left;
		base.OnLayout(e);
	}
	/// <inheritdoc />
	public override void RefreshUserInterface()
	{
		SetLabelText(label, _pd.Name);
		SetPlaceholderText();
	}
	
	private void SetPlaceholderText()
	{
		if (!_pdText.PlaceholderKey.IsNullOrEmpty())
			textbox.PlaceholderText = _pc.GetStringsValue(_placeholderKey!);
	}
	private void Textbox_TextChanged(object? sender, EventArgs e)
	{
		if (!_textChanging)
		{
			_textChanging = true;
			if (!textbox.Multiline)
			{
				if (!loadingProperty)
				{
					if (textbox.Text.IndexOf(Environment.NewLine) != -1)
						textbox.Text = textbox.Text.Replace(Environment.NewLine, string.Empty);
				}
			}

			DoPropertyValueChanged();
			_textChanging = false;
		}
	}
	private void Textbox_TextValidating(object? sender, TextValidationEventArgs e)
	{
		// Setting Cancel rejects the new text when the definition reports it invalid.
		e.Cancel = !_pd.IsValidValue(e.NewValue);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		textbox = new FlatTextBox();
		label = new FlatLabel();
		SuspendLayout();
		// 
		// textbox
		// 
		textbox.AutoSize = false;
		textbox.Location = new Point(150, 0);
		textbox.Margin = new Padding(0);
		textbox.MinimumSize = new Size(100, 21);
		textbox.Name = "textbox";
		textbox.ScrollBars = ScrollBars.Vertical;
		textbox.Size = new Size(200, 29);
		textbox.TabIndex = 1;
		textbox.TextChanged += Textbox_TextChanged;
		textbox.TextValidating += Textbox_TextValidating;
		// 
		// label
		// 
		label.AutoSize = true;
		label.Location = new Point(0, 0);
		label.Margin = new Padding(0);
		label.MaximumSize = new Size(150, 0);
		label.MinimumSize = new Size(150, 21);
		label.Name = "label";
		label.Size = new Size(150, 21);
		label.TabIndex = 2;
		label.Text = "";
		label.TextAlign = ContentAlignment.TopRight;
		// 
		// PropertyControlText
		// 
		AutoScaleMode = AutoScaleMode.None;
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		Controls.Add(label);
		Controls.Add(textbox);
		Margin = new Padding(0);
		Name = "PropertyControlText";
		Size = new Size(350, 29);
		ResumeLayout(false);
	}
}
