/*
 * A WinForms property editor for one colour value: a label, a swatch button that opens a colour
 * dialog, one or two palette drop-down buttons and a free-text box. Every way of picking a colour
 * ends in the PropertyValue setter, which writes the text box. The text box's TextChanged handler
 * reports the change and reloads the colour from the properties file, and that colour is painted
 * on the swatch. The palette buttons request their entries through ColorsNeeded events: a fixed
 * list of hex codes for the general palette, and the colour properties under the "theme"
 * definition group for the theme palette. Layout places the controls left to right from LabelWidth
 * and leaves out the theme button when the definition does not ask for it.
 */
using FlatCake.Controls;
using CalnoVia.Colors;
using CssColor = CalnoVia.Colors.CssColor;
using CalnoVia.Properties;
using CalnoVia.Text;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace CalnoVia.PropertyControls;

public class PropertyControlColor : PropertyControl
{
    /// <summary>
    /// Colour shown on the swatch button; reloaded from the file value after each text change.
    /// </summary>
    private Color colorValue;
    /// <summary>
    /// Fixed at construction from the definition's ShowTheme; it drives the theme button's
    /// visibility, the layout chain and the editor dialog's theme palette.
    /// </summary>
    private readonly bool showTheme;
    /// <summary>
    /// Re-entry guard for TextBox1_TextChanged, so work done inside the handler cannot start a
    /// nested pass.
    /// </summary>
    private bool textChanging; // default false

    private string? _label;
    private ColorPropertyText colorPropertyText;
    private IContainer? components;
    private FlatTextBox? textBox1;
    private ColorPaletteButton? buttonGeneralPalette;
    private ColorPaletteButton? buttonThemePalette;
    private ToolTip? toolTip1;
    private ColorEditorButton? buttonColorBox;
    private FlatLabel? label1;

