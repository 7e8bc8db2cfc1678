namespace CalnoVia.Properties;

/// <summary>
/// Tells handlers which property an editor changed and its new value.
/// </summary>
public sealed class PropertyValueChangedEventArgs : EventArgs
{
    public PropertyValueChangedEventArgs(string key, string value)
    {
        PropertyValue = new PropertyValue(key, value);
    }

    public PropertyValue PropertyValue { get; }
}
