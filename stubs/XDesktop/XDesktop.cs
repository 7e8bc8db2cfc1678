// Stand-in for the Windows desktop (user32) where it is absent: lists the viewable top-level
// windows of the X display, brings one forward and types text into it, through the xdotool
// program (Debian package xdotool) on $DISPLAY.
using System.Diagnostics;

namespace CalnoVia.NativeWindows;

internal static class XDesktop
{
    /// <summary>
    /// Viewable, named windows that name their process (_NET_WM_PID): the top-level windows of
    /// programs, whether or not a window manager has reparented them.
    /// </summary>
    public static IEnumerable<(IntPtr Window, int ProcessId, string Title)> ListWindows()
    {
        var (ok, ids) = Run("search", "--onlyvisible", "--name", ".");
        if (!ok)
        {
            yield break;
        }
        foreach (var id in ids.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var (hasPid, pid) = Run("getwindowpid", id);
            if (hasPid && int.TryParse(pid.Trim(), out var processId))
            {
                yield return (new IntPtr(long.Parse(id)), processId, Run("getwindowname", id).Output.TrimEnd('\n'));
            }
        }
    }

    /// <summary>
    /// Raises the window and gives it the keyboard focus; activation goes through the window
    /// manager when one runs.
    /// </summary>
    public static bool Activate(IntPtr window)
    {
        var id = window.ToInt64().ToString();
        return Run("windowactivate", "--sync", id).Ok || Run("windowraise", id, "windowfocus", "--sync", id).Ok;
    }

    /// <summary>
    /// Types the text into the window that has the focus.
    /// </summary>
    public static bool Type(string text)
    {
        return Run("type", "--delay", "20", "--", text).Ok;
    }

    private static (bool Ok, string Output) Run(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("xdotool", string.Join(" ", arguments.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using var process = Process.Start(startInfo)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        error.Wait();
        return (process.ExitCode == 0, output);
    }
}
