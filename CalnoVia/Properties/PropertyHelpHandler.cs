/*
 * Raises the static PropertyHelpRequested event with the key wrapped in event args; nothing
 * happens without subscribers.
 */
using System.Xml.XPath;

namespace CalnoVia.Properties;

public static class PropertyHelpHandler
{
    public static readonly string kHelpKeySeparator = "|";

    public static event EventHandler<HelpRequestedByKeyEventArgs>? PropertyHelpRequested;

    public static void DoPropertyHelpRequested(object? sender, string key)
    {
        PropertyHelpRequested?.Invoke(sender, new HelpRequestedByKeyEventArgs(key));
    }
}
