/*
 * An editable combo-box editor for an enumerated property that also accepts free text. The list
 * holds the definition's enabled items plus any entries from the context data list named by
 * Source. PropertyValue returns the selected item's key, or the typed text when no item is
 * selected. Setting a value selects an item by key, compared by MixedCase rules, or else places
 * the value in the text. Both TextChanged and SelectedIndexChanged raise DoPropertyValueChanged,
 * and the _textChanging flag they share keeps a selection that follows a text change from
 * notifying a second time.
 */
using FlatCake.Controls;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public class PropertyControlEnumText : PropertyControl
{
	public PropertyControlEnumText(
		PropertiesContext pc,
		PropertyDefinitionEnumText pd )
		: base( pc, pd )
	{
		InitializeComponent();

		comboBox.Name = pd.Key;
		CanRestoreDefault = true;

		// PropertyDefinitionEnumText is held through its PropertyDefinitionEnum type, which is
		// what the shared list-loading code reads.
		_pdEnum = pd;
		_stringComparison = _pdEnum.MixedCase
			? StringComparison.Ordinal
			: StringComparison.OrdinalIgnoreCase;

		LoadEnumValues();
		SetLabelText( label, _pd.Name );
	}

	protected override void OnLayout( LayoutEventArgs e )
	{
		label.MaximumSize = new Size( LabelWidth, 0 );
		label.MinimumSize = label.MaximumSize;

		comboBox.Location = new Point( LabelWidth, 0 );

		// HorizontalSpacingPixels is subtracted along with the label width before the width is
		// chosen against the 400 maximum.
		var availableWidth = Width - (LabelWidth + HorizontalSpacingPixels);
		var controlWidth = ChooseControlWidth( availableWidth, comboBox.MaximumSize.Width );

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
			// Typed text that matches no item leaves SelectedIndex at -1, so the text itself is
			// returned as the value.
			if ( comboBox.SelectedIndex == -1 )
			{
				return comboBox.Text;
			}
			else if ( comboBox.SelectedItem is PropertyDefinitionEnumItem propertyDefinitionEnumItem )
			{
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
			// A value with no matching key is kept as free text, which this editable combo box can
			// show.
			if ( !SetWithKeyValue( value ) )
			{
				SetWithTextValue( value );
			}
		}
	}

	private void SetWithTextValue( string value )
	{
		// Assigning Text can raise TextChanged, which sets _textChanging and raises a change
		// notification.
		comboBox.Text = value;
	}

	private bool SetWithKeyValue( string enumKey )
	{
		var index = 0;
		foreach ( object comboBoxItem in comboBox.Items )
		{
			if ( comboBoxItem is PropertyDefinitionEnumItem item )
			{
				// The comparison is ordinal, case-insensitive unless MixedCase is set; only item
				// keys are compared, never display text.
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
		var prevLoadingProperty = loadingProperty;

		try
		{
			loadingProperty = true;
			// The selection is captured before Clear and restored by position, so the item at that
			// index after reloading is selected, or none if the list shrank.
			var prevIndex = comboBox.SelectedIndex;
			comboBox.Items.Clear();
			var items = GetEnumItems( _pc );
			comboBox.Items.AddRange( items.ToArray() );
			if ( _pdEnum.SortDirection == SortDirection.Ascending )
			{
				comboBox.Sorted = true;
			}

			comboBox.SelectedIndex = prevIndex < comboBox.Items.Count ? prevIndex : -1;
		}
		finally
		{
			loadingProperty = prevLoadingProperty;
		}
	}

	private List<PropertyDefinitionEnumItem> GetEnumItems( PropertiesContext context )
	{
		// A non-empty Source adds data-list entries after the definition's own items.
		if ( !string.IsNullOrEmpty( _pdEnum.Source ) )
		{
			return GetEnumItemsFromSourceList( context );
		}

		return _pdEnum.GetEnabledEnumItems( _pc );
	}

	private List<PropertyDefinitionEnumItem> GetEnumItemsFromSourceList( PropertiesContext context )
	{
		var sourceItems = context.GetDataList( _pdEnum.Source! );
		var items = _pdEnum.GetEnabledEnumItems( _pc );
		foreach ( var source in sourceItems )
		{
			// Entries are keyed by source.Key and displayed as source.Text.
			var enumValue = new PropertyDefinitionEnumValue( source.Key, source.Text, false );
			items.Add( new PropertyDefinitionEnumItem( source.Text, enumValue ) );
		}

		return items;
	}

	private void ComboBox_SelectedIndexChanged( object sender, EventArgs e )
	{
		// If TextChanged has run since the last selection change, this skips its own notification.
		if ( !_textChanging )
		{
			DoPropertyValueChanged();
		}

		// The flag is cleared here in every case, so it covers only the next selection change.
		_textChanging = false;
	}

	private void ComboBox_TextChanged( object sender, EventArgs e )
	{
		// The flag is set before notifying, so the selection change that may follow this text
		// change is not reported again.
		_textChanging = true;
		DoPropertyValueChanged();
	}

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
		this.comboBox.TextChanged += ComboBox_TextChanged;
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
		// PropertyControlEnumText
		// 
		this.AutoScaleMode = AutoScaleMode.None;
		this.AutoSize = true;
		this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		this.Controls.Add( this.label );
		this.Controls.Add( this.comboBox );
		this.Margin = new Padding( 0 );
		this.Name = "PropertyControlEnumText";
		this.Size = new Size( 350, 28 );

		this.ResumeLayout( false );
	}

	#endregion

	private System.ComponentModel.IContainer? components = null;
	private FlatComboBox comboBox;
	private FlatLabel label;
}
