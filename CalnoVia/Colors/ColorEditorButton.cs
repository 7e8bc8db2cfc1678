namespace CalnoVia.Colors;

/// <summary>
/// A button showing a colour swatch, filled with its ForeColor.
/// </summary>
public class ColorEditorButton : Button {
	public ColorEditorButton() {
		FlatStyle = FlatStyle.Flat;
		FlatAppearance.BorderColor = Color.FromArgb(160, 160, 160);
		BackColor = Color.White;
		Text = string.Empty;
	}

	protected override void OnPaint(PaintEventArgs pevent) {
		base.OnPaint(pevent);
		Rectangle swatch = ClientRectangle;
		swatch.Inflate(-3, -3);
		using SolidBrush brush = new(ForeColor);
		pevent.Graphics.FillRectangle(brush, swatch);
	}
}
