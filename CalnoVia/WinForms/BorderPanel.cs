namespace CalnoVia.WinForms;

/// <summary>
/// A panel with a border of BorderWidth pixels drawn inside its edge, in BorderColor; its padding
/// keeps children off the border.
/// </summary>
public class BorderPanel : Panel {
	private int _borderWidth = 1;

	public BorderPanel() {
		SetStyle(ControlStyles.ResizeRedraw, true);
		Padding = new Padding(_borderWidth);
	}

	public Color BorderColor { get; set; } = Color.FromArgb(204, 204, 204);

	public int BorderWidth {
		get => _borderWidth;
		set {
			_borderWidth = value;
			Padding = new Padding(value);
			Invalidate();
		}
	}

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint(e);
		if (_borderWidth > 0) {
			using Pen pen = new(BorderColor, _borderWidth);
			int half = _borderWidth / 2;
			e.Graphics.DrawRectangle(pen, half, half, Width - _borderWidth, Height - _borderWidth);
		}
	}
}
