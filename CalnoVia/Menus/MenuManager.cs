namespace CalnoVia.Menus;

/// <summary>
/// Works the items of a menu bar by the key each one holds in its Tag ("ui.menu-file-save" and
/// so on): click handlers, enabling and showing.
/// </summary>
public class MenuManager {
	// The Edit items and the commands they run, by tag key.
	private static readonly (string Key, EditMenuCommand Command)[] kEditCommands = [
		("ui.menu-edit-undo", EditMenuCommand.Undo),
		("ui.menu-edit-redo", EditMenuCommand.Redo),
		("ui.menu-edit-cut", EditMenuCommand.Cut),
		("ui.menu-edit-copy", EditMenuCommand.Copy),
		("ui.menu-edit-paste", EditMenuCommand.Paste),
		("ui.menu-edit-delete", EditMenuCommand.Delete),
		("ui.menu-edit-select-all", EditMenuCommand.SelectAll),
		("ui.menu-edit-open-editor", EditMenuCommand.OpenEditor),
		("ui.menu-edit-open-editor-alternate", EditMenuCommand.OpenEditorAlt),
	];

	public MenuManager(MenuStrip menuBar) {
		MenuBar = menuBar;
	}

	public MenuStrip MenuBar { get; }

	/// <summary>
	/// Hands the menu bar's Edit items to the edit menu manager, each with its command.
	/// </summary>
	public void AddEditCommands(EditMenuManager editMenuManager) {
		foreach (var (key, command) in kEditCommands) {
			if (FindItem(key) is ToolStripMenuItem item) {
				editMenuManager.AddMenuItem(new WFEditMenuItem(item, command));
			}
		}
	}

	public void AddClickHandler(string key, EventHandler handler) {
		if (FindItem(key) is ToolStripItem item) {
			item.Click += handler;
		}
	}

	public void EnableMenubar(bool enable) {
		MenuBar.Enabled = enable;
	}

	public void EnableItem(string key, bool enable = true) {
		if (FindItem(key) is ToolStripItem item) {
			item.Enabled = enable;
			// An item a form enables is also shown: the designer starts the File items hidden.
			if (enable) {
				item.Visible = true;
			}
		}
	}

	public void EnableItems(string[] keys) {
		foreach (string key in keys) {
			EnableItem(key);
		}
	}

	public void ShowItem(string key) {
		if (FindItem(key) is ToolStripItem item) {
			item.Visible = true;
		}
	}

	public void ShowItems(string[] keys) {
		foreach (string key in keys) {
			ShowItem(key);
		}
	}

	/// <summary>
	/// The item of the menu bar, at any depth, whose Tag is key; null when there is none.
	/// </summary>
	public ToolStripItem? FindItem(string key) => FindItem(MenuBar.Items, key);

	private static ToolStripItem? FindItem(ToolStripItemCollection items, string key) {
		foreach (ToolStripItem item in items) {
			if (item.Tag is string tag && tag == key) {
				return item;
			}
			if (item is ToolStripDropDownItem dropDown && FindItem(dropDown.DropDownItems, key) is ToolStripItem found) {
				return found;
			}
		}
		return null;
	}
}
