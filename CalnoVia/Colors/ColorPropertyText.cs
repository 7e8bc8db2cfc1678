namespace CalnoVia.Colors;

/// <summary>
/// The texts of the colour row and the colour editor: tool tips, palette labels, button texts
/// and the editor's title, given by the caller in the user's language.
/// </summary>
public class ColorPropertyText {
	public string ColorBoxTip { get; set; } = "Edit the color";
	public string GeneralPaletteLabel { get; set; } = "General colors";
	public string GeneralPaletteTip { get; set; } = "Choose a general color";
	public string ThemePaletteLabel { get; set; } = "Theme colors";
	public string ThemePaletteTip { get; set; } = "Choose a theme color";
	public string NewColorTip { get; set; } = "New color";
	public string CurrentColorTip { get; set; } = "Original color";
	public string OkButtonText { get; set; } = "OK";
	public string CancelButtonText { get; set; } = "Cancel";
	public string ColorEditorTitle { get; set; } = "Color";
}
