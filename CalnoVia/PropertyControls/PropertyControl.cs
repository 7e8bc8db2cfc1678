/*
 * Base class for the controls that edit one property each, holding the property's definition (_pd)
 * and the shared context (_pc). The static Create method picks the subclass from the definition's
 * type string, and subclasses expose their value as a string through PropertyValue. When a
 * subclass sees an edit it calls DoPropertyValueChanged, which raises PropertyValueChanged with
 * the key and new value. It raises nothing while loadingProperty is set, which SetInitialValue
 * uses during loads. Static helpers place controls side by side, measure text, and find the
 * PropertyControl that contains the focused control.
 */
namespace CalnoVia.PropertyControls;

using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Text;

/// <summary>
/// This forms part of the PropertyControl framewrk. It handles much of the management of
/// the PropertyControl, including much of the lifecycle functions.
/// </summary>
public class PropertyControl : UserControl {

    public const int kKeyboardSearchResetInterval = 500;        // milliseconds to reset search string.
    private const int kDefaultLabelWidth = 150;
    /// <summary>
    /// While true, DoPropertyValueChanged raises nothing; SetInitialValue sets it during a load,
    /// and DoPropertyValueChanged sets it while handlers run, so a handler that writes the value
    /// back cannot re-enter.
    /// </summary>
    protected bool loadingProperty;
    protected PropertyDefinition _pd;
    protected PropertiesContext _pc;
    private int _labelWidth;
    private bool _canRestoreDefault;
    private int _verticalSpacingPixels;
    private int _horizontalSpacingPixels;
    private string _propertyValue = string.Empty;
    /// <summary>
    /// Appended after the label text by GetLabelText, so "Width" is shown as "Width:".
    /// </summary>
    private string _colon = ":";

    /// <summary>
    /// Dock Top stacks the controls one above another in their parent, and the 2 and 4 pixel
    /// spacings feed MoveToRightOfControl and subclass layout.
    /// </summary>
    public PropertyControl(PropertiesContext pc, PropertyDefinition pd) {
        _pd = pd;
        _pc = pc;
        _horizontalSpacingPixels = 2;
        _verticalSpacingPixels = 4;
        _labelWidth = kDefaultLabelWidth;
        this.Anchor = AnchorStyles.None;
        this.Dock = DockStyle.Top;
    }

    /// <summary>
    /// Subclasses whose setter fires their own control's change event (the checkbox in
    /// PropertyControlBoolean) end up in DoPropertyValueChanged, which sees the flag and stays
    /// silent, so a load is not reported as an edit.
    /// </summary>
    internal void SetInitialValue(string value) {
        loadingProperty = true;
        PropertyValue = value;
        loadingProperty = false;
    }

    /// <summary>
    /// Leaves _pd and _pc unassigned, so PropertyKey, PropertyName and the other members that read
    /// them need an instance made by the two-argument constructor.
    /// </summary>
    public PropertyControl() {
    }

    public event EventHandler<PropertyValueChangedEventArgs>? PropertyValueChanged;

    public event EventHandler<EventArgs>? EditStateChanged;

    [Browsable(false)]
    public string PropertyKey {
        [DebuggerStepThrough]
        get {
            return this._pd.Key;
        }
    }

