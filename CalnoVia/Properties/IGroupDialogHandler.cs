namespace CalnoVia.Properties;

/// <summary>
/// Custom logic of a group's editor dialog. Implementations named by a group's dialog-handler
/// attribute are made by HandlerLoader with (PropertiesContext, string groupKey, bool newItem).
/// </summary>
public interface IGroupDialogHandler
{
    bool CanSave();

    void DialogOpen();

    void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e);

    void DialogClose(bool saving);
}
