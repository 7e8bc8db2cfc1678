namespace OraHost;

/// <summary>
/// Handles an export command by asking for a file and writing the message data into it.
/// </summary>
sealed class ExportSettings : ICommandHandler
{
    public ExportSettings(IOraHost oraHost)
    {
        _oraHost = oraHost;
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var prompt = new Prompt(_oraHost);
        var filePath = prompt.GetResponse(_oraHost.ProgramDirectory, _oraHost.ApplicationFolder, message.Code);

        // A cancelled prompt returns success without writing anything; otherwise the data replaces
        // the whole file.
        return filePath.IsNullOrEmpty() || SaveSettings(filePath!, message.Data);
    }

    public string LastError { get; private set; }

    /// <summary>
    /// Logs the message and keeps it as LastError, which a caller can read after Execute returns
    /// false.
    /// </summary>
    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private bool SaveSettings(string filePath, string data)
    {
        try
        {
            // Logged before the write, so the log holds the path even when the write throws.
            _oraLog.Info($"exporting settings to '{filePath}'.");

            // Creates the file or truncates an existing one, writing UTF-8 without a byte order
            // mark.
            File.WriteAllText(filePath, data);
        }
        catch (Exception x)
        {
            Failure($"Error saving settings file: '{x.Message}'");
            return false;
        }

        return true;
    }

    private readonly IOraHost _oraHost;
    private readonly OraLog _oraLog;
}
