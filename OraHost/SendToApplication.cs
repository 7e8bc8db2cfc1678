using CalnoVia.NativeWindows;

namespace OraHost;

/// <summary>
/// Types text into a window chosen from the getTargetApplications reply. Data is the chosen entry
/// ("process;title"), a '|', then the text.
/// </summary>
sealed class SendToApplication : ICommandHandler
{
    public SendToApplication(IOraHost oraHost)
    {
        _oraHost = oraHost;
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        // Titles in the list have '|' replaced, so the first '|' ends the entry.
        var (target, text, _) = message.Data.SplitAt('|');
        var window = AppWindow.AllToplevelWindows.FirstOrDefault(w => w.IsAltTabWindow() && GetEntry(w).EqualsIgnoreCase(target));
        if (window is null)
        {
            Failure($"Target application '{target}' was not found.");
            return false;
        }

        _oraLog.Info($"sending {text.Length} characters to '{target}'");
        if (!BringForward(window) || !window.SendText(text))
        {
            Failure($"Error sending text to '{target}'.");
            return false;
        }

        _oraHost.IncrementUsage(message.Code);
        return true;
    }

    public string LastError { get; private set; }

    /// <summary>
    /// While ForegroundLockTimeout is set, Windows lets only the foreground process hand the
    /// foreground on, so a top-most host form takes it first.
    /// </summary>
    private bool BringForward(AppWindow window)
    {
        if (_oraHost.ForegroundLockTimeout == 0)
        {
            return window.BringToFront();
        }

        using var form = HostForm.OpenForm();
        form.Show();
        form.Activate();
        Application.DoEvents();
        var result = window.BringToFront();
        form.Close();
        return result;
    }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    /// <summary>
    /// The entry as GetTargetApplications lists the window.
    /// </summary>
    private static string GetEntry(AppWindow window)
    {
        return window.Process.ProcessName.ToLower() + ";" + window.Title.Trim().Replace("|", ";");
    }

    private readonly IOraHost _oraHost;
    private readonly OraLog _oraLog;
}
