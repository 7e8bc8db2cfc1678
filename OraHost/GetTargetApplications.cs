/*
 * Answers a request for target applications with one string listing the windows that appear in
 * Alt+Tab. Each entry has the form "processname;title", and entries are joined by "|". When no
 * window qualifies, a fixed notice is sent instead. The reply goes out through the host's
 * WriteMessage, and Execute always reports success.
 */
using CalnoVia.NativeWindows;
using System.Diagnostics;
using System.Text;

namespace OraHost;
internal class GetTargetApplications : ICommandHandler
{
    private readonly OraLog _oraLog;
    private readonly IOraHost _oraHost;

    string _lastError;

    public GetTargetApplications(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
        _oraHost = oraHost;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var sb = new StringBuilder();
        var windowCount = 0;
        foreach (var window in AppWindow.AllToplevelWindows)
        {
            if (window.IsAltTabWindow())
            {
                sb.Append(window.Process.ProcessName.ToLower()).Append(';');
                // A "|" inside a title becomes ";" so that titles cannot break the "|" separation
                // between entries.
                var title = window.Title.Trim().Replace("|", ";");
                sb.Append(title).Append('|');
                windowCount++;
            }
        }
        if (windowCount == 0)
        {
            sb.Append("No suitable target applications found.");
        }
        else
        {
            // Drops the "|" left after the last entry.
            sb.Length--;
        }
        _oraLog.Info($"sending {windowCount} target applications");
        _oraHost.WriteMessage(new OraMessage() { Code = "targetApplications", Data = sb.ToString() });
        return true;
    }

    public string LastError
    {
        get => _lastError;
        private set => _lastError = value;
    }
}
