namespace CalnoVia.Properties;

/// <summary>
/// Which copy of an external property file is edited: the system file shipped with the program,
/// or the user's own file of changes.
/// </summary>
public enum ExternalPropertyFileScope
{
    System,
    User,
}
