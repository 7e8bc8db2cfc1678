namespace CalnoVia.Menus;

/// <summary>
/// The Edit menu of a Windows Forms menu bar; its items are brought up to date each time it opens.
/// </summary>
public class WFEditMenu {
	public WFEditMenu(ToolStripMenuItem menuItem) {
		MenuItem = menuItem;
	}

	public ToolStripMenuItem MenuItem { get; }
}

/// <summary>
/// An Edit menu item and the command it runs.
/// </summary>
public class WFEditMenuItem {
	public WFEditMenuItem(ToolStripMenuItem menuItem, EditMenuCommand command) {
		MenuItem = menuItem;
		Command = command;
	}

	public ToolStripMenuItem MenuItem { get; }
	public EditMenuCommand Command { get; }
}
