/*
 * Runs OraPrompt.exe under mono with a response file, a folder and a prompt code, optionally
 * answers its dialog through xdotool, and checks the text written to the response file. Run starts
 * the process and hands it to an answering callback. It then waits for the process to exit and
 * reads back the file named by the first argument. Answer polls for a visible window with the
 * exact title, focuses it and sends the keys.
 */
using System.Diagnostics;
using Xunit;

namespace Ora.Tests;

/// <summary>OraPrompt started as OraHost starts it, its dialog answered as a person would (xdotool).</summary>
public class OraPromptTests
{
    public OraPromptTests() => XDisplay.Hold();

    private static string Run(Action<Process>? answer, params string[] args)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OraPrompt.exe");
        // Each argument is wrapped in double quotes so a path with spaces stays one argument.
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
        { UseShellExecute = false };
        using var process = Process.Start(info)!;
        answer?.Invoke(process);
        // An unanswered dialog fails the test after 60 seconds instead of hanging the run.
        Assert.True(process.WaitForExit(60000), "OraPrompt did not finish");
        return File.ReadAllText(args[0]);
    }

    private static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "oraprompt-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Waits for the dialog with this title, focuses it and types the keys as a person would.</summary>
    private static void Answer(Process process, string title, params string[] xdotoolCommands)
    {
        var watch = Stopwatch.StartNew();
        // Polling stops once the program exits or WindowBound passes; Answer then returns
        // silently, and Run's exit assertion reports the failure.
        while (watch.Elapsed < XDisplay.WindowBound && !process.HasExited)
        {
            var search = Process.Start(new ProcessStartInfo("xdotool", $"search --onlyvisible --name \"^{title}$\"")
            { UseShellExecute = false, RedirectStandardOutput = true })!;
            // xdotool prints one window id per line, and only the first is used; empty output
            // means no matching window yet.
            string id = search.StandardOutput.ReadToEnd().Trim().Split('\n').First();
            search.WaitForExit();
            if (id.Length > 0)
            {
                Thread.Sleep(1000);
                Process.Start("xdotool", $"windowfocus --sync {id}")!.WaitForExit();
                foreach (string command in xdotoolCommands)
                {
                    Process.Start("xdotool", command)!.WaitForExit();
                }
                return;
            }
            Thread.Sleep(300);
        }
    }

    [Fact]
    public void ChosenFileIsWrittenAsOk()
    {
        string folder = NewFolder();
        string response = Path.Combine(folder, "response.txt");
        string text = Run(p => Answer(p, "Export ORA Settings", "key ctrl+a", "type mine.ora-settings", "key Return"), response, folder, "exportSettings");
        // The typed file name is expected to land in a Settings subfolder of the given folder,
        // prefixed with "OK ".
        Assert.Equal("OK " + Path.Combine(folder, "Settings", "mine.ora-settings"), text);
    }

    [Fact]
    public void CancelledDialogWritesEmptyFile()
    {
        string folder = NewFolder();
        string response = Path.Combine(folder, "response.txt");
        string text = Run(p => Answer(p, "Import ORA Settings", "key Escape"), response, folder, "importSettings");
        Assert.Equal("", text);
    }

    [Fact]
    public void UnknownOrMissingCodeWritesErr()
    {
        string folder = NewFolder();
        string response = Path.Combine(folder, "response.txt");
        Assert.Equal("ERR Unrecognized PromptCode 'nothing'", Run(null, response, folder, "nothing"));
        // Here only the response file and folder are passed, with no prompt code.
        Assert.Equal("ERR PromptCode parameter is missing.", Run(null, response, folder));
    }
}
