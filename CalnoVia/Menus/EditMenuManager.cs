using CalnoVia.Windows;

namespace CalnoVia.Menus;

/// <summary>
/// Runs the Edit menu: finds the handler registered for the focused control's type (or the
/// nearest base type), enables the menu items of the commands the handler allows, and runs a
/// clicked item's command through the handler.
/// </summary>
public class EditMenuManager {
	private readonly WFEditMenu _editMenu;
	private readonly List<WFEditMenuItem> _items = [];
	private readonly Dictionary<Type, IEditMenuControlHandler> _handlers = [];

	public EditMenuManager(WFEditMenu editMenu) {
		_editMenu = editMenu;
		// The state can change without an event (clipboard, selection), so it is read again
		// whenever the menu opens.
		_editMenu.MenuItem.DropDownOpening += (_, _) => UpdateState();
	}

	public void AddControlHandler(Type type, IEditMenuControlHandler handler) {
		_handlers[type] = handler;
	}

	public void AddMenuItem(WFEditMenuItem item) {
		_items.Add(item);
		item.MenuItem.Click += (_, _) => RunCommand(item.Command);
	}

	public void UpdateState(object? sender, EventArgs e) {
		UpdateState();
	}

	public void UpdateState() {
		EditMenuCommandState state = EditMenuCommandState.None;
		if (GetFocusedControl() is Control control && GetHandler(control) is IEditMenuControlHandler handler) {
			state = handler.GetCommandState(this, control);
		}
		foreach (WFEditMenuItem item in _items) {
			item.MenuItem.Enabled = (state & (EditMenuCommandState)(1 << (int)item.Command)) != 0;
		}
	}

	/// <summary>
	/// Runs command on the focused control; false when no handler takes the control or the
	/// command is not allowed now.
	/// </summary>
	public bool RunCommand(EditMenuCommand command) {
		if (GetFocusedControl() is not Control control || GetHandler(control) is not IEditMenuControlHandler handler) {
			return false;
		}
		if ((handler.GetCommandState(this, control) & (EditMenuCommandState)(1 << (int)command)) == 0) {
			return false;
		}
		switch (command) {
			case EditMenuCommand.Undo: handler.Undo(this, control); break;
			case EditMenuCommand.Redo: handler.Redo(this, control); break;
			case EditMenuCommand.Cut: handler.Cut(this, control); break;
			case EditMenuCommand.Copy: handler.Copy(this, control); break;
			case EditMenuCommand.Paste: handler.Paste(this, control); break;
			case EditMenuCommand.Delete: handler.Delete(this, control); break;
			case EditMenuCommand.SelectAll: handler.SelectAll(this, control); break;
			case EditMenuCommand.OpenEditor: handler.OpenEditor(this, control); break;
			case EditMenuCommand.OpenEditorAlt: handler.OpenEditorAlt(this, control); break;
			case EditMenuCommand.Custom1: handler.Custom1(this, control); break;
			case EditMenuCommand.Custom2: handler.Custom2(this, control); break;
			case EditMenuCommand.Custom3: handler.Custom3(this, control); break;
			case EditMenuCommand.Custom4: handler.Custom4(this, control); break;
		}
		UpdateState();
		return true;
	}

	private static Control? GetFocusedControl() => WinApi.GetFrameworkControl(WinApi.GetFocus());

	private IEditMenuControlHandler? GetHandler(Control control) {
		for (Type? type = control.GetType(); type != null; type = type.BaseType) {
			if (_handlers.TryGetValue(type, out IEditMenuControlHandler? handler)) {
				return handler;
			}
		}
		return null;
	}
}
