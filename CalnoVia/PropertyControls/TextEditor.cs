using System.Reflection;

using CalnoVia.HtmlEditor;
using CalnoVia.Menus;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

/// <summary>
/// Opens a plain or HTML text editor for the property behind a control; the edited result is read
/// back from Text.
/// </summary>
public class TextEditor: IEditMenuEditor {
	private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
	private readonly PropertiesContext _pc;

	public static string EditorFolderPath { get; set; } = string.Empty;
	public string Text { get; private set; }

	/// <summary>
	/// Constructs a new instance of the TextEditor class.
	/// </summary>
	/// <param name="propertiesContext">The PropertiesContext containing the global properties context.</param>
	public TextEditor(PropertiesContext propertiesContext) {
		_pc = propertiesContext;
		Text = string.Empty;
	}

	/// <summary>
	/// Shows the editor form (using the HTML editor if it's specified) and displays the
	/// <paramref name="text"/> for editing. The edited text is stored in the Text property.
	/// </summary>
	/// <param name="editMenuManager">The EditMenuManager that's managing the edit menu.</param>
	/// <param name="control">The control that had focus when the edit menu was shown.</param>
	/// <param name="name">The name of the text to edit.</param>
	/// <param name="text">The text to edit.</param>
	/// <param name="useAlternateEditor">False if the default editor is used;
	/// true if the alternate editor is used. This is ignored if the property is not an HTML property.</param>
	/// <returns>DialogResult.OK if the user clicked the OK button; otherwise, DialogResult.Cancel.</returns>
	public DialogResult ShowEditor(EditMenuManager editMenuManager, Control control, string name, string text, bool useAlternateEditor) {
		// A control with no property control behind it cancels without showing a form, and Text
		// stays unchanged.
		var propertyDefinition = GetPropertyDefinition(control);
		if (propertyDefinition is null) {
			return DialogResult.Cancel;
		}

		var dialogResult = DialogResult.Cancel;
		// Text is set up front so a cancelled dialog leaves the original text in Text.
		Text = text;
		try {
			using Form form = (Form)GetEditorForm(propertyDefinition, GetUseHtmlEditor(propertyDefinition, useAlternateEditor));
			var formPropertyEditorText = (IFormPropertyEditorText)form;
			formPropertyEditorText.Initialize(_pc, propertyDefinition);
			string title = name;
			if (propertyDefinition is not null) {
				title = propertyDefinition.Name;
			}
			// TitleFormat is a format string whose {0} receives the property name.
			form.Text = string.Format(formPropertyEditorText.TitleFormat, title);
			formPropertyEditorText.TextValue = text;
			dialogResult = form.ShowDialog();
			if (dialogResult == DialogResult.OK) {
				Text = formPropertyEditorText.TextValue;
			}
		}
		catch (Exception ex) {
			// The failure is logged and rethrown so the caller still sees the exception.
			log.Error("{0} threw an exception: {1}", "TextEditor", ex.Message);
			throw;
		}

		return dialogResult;
	}

	/// <summary>
	/// Only definitions of class "html" can use the HTML editor; the alternate flag swaps it with
	/// the plain one. With HtmlEditorIsDefault true, false picks HTML and true picks plain.
	/// Where no embedded browser runs (Mono), the plain editor is used.
	/// </summary>
	private bool GetUseHtmlEditor(PropertyDefinition? definition, bool useAlternateEditor) {
		if (definition is not null
			&& definition.Class.EqualsIgnoreCase("html") && Windows.EmbeddedBrowserVersion.IsAvailable) {
			return _pc.HtmlEditorIsDefault ? !useAlternateEditor : useAlternateEditor;
		}

		return false;
	}

	private IFormPropertyEditorText GetEditorForm(PropertyDefinition? definition, bool useHtmlEditor) {
		if (useHtmlEditor) {
			return new FormPropertyEditorHtml(
				new TinyMceOptions() {
					EditorFolderPath = EditorFolderPath,
					OkButtonText = _pc.GetName("ui.button-ok"),
					CancelButtonText = _pc.GetName("ui.button-cancel"),
					SaveChangesText = _pc.GetName("ui.property-editor-save-changes")
				}
			);
		}
		else {
			return new FormPropertyEditorText();
		}
	}

	/// <summary>
	/// The definition is looked up by the control's property key; that key must exist in
	/// Definitions.
	/// </summary>
	private PropertyDefinition? GetPropertyDefinition(Control? control) {
		var propertyControl = PropertyControl.GetPropertyControl(control);
		return propertyControl is null
			? null
			: _pc.Definitions[propertyControl.PropertyKey];
	}
}
