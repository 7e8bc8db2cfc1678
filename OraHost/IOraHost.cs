namespace OraHost;

/// <summary>
/// What the command handlers use of the host.
/// </summary>
internal interface IOraHost
{
    string ApplicationFolder { get; }

    int ForegroundLockTimeout { get; }

    OraLog OraLog { get; }

    string ProgramDirectory { get; }

    void Connect();

    void IncrementUsage(string key);

    void Refresh();

    void WriteMessage(OraMessage message);
}
