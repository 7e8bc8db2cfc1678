/*
 * Decides which Edit commands apply to a TextBox or RichTextBox and runs them through TextBoxBase.
 * EditMenuManager runs a command only when GetCommandState allows it, so the command methods cast
 * obj directly. With an editor, Open Editor and its alternate hand the box's name and text to the
 * editor. The edited text goes back into the box only on OK.
 */
namespace CalnoVia.Menus;

/// <summary>
/// Edit menu commands on text boxes (TextBox, RichTextBox); with an editor, Open Editor edits the
/// box's text in it.
/// </summary>
public class TextBoxBaseHandler : IEditMenuControlHandler {
	/// <summary>
	/// Null with the parameterless constructor, which keeps both editor commands out of the state.
	/// </summary>
	private readonly IEditMenuEditor? _editor;

	public TextBoxBaseHandler() {
	}

	public TextBoxBaseHandler(IEditMenuEditor editor) {
		_editor = editor;
	}

	public EditMenuCommandState GetCommandState(EditMenuManager editMenuManager, object obj) {
		var state = EditMenuCommandState.None;
		if (obj is not TextBoxBase textBox) {
			return state;
		}
		bool hasSelection = textBox.SelectionLength > 0;
		// Read-only or disabled boxes still allow Copy and Select All, but nothing that changes
		// the text.
		bool canEdit = !textBox.ReadOnly && textBox.Enabled;
		if (hasSelection) state |= EditMenuCommandState.Copy;
		if (canEdit && textBox.CanUndo) state |= EditMenuCommandState.Undo;
		if (canEdit && hasSelection) state |= EditMenuCommandState.Cut | EditMenuCommandState.Delete;
		if (canEdit && Clipboard.ContainsText()) state |= EditMenuCommandState.Paste;
		// Select All needs only some text, whatever the selection or read-only state.
		if (textBox.TextLength > 0) state |= EditMenuCommandState.SelectAll;
		if (canEdit && _editor != null) state |= EditMenuCommandState.OpenEditor | EditMenuCommandState.OpenEditorAlt;
		return state;
	}

	public void Undo(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).Undo();

	public void Redo(EditMenuManager editMenuManager, object obj) {
		// A RichTextBox keeps a redo list; a TextBox's single undo step also takes back the undo.
		if (obj is RichTextBox richTextBox) richTextBox.Redo();
		else ((TextBoxBase)obj).Undo();
	}

	public void Cut(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).Cut();

	public void Copy(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).Copy();

	public void Paste(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).Paste();

	/// <summary>
	/// Unlike Cut, Delete leaves the clipboard as it was.
	/// </summary>
	public void Delete(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).SelectedText = string.Empty;

	public void SelectAll(EditMenuManager editMenuManager, object obj) => ((TextBoxBase)obj).SelectAll();

	public void OpenEditor(EditMenuManager editMenuManager, object obj) => OpenEditor(editMenuManager, (TextBoxBase)obj, false);

	public void OpenEditorAlt(EditMenuManager editMenuManager, object obj) => OpenEditor(editMenuManager, (TextBoxBase)obj, true);

	/// <summary>
	/// alt tells the editor which variant to open. On Cancel or any result other than OK, the box
	/// keeps its text.
	/// </summary>
	private void OpenEditor(EditMenuManager editMenuManager, TextBoxBase textBox, bool alt) {
		if (_editor != null
			&& _editor.ShowEditor(editMenuManager, textBox, textBox.Name, textBox.Text, alt) == DialogResult.OK) {
			textBox.Text = _editor.Text;
		}
	}

	/// <summary>
	/// No custom command is ever set in the state.
	/// </summary>
	public void Custom1(EditMenuManager editMenuManager, object obj) { }
	public void Custom2(EditMenuManager editMenuManager, object obj) { }
	public void Custom3(EditMenuManager editMenuManager, object obj) { }
	public void Custom4(EditMenuManager editMenuManager, object obj) { }
}
