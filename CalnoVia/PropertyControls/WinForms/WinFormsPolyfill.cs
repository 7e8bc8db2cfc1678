// In the namespace of the types it extends, so callers need no extra using.
namespace System.Windows.Forms;

/// <summary>
/// Newer Windows Forms members the code calls, built on what net48 has:
/// Clipboard.TryGetData (.NET 10) and FolderBrowserDialog.InitialDirectory (.NET Core 3).
/// </summary>
public static class WinFormsPolyfill {
	extension(Clipboard) {
		/// <summary>Gets the clipboard data of format as T; false when there is none of that type.</summary>
		public static bool TryGetData<T>(string format, out T data) {
			if (Clipboard.ContainsData(format) && Clipboard.GetData(format) is T value) {
				data = value;
				return true;
			}
			data = default!;
			return false;
		}
	}

	extension(FolderBrowserDialog dialog) {
		/// <summary>The folder the dialog opens in: net48's dialog starts at SelectedPath.</summary>
		public string InitialDirectory {
			get => dialog.SelectedPath;
			set => dialog.SelectedPath = value;
		}
	}
}
