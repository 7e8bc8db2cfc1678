namespace CalnoVia.WinForms;

public static class WinFormsExtensions {
	/// <summary>
	/// Layout handler of a bottom panel of OK/Cancel buttons: lines its visible buttons up from
	/// the right edge, the highest tab index rightmost (OK, then Cancel), keeping their margins,
	/// and keeps the panel tall enough for them (an auto-sized panel can collapse on Mono).
	/// </summary>
	public static void BottomButtonPanel_Layout(object? sender, LayoutEventArgs e) {
		if (sender is not Control panel) {
			return;
		}
		var buttons = panel.Controls.OfType<Control>()
			.Where(c => c.Visible)
			.OrderByDescending(c => c.TabIndex)
			.ToList();
		int right = panel.ClientSize.Width - panel.Padding.Right;
		int height = 0;
		foreach (Control button in buttons) {
			right -= button.Margin.Right + button.Width;
			button.Location = new Point(right, button.Top);
			right -= button.Margin.Left;
			height = Math.Max(height, button.Bottom + button.Margin.Bottom + panel.Padding.Bottom);
		}
		if (panel.MinimumSize.Height < height) {
			panel.MinimumSize = new Size(panel.MinimumSize.Width, height);
		}
	}

	/// <summary>The form that holds the control, or the owner of a control that is itself a form.</summary>
	public static Form? GetOwnerForm(this Control control) {
		if (control is Form form) {
			return form.Owner ?? form;
		}
		return control.FindForm();
	}
}
