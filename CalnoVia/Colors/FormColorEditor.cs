/*
 * Keeps one colour in step across three views: the new-colour swatch, three 0–255 channel boxes
 * and a hex box, with a second swatch holding the starting colour. Every change, whether typed,
 * spun or picked from a palette, goes through the Color setter, which writes the swatch, channels
 * and hex box and raises the _updating flag so that their own change handlers do not feed the
 * value back in. The palette buttons pass their ColorsNeeded requests up as GeneralColorsNeeded
 * and ThemeColorsNeeded, and a palette pick stores its name together with the colour it gave;
 * ColorName returns that name only while the colour is unchanged.
 */
namespace CalnoVia.Colors;

using FlatCake.Controls;

/// <summary>
/// Edits a colour: red, green and blue values, a hex box and the general and theme palettes,
/// with the original colour shown beside the new one. After OK, ColorName is the palette name
/// picked last when the colour is still that pick (e.g. "@key"), else the hex value "#RRGGBB".
/// </summary>
public class FormColorEditor : Form {
	private readonly Panel _currentSwatch;
	private readonly Panel _newSwatch;
	private readonly NumericUpDown[] _channels = new NumericUpDown[3];
	private readonly TextBox _hexBox;
	private readonly ColorPaletteButton _generalPalette;
	private readonly ColorPaletteButton _themePalette;
	private readonly Label _generalLabel;
	private readonly Label _themeLabel;
	private readonly FlatButton _buttonOk;
	private readonly FlatButton _buttonCancel;
	private readonly ToolTip _toolTip = new();
	private ColorPropertyText _text = new();
	/// <summary>
	/// Name of the last palette pick; it is never cleared, and ColorName compares _pickedColor with
	/// the current colour instead.
	/// </summary>
	private string? _pickedName;
	private Color _pickedColor;
	/// <summary>
	/// True while the Color setter writes the channel and hex boxes, so their change handlers skip
	/// the writes the setter itself makes.
	/// </summary>
	private bool _updating;

	public event EventHandler? GeneralColorsNeeded;
	public event EventHandler? ThemeColorsNeeded;

	public FormColorEditor() {
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		ClientSize = new Size(330, 190);
		BackColor = FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);

