namespace OraHost;

/// <summary>
/// Writes a line from the extension into the host's log. The part of the code after '-' names the
/// level ("log-error" logs an error); without one the line is logged as information.
/// </summary>
sealed class ExtensionLog : ICommandHandler
{
    public ExtensionLog(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var (_, level, _) = message.Code.SplitAt('-');
        if (level.EqualsIgnoreCase("error"))
        {
            _oraLog.Error(message.Data);
        }
        else if (level.IsNullOrEmpty() || level.EqualsIgnoreCase("info"))
        {
            _oraLog.Info(message.Data);
        }
        else
        {
            _oraLog.Trace(level.ToUpperInvariant(), message.Data);
        }
        return true;
    }

    public string LastError { get; }

    private readonly OraLog _oraLog;
}
