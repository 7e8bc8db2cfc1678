namespace OraHost;

/// <summary>
/// Receives the text of a message that did not parse as JSON, logs it and reports the failure.
/// </summary>
sealed class InvalidJson : ICommandHandler
{
    public InvalidJson(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        _oraLog.Error("Invalid JSON: " + message.Data);
        LastError = "Invalid message received from the extension.";
        return false;
    }

    public string LastError { get; private set; }

    private readonly OraLog _oraLog;
}
