namespace CalnoVia.Properties;

/// <summary>
/// One entry of a named data list that enum and bound-list controls show.
/// </summary>
public interface IPropertySourceListItem
{
    string Key { get; }

    string Text { get; }

    string ToolTip { get; }
}
