/*
 * Holds one choice of a source list: its key, its shown text and a tooltip that defaults to empty.
 */
namespace CalnoVia.Properties;

public sealed class PropertySourceListItem(string key, string text, string toolTip = "") : IPropertySourceListItem
{
    public string Key { get; } = key;

    public string Text { get; } = text;

    public string ToolTip { get; } = toolTip;

    /// <summary>
    /// List controls that show items through ToString display the text, not the key.
    /// </summary>
    public override string ToString() => Text;
}
