using System.Diagnostics;

namespace OraHost;

/// <summary>
/// Opens the host's log file with the shell.
/// </summary>
sealed class OpenLog : ICommandHandler
{
    public OpenLog(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    /// <summary>
    /// Any exception from building the start info or starting the process is logged, kept in
    /// LastError and returned as false.
    /// </summary>
    public bool Execute(OraMessage message)
    {
        try
        {
            _oraLog.Info($"opening log '{_oraLog.FilePath}'.");
            var psi = Utility.GetShellStartInfo(_oraLog.FilePath);
            Utility.StartDiscardingOutput(psi);
        }
        catch (Exception x)
        {
            Failure($"Error opening log: '{x.Message}'");
            return false;
        }

        return true;
    }

    public string LastError { get; private set; }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private readonly OraLog _oraLog;
}
