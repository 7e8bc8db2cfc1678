/*
 * Adds copy and paste of user style rules to the property editor's edit menu when the dialog
 * opens. Rules live in up to ten 1-based slots, each a pair of selector and parameters properties.
 * Copy writes the filled pairs to the clipboard as text. Paste reads either the XML clipboard
 * format or that text, and puts each rule it reads into the first slot whose selector is empty.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;

using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.PropertyControls;

public sealed class UserStyleDialogHandler : IGroupDialogHandler {
	private const int kMaxRuleCount = 10;
	private const string kSelectorPrefix = "user-style.selector-";
	private const string kParametersPrefix = "user-style.parameters-";
	private readonly PropertiesContext _pc;

	public UserStyleDialogHandler(PropertiesContext propertiesContext, string key, bool newItem) {
		_pc = propertiesContext;
	}

	public bool CanSave() {
		return true;
	}

	public void PropertyValueChanged(object sender, PropertyValueChangedEventArgs e) {
	}

	public void DialogClose(bool saving) {
	}

	public void DialogOpen() {
		ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
		// No menu items are added unless the context's control is a PropertiesControl hosted in a
		// FormPropertyEditor.
		if (_pc.PropertiesControl is not PropertiesControl propertiesControl) {
			return;
		}
		if (propertiesControl.ParentForm is not FormPropertyEditor form) {
			return;
		}

		string menuLabel = _pc.GetName("ui.menu-edit-copy-user-style");
		var copyUserStyle = form.AddEditMenuItem(menuLabel, true);
		copyUserStyle.Click += CopyUserStyles;

		menuLabel = _pc.GetName("ui.menu-edit-paste-user-style");
		var pasteUserStyle = form.AddEditMenuItem(menuLabel, false);
		pasteUserStyle.Click += PasteUserStyles;
	}

	private void CopyUserStyles(object? sender, EventArgs e) {
		string text = GetUserStylesText();
		// With no complete rule, the clipboard is left untouched.
		if (!string.IsNullOrEmpty(text)) {
			Clipboard.SetText(text);
		}
	}

	private string GetUserStylesText() {
		int count = 0;
		StringBuilder sb = StringBuilderPool.Get();
		try {
			for (int ct = 0; ct < kMaxRuleCount; ct++) {
				string selectorValue = GetPropertyValue("selector", ct + 1);
				string parametersValue = GetPropertyValue("parameters", ct + 1);
				// Only slots with both values are written, renumbered from 1: rules in slots 2 and
				// 5 come out as selector-1 and selector-2. Each line gets a leading space, and
				// each value is followed by a blank line.
				if (!string.IsNullOrEmpty(selectorValue)
					&& !string.IsNullOrEmpty(parametersValue)) {
					count++;
					sb.Append(' ').Append($"selector-{count}:").AppendLine();
					sb.Append(' ').Append(selectorValue).AppendLine().AppendLine();
					sb.Append(' ').Append($"parameters-{count}:").AppendLine();
					sb.Append(' ').Append(parametersValue).AppendLine().AppendLine();
				}
			}

			return sb.ToString();
		}
		finally {
			StringBuilderPool.Return(sb);
		}
	}

	private string GetPropertyValue(string prefix, int index) {
		ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
		if (_pc.PropertiesControl is PropertiesControl propertiesControl) {
			return propertiesControl.GetValueString($"user-style.{prefix}-{index}");
		}
		// Reached when the context holds no PropertiesControl, so copy throws instead of producing
		// empty text.
		throw new InitializationException("PropertiesControl");
	}

	private void PasteUserStyles(object? sender, EventArgs e) {
		// The XML format is tried first; plain text is parsed only when that format is absent.
		if (Clipboard.TryGetData<string>("PropertyItemXml", out var clipboardText)) {
			if (!string.IsNullOrEmpty(clipboardText)) {
				PasteXmlUserStyles(clipboardText);
			}
		}
		else {
			clipboardText = Clipboard.GetText();
			if (clipboardText.IsNullOrEmpty()) {
				return;
			}
			PasteTextUserStyles(clipboardText);
		}
	}

	private void PasteTextUserStyles(string text) {
		using StringReader reader = new(text);
		string? line;
		string? selector = null;
		string? parameters = null;
		bool readingSelector = false;
		bool readingParameters = false;
		// Lines are trimmed and blank lines skipped, so blank lines inside a value are lost. A
		// header switches which value collects the following lines, and the number after the
		// header is ignored. A pair is added when the next selector header arrives or at the end,
		// and a selector without parameters is dropped.
		while ((line = reader.ReadLine()) is not null) {
			line = line.Trim();
			if (!string.IsNullOrEmpty(line)) {
				if (line.StartsWith("selector-")) {
					if (!string.IsNullOrEmpty(selector) && !string.IsNullOrEmpty(parameters)) {
						AddUserStyle(selector, parameters);
						selector = null;
						parameters = null;
					}
					readingSelector = true;
					readingParameters = false;
					continue;
				}
				else if (line.StartsWith("parameters-")) {
					readingSelector = false;
					readingParameters = true;
					continue;
				}
				else if (readingSelector) {
					if (!string.IsNullOrEmpty(selector)) {
						selector += Environment.NewLine;
					}
					selector += line;
				}
				else if (readingParameters) {
					if (!string.IsNullOrEmpty(parameters)) {
						parameters += Environment.NewLine;
					}
					parameters += line;
				}
			}
		}
		if (!string.IsNullOrEmpty(selector) && !string.IsNullOrEmpty(parameters)) {
			AddUserStyle(selector, parameters);
		}
	}

	private void PasteXmlUserStyles(string text) {
		try {
			XmlDocument xml = new();
			// A clipboard payload that fails to parse as XML pastes nothing.
			xml.LoadXml(text);
			var itemNodes = xml.GetNodeList("item/p[@k='user-style']/p");
			foreach (XmlElement itemNode in itemNodes) {
				string k = itemNode.GetAttribute("k");
				if (k.StartsWith("user-style.selector")) {
					// The suffix after the selector prefix, such as "3" in user-style.selector-3,
					// picks the matching parameters sibling. Rules with missing or empty
					// parameters are skipped.
					string index = k.Substring(kSelectorPrefix.Length);
					string? selector = itemNode.GetAttributeOrElementText("v", "");
					if (itemNode.ParentNode?.SelectSingleElement($"p[@k='{kParametersPrefix + index}']") is not XmlElement parametersNode
						|| (parametersNode.GetAttributeOrElementText("v", "") is not string parameters)
						|| string.IsNullOrEmpty(parameters)) {
						continue;
					}
					AddUserStyle(selector!, parameters);
				}
			}
		}
		catch (XmlException) {
		}
	}

	private void AddUserStyle(string selector, string parameters) {
		var index = GetFirstEmptyProperty();
		// When all ten slots are full, the rule is dropped without notice.
		if (index == -1) {
			return;
		}

		if (_pc.PropertiesControl is PropertiesControl propertiesControl) {
			propertiesControl.SetPropertyValue($"{kSelectorPrefix}{index}", selector);
			propertiesControl.SetPropertyValue($"{kParametersPrefix}{index}", parameters);
		}
	}

	/// <summary>
	/// Returns a 1-based slot number and judges emptiness by the selector alone, so any parameters
	/// left in that slot are overwritten. Returns -1 when all slots are filled or no
	/// PropertiesControl is present.
	/// </summary>
	[MemberNotNull(nameof(_pc))]
	private int GetFirstEmptyProperty() {
		ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
		if (_pc.PropertiesControl is PropertiesControl propertiesControl) {
			for (int ct = 0; ct < kMaxRuleCount; ct++) {
				if (propertiesControl.GetValueString($"{kSelectorPrefix}{ct+1}").IsNullOrEmpty()) {
					return ct + 1;
				}
			}
		}

		return -1;
	}
}