    public PropertyControlColor(PropertiesContext pc, PropertyDefinitionColor pd)
        : base(pc, pd)
    {
        // Must run first: every designer field below is used with the null-forgiving operator and
        // is only created here.
        InitializeComponent();
        CanRestoreDefault = true;
        colorPropertyText = new();
        colorValue = Color.Black;
        // Exposes the designer text box through the TextBox property.
        TextBox = textBox1;
        // Event wiring for the swatch and both palette buttons; the text box's TextChanged handler
        // is attached in InitializeComponent instead.
        InitializeColorBox();
        InitializePalette();
        InitializeTheme();
        // The setter pushes the three button tooltips into toolTip1, so the buttons must exist
        // already; the editor title fills the window-title template with the property name.
        ColorPropertyText = new()
        {
            ColorBoxTip = pc.GetName("ui.colorbox-editor-button-tip"),
            GeneralPaletteLabel = pc.GetName("ui.colorbox-general-palette-label"),
            GeneralPaletteTip = pc.GetName("ui.colorbox-general-palette-tip"),
            ThemePaletteLabel = pc.GetName("ui.colorbox-theme-palette-label"),
            ThemePaletteTip = pc.GetName("ui.colorbox-theme-palette-tip"),
            NewColorTip = pc.GetName("ui.colorbox-current-color-tip"),
            CurrentColorTip = pc.GetName("ui.colorbox-original-color-tip"),
            OkButtonText = pc.GetName("ui.button-ok"),
            CancelButtonText = pc.GetName("ui.button-cancel"),
            ColorEditorTitle = string.Format(pc.GetName("ui.items-edit-window-title"), pd.Name)
        };
        // The Label setter also sets label1's text, formatted through GetLabelText.
        Label = pd.Name;
        // Handler object built over this control and its text box.
        TextBoxPropertyEventHandlers cc = new(this, textBox1!);
        showTheme = pd.ShowTheme;
        // Hides the theme palette button when the definition has no theme; OnLayout reads the same
        // flag to skip the button when placing the text box.
        buttonThemePalette!.Visible = showTheme;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), MemberNotNull(nameof(_label))]
    public string Label
    {
        // Non-null in practice because the constructor assigns Label.
        get => _label!;
        set
        {
            _label = value;
            // The label shows the GetLabelText form of the name, while _label keeps the raw value.
            label1!.Text = GetLabelText(value);
        }
    }

    public override string PropertyValue
    {
        // The text box content is the property value; no separate copy is kept.
        get => textBox1!.Text;
        set
        {
            // Bare hex strings of 3 or 6 characters get a '#' prefix, e.g. "F0A" becomes "#F0A"
            // and "FF0000" becomes "#FF0000". A 4-character string such as "F0A1", or any text
            // already starting with '#', is stored as given. Empty or null is passed straight
            // through.
            if (!string.IsNullOrEmpty(value) && value[0] != '#' && value.IsHex())
            {
                if (value.Length == 3 || value.Length == 6)
                {
                    value = "#" + value;
                }
            }
            // When the text changes, the assignment raises TextChanged, which runs
            // TextBox1_TextChanged and reloads ColorValue from the file.
            textBox1!.Text = value;
            ShowColor();
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color ColorValue
    {
        get => colorValue;
        set
        {
            colorValue = value;
            // Repaints the swatch at once; setting this does not change the text box or the
            // property value.
            ShowColor();
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ColorPropertyText ColorPropertyText
    {
        get => colorPropertyText;
        // Stores the captions for later use by the editor dialog and updates the three button
        // tooltips right away.
        set
        {
            colorPropertyText = value;
            toolTip1!.SetToolTip(buttonColorBox!, value.ColorBoxTip);
            toolTip1!.SetToolTip(buttonGeneralPalette!, value.GeneralPaletteTip);
            toolTip1!.SetToolTip(buttonThemePalette!, value.ThemePaletteTip);
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FlatTextBox? TextBox { get; protected set; }

    protected void ShowColor()
    {
        // The swatch is drawn in its ForeColor; Refresh redraws it immediately instead of waiting
        // for the next paint.
        buttonColorBox!.ForeColor = ColorValue;
        buttonColorBox!.Refresh();
    }

    /// <summary>
    /// Reads the stored string for PropertyKey under the context's ParentElement, so the colour
    /// follows the file rather than the raw text box content. Subclasses can override this to read
    /// the colour from elsewhere.
    /// </summary>
    protected virtual Color GetColorFromPropertyValue() => GetColorFromText(_pc.File.GetValueString(_pc.ParentElement, PropertyKey, true));

    /// <summary>
    /// Null or empty text gives black. Any other text goes through CssColor.ColorValue, which turns
    /// it into a hex string, and then HexToColor.
    /// </summary>
    private static Color GetColorFromText(string? text) => string.IsNullOrEmpty(text) ? Color.Black : CssColor.HexToColor(CssColor.ColorValue(text));

    /// <summary>
    /// Re-applying the definition name makes the label text go through GetLabelText again.
    /// </summary>
    public override void RefreshUserInterface() => Label = _pd.Name;

    private void InitializeColorBox()
    {
        buttonColorBox!.Click += ButtonColorBox_Click;
        buttonColorBox!.KeyDown += ButtonColorBox_KeyDown;
    }

    private void ButtonColorBox_KeyDown(object? sender, KeyEventArgs e)
    {
        // Passes the button's key event on to this control's own KeyDown processing before
        // checking for the shortcut.
        base.OnKeyDown(e);
        // F7 on the focused swatch button opens the colour editor, the same as a click.
        if (e.KeyCode == Keys.F7)
        {
            OpenEditor();
        }
    }

    private void ButtonColorBox_Click(object? sender, EventArgs e) => OpenEditor();

    /// <summary>
    /// The dialog is disposed on exit by the using declaration. It starts from the current colour
    /// as hex, shares the caption set, and fills its palettes through the same handlers as the
    /// palette buttons. Only an OK result writes the chosen ColorName through PropertyValue, so the
    /// '#' prefixing and the TextChanged reload apply to it too. Cancel leaves the value untouched.
    /// </summary>
    private void OpenEditor()
    {
        using FormColorEditor d = new()
        {
            ColorPropertyText = colorPropertyText,
            ColorHex = ColorValue.ToHex(),
            ShowThemePalette = showTheme
        };
        d.GeneralColorsNeeded += ButtonGeneralPalette_ColorsNeeded;
        d.ThemeColorsNeeded += ButtonThemePalette_ColorsNeeded;
        DialogResult r = d.ShowDialog(this);
        if (r == DialogResult.OK)
        {
            PropertyValue = d.ColorName!;
        }
    }

    private void InitializePalette()
    {
        // Selecting from the general palette and from the theme palette both go to
        // ButtonPalette_ColorSelected.
        buttonGeneralPalette!.ColorSelected += ButtonPalette_ColorSelected;
        buttonGeneralPalette!.ColorsNeeded += ButtonGeneralPalette_ColorsNeeded;
    }

    /// <summary>
    /// The sender is passed on so the entries are added to whichever button or dialog raised the
    /// request.
    /// </summary>
    private void ButtonGeneralPalette_ColorsNeeded(object? sender, EventArgs? e) =>
        AddGeneralColors(sender, AddColorToPaletteButton);

    private void ButtonPalette_ColorSelected(object? sender, EventArgs e)
    {
        // Senders that are not a ColorPaletteButton are ignored.
        if (sender is ColorPaletteButton b)
        {
            // The button's ColorName goes through the PropertyValue setter. A bare hex name such
            // as "FF0000" from the general palette gets a '#' there, and a theme name such as
            // "@key" is stored as is.
            PropertyValue = b.ColorName;
        }
    }

    private void InitializeTheme()
    {
        buttonThemePalette!.ColorSelected += ButtonPalette_ColorSelected;
        buttonThemePalette!.ColorsNeeded += ButtonThemePalette_ColorsNeeded;
    }

    private void ButtonThemePalette_ColorsNeeded(object? sender, EventArgs? e) =>
        AddThemeColors(sender, AddColorToPaletteButton);

    private void TextBox1_TextChanged(object? sender, EventArgs e)
    {
        // If this handler raises TextChanged again while it runs, the nested call does nothing.
        // The flag is cleared in finally, so an exception cannot leave the handler disabled.
        if (!textChanging)
        {
            try
            {
                textChanging = true;
                // The change is reported before the colour is re-read from the file.
                DoPropertyValueChanged();
                // Sets the swatch colour from the file value. Null or empty text there shows
                // black.
                ColorValue = GetColorFromPropertyValue();
                ShowColor();
            }
            finally
            {
                textChanging = false;
            }
        }
    }

    /// <summary>
    /// Callback shape shared by the palette builders, so the code that produces the colours does
    /// not depend on what receives them.
    /// </summary>
    private delegate void ColorAdder(object? sender, string hexColor, string? name);

    private void AddColorToPaletteButton(object? sender, string hexColor, string? name)
    {
        if (sender is ColorPaletteButton b)
        {
            Color c = CssColor.HexToColor(hexColor);
            if (string.IsNullOrEmpty(name))
            {
                b.AddColor(c, hexColor);
            }
            else
            {
                b.AddColor(c, name);
            }
        }
    }

    private void AddThemeColors(object? sender, ColorAdder addColor)
    {
        // The theme palette is built from the definitions in the "theme" group, not from a fixed
        // list.
        PropertyDefinitionGroup g = _pc.Definitions.GetGroup("theme");
        ProcessColorGroup(sender, addColor, g);
    }

    /// <summary>
    /// Walks the tree depth first. Each child group's colour properties are added before that
    /// child's own subgroups. Properties held directly by the group passed in are not added here,
    /// only those of its descendants.
    /// </summary>
    private void ProcessColorGroup(object? sender, ColorAdder addColor, PropertyDefinitionGroup group)
    {
        foreach (KeyValuePair<string, PropertyDefinitionGroup> gr in group.Groups)
        {
            AddColorProperties(sender, addColor, gr.Value);
            // Recurses only when the child has subgroups, so leaf groups end the walk.
            if (gr.Value.Groups.Count > 0)
            {
                ProcessColorGroup(sender, addColor, gr.Value);
            }
        }
    }

    private void AddColorProperties(object? sender, ColorAdder addColor, PropertyDefinitionGroup group)
    {
        foreach (KeyValuePair<string, PropertyDefinition> dr in group.Properties)
        {
            // Only colour definitions whose Class equals "color", ignoring case, become palette
            // entries. Other properties in the group are skipped.
            if (dr.Value is PropertyDefinitionColor cc && cc.Class.EqualsIgnoreCase("color"))
            {
                // Reads the property's current value by key and converts it. An unset value gives
                // black, so it still shows up as an entry.
                Color c = GetColorFromText(_pc.File.GetValueString(cc.Key, true));
                // The colour is converted back to hex for the swatch. The entry is named '@' plus
                // the property key, and that name is what a selection writes into PropertyValue.
                addColor(sender, c.ToHex(), "@" + cc.Key);
            }
        }
    }

    /// <summary>
    /// Static list of general palette entries, mostly in rows of six. None has a name, so each
    /// entry is labelled with its own hex string. A trailing run mixes three- and six-character
    /// codes, and a pick from it is '#'-prefixed by the PropertyValue setter.
    /// </summary>
    private static void AddGeneralColors(object? sender, ColorAdder addColor)
    {
        addColor(sender, "330000", string.Empty);
        addColor(sender, "333300", string.Empty);
        addColor(sender, "336600", string.Empty);
        addColor(sender, "339900", string.Empty);
        addColor(sender, "33CC00", string.Empty);
        addColor(sender, "33FF00", string.Empty);

        addColor(sender, "66FF00", string.Empty);
        addColor(sender, "66CC00", string.Empty);
        addColor(sender, "669900", string.Empty);
        addColor(sender, "666600", string.Empty);
        addColor(sender, "663300", string.Empty);
        addColor(sender, "660000", string.Empty);

        addColor(sender, "FF0000", string.Empty);
        addColor(sender, "FF3300", string.Empty);
        addColor(sender, "FF6600", string.Empty);
        addColor(sender, "FF9900", string.Empty);
        addColor(sender, "FFCC00", string.Empty);
        addColor(sender, "FFFF00", string.Empty);

        addColor(sender, "330033", string.Empty);
        addColor(sender, "333333", string.Empty);
        addColor(sender, "336633", string.Empty);
        addColor(sender, "339933", string.Empty);
        addColor(sender, "33CC33", string.Empty);
        addColor(sender, "33FF33", string.Empty);

        addColor(sender, "66FF33", string.Empty);
        addColor(sender, "66CC33", string.Empty);
        addColor(sender, "669933", string.Empty);
        addColor(sender, "666633", string.Empty);
        addColor(sender, "663333", string.Empty);
        addColor(sender, "660033", string.Empty);

        addColor(sender, "FF0033", string.Empty);
        addColor(sender, "FF3333", string.Empty);
        addColor(sender, "FF6633", string.Empty);
        addColor(sender, "FF9933", string.Empty);
        addColor(sender, "FFCC33", string.Empty);
        addColor(sender, "FFFF33", string.Empty);

        addColor(sender, "330066", string.Empty);
        addColor(sender, "333366", string.Empty);
        addColor(sender, "336666", string.Empty);
        addColor(sender, "339966", string.Empty);
        addColor(sender, "33CC66", string.Empty);
        addColor(sender, "33FF66", string.Empty);

        addColor(sender, "66FF66", string.Empty);
        addColor(sender, "66CC66", string.Empty);
        addColor(sender, "669966", string.Empty);
        addColor(sender, "666666", string.Empty);
        addColor(sender, "663366", string.Empty);
        addColor(sender, "660066", string.Empty);

        addColor(sender, "FF0066", string.Empty);
        addColor(sender, "FF3366", string.Empty);
        addColor(sender, "FF6666", string.Empty);
        addColor(sender, "FF9966", string.Empty);
        addColor(sender, "FFCC66", string.Empty);
        addColor(sender, "FFFF66", string.Empty);

        addColor(sender, "330099", string.Empty);
        addColor(sender, "333399", string.Empty);
        addColor(sender, "336699", string.Empty);
        addColor(sender, "339999", string.Empty);
        addColor(sender, "33CC99", string.Empty);
        addColor(sender, "33FF99", string.Empty);

        addColor(sender, "66FF99", string.Empty);
        addColor(sender, "66CC99", string.Empty);
        addColor(sender, "669999", string.Empty);
        addColor(sender, "666699", string.Empty);
        addColor(sender, "663399", string.Empty);
        addColor(sender, "660099", string.Empty);

        addColor(sender, "FF0099", string.Empty);
        addColor(sender, "FF3399", string.Empty);
        addColor(sender, "FF6699", string.Empty);
        addColor(sender, "FF9999", string.Empty);
        addColor(sender, "FFCC99", string.Empty);
        addColor(sender, "FFFF99", string.Empty);

        addColor(sender, "3300CC", string.Empty);
        addColor(sender, "3333CC", string.Empty);
        addColor(sender, "3366CC", string.Empty);
        addColor(sender, "3399CC", string.Empty);
        addColor(sender, "33CCCC", string.Empty);
        addColor(sender, "33FFCC", string.Empty);

        addColor(sender, "66FFCC", string.Empty);
        addColor(sender, "66CCCC", string.Empty);
        addColor(sender, "6699CC", string.Empty);
        addColor(sender, "6666CC", string.Empty);
        addColor(sender, "6633CC", string.Empty);
        addColor(sender, "6600CC", string.Empty);

        addColor(sender, "FF00CC", string.Empty);
        addColor(sender, "FF33CC", string.Empty);
        addColor(sender, "FF66CC", string.Empty);
        addColor(sender, "FF99CC", string.Empty);
        addColor(sender, "FFCCCC", string.Empty);
        addColor(sender, "FFFFCC", string.Empty);

        addColor(sender, "3300FF", string.Empty);
        addColor(sender, "3333FF", string.Empty);
        addColor(sender, "3366FF", string.Empty);
        addColor(sender, "3399FF", string.Empty);
        addColor(sender, "33CCFF", string.Empty);
        addColor(sender, "33FFFF", string.Empty);

        addColor(sender, "66FFFF", string.Empty);
        addColor(sender, "66CCFF", string.Empty);
        addColor(sender, "6699FF", string.Empty);
        addColor(sender, "6666FF", string.Empty);
        addColor(sender, "6633FF", string.Empty);
        addColor(sender, "6600FF", string.Empty);

        addColor(sender, "FF00FF", string.Empty);
        addColor(sender, "FF33FF", string.Empty);
        addColor(sender, "FF66FF", string.Empty);
        addColor(sender, "FF99FF", string.Empty);
        addColor(sender, "FFCCFF", string.Empty);
        addColor(sender, "FFFFFF", string.Empty);

        addColor(sender, "0000FF", string.Empty);
        addColor(sender, "0033FF", string.Empty);
        addColor(sender, "0066FF", string.Empty);
        addColor(sender, "0099FF", string.Empty);
        addColor(sender, "00CCFF", string.Empty);
        addColor(sender, "00FFFF", string.Empty);

        addColor(sender, "99FFFF", string.Empty);
        addColor(sender, "99CCFF", string.Empty);
        addColor(sender, "9999FF", string.Empty);
        addColor(sender, "9966FF", string.Empty);
        addColor(sender, "9933FF", string.Empty);
        addColor(sender, "9900FF", string.Empty);

        addColor(sender, "CC00FF", string.Empty);
        addColor(sender, "CC33FF", string.Empty);
        addColor(sender, "CC66FF", string.Empty);
        addColor(sender, "CC99FF", string.Empty);
        addColor(sender, "CCCCFF", string.Empty);
        addColor(sender, "CCFFFF", string.Empty);

        addColor(sender, "0000CC", string.Empty);
        addColor(sender, "0033CC", string.Empty);
        addColor(sender, "0066CC", string.Empty);
        addColor(sender, "0099CC", string.Empty);
        addColor(sender, "00CCCC", string.Empty);
        addColor(sender, "00FFCC", string.Empty);

        addColor(sender, "99FFCC", string.Empty);
        addColor(sender, "99CCCC", string.Empty);
        addColor(sender, "9999CC", string.Empty);
        addColor(sender, "9966CC", string.Empty);
        addColor(sender, "9933CC", string.Empty);
        addColor(sender, "9900CC", string.Empty);

        addColor(sender, "CC00CC", string.Empty);
        addColor(sender, "CC33CC", string.Empty);
        addColor(sender, "CC66CC", string.Empty);
        addColor(sender, "CC99CC", string.Empty);
        addColor(sender, "CCCCCC", string.Empty);
        addColor(sender, "CCFFCC", string.Empty);

        addColor(sender, "000099", string.Empty);
        addColor(sender, "003399", string.Empty);
        addColor(sender, "006699", string.Empty);
        addColor(sender, "009999", string.Empty);
        addColor(sender, "00CC99", string.Empty);
        addColor(sender, "00FF99", string.Empty);

        addColor(sender, "99FF99", string.Empty);
        addColor(sender, "99CC99", string.Empty);
        addColor(sender, "999999", string.Empty);
        addColor(sender, "996699", string.Empty);
        addColor(sender, "993399", string.Empty);
        addColor(sender, "990099", string.Empty);

        addColor(sender, "CC0099", string.Empty);
        addColor(sender, "CC3399", string.Empty);
        addColor(sender, "CC6699", string.Empty);
        addColor(sender, "CC9999", string.Empty);
        addColor(sender, "CCCC99", string.Empty);
        addColor(sender, "CCFF99", string.Empty);

        addColor(sender, "000066", string.Empty);
        addColor(sender, "003366", string.Empty);
        addColor(sender, "006666", string.Empty);
        addColor(sender, "009966", string.Empty);
        addColor(sender, "00CC66", string.Empty);
        addColor(sender, "00FF66", string.Empty);

        addColor(sender, "99FF66", string.Empty);
        addColor(sender, "99CC66", string.Empty);
        addColor(sender, "999966", string.Empty);
        addColor(sender, "996666", string.Empty);
        addColor(sender, "993366", string.Empty);
        addColor(sender, "990066", string.Empty);

        addColor(sender, "CC0066", string.Empty);
        addColor(sender, "CC3366", string.Empty);
        addColor(sender, "CC6666", string.Empty);
        addColor(sender, "CC9966", string.Empty);
        addColor(sender, "CCCC66", string.Empty);
        addColor(sender, "CCFF66", string.Empty);

        addColor(sender, "000033", string.Empty);
        addColor(sender, "003333", string.Empty);
        addColor(sender, "006633", string.Empty);
        addColor(sender, "009933", string.Empty);
        addColor(sender, "00CC33", string.Empty);
        addColor(sender, "00FF33", string.Empty);

        addColor(sender, "99FF33", string.Empty);
        addColor(sender, "99CC33", string.Empty);
        addColor(sender, "999933", string.Empty);
        addColor(sender, "996633", string.Empty);
        addColor(sender, "993333", string.Empty);
        addColor(sender, "990033", string.Empty);

        addColor(sender, "CC0033", string.Empty);
        addColor(sender, "CC3333", string.Empty);
        addColor(sender, "CC6633", string.Empty);
        addColor(sender, "CC9933", string.Empty);
        addColor(sender, "CCCC33", string.Empty);
        addColor(sender, "CCFF33", string.Empty);

        addColor(sender, "000000", string.Empty);
        addColor(sender, "003300", string.Empty);
        addColor(sender, "006600", string.Empty);
        addColor(sender, "009900", string.Empty);
        addColor(sender, "00CC00", string.Empty);
        addColor(sender, "00FF00", string.Empty);

        addColor(sender, "99FF00", string.Empty);
        addColor(sender, "99CC00", string.Empty);
        addColor(sender, "999900", string.Empty);
        addColor(sender, "996600", string.Empty);
        addColor(sender, "993300", string.Empty);
        addColor(sender, "990000", string.Empty);

        addColor(sender, "CC0000", string.Empty);
        addColor(sender, "CC3300", string.Empty);
        addColor(sender, "CC6600", string.Empty);
        addColor(sender, "CC9900", string.Empty);
        addColor(sender, "CCCC00", string.Empty);
        addColor(sender, "CCFF00", string.Empty);

        addColor(sender, "000", string.Empty);
        addColor(sender, "111", string.Empty);
        addColor(sender, "222", string.Empty);
        addColor(sender, "333", string.Empty);
        addColor(sender, "444", string.Empty);
        addColor(sender, "555", string.Empty);
        addColor(sender, "666", string.Empty);
        addColor(sender, "707070", string.Empty);
        addColor(sender, "777", string.Empty);
        addColor(sender, "808080", string.Empty);
        addColor(sender, "888", string.Empty);
        addColor(sender, "999", string.Empty);
        addColor(sender, "AAA", string.Empty);
        addColor(sender, "BBB", string.Empty);
        addColor(sender, "CCC", string.Empty);
        addColor(sender, "DDD", string.Empty);
        addColor(sender, "EEE", string.Empty);
        addColor(sender, "FFF", string.Empty);
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
        // Fixing both the minimum and maximum width to LabelWidth keeps every label the same
        // width. A zero maximum height leaves the height free so long text can wrap.
        label1!.MaximumSize = new Size(LabelWidth, 0);
        label1.MinimumSize = label1.MaximumSize;
        // The swatch starts where the label column ends. Each following control is then placed to
        // the right of the one before it, overriding the designer positions.
        buttonColorBox!.Left = LabelWidth;
        MoveToRightOfControl(buttonColorBox!, buttonGeneralPalette!, true);
        // With the theme button hidden, the text box is placed right after the general palette
        // button so no gap is left.
        if (showTheme)
        {
            MoveToRightOfControl(buttonGeneralPalette!, buttonThemePalette!, true);
            MoveToRightOfControlLeftOnly(buttonThemePalette!, textBox1!, true);
        }
        else
        {
            MoveToRightOfControlLeftOnly(buttonGeneralPalette!, textBox1!, true);
        }

        // Positions are set before the base layout runs.
        base.OnLayout(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        // Stretches the text box to the control's right edge. For example, with a width of 550 and
        // the text box at Left 253 it becomes 297 wide.
        textBox1!.Width = Width - textBox1.Left;
        base.OnSizeChanged(e);
    }
    #region Designer
    protected override void Dispose(bool disposing)
    {
        // components owns the ToolTip created in InitializeComponent, so disposing it frees the
        // tooltip.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer setup: it creates the child controls, sets their starting sizes and attaches the
    /// only TextChanged handler. OnLayout later overrides the designer locations.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        textBox1 = new FlatTextBox();
        buttonColorBox = new ColorEditorButton();
        buttonGeneralPalette = new ColorPaletteButton();
        buttonThemePalette = new ColorPaletteButton();
        toolTip1 = new ToolTip(components);
        label1 = new FlatLabel();
        SuspendLayout();
        // 
        // textBox1
        // 
        textBox1.AcceptsReturn = true;
        textBox1.AutoSize = false;
        textBox1.Location = new Point(253, 0);
        textBox1.Margin = new Padding(0);
        textBox1.MinimumSize = new Size(75, 21);
        textBox1.Name = "textBox1";
        textBox1.Size = new Size(297, 28);
        textBox1.StaticFontSize = 10F;
        textBox1.TabIndex = 4;
        textBox1.TextChanged += TextBox1_TextChanged;
        // 
        // buttonColorBox
        // 
        buttonColorBox.Location = new Point(150, 4);
        buttonColorBox.Margin = new Padding(0);
        buttonColorBox.MaximumSize = new Size(30, 21);
        buttonColorBox.MinimumSize = new Size(30, 21);
        buttonColorBox.Name = "buttonColorBox";
        buttonColorBox.Size = new Size(30, 21);
        buttonColorBox.TabIndex = 1;
        // 
        // buttonGeneralPalette
        // 
        buttonGeneralPalette.Location = new Point(185, 4);
        buttonGeneralPalette.Margin = new Padding(0);
        buttonGeneralPalette.MaximumSize = new Size(29, 21);
        buttonGeneralPalette.MinimumSize = new Size(29, 21);
        buttonGeneralPalette.Name = "buttonGeneralPalette";
        buttonGeneralPalette.Size = new Size(29, 21);
        buttonGeneralPalette.TabIndex = 2;
        // 
        // buttonThemePalette
        // 
        buttonThemePalette.Location = new Point(219, 4);
        buttonThemePalette.Margin = new Padding(0);
        buttonThemePalette.MaximumSize = new Size(29, 21);
        buttonThemePalette.MinimumSize = new Size(29, 21);
        buttonThemePalette.Name = "buttonThemePalette";
        buttonThemePalette.Size = new Size(29, 21);
        buttonThemePalette.TabIndex = 3;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(0, 4);
        label1.Margin = new Padding(0);
        label1.MaximumSize = new Size(150, 0);
        label1.MinimumSize = new Size(150, 21);
        label1.Name = "label1";
        label1.Size = new Size(150, 21);
        label1.TabIndex = 5;
        label1.Text = "";
        label1.TextAlign = ContentAlignment.TopRight;
        // 
        // PropertyControlColor
        // 
        AutoScaleMode = AutoScaleMode.None;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(label1);
        Controls.Add(buttonThemePalette);
        Controls.Add(buttonGeneralPalette);
        Controls.Add(buttonColorBox);
        Controls.Add(textBox1);
        Margin = new Padding(0);
        Name = "PropertyControlColor";
        Size = new Size(550, 28);
        ResumeLayout(false);
    }
    #endregion
}
