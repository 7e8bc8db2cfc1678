using CalnoVia.Properties;

namespace CalnoVia.PropertyControls;

/// <summary>
/// A long-text editor window (plain or HTML) for one property: TitleFormat's {0} takes the
/// property name, TextValue holds the text in and out.
/// </summary>
public interface IFormPropertyEditorText {
	string TextValue { get; set; }
	string TitleFormat { get; }
	void Initialize(PropertiesContext pc, PropertyDefinition pd);
}
