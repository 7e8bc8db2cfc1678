namespace CalnoVia.PropertyControls;

/// <summary>
/// The user interface colour mode setting (ApplicationInformation.UserInterfaceColorMode):
/// Auto follows the operating system.
/// </summary>
public enum ColorModeType {
	Auto = -1,
	Light = 0,
	Dark = 1,
}
