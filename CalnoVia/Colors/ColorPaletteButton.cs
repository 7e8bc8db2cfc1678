namespace CalnoVia.Colors;

/// <summary>
/// A button that drops down a grid of colour swatches. The colours are asked for (ColorsNeeded,
/// whose handler calls AddColor) the first time it opens; a pick sets ColorName and raises
/// ColorSelected.
/// </summary>
public class ColorPaletteButton : Button {
	private const int kSwatchSize = 16;
	private const int kColumns = 18;
	private readonly List<(Color Color, string Name)> _colors = [];
	private readonly ToolTip _toolTip = new();

	public event EventHandler? ColorsNeeded;
	public event EventHandler? ColorSelected;

	public ColorPaletteButton() {
		FlatStyle = FlatStyle.Flat;
		FlatAppearance.BorderColor = Color.FromArgb(160, 160, 160);
		BackColor = Color.White;
		Text = string.Empty;
	}

	/// <summary>The name of the colour picked last (a hex value or a reference such as "@key").</summary>
	public string ColorName { get; private set; } = string.Empty;

	public void AddColor(Color color, string name) => _colors.Add((color, name));

	/// <summary>The colour added under name; null when there is none.</summary>
	public Color? GetColor(string name) {
		foreach (var (color, colorName) in _colors) {
			if (colorName == name) {
				return color;
			}
		}
		return null;
	}

	protected override void OnClick(EventArgs e) {
		base.OnClick(e);
		if (_colors.Count == 0) {
			ColorsNeeded?.Invoke(this, EventArgs.Empty);
		}
		if (_colors.Count == 0) {
			return;
		}
		ToolStripDropDown dropDown = new() { Padding = new Padding(2) };
		dropDown.Items.Add(new ToolStripControlHost(CreateGrid(dropDown)) { Padding = Padding.Empty, Margin = Padding.Empty });
		dropDown.Closed += (_, _) => dropDown.Dispose();
		dropDown.Show(this, new Point(0, Height));
	}

	private Control CreateGrid(ToolStripDropDown dropDown) {
		int rows = (_colors.Count + kColumns - 1) / kColumns;
		int columns = Math.Min(kColumns, _colors.Count);
		FlowLayoutPanel grid = new() {
			Size = new Size(columns * (kSwatchSize + 2), rows * (kSwatchSize + 2)),
			Margin = Padding.Empty,
			Padding = Padding.Empty,
		};
		foreach (var (color, name) in _colors) {
			Panel swatch = new() {
				BackColor = color,
				Size = new Size(kSwatchSize, kSwatchSize),
				Margin = new Padding(1),
				BorderStyle = BorderStyle.FixedSingle,
				Cursor = Cursors.Hand,
			};
			_toolTip.SetToolTip(swatch, name);
			swatch.Click += (_, _) => {
				dropDown.Close();
				Select(name);
			};
			grid.Controls.Add(swatch);
		}
		return grid;
	}

	/// <summary>Picks the colour of name, as a click on its swatch does.</summary>
	public void Select(string name) {
		ColorName = name;
		ColorSelected?.Invoke(this, EventArgs.Empty);
	}

	protected override void OnPaint(PaintEventArgs pevent) {
		base.OnPaint(pevent);
		// Four small swatches mark the button as a palette.
		Rectangle r = ClientRectangle;
		int w = (r.Width - 8) / 2, h = (r.Height - 8) / 2;
		Color[] marks = [Color.Red, Color.Gold, Color.RoyalBlue, Color.SeaGreen];
		for (int i = 0; i < 4; i++) {
			using SolidBrush brush = new(marks[i]);
			pevent.Graphics.FillRectangle(brush, 3 + (i % 2) * (w + 2), 3 + (i / 2) * (h + 2), w, h);
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			_toolTip.Dispose();
		}
		base.Dispose(disposing);
	}
}
