namespace OraHost;

/// <summary>
/// Where ExportCollection saves: a new file, or appended to an existing one.
/// </summary>
internal enum ExportCollectionMode
{
    New,
    Existing,
}
