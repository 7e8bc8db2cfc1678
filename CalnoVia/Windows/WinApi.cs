using System.Runtime.InteropServices;

namespace CalnoVia.Windows;

/// <summary>
/// The focused window: user32's GetFocus on Windows; elsewhere (Mono) the handle of the
/// innermost active control of the active form.
/// </summary>
public static class WinApi {
	private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

	public static IntPtr GetFocus() {
		if (IsWindows) {
			return NativeGetFocus();
		}
		Control? focused = null;
		if (Form.ActiveForm is Form active) {
			focused = InnermostActiveControl(active);
		}
		if (focused == null) {
			// Without an active window (e.g. a display with no window manager) the last open form
			// that holds the focus is used.
			foreach (Form form in Application.OpenForms) {
				if (InnermostActiveControl(form) is Control control && control.Focused) {
					focused = control;
				}
			}
		}
		return focused != null && focused.IsHandleCreated ? focused.Handle : IntPtr.Zero;
	}

	/// <summary>The Windows Forms control of a window handle, or of its nearest parent window that has one.</summary>
	public static Control? GetFrameworkControl(IntPtr handle) {
		return handle == IntPtr.Zero ? null : Control.FromChildHandle(handle);
	}

	private static Control? InnermostActiveControl(ContainerControl container) {
		Control? control = container.ActiveControl;
		while (control is ContainerControl inner && inner.ActiveControl != null) {
			control = inner.ActiveControl;
		}
		// A control that is no container keeps its focused child (e.g. the text box inside a
		// FlatTextBox) out of ActiveControl.
		while (control != null && !control.Focused && FocusedChild(control) is Control child) {
			control = child;
		}
		return control;
	}

	private static Control? FocusedChild(Control control) {
		foreach (Control child in control.Controls) {
			if (child.ContainsFocus) {
				return child;
			}
		}
		return null;
	}

	[DllImport("user32.dll", EntryPoint = "GetFocus")]
	private static extern IntPtr NativeGetFocus();
}
