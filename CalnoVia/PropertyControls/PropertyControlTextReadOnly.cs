using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.Properties;

namespace CalnoVia.PropertyControls;

/// <summary>
/// Display-only row. The text box is read-only, so values arrive only through PropertyValue and are
/// never validated here.
/// </summary>
public class PropertyControlTextReadOnly : PropertyControl
{
	private System.ComponentModel.IContainer?	components = null;
	private FlatLabel							label = null!;
	private FlatTextBox							textbox = null!;

	/// <summary>
	/// Creates a text property that cannot be changed by the user.
	/// </summary>
	/// <param name="pc">The properties context.</param>
	/// <param name="pd">The read-only text property definition.</param>
	public PropertyControlTextReadOnly(PropertiesContext pc, 
		PropertyDefinitionTextReadOnly pd) :
		base(pc, pd)
	{
		InitializeComponent();
		SetLabelText(label, _pd.Name);
		
	}
	/// <summary>
	/// Creates a text property that cannot be changed by the user, based upon a view-only
	/// property definition.
	/// </summary>
	/// <param name="pc">The properties context.</param>
	/// <param name="pd">The property definition.</param>
	public PropertyControlTextReadOnly(PropertiesContext pc, 
		PropertyDefinitionTextViewOnly pd) :
		base(pc, pd)
	{
		InitializeComponent();
		SetLabelText(label, _pd.Name);
		
	}
	protected override void OnLayout(LayoutEventArgs e)
	{
		// A maximum height of 0 leaves the height unbounded, so a long caption wraps within the
		// fixed label column instead of widening it.
		label.MaximumSize	= new Size(LabelWidth, 0);
		label.MinimumSize	= label.MaximumSize;
		textbox.Left		= LabelWidth;
		textbox.Width		= ClientRectangle.Width - textbox.Left;
		base.OnLayout(e);
	}
	/// <inheritdoc />
	public override string PropertyValue
	{
		get => textbox.Text;
		// Unlike the editable row, newlines are kept as given.
		set => textbox.Text = value;
	}

	/// <inheritdoc />
	public override void RefreshUserInterface()
	{
		SetLabelText(label, _pd.Name);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		label = new FlatLabel();
		textbox = new FlatTextBox();
		SuspendLayout();
		// 
		// label
		// 
		label.AutoSize = true;
		label.Location = new Point(0, 0);
		label.Margin = new Padding(0);
		label.MaximumSize = new Size(150, 0);
		label.MinimumSize = new Size(150, 21);
		label.Name = "label1";
		label.Size = new Size(150, 21);
		label.TabIndex = 0;
		label.Text = "";
		label.TextAlign = ContentAlignment.TopRight;
		// 
		// textbox
		// 
		textbox.AcceptsReturn = false;
		textbox.Location = new Point(150, 0);
		textbox.Margin = new Padding(0);
		textbox.Name = "textBox1";
		textbox.Padding = new Padding(0);
		textbox.ReadOnly = true;
		textbox.Size = new Size(200, 17);
		textbox.TabIndex = 1;
		// 
		// PropertyControlTextReadOnly
		// 
		AutoScaleMode = AutoScaleMode.None;
		AutoSize = true;
		Controls.Add(textbox);
		Controls.Add(label);
		Margin = new Padding(0);
		MinimumSize = new Size(0, 15);
		Name = "PropertyControlTextReadOnly";
		Size = new Size(350, 21);
		ResumeLayout(false);
		PerformLayout();
	}
}