    [Browsable(false)]
    public string PropertyName {
        [DebuggerStepThrough]
        get {
            return this._pd.Name;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual string PropertyValue {
        [DebuggerStepThrough]
        get {
            return this._propertyValue;
        }
        set {
            this._propertyValue = value;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool CanRestoreDefault {
        [DebuggerStepThrough]
        get {
            return this._canRestoreDefault;
        }
        protected set {
            this._canRestoreDefault = value;
        }
    }

    [Browsable(false)]
    public int VerticalSpacingPixels {
        [DebuggerStepThrough]
        get {
            return this._verticalSpacingPixels;
        }
        private set {
            this._verticalSpacingPixels = value;
        }
    }

    [Browsable(false)]
    public int HorizontalSpacingPixels {
        [DebuggerStepThrough]
        get {
            return this._horizontalSpacingPixels;
        }
        private set {
            this._horizontalSpacingPixels = value;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int LabelWidth {
        [DebuggerStepThrough]
        get {
            return this._labelWidth;
        }
        set {
            // Values below the default are raised to it: setting 100 gives 150, while setting 220
            // keeps 220.
            this._labelWidth = Math.Max(kDefaultLabelWidth, value);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public virtual string LabelSuffix {
        [DebuggerStepThrough]
        get {
            return this._colon;
        }
        set {
            this._colon = value;
        }
    }

    /// <summary>
    /// Redraw the User Interface after changes to the translation or other state.
    /// </summary>
    public virtual void RefreshUserInterface() {
    }

    protected void SetLabelText(Label label, string labelText) {
        label.Text = this.GetLabelText(labelText);
    }

    protected string GetLabelText(string labelText) {
        return labelText + this.LabelSuffix;
    }

    /// <summary>
    /// Restores the property value to the default value from the definition.
    /// </summary>
    /// <returns>Returns True if the property was changed, false otherwise.</returns>
    public virtual bool RestoreDefaultValue() {
        var defaultValue = this._pd.DefaultValue();
        // Ordinal comparison, so values that differ only in case or form, such as "1" and "01",
        // count as different and are replaced.
        if (!defaultValue.Equals(this.PropertyValue, StringComparison.Ordinal)) {
            // Goes through the possibly overridden setter, so a subclass control may raise its own
            // change event here.
            this.PropertyValue = defaultValue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the "Key" of a property value in the backing xml file 
    /// with the "Name" field from the PropertyDefintion in the Property Definitions.
    /// </summary>
    /// <param name="key">The property key.</param>
    /// <returns> If the Key is found in the PropertyDefinitions, it returns
    /// the Name attribute of that PropertyDefinition. Otherwise, it returns
    /// the original value of the key.
    /// </returns>
    protected string GetPropertyName(string key) {
        return this.GetPropertyName(key, key);
    }

    /// <summary>
    /// Falls back to the caller's text when the key has no definition, so an untranslated key keeps
    /// its text.
    /// </summary>
    protected string GetPropertyName(string key, string text) {
        if (this._pc.Definitions.ContainsKey(key)) {
            return this._pc.Definitions[key].Name;
        }
        return text;
    }

    protected static int ChooseControlWidth(int newWidth, int maximumWidth) {
        // A maximum of zero or less means no cap: (300, 250) gives 250, and (300, 0) gives 300.
        if (maximumWidth > 0) {
            return Math.Min(newWidth, maximumWidth);
        }
        return newWidth;
    }

    protected void OnPropertyValueChanged(object sender, EventArgs e) {
        this.DoPropertyValueChanged();
    }

    protected void DoPropertyValueChanged() {
        // The null check skips the work when nobody listens; the flag blocks both loads and nested
        // raises from inside a handler.
        if (!this.loadingProperty && this.PropertyValueChanged is not null) {
            this.loadingProperty = true;
            this.PropertyValueChanged?.Invoke(this, new PropertyValueChangedEventArgs(this.PropertyKey, this.PropertyValue));
            this.loadingProperty = false;
        }
    }

    protected override void OnEnter(EventArgs e) {
        base.OnEnter(e);
        // Focus entering any part of this control reports it as the sender of EditStateChanged.
        this.DoEditStateChanged(this);
    }

    public void DoEditStateChanged(object sender) {
        this.EditStateChanged?.Invoke(sender, new EventArgs());
    }

    public virtual void PeerPropertyValueChanged(PropertyValue propertyValue) {
        // Recomputed from the whole context on each peer change, and Enabled is only assigned when
        // the result differs.
        var enabled = this._pd.EvaluateEnabledDependency(this._pc);
        if (enabled != this.Enabled) {
            this.Enabled = enabled;
        }
    }

    protected void MoveToRightOfControl(Control leftControl, Control rightControl, bool addSpacer) {
        // X = left edge of leftControl + its width + rightControl's left margin + 2 when addSpacer
        // is set; e.g. 10 + 150 + 3 + 2 = 165, with the top aligned to leftControl.
        rightControl.Location = new Point(leftControl.Left + leftControl.Width + rightControl.Margin.Left 
            + (addSpacer ? HorizontalSpacingPixels : 0), leftControl.Top);
    }

    protected void MoveToRightOfControlLeftOnly(Control leftControl, Control rightControl, bool addSpacer) {
        // Same horizontal rule as MoveToRightOfControl, but rightControl keeps its current Top.
        rightControl.Location = new Point(leftControl.Left + leftControl.Width + rightControl.Margin.Left 
            + (addSpacer ? HorizontalSpacingPixels : 0), rightControl.Top);
    }

    protected int MeasureTextHeight(Font font) {
        int height;
        // Reading Handle creates the window handle if it does not exist yet; the sample string is
        // measured in a 1000x1000 box and the height is rounded up to whole pixels.
        using (var graphics = Graphics.FromHwnd(this.Handle)) {
            var size = new SizeF(1000f, 1000f);
            SizeF stringSize2 = graphics.MeasureString("AygT", font, size);
            height = (int)Math.Ceiling(stringSize2.Height);
        }
        return height;
    }

    protected static string GetSize(Size size) {
        var sb = new StringBuilder();
        // The d4 format pads to four digits, so a size of 80x17 gives "W=0080, H=0017".
        sb.Append($"W={size.Width:d4}");
        sb.Append($", H={size.Height:d4}");
        return sb.ToString();
    }

    protected static string GetLocation(Point location) {
        var sb = new StringBuilder();
        sb.Append($"L={location.X:d4}");
        sb.Append($", T={location.Y:d4}");
        return sb.ToString();
    }

    public static PropertyControl Create(PropertiesContext pc, PropertyDefinition pd) {
        // Each type string maps to one subclass; "list" and "tree" both give PropertyControlTree,
        // and "read-only" and "view-only" both give PropertyControlTextReadOnly.
        switch (pd.Type) {
            case "boolean": return new PropertyControlBoolean(pc, GetDefinition<PropertyDefinitionBoolean>(pd));
            case "bound-list": return new PropertyControlBoundList(pc, GetDefinition<PropertyDefinitionBoundList>(pd));
            case "button": return new PropertyControlButton(pc, GetDefinition<PropertyDefinitionButton>(pd));
            case "color": return new PropertyControlColor(pc, GetDefinition<PropertyDefinitionColor>(pd));
            case "enum": return new PropertyControlEnum(pc, GetDefinition<PropertyDefinitionEnum>(pd));
            case "enum-text": return new PropertyControlEnumText(pc, GetDefinition<PropertyDefinitionEnumText>(pd));
            case "file-path": return new PropertyControlFilePath(pc, GetDefinition<PropertyDefinitionFilePath>(pd));
            case "file-set": return new PropertyControlFileSet(pc, GetDefinition<PropertyDefinitionFileSet>(pd));
            case "folder": return new PropertyControlFolder(pc, GetDefinition<PropertyDefinitionFolder>(pd));
            case "folder-path": return new PropertyControlFolderPath(pc, GetDefinition<PropertyDefinitionFolderPath>(pd));
            case "image": return new PropertyControlImage(pc, GetDefinition<PropertyDefinitionImage>(pd));
            case "list": return new PropertyControlTree(pc, GetDefinition<PropertyDefinitionList>(pd));
            case "number": return new PropertyControlNumber(pc, GetDefinition<PropertyDefinitionNumber>(pd));
            case "slider": return new PropertyControlSlider(pc, GetDefinition<PropertyDefinitionSlider>(pd));
            case "subtitle": return new PropertyControlSubTitle(pc, GetDefinition<PropertyDefinitionSubTitle>(pd));
            case "text": return new PropertyControlText(pc, GetDefinition<PropertyDefinitionText>(pd));
            case "read-only": return new PropertyControlTextReadOnly(pc, GetDefinition<PropertyDefinitionTextReadOnly>(pd));
            case "view-only": return new PropertyControlTextReadOnly(pc, GetDefinition<PropertyDefinitionTextViewOnly>(pd));
            case "tree": return new PropertyControlTree(pc, GetDefinition<PropertyDefinitionTree>(pd));
            case "user": return new PropertyControlUser(pc, GetDefinition<PropertyDefinitionUser>(pd));
        }
        // An unknown type string is reported with the property's key and type.
        throw new ArgumentException($"PropertyControl for {pd.Key} ({pd.Type}) not found.");
    }

    private static T GetDefinition<T>(PropertyDefinition pd) where T : PropertyDefinition {
        // Throws when the definition object is not the class that the type string implies, so the
        // subclass constructors get correctly typed definitions.
        if (pd is T definition) {
            return definition;
        }
        throw new ArgumentException($"Unexpected type '{pd.Type}'; not {typeof(T)}");
    }

    public static PropertyControl? GetPropertyControl() {
        // Starts from the control WinApi returns for the current focus and searches upward as the
        // overload below does.
        return GetPropertyControl(WinApi.GetFrameworkControl(WinApi.GetFocus()));
    }

    public static PropertyControl? GetPropertyControl(Control? control) {
        // Checks the control itself, then each Parent in turn, and returns null when no ancestor
        // is a PropertyControl.
        while (control != null) {
            if (control is PropertyControl propertyControl) {
                return propertyControl;
            }
            control = control.Parent;
        }
        return null;
    }
}
