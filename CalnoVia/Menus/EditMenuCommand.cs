namespace CalnoVia.Menus;

/// <summary>
/// The commands of the Edit menu; each one is run by the IEditMenuControlHandler method of the
/// same name.
/// </summary>
public enum EditMenuCommand {
	Undo,
	Redo,
	Cut,
	Copy,
	Paste,
	Delete,
	SelectAll,
	OpenEditor,
	OpenEditorAlt,
	Custom1,
	Custom2,
	Custom3,
	Custom4,
}

/// <summary>
/// The Edit commands a handler can run on a control at the moment; the menu items of the
/// commands not set are disabled.
/// </summary>
[Flags]
public enum EditMenuCommandState {
	None = 0,
	Undo = 1 << EditMenuCommand.Undo,
	Redo = 1 << EditMenuCommand.Redo,
	Cut = 1 << EditMenuCommand.Cut,
	Copy = 1 << EditMenuCommand.Copy,
	Paste = 1 << EditMenuCommand.Paste,
	Delete = 1 << EditMenuCommand.Delete,
	SelectAll = 1 << EditMenuCommand.SelectAll,
	OpenEditor = 1 << EditMenuCommand.OpenEditor,
	OpenEditorAlt = 1 << EditMenuCommand.OpenEditorAlt,
	Custom1 = 1 << EditMenuCommand.Custom1,
	Custom2 = 1 << EditMenuCommand.Custom2,
	Custom3 = 1 << EditMenuCommand.Custom3,
	Custom4 = 1 << EditMenuCommand.Custom4,
}
