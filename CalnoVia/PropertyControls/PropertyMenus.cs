/*
 * Relabels menu items from property definitions, using each item's Tag as the definition key and
 * recursing into drop-down children.
 */
using CalnoVia.Properties;

namespace CalnoVia.PropertyControls;

public static class PropertyMenus {
	public static void RefreshMenuLabels(PropertiesContext propertiesContext, ToolStripItemCollection items) {
		foreach (ToolStripItem item in items) {
			RefreshMenuLabel(propertiesContext, item);
		}
	}

	public static void RefreshMenuLabel(PropertiesContext propertiesContext, ToolStripItem toolStripItem) {
		string? key = toolStripItem.Tag?.ToString();
		if (!string.IsNullOrEmpty(key)
			&& propertiesContext.Definitions.ContainsKey(key)) {
			toolStripItem.Text = propertiesContext.Definitions[key].Name;
		}

		// Items with no Tag, and the three listed menus, are not descended into. An item whose Tag
		// matches no definition keeps its text, but its children are still visited.
		if (toolStripItem is ToolStripDropDownItem tsDropDownItem
		&& key is not null
		&& !key.Equals("ui.menu-language")
		&& !key.Equals("ui.menu-file-new-language")
		&& !key.Equals("ui.menu-customize-color")) {
			RefreshMenuLabels(propertiesContext, tsDropDownItem.DropDownItems);
		}
	}
}
