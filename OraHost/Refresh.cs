namespace OraHost;

/// <summary>
/// Reloads the licence and replies "refresh" with its status.
/// </summary>
sealed class Refresh : ICommandHandler
{
    public Refresh(IOraHost oraHost)
    {
        _oraHost = oraHost;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        _oraHost.Refresh();
        return true;
    }

    public string LastError { get; }

    private readonly IOraHost _oraHost;
}
