/*
 * Decides which Edit commands apply to a combo box and runs them. EditMenuManager asks
 * GetCommandState before calling any command method and runs only the commands it returns, so the
 * command methods cast obj without checking it. Only Cut, Copy, Paste, Delete and Select All are
 * ever offered.
 */
namespace CalnoVia.Menus;

/// <summary>
/// Edit menu commands on the text part of an editable combo box; a drop-down list only copies.
/// </summary>
public class ComboBoxHandler : IEditMenuControlHandler {
	public EditMenuCommandState GetCommandState(EditMenuManager editMenuManager, object obj) {
		var state = EditMenuCommandState.None;
		if (obj is not ComboBox comboBox) {
			return state;
		}
		// A DropDownList or a disabled box counts as not editable, so it can only be copied from.
		bool editable = comboBox.DropDownStyle != ComboBoxStyle.DropDownList && comboBox.Enabled;
		// A drop-down list has no text selection, so all of its shown text counts as selected: a
		// list showing "Smith" offers Copy and nothing else.
		bool hasSelection = editable ? comboBox.SelectionLength > 0 : comboBox.Text.Length > 0;
		if (hasSelection) state |= EditMenuCommandState.Copy;
		if (editable && comboBox.SelectionLength > 0) state |= EditMenuCommandState.Cut | EditMenuCommandState.Delete;
		if (editable && Clipboard.ContainsText()) state |= EditMenuCommandState.Paste;
		if (editable && comboBox.Text.Length > 0) state |= EditMenuCommandState.SelectAll;
		return state;
	}

	/// <summary>
	/// Undo, Redo and the editor and custom commands are never set in the state, so these bodies
	/// stay empty.
	/// </summary>
	public void Undo(EditMenuManager editMenuManager, object obj) { }
	public void Redo(EditMenuManager editMenuManager, object obj) { }

	public void Cut(EditMenuManager editMenuManager, object obj) {
		var comboBox = (ComboBox)obj;
		Clipboard.SetText(comboBox.SelectedText);
		// Clearing SelectedText removes the cut text from the edit part.
		comboBox.SelectedText = string.Empty;
	}

	public void Copy(EditMenuManager editMenuManager, object obj) {
		var comboBox = (ComboBox)obj;
		// Must match GetCommandState: the whole text for a list, otherwise only the selection.
		string text = comboBox.DropDownStyle == ComboBoxStyle.DropDownList ? comboBox.Text : comboBox.SelectedText;
		if (text.Length > 0) Clipboard.SetText(text);
	}

	public void Paste(EditMenuManager editMenuManager, object obj) => ((ComboBox)obj).SelectedText = Clipboard.GetText();

	public void Delete(EditMenuManager editMenuManager, object obj) => ((ComboBox)obj).SelectedText = string.Empty;

	public void SelectAll(EditMenuManager editMenuManager, object obj) => ((ComboBox)obj).SelectAll();

	public void OpenEditor(EditMenuManager editMenuManager, object obj) { }
	public void OpenEditorAlt(EditMenuManager editMenuManager, object obj) { }
	public void Custom1(EditMenuManager editMenuManager, object obj) { }
	public void Custom2(EditMenuManager editMenuManager, object obj) { }
	public void Custom3(EditMenuManager editMenuManager, object obj) { }
	public void Custom4(EditMenuManager editMenuManager, object obj) { }
}
