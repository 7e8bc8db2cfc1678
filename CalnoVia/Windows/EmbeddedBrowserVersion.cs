using Microsoft.Win32;

namespace CalnoVia.Windows;

/// <summary>
/// The rendering mode of the WebBrowser control in this program: on Windows the per-program
/// browser emulation value under HKEY_CURRENT_USER; other systems have no such setting.
/// </summary>
public static class EmbeddedBrowserVersion {
	public enum Version {
		IE7 = 7000,
		IE8 = 8000,
		IE9 = 9000,
		IE10 = 10000,
		IE11 = 11001,
	}

	/// <summary>
	/// Whether the WebBrowser control shows pages here: Internet Explorer's, on Windows under the
	/// .NET Framework. Mono's WebBrowser has no engine and stays blank.
	/// </summary>
	public static bool IsAvailable =>
		Environment.OSVersion.Platform == PlatformID.Win32NT && Type.GetType("Mono.Runtime") == null;

	private const string kEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

	public static void SetVersion(Version version) {
		if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
			return;
		}
		string exeName = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule!.FileName);
		using RegistryKey? key = Registry.CurrentUser.CreateSubKey(kEmulationKey);
		if (key != null && !Equals(key.GetValue(exeName), (int)version)) {
			key.SetValue(exeName, (int)version, RegistryValueKind.DWord);
		}
	}
}
