/*
 * A labelled drop-down editor for an enumerated property. Its list holds the definition's enabled
 * items, followed by entries from a named context data list when Source is set. Reading
 * PropertyValue returns the selected item's key, or the combo box text when nothing is selected.
 * Writing a value first looks for an item with a matching key, compared by MixedCase rules, and
 * only then falls back to setting text. RefreshUserInterface reloads the label and the list and
 * keeps the selected position when it is still in range.
 */
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public class PropertyControlEnum : PropertyControl
{
	public PropertyControlEnum(
		PropertiesContext pc,
		PropertyDefinitionEnum pd )
		: base( pc, pd )
	{
		InitializeComponent();

		comboBox.Name = pd.Key;
		CanRestoreDefault = true;

		_pdEnum = pd;
		// With MixedCase, keys "Red" and "red" are distinct; without it they match each other.
		_stringComparison = _pdEnum.MixedCase
			? StringComparison.Ordinal
			: StringComparison.OrdinalIgnoreCase;

		// This must run after _pdEnum is assigned, because GetEnumItems and the sort check read
		// it.
		LoadEnumValues();
		SetLabelText( label, _pd.Name );
	}

	protected override void OnLayout( LayoutEventArgs e )
	{
		label.MaximumSize = new Size( LabelWidth, 0 );
		label.MinimumSize = label.MaximumSize;

		comboBox.Location = new Point( LabelWidth, 0 );

		// This is the width left to the right of the label, with the designer's MaximumSize width
		// of 400 passed as the cap.
		var controlWidth = ChooseControlWidth( Width - LabelWidth, comboBox.MaximumSize.Width );

		// Width is assigned only when it differs, so an unchanged layout leaves the combo box size
		// alone.
		if ( comboBox.Width != controlWidth )
		{
			comboBox.Width = controlWidth;
		}

		base.OnLayout( e );
	}

	public override string PropertyValue
	{
		get
		{
			// An index of -1 means no list item is selected, so the raw text is the value.
			if ( comboBox.SelectedIndex == -1 )
			{
				return comboBox.Text;
			}
			else if ( comboBox.SelectedItem is PropertyDefinitionEnumItem propertyDefinitionEnumItem )
			{
				// Items from both the definition and the source list are
				// PropertyDefinitionEnumItem, so this branch yields the stored key rather than the
				// display text.
				return propertyDefinitionEnumItem.Value.Key;
			}
			else if ( comboBox.SelectedItem is PropertyDefinitionEnumValue propertyDefinitionEnumValue )
			{
				return propertyDefinitionEnumValue.Key;
			}
			else
			{
				return comboBox.Text;
			}
		}
		set
		{
			// A matching key wins; text is used only when no item key matches.
			if ( !SetWithKeyValue( value ) )
			{
				SetWithTextValue( value );
			}
		}
	}

	private void SetWithTextValue( string value )
	{
		comboBox.Text = value;
	}

	private bool SetWithKeyValue( string enumKey )
	{
		// The index counts every entry, not only matching types, so it stays aligned with the
		// position SelectedIndex expects.
		var index = 0;
		foreach ( object comboBoxItem in comboBox.Items )
		{
			if ( comboBoxItem is PropertyDefinitionEnumItem item )
			{
				if ( enumKey.Equals( item.Value.Key, _stringComparison ) )
				{
					comboBox.SelectedIndex = index;
					return true;
				}
			}

			index++;
		}

		return false;
	}

	public override void RefreshUserInterface()
	{
		SetLabelText( label, _pd.Name );
		LoadEnumValues();
	}

	private void LoadEnumValues()
	{
		// The flag is saved and restored in finally, so a call made while already loading leaves
		// it set for the outer caller.
		var prevLoadingProperty = loadingProperty;

		try
		{
			loadingProperty = true;
			// The selection is captured before Clear and restored by position, not by key, so it
			// picks whatever item now sits at that index.
			var prevIndex = comboBox.SelectedIndex;
			comboBox.Items.Clear();
			var items = GetEnumItems( _pc );
			comboBox.Items.AddRange( items.ToArray() );

			// Ascending turns on the combo box's own sorting; any other direction keeps the
			// definition items first, then the source entries.
			if ( _pdEnum.SortDirection == SortDirection.Ascending )
			{
				comboBox.Sorted = true;
			}

			// Example: prevIndex 5 with only 3 items now gives -1; prevIndex -1 stays -1.
			comboBox.SelectedIndex = prevIndex < comboBox.Items.Count ? prevIndex : -1;
		}
		finally
		{
			loadingProperty = prevLoadingProperty;
		}
	}

	private List<PropertyDefinitionEnumItem> GetEnumItems( PropertiesContext context )
	{
		if ( !string.IsNullOrEmpty( _pdEnum.Source ) )
		{
			return GetEnumItemsFromSourceList( context );
		}

		return _pdEnum.GetEnabledEnumItems( _pc );
	}

	private List<PropertyDefinitionEnumItem> GetEnumItemsFromSourceList( PropertiesContext context )
	{
		// Source is non-empty here because GetEnumItems checked it before calling.
		var sourceItems = context.GetDataList( _pdEnum.Source! );
		var items = _pdEnum.GetEnabledEnumItems( _pc );
		foreach ( var source in sourceItems )
		{
			// Each data list entry becomes a value keyed by source.Key and displayed as
			// source.Text.
			var enumValue = new PropertyDefinitionEnumValue( source.Key, source.Text, false );
			items.Add( new PropertyDefinitionEnumItem( source.Text, enumValue ) );
		}

		return items;
	}

	private void ComboBox_SelectedIndexChanged( object sender, EventArgs e )
	{
		// _textChanging is cleared after every selection change, so at most one notification is
		// skipped.
		if ( !_textChanging )
		{
			DoPropertyValueChanged();
		}

		_textChanging = false;
	}

	/// <summary>
	/// This is the typed view of the same definition passed to the base class, used for MixedCase,
	/// Source, SortDirection and items.
	/// </summary>
	private readonly PropertyDefinitionEnum _pdEnum;
	private readonly StringComparison _stringComparison;
	private bool _textChanging;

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
		this.comboBox = new FlatComboBox();
		this.label = new FlatLabel();

		this.SuspendLayout();
		// 
		// comboBox
		// 
		this.comboBox.DropDownHeight = 200;
		this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		this.comboBox.DropDownWidth = 200;
		this.comboBox.Location = new Point( 150, 0 );
		this.comboBox.Margin = new Padding( 0 );
		this.comboBox.MaximumSize = new Size( 400, 0 );
		this.comboBox.MinimumSize = new Size( 200, 0 );
		this.comboBox.Name = "comboBox";
		this.comboBox.SelectedIndex = -1;
		this.comboBox.SelectedItem = null;
		this.comboBox.Size = new Size( 200, 28 );
		this.comboBox.TabIndex = 2;
		this.comboBox.SelectedIndexChanged += ComboBox_SelectedIndexChanged;
		// 
		// label
		// 
		this.label.AutoSize = true;
		this.label.Location = new Point( 0, 0 );
		this.label.Margin = new Padding( 0 );
		this.label.MaximumSize = new Size( 150, 0 );
		this.label.MinimumSize = new Size( 150, 21 );
		this.label.Name = "label";
		this.label.Size = new Size( 150, 21 );
		this.label.TabIndex = 1;
		this.label.Text = "";
		this.label.TextAlign = ContentAlignment.TopRight;
		// 
		// PropertyControlEnum
		// 
		this.AutoScaleMode = AutoScaleMode.None;
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.Controls.Add( this.label );
		this.Controls.Add( this.comboBox );
		this.Margin = new Padding( 0 );
		this.MinimumSize = new Size( 300, 0 );
		this.Name = "PropertyControlEnum";
		this.Size = new Size( 350, 30 );

		this.ResumeLayout( false );
	}

	#endregion

	private System.ComponentModel.IContainer? components = null;
	private FlatComboBox comboBox;
	private FlatLabel label;
}