		_currentSwatch = new Panel { Location = new Point(12, 12), Size = new Size(60, 30), BorderStyle = BorderStyle.FixedSingle };
		_newSwatch = new Panel { Location = new Point(72, 12), Size = new Size(60, 30), BorderStyle = BorderStyle.FixedSingle };
		string[] names = ["R", "G", "B"];
		for (int i = 0; i < 3; i++) {
			Controls.Add(new Label { Text = names[i], Location = new Point(150, 14 + i * 28), AutoSize = true });
			_channels[i] = new NumericUpDown { Location = new Point(170, 12 + i * 28), Width = 60, Maximum = 255 };
			_channels[i].ValueChanged += Channel_ValueChanged;
			Controls.Add(_channels[i]);
		}
		_hexBox = new TextBox { Location = new Point(240, 12), Width = 78, MaxLength = 7 };
		_hexBox.TextChanged += HexBox_TextChanged;
		_generalPalette = new ColorPaletteButton { Location = new Point(12, 60), Size = new Size(29, 21) };
		// The sender passed on is the palette button, so a handler can call AddColor on it; the
		// palette asks only while it holds no colours.
		_generalPalette.ColorsNeeded += (s, e) => GeneralColorsNeeded?.Invoke(s, e);
		_generalPalette.ColorSelected += Palette_ColorSelected;
		_generalLabel = new Label { Location = new Point(46, 63), AutoSize = true };
		_themePalette = new ColorPaletteButton { Location = new Point(12, 90), Size = new Size(29, 21) };
		_themePalette.ColorsNeeded += (s, e) => ThemeColorsNeeded?.Invoke(s, e);
		_themePalette.ColorSelected += Palette_ColorSelected;
		_themeLabel = new Label { Location = new Point(46, 93), AutoSize = true };
		_buttonOk = new FlatButton { Highlight = false, Location = new Point(110, 150), Size = new Size(100, 26), DialogResult = DialogResult.OK };
		_buttonCancel = new FlatButton { Highlight = false, Location = new Point(218, 150), Size = new Size(100, 26), DialogResult = DialogResult.Cancel };
		Controls.AddRange([_currentSwatch, _newSwatch, _hexBox, _generalPalette, _generalLabel, _themePalette, _themeLabel, _buttonOk, _buttonCancel]);
		AcceptButton = _buttonOk;
		CancelButton = _buttonCancel;
		// Called last, once every labelled control exists, so the default texts are shown before
		// any ColorPropertyText is assigned.
		ApplyText();
	}

	public ColorPropertyText ColorPropertyText {
		get => _text;
		set {
			_text = value;
			ApplyText();
		}
	}

	/// <summary>The colour the editor starts from, as hex ("#RRGGBB" or "RRGGBB").</summary>
	public string ColorHex {
		get => Color.ToHex();
		set {
			Color color = CssColor.HexToColor(value);
			// Only this setter changes the original-colour swatch; later edits change the new
			// swatch alone.
			_currentSwatch.BackColor = color;
			Color = color;
		}
	}

	public bool ShowThemePalette {
		get => _themePalette.Visible;
		// Control.Visible reads false while the form itself is not shown, so the getter reports
		// the setting reliably only on a visible form.
		set => _themePalette.Visible = _themeLabel.Visible = value;
	}

	/// <summary>The colour chosen: the palette name while the colour is the palette pick, else its hex.</summary>
	public string? ColorName => _pickedName != null && _pickedColor == Color ? _pickedName : "#" + Color.ToHex();

	/// <summary>The new colour.</summary>
	public Color Color {
		get => _newSwatch.BackColor;
		set {
			_updating = true;
			// Alpha is dropped, so the getter, and thus ColorName and ColorHex, always see an
			// opaque colour.
			_newSwatch.BackColor = Color.FromArgb(value.R, value.G, value.B);
			_channels[0].Value = value.R;
			_channels[1].Value = value.G;
			_channels[2].Value = value.B;
			// While the user types in the hex box its text is left alone, e.g. a half-typed "#1A"
			// is not replaced.
			if (!_hexBox.Focused) {
				_hexBox.Text = "#" + _newSwatch.BackColor.ToHex();
			}
			_updating = false;
		}
	}

	private void ApplyText() {
		Text = _text.ColorEditorTitle;
		_generalLabel.Text = _text.GeneralPaletteLabel;
		_themeLabel.Text = _text.ThemePaletteLabel;
		_buttonOk.Text = _text.OkButtonText;
		_buttonCancel.Text = _text.CancelButtonText;
		_toolTip.SetToolTip(_currentSwatch, _text.CurrentColorTip);
		_toolTip.SetToolTip(_newSwatch, _text.NewColorTip);
		_toolTip.SetToolTip(_generalPalette, _text.GeneralPaletteTip);
		_toolTip.SetToolTip(_themePalette, _text.ThemePaletteTip);
	}

	private void Channel_ValueChanged(object? sender, EventArgs e) {
		if (!_updating) {
			Color = Color.FromArgb((int)_channels[0].Value, (int)_channels[1].Value, (int)_channels[2].Value);
		}
	}

	private void HexBox_TextChanged(object? sender, EventArgs e) {
		string hex = _hexBox.Text.TrimStart('#');
		// Only 3- or 6-digit text is applied: "#F0" waits, "#F00" sets the colour; text written by
		// the setter is ignored through _updating.
		if (!_updating && (hex.Length == 3 || hex.Length == 6) && hex.IsHex()) {
			Color = CssColor.HexToColor(hex);
		}
	}

	private void Palette_ColorSelected(object? sender, EventArgs e) {
		if (sender is ColorPaletteButton palette && palette.ColorName.Length > 0) {
			// A name such as "@key" is no hex: its colour is the swatch's, which the palette holds.
			string name = palette.ColorName;
			Color = name.StartsWith("@", StringComparison.Ordinal) ? SwatchColor(palette, name) : CssColor.HexToColor(name);
			_pickedName = name;
			// Read back from the Color getter after the setter, so the opaque value is what
			// ColorName later compares against.
			_pickedColor = Color;
		}
	}

	/// <summary>
	/// Black when the palette holds no colour under that name.
	/// </summary>
	private static Color SwatchColor(ColorPaletteButton palette, string name) => palette.GetColor(name) ?? Color.Black;

	protected override void Dispose(bool disposing) {
		if (disposing) {
			_toolTip.Dispose();
		}
		base.Dispose(disposing);
	}
}
