/*
 * Shows a boolean property as one checkbox whose caption is the property name, placed at
 * LabelWidth on every layout. The value is stored as "1" for checked and "0" otherwise.
 */
namespace CalnoVia.PropertyControls;

using CalnoVia.Properties;
using System.Drawing;
using FlatCake.Controls;

/// <summary>
/// A PropertyControl for 'Boolean' PropertyControlExist metadata.
///
/// Metadata file format:
///
/// Value:
/// 0 - unchecked boolean value.
/// 1 - checked boolean value.
///
/// Example:
///
/// boolean: 1
/// </summary>
public sealed partial class PropertyControlBoolean : PropertyControl {

    public PropertyControlBoolean(PropertiesContext pc, PropertyDefinitionBoolean pd) : base(pc, pd) {
        this.InitializeComponent();
        this.CanRestoreDefault = true;
        this.checkBox1.Text = pd.Name;
    }

    protected override void OnLayout(LayoutEventArgs e) {
        this.checkBox1.Location = new Point(LabelWidth, 0);
        base.OnLayout(e);
    }

    public override string PropertyValue {
        get => this.checkBox1.Checked ? "1" : "0";
        // Only the exact string "1" checks the box; "true", "" or "01" all uncheck it, and the
        // getter then returns "0".
        set => this.checkBox1.Checked = value == "1";
    }

    public override void RefreshUserInterface() {
        this.checkBox1.Text = this._pd.Name;
    }

    /// <summary>
    /// Every CheckStateChanged goes through DoPropertyValueChanged, so changes made by
    /// SetInitialValue raise no PropertyValueChanged.
    /// </summary>
    private void CheckBox_CheckedChanged(object sender, EventArgs e) {
        this.DoPropertyValueChanged();
    }
}
