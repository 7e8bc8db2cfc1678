using System.Globalization;

namespace CalnoVia.Windows;

/// <summary>
/// A window's position, size and state as a string ("state,x,y,width,height", the bounds of the
/// normal window) to keep in settings and restore later.
/// </summary>
public static class WindowPlacement {
	public static string GetPlacement(Form form) {
		Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
		FormWindowState state = form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : form.WindowState;
		return string.Join(",", new[] { (int)state, bounds.X, bounds.Y, bounds.Width, bounds.Height }
			.Select(i => i.ToString(CultureInfo.InvariantCulture)));
	}

	/// <summary>Restores a placement; a string not in the form GetPlacement writes is ignored.</summary>
	public static void SetPlacement(Form form, string placement) {
		string[] parts = placement.Split(',');
		if (parts.Length != 5) {
			return;
		}
		int[] values = new int[5];
		for (int i = 0; i < 5; i++) {
			if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i])) {
				return;
			}
		}
		form.StartPosition = FormStartPosition.Manual;
		form.WindowState = FormWindowState.Normal;
		form.Bounds = new Rectangle(values[1], values[2], values[3], values[4]);
		if ((FormWindowState)values[0] == FormWindowState.Maximized) {
			form.WindowState = FormWindowState.Maximized;
		}
	}
}

/// <summary>
/// Keeps a window on a screen.
/// </summary>
public static class WindowVisible {
	/// <summary>
	/// Moves the form so at least minVisibleWidth x minVisibleHeight pixels of it lie in the
	/// working area of the screen nearest to it.
	/// </summary>
	public static void EnsureVisible(Form form, int minVisibleWidth, int minVisibleHeight) {
		Rectangle area = Screen.GetWorkingArea(form.Bounds);
		Rectangle bounds = form.Bounds;
		int x = Math.Min(Math.Max(bounds.X, area.Left - bounds.Width + minVisibleWidth), area.Right - minVisibleWidth);
		// The title bar must stay reachable, so the top edge is kept inside the area.
		int y = Math.Min(Math.Max(bounds.Y, area.Top), area.Bottom - minVisibleHeight);
		if (x != bounds.X || y != bounds.Y) {
			form.Location = new Point(x, y);
		}
	}
}
