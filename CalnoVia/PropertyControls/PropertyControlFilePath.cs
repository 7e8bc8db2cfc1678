/*
 * A file-path editor made of a button labelled with the property name, a read-only text box
 * holding the path, and an optional reset button. The button opens an OpenFileDialog in
 * lastDirectoryPath, stores the chosen file through PropertyValue, and raises a change
 * notification. Setting PropertyValue also moves lastDirectoryPath to the folder of a rooted path,
 * or to the default folder otherwise. Layout places the text box under the file button, with the
 * reset button to its right.
 */
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls;

public class PropertyControlFilePath : PropertyControl
{
	public PropertyControlFilePath( PropertiesContext pc, PropertyDefinitionFilePath pd )
		: base( pc, pd )
	{
		InitializeComponent();

		// The default folder is Documents unless the definition supplies a non-empty
		// DefaultFolderPath.
		defaultFolderPath = Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments );
		if ( !StringExtensions.IsNullOrEmpty( pd.DefaultFolderPath ) )
		{
			defaultFolderPath = pd.DefaultFolderPath;
		}

		lastDirectoryPath = defaultFolderPath;

		resetButton.Visible = pd.AllowReset;
		SetButtonLabels();

		fileFilter = pd.Filter;
	}

	public override string PropertyValue
	{
		get => textBox.Text;

		set
		{
			textBox.Text = value;
			// An empty value clears the path and sends the next dialog back to the default folder.
			if ( string.IsNullOrEmpty( value ) )
			{
				lastDirectoryPath = defaultFolderPath;
			}
			else
			{
				lastDirectoryPath = GetPathFromValueOrDefault( value );
			}
		}
	}

	private string GetPathFromValueOrDefault( string value )
	{
		// Only rooted paths give a folder; for example, "C:\docs\a.txt" gives "C:\docs", while
		// "a.txt" gives the default folder.
		if ( Path.IsPathRooted( value ) )
		{
			return Path.GetDirectoryName( value ) !;
		}

		return defaultFolderPath;
	}

	public override void RefreshUserInterface()
	{
		SetButtonLabels();
	}

	private void SetButtonLabels()
	{
		fileButton.Text = _pd.Name + "...";
		resetButton.Text = _pc.GetName( "ui.reset-button-label" );
	}

	private void OpenFileDialogButton_Click( object sender, EventArgs e )
	{
		// While the resource is in use, a formatted message naming it is shown and no dialog
		// opens.
		if ( _pc.ResourceInUse( PropertyKey ) )
		{
			var resName = _pc.GetName( PropertyKey );
			MessageBox.Show( string.Format( _pc.GetName( "ui.file-resource-in-use" ), resName ) );
			return;
		}

		var filter = fileFilter;
		// A leading '@' marks a resource key; "@x" looks up the filter text under "x".
		if ( filter.StartsWith( '@' ) )
		{
			var resourceKey = filter[ 1.. ];
			filter = _pc.GetName( resourceKey );
		}

		using var openFileDialog = new OpenFileDialog();
		openFileDialog.InitialDirectory = lastDirectoryPath;
		openFileDialog.Filter = filter;
		openFileDialog.FilterIndex = 0;
		openFileDialog.Multiselect = false;

		if ( openFileDialog.ShowDialog() == DialogResult.OK )
		{
			// The value is set before the notification, so listeners read the new path and
			// lastDirectoryPath is already updated.
			PropertyValue = openFileDialog.FileName;
			DoPropertyValueChanged();
		}
	}

	protected override void OnLayout( LayoutEventArgs e )
	{
		fileButton.Left = LabelWidth;

		textBox.Location = new Point( LabelWidth, fileButton.Top + fileButton.Height );

		base.OnLayout( e );

		// The reset button is positioned after base layout has run, beside the file button.
		SetResetButtonLocation();
	}

	private void OpenFileDialogButton_Resize( object sender, EventArgs e )
	{
		// The file button auto-sizes, so its text changing moves the reset button; this is skipped
		// when reset is hidden.
		if ( resetButton.Visible )
		{
			SetResetButtonLocation();
		}
	}

	private void SetResetButtonLocation()
	{
		MoveToRightOfControl( fileButton, resetButton, true );
	}

	private void ResetButton_Click( object sender, EventArgs e )
	{
		// The empty value also returns lastDirectoryPath to the default folder.
		PropertyValue = string.Empty;
		DoPropertyValueChanged();
	}

	private readonly string defaultFolderPath;
	private readonly string fileFilter;
	/// <summary>
	/// This folder is updated on every PropertyValue assignment and used as the dialog's starting
	/// directory.
	/// </summary>
	private string lastDirectoryPath;

	protected override void Dispose( bool disposing )
	{
		if ( disposing && (components != null) )
		{
			components.Dispose();
		}

		base.Dispose( disposing );
	}

	#region Component Designer generated code

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.fileButton = new FlatButton();
		this.textBox = new FlatTextBox();
		this.resetButton = new FlatButton();

		this.SuspendLayout();
		// 
		// fileButton
		// 
		this.fileButton.AutoSize = true;
		this.fileButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.fileButton.IconPadding = new Padding( 0, 4, 0, 4 );
		this.fileButton.IconText = "E8E5";
		this.fileButton.Location = new Point( 149, 0 );
		this.fileButton.Margin = new Padding( 0 );
		this.fileButton.MinimumSize = new Size( 0, 21 );
		this.fileButton.Name = "button1";
		this.fileButton.Size = new Size( 85, 24 );
		this.fileButton.TabIndex = 1;
		this.fileButton.Text = "button1";
		this.fileButton.Click += OpenFileDialogButton_Click;
		this.fileButton.Resize += OpenFileDialogButton_Resize;
		// 
		// textBox
		// 
		this.textBox.Anchor =
			(AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
							| AnchorStyles.Right));
		this.textBox.AutoSize = false;
		this.textBox.BorderStyle = FlatCake.Drawing.FlatLabelBorderStyle.None;
		this.textBox.Location = new Point( 149, 27 );
		this.textBox.Margin = new Padding( 0 );
		this.textBox.MinimumSize = new Size( 200, 18 );
		this.textBox.Name = "textBox1";
		this.textBox.ReadOnly = true;
		this.textBox.Size = new Size( 200, 29 );
		this.textBox.TabIndex = 2;
		this.textBox.TabStop = false;
		// 
		// resetButton
		// 
		this.resetButton.AutoSize = true;
		this.resetButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.resetButton.IconPadding = new Padding( 0, 4, 0, 4 );
		this.resetButton.IconText = "E74D";
		this.resetButton.Location = new Point( 269, 0 );
		this.resetButton.Margin = new Padding( 0 );
		this.resetButton.MinimumSize = new Size( 0, 21 );
		this.resetButton.Name = "button2";
		this.resetButton.Size = new Size( 69, 32 );
		this.resetButton.TabIndex = 3;
		this.resetButton.Text = "Reset";
		this.resetButton.Click += ResetButton_Click;
		// 
		// PropertyControlFilePath
		// 
		this.AutoScaleMode = AutoScaleMode.None;
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.Controls.Add( this.resetButton );
		this.Controls.Add( this.fileButton );
		this.Controls.Add( this.textBox );
		this.Margin = new Padding( 0 );
		this.MinimumSize = new Size( 350, 32 );
		this.Name = "PropertyControlFilePath";
		this.Size = new Size( 352, 56 );

		this.ResumeLayout( false );
		this.PerformLayout();
	}

	#endregion

	private System.ComponentModel.IContainer? components = null;
	private FlatButton fileButton;
	private FlatTextBox textBox;
	private FlatButton resetButton;
}
