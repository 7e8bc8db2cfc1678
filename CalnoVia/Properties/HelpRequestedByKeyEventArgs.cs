namespace CalnoVia.Properties;

/// <summary>
/// Help asked for by key; the key may join several keys with PropertyHelpHandler.kHelpKeySeparator.
/// </summary>
public sealed class HelpRequestedByKeyEventArgs(string key) : EventArgs
{
    public string Key { get; } = key;
}
