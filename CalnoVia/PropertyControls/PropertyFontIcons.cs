/*
 * Builds two font-icon lists from the property definitions, one for lists and one for menus, and
 * exposes their ImageLists. Initialize must run first, or either getter throws
 * InvalidOperationException. Calling Initialize again replaces both lists. Both lists receive the
 * same keys in the same order, so a definition's key names its icon in each.
 */
using System.Windows.Forms;

using FlatCake.Components;

using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public static class PropertyFontIcons {
	private static FlatFontIconList? _listIcons;
	private static FlatFontIconList? _menuIcons;

	public static void Initialize(PropertiesContext pc) {
		_listIcons = new FlatFontIconList(21, 17, 17, 17) {
			HorizontalAlignment = HorizontalAlignment.Right,
		};
		AddIcons(pc, _listIcons);

		_menuIcons = new FlatFontIconList(17, 17) {
			BackColor = Color.FromArgb(238, 238, 238),
			ForeColor = Color.FromArgb(68, 68, 68),
		};
		AddIcons(pc, _menuIcons);
	}

	public static ImageList ListIcons {
		get => (_listIcons
			?? throw new InvalidOperationException($"{nameof(PropertyFontIcons)} has not been initialized.")).ImageList;
	}

	public static ImageList MenuIcons {
		get => (_menuIcons
			?? throw new InvalidOperationException($"{nameof(PropertyFontIcons)} has not been initialized.")).ImageList;
	}

	/// <summary>
	/// Only group and tree definitions carry icons. Other definitions, and those with an empty
	/// IconText, are skipped, so a lookup by their key finds no icon.
	/// </summary>
	private static void AddIcons(PropertiesContext pc, FlatFontIconList list) {
		foreach (var definitionPair in pc.Definitions) {
			string iconText = string.Empty;
			if (definitionPair.Value is PropertyDefinitionGroup pdGroup) {
				iconText = pdGroup.IconText;
			}
			else if (definitionPair.Value is PropertyDefinitionTree pdTree) {
				iconText = pdTree.IconText;
			}
			if (!string.IsNullOrEmpty(iconText)) {
				list.Add(iconText, definitionPair.Key);
			}
		}
	}
}
