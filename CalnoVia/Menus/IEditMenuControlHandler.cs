namespace CalnoVia.Menus;

/// <summary>
/// Runs the Edit menu commands on one kind of control; obj is the focused control.
/// </summary>
public interface IEditMenuControlHandler {
	EditMenuCommandState GetCommandState(EditMenuManager editMenuManager, object obj);
	void Undo(EditMenuManager editMenuManager, object obj);
	void Redo(EditMenuManager editMenuManager, object obj);
	void Cut(EditMenuManager editMenuManager, object obj);
	void Copy(EditMenuManager editMenuManager, object obj);
	void Paste(EditMenuManager editMenuManager, object obj);
	void Delete(EditMenuManager editMenuManager, object obj);
	void SelectAll(EditMenuManager editMenuManager, object obj);
	void OpenEditor(EditMenuManager editMenuManager, object obj);
	void OpenEditorAlt(EditMenuManager editMenuManager, object obj);
	void Custom1(EditMenuManager editMenuManager, object obj);
	void Custom2(EditMenuManager editMenuManager, object obj);
	void Custom3(EditMenuManager editMenuManager, object obj);
	void Custom4(EditMenuManager editMenuManager, object obj);
}

/// <summary>
/// An editor window the Edit menu opens on a control's text (Open Editor, F7); Text holds the
/// edited text after DialogResult.OK.
/// </summary>
public interface IEditMenuEditor {
	string Text { get; }
	DialogResult ShowEditor(EditMenuManager editMenuManager, Control control, string name, string text, bool alt);
}
