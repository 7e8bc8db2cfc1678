namespace OraHost;

/// <summary>
/// Replies "connect" with the licence status.
/// </summary>
sealed class Connect : ICommandHandler
{
    public Connect(IOraHost oraHost)
    {
        _oraHost = oraHost;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        _oraHost.Connect();
        return true;
    }

    public string LastError { get; }

    private readonly IOraHost _oraHost;
}
