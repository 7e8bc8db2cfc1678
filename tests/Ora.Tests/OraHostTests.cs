/*
 * Runs OraHost.exe under mono as a child process and speaks its pipe protocol. Each message is a
 * 4-byte length followed by UTF-8 JSON, written to stdin, and replies in the same framing are read
 * back from stdout. While stdin is still open, a callback answers the host's file prompts and
 * message boxes with xdotool keystrokes. Closing stdin then ends the host's input, and the
 * replies, log files, settings files and the opener's record are checked. Each test gets its own
 * HOME, so files from one test never reach another.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json;
using Xunit;

namespace Ora.Tests;

/// <summary>
/// OraHost started as the browser starts it, with framed messages on stdin; its prompts and
/// message boxes answered as a person would (xdotool). HOME is a fresh folder, so the host's
/// application folder is HOME/ORA; an xdg-open there records what the host opens and, as
/// openers do, prints a line.
/// </summary>
public class OraHostTests
{
    private const string kMessageBox = "ORA Host Application";
    private readonly string _home;

    public OraHostTests()
    {
        XDisplay.Hold();
        // A new folder per test instance; xUnit builds a fresh instance for each test.
        _home = Path.Combine(Path.GetTempPath(), "orahost-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(_home, "bin"));
        Directory.CreateDirectory(Path.Combine(AppFolder, "Settings"));
        string opener = Path.Combine(_home, "bin", "xdg-open");
        // The script appends its first argument to opened.txt and prints one line to stdout.
        File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"$HOME/opened.txt\"\necho Opening in existing browser session.\n");
        Process.Start("chmod", $"+x \"{opener}\"")!.WaitForExit();
    }

    private string AppFolder => Path.Combine(_home, "ORA");

    /// <summary>The files opened, one a line; the host doesn't wait for its opener, so this waits for the count.</summary>
    private string[] Opened(int count)
    {
        string opened = Path.Combine(_home, "opened.txt");
        string[] lines = [];
        for (int i = 0; i < 100 && lines.Length < count; i++, Thread.Sleep(100))
        {
            lines = File.Exists(opened) ? File.ReadAllLines(opened) : [];
        }
        return lines;
    }

    /// <summary>
    /// Joins every file under Logs in directory order; Directory.GetFiles throws if the host never
    /// created that folder.
    /// </summary>
    private string Log => string.Concat(Directory.GetFiles(Path.Combine(AppFolder, "Logs")).Select(File.ReadAllText));

    private string Settings(string name) => Path.Combine(AppFolder, "Settings", name);

    /// <summary>
    /// Requests use lower-case "code" and "data" keys, while replies are read with capitalized
    /// "Code" and "Data"; GetProperty is case-sensitive.
    /// </summary>
    private static string Json(string code, string data) => JsonSerializer.Serialize(new { code, data });

    /// <summary>Pipes the messages into OraHost, answers its windows, ends the input and returns the replies.</summary>
    private List<(string Code, string Data)> Run(Action<Process>? answer, params string[] messages)
    {
        // The host executable is expected beside the test assembly.
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OraHost.exe");
        var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
        { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        info.EnvironmentVariables["HOME"] = _home;
        // Putting the fake bin folder first makes the host's xdg-open resolve to the recording
        // script.
        info.EnvironmentVariables["PATH"] = Path.Combine(_home, "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
        using var process = Process.Start(info)!;
        var output = new MemoryStream();
        // Stdout is drained in the background so large replies, such as the 768000-character
        // import parts, cannot fill the pipe and stall the host while the test is still writing or
        // answering.
        var reading = process.StandardOutput.BaseStream.CopyToAsync(output);
        var input = process.StandardInput.BaseStream;
        foreach (string message in messages)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            // The prefix counts encoded bytes, not characters, in BitConverter's machine byte
            // order.
            input.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            input.Write(bytes, 0, bytes.Length);
        }
        input.Flush();
        // Answers run before stdin closes, so the host is still reading and can show its prompts.
        answer?.Invoke(process);
        // Closing stdin is the end of input that the usage test depends on for its merge.
        process.StandardInput.Close();
        // After 60 seconds the host is killed and the test fails, so a dialog left unanswered
        // cannot hang the suite.
        if (!process.WaitForExit(60000))
        {
            process.Kill();
            Assert.Fail("OraHost did not finish");
        }
        // Waiting for the copy to finish guarantees the output holds every reply written before
        // exit.
        reading.Wait();

        var replies = new List<(string, string)>();
        byte[] all = output.ToArray();
        // Each frame is a 4-byte length and that many bytes; the index skips 4 + length to reach
        // the next frame.
        for (int i = 0; i < all.Length; )
        {
            int length = BitConverter.ToInt32(all, i);
            using var reply = JsonDocument.Parse(Encoding.UTF8.GetString(all, i + 4, length));
            replies.Add((reply.RootElement.GetProperty("Code").GetString()!, reply.RootElement.GetProperty("Data").GetString()!));
            i += 4 + length;
        }
        return replies;
    }

    /// <summary>
    /// Runs xdotool once and returns its trimmed stdout; an empty string means nothing matched.
    /// </summary>
    private static string Xdotool(string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true })!;
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output.Trim();
    }

    /// <summary>Waits for the window with this title, focuses it and sends the keys as a person would.</summary>
    private static void Answer(Process host, string title, params string[] keys)
    {
        var watch = Stopwatch.StartNew();
        // Stops early if the host exits, since its window can then never appear.
        while (watch.Elapsed < XDisplay.WindowBound && !host.HasExited)
        {
            // The title is anchored with ^ and $ so only an exact title matches; when several
            // windows match, the first id is used.
            string id = Xdotool($"search --onlyvisible --name \"^{title}$\"").Split('\n').First();
            if (id.Length > 0)
            {
                // Waits a second after the window is found, before focusing it and sending keys.
                Thread.Sleep(1000);
                Xdotool($"windowfocus --sync {id}");
                foreach (string key in keys)
                {
                    Xdotool(key);
                }
                // The window must be gone before the next answer looks for one.
                for (int j = 0; j < 50 && Xdotool($"search --onlyvisible --name \"^{title}$\"").Length > 0; j++)
                {
                    Thread.Sleep(200);
                }
                return;
            }
            Thread.Sleep(300);
        }
        Assert.Fail($"No window '{title}' appeared");
    }

    /// <summary>
    /// ctrl+a selects the suggested file name so the typed name replaces it.
    /// </summary>
    private static void SaveAs(Process host, string title, string name) => Answer(host, title, "key ctrl+a", "type " + name, "key Return");

    /// <summary>
    /// Space presses the message box's focused button.
    /// </summary>
    private static void DismissMessageBox(Process host) => Answer(host, kMessageBox, "key space");

    [Fact]
    public void EchoAnswersWithTheSameFramedMessage()
    {
        Assert.Equal([("echo", "héllo wörld ✓")], Run(null, Json("echo", "héllo wörld ✓")));
    }

    [Fact]
    public void ConnectAndRefreshAnswerErrWithoutLicence()
    {
        // Without a licence the host answers ERR to both, in the order they were sent.
        Assert.Equal([("connect", "ERR"), ("refresh", "ERR")], Run(null, Json("connect", ""), Json("refresh", "")));
    }

    [Fact]
    public void UsageIsMergedIntoUsageCsvWhenInputEnds()
    {
        string usage = Path.Combine(AppFolder, "usage.csv");
        string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd");
        // The file holds "copy" from 3 days ago with count 5, "kept" from 2 days ago with 4, and
        // "old" from 28 days ago with 1.
        File.WriteAllText(usage, $"LastUpdate,Count,Feature\n{Day(3)},5,\"copy\"\n{Day(2)},4,\"kept\"\n{Day(28)},1,\"old\"\n");
        Run(null, Json("usage", "{\"feature\":\"copy\"}"), Json("usage", "{\"feature\":\"copy\"}"));
        // Two "copy" messages make 5 + 2 = 7, dated today; "old" is dropped and "kept" is left as
        // it was. Sorting on Contains("kept") moves only that row last, so the check does not
        // depend on the host's row order.
        Assert.Equal(["LastUpdate,Count,Feature", $"{Day(0)},7,\"copy\"", $"{Day(2)},4,\"kept\""], File.ReadAllLines(usage).OrderBy(l => l.Contains("kept")));
    }

    [Fact]
    public void LogWritesAtTheNamedLevelAndOpenLogOpensTheLog()
    {
        Run(null, Json("log", "plain line"), Json("log-error", "failing line"), Json("openLog", ""));
        Assert.Contains("INFO: plain line", Log);
        Assert.Contains("ERROR: failing line", Log);
        // openLog hands the single log file to the opener.
        Assert.Equal([Directory.GetFiles(Path.Combine(AppFolder, "Logs")).Single()], Opened(1));
    }

    [Fact]
    public void InvalidJsonAndUnknownCodeAreReportedAndTheHostGoesOn()
    {
        // One message box for the bad JSON and one for the unknown code; neither gets a reply, and
        // the host still answers the echo after them.
        var replies = Run(p => { DismissMessageBox(p); DismissMessageBox(p); }, "{not json", Json("noSuchCode", ""), Json("echo", "still here"));
        Assert.Equal([("echo", "still here")], replies);
        Assert.Contains("Invalid JSON: {not json", Log);
    }

    [Fact]
    public void ExportSettingsAndTemplatesWriteTheChosenFile()
    {
        // Both files land in the Settings folder, which is where the save prompts start.
        Run(p => { SaveAs(p, "Export ORA Settings", "mine.ora-settings"); SaveAs(p, "Export ORA Templates", "mine.ora-templates"); },
            Json("exportSettings", "{\"s\":1}"), Json("exportTemplates", "[\"t\"]"));
        Assert.Equal("{\"s\":1}", File.ReadAllText(Settings("mine.ora-settings")));
        Assert.Equal("[\"t\"]", File.ReadAllText(Settings("mine.ora-templates")));
    }

    [Fact]
    public void CancelledPromptWritesNothingAndReportsNothing()
    {
        // A code with a suffix reaches the handler, but the prompt answers ERR to it.
        var replies = Run(p => Answer(p, "Export ORA Settings", "key Escape"), Json("exportSettings", "{}"), Json("exportSettings-x", "{}"), Json("echo", "done"));
        // The cancelled export sends no reply, so only the echo comes back.
        Assert.Equal([("echo", "done")], replies);
        Assert.Empty(Directory.GetFiles(Path.Combine(AppFolder, "Settings")));
        Assert.Contains("ERR Unrecognized PromptCode 'exportSettings-x'", Log);
    }

    [Fact]
    public void ExportCollectionToNewWritesAndToExistingAppends()
    {
        // One array with an entry, one empty array and one object, which is not an array.
        File.WriteAllText(Settings("existing.ora-collection"), "[{\"a\":1}]");
        File.WriteAllText(Settings("empty.ora-collection"), "[]");
        File.WriteAllText(Settings("bad.ora-collection"), "{}");
        Run(p =>
        {
            // The collection's name comes suggested as the file name.
            Answer(p, "Export Collection to New File", "key Return");
            // Typing into the existing-file prompt picks each prepared file in turn.
            Answer(p, "Export Collection to Existing File", "type existing.ora-collection", "key Return");
            Answer(p, "Export Collection to Existing File", "type empty.ora-collection", "key Return");
            Answer(p, "Export Collection to Existing File", "type bad.ora-collection", "key Return");
            DismissMessageBox(p);
        },
            Json("exportCollectionToNew", "Smith's Family, 1851:[{\"n\":1}]"),
            Json("exportCollectionToExisting", "Census:{\"b\":2}"),
            Json("exportCollectionToExisting", "Census:{\"b\":2}"),
            Json("exportCollectionToExisting", "Census:{\"b\":2}"));
        // The message data is "name:json"; the part before the colon becomes the file name, and
        // only the prefix is checked, not the extension.
        string created = Directory.GetFiles(Path.Combine(AppFolder, "Settings")).Single(f => Path.GetFileName(f).StartsWith("Smith's Family, 1851"));
        Assert.Equal("[{\"n\":1}]", File.ReadAllText(created));
        // Appending adds ",\n" and the new entry before the closing bracket of a non-empty array;
        // the empty array gets "\n" and the entry with no comma.
        Assert.Equal("[{\"a\":1},\n{\"b\":2}]", File.ReadAllText(Settings("existing.ora-collection")));
        Assert.Equal("[\n{\"b\":2}]", File.ReadAllText(Settings("empty.ora-collection")));
        Assert.Contains("'bad.ora-collection' is not in expected format", Log);
    }

    [Fact]
    public void ImportsReplyWithTheChosenFileTextLongOnesInParts()
    {
        File.WriteAllText(Settings("s.ora-settings"), "{\"settings\":true}");
        // Exactly two parts long: the second keeps the code.
        string templates = new string('t', 2 * 768000);
        File.WriteAllText(Settings("t.ora-templates"), templates);
        // 800000 characters split into one 768000-character part and a final 32000 that carries
        // the code.
        string collection = new string('c', 800000);
        File.WriteAllText(Settings("c.ora-collection"), collection);
        var replies = Run(p =>
        {
            Answer(p, "Import ORA Settings", "type s.ora-settings", "key Return");
            Answer(p, "Import ORA Templates", "type t.ora-templates", "key Return");
            Answer(p, "Import ORA Collection", "type c.ora-collection", "key Return");
        },
            Json("importSettings", ""), Json("importTemplates", ""), Json("importCollectionFromFile", ""));
        Assert.Equal(
            [("importSettings", "{\"settings\":true}"), ("part", templates[..768000]), ("importTemplates", templates[768000..]), ("part", collection[..768000]), ("importCollectionFromFile", collection[768000..])],
            replies);
    }

    [Fact]
    public void ReportsAreWrittenAndOpenedAndBadDataIsReported()
    {
        // Collection ids map to names, and each id lists entries; an entry in the second one
        // refers to the first, which brings in a parent section.
        string collections = "{\"collections\":{\"fs.1\":\"Parish\",\"fs.2\":\"Census\"},"
            + "\"fs.1\":[{\"u\":0,\"r\":\"Cite\",\"t\":\"<i>x</i>\"}],"
            + "\"fs.2\":[{\"u\":2,\"r\":\"parent\",\"t\":\"fs.1\"},{\"u\":1,\"t\":\"typed\"}]}";
        string library = "[{\"u\":0,\"r\":\"Library text\",\"t\":\"a & b\"},{\"u\":1,\"t\":\"keys\"}]";
        // The method group serves as the answer callback; one message box comes from the malformed
        // "{" report.
        var replies = Run(DismissMessageBox, Json("collectionReport", collections), Json("templateLibraryReport", library), Json("templateLibraryReport", "{"), Json("echo", "after"));
        Assert.Equal([("echo", "after")], replies);

        string reports = Path.Combine(AppFolder, "Reports");
        string collectionReport = File.ReadAllText(Path.Combine(reports, "collection_report.html"));
        Assert.Contains("Parent Collections", collectionReport);
        // Entry text is HTML-escaped in the report, so markup shows as text.
        Assert.Contains("&lt;i&gt;x&lt;/i&gt;", collectionReport);
        Assert.Contains("Auto Type Template 1", collectionReport);
        string libraryReport = File.ReadAllText(Path.Combine(reports, "template_library_report.html"));
        Assert.Contains("Library text", libraryReport);
        Assert.Contains("a &amp; b", libraryReport);
        Assert.True(File.Exists(Path.Combine(reports, "report.css")));
        // Both reports are opened; they are sorted because the opener may record them in either
        // order.
        Assert.Equal([Path.Combine(reports, "collection_report.html"), Path.Combine(reports, "template_library_report.html")], Opened(2).OrderBy(f => f));
        Assert.Contains("Error creating report", Log);
    }

    /// <summary>
    /// Xlib is called directly to set a window property that xdotool only reads here.
    /// </summary>
    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

    [DllImport("libX11.so.6")]
    private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int elements);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    [Fact]
    public void TargetApplicationsListAWindowAndSendTypesIntoIt()
    {
        // A random suffix keeps the title unique, so the anchored search finds only this window.
        string title = "Target " + Guid.NewGuid().ToString("N")[..8];
        Form? form = null;
        TextBox? box = null;
        var shown = new ManualResetEventSlim();
        // The form runs its own message loop on an STA thread because the test thread blocks in
        // Run; its text box is read and the form closed only through Invoke.
        var thread = new Thread(() =>
        {
            form = new Form { Text = title };
            box = new TextBox { Dock = DockStyle.Top };
            form.Controls.Add(box);
            form.Shown += (_, _) => shown.Set();
            Application.Run(form);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(shown.Wait(30000));
        try
        {
            // Desktop programs name their process on their window (_NET_WM_PID); Mono's windows don't.
            string id = Xdotool($"search --maxdepth 1 --name \"^{title}$\"");
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr pid = new(Process.GetCurrentProcess().Id);
            // Type 6 is XA_CARDINAL, format 32 and mode 0 is PropModeReplace; format-32 data is
            // read as C longs, which IntPtr matches on 64-bit Linux.
            XChangeProperty(display, new IntPtr(long.Parse(id)), XInternAtom(display, "_NET_WM_PID", false), new IntPtr(6), 32, 0, ref pid, 1);
            XCloseDisplay(display);

            var targets = Run(null, Json("getTargetApplications", ""));
            Assert.Equal("targetApplications", targets.Single().Code);
            // The reply lists targets separated by '|', each ending in ";" and the window title.
            string entry = targets.Single().Data.Split('|').Single(e => e.EndsWith(";" + title));

            // A send is the target entry, '|', then the text; the unknown target raises the
            // message box that is dismissed.
            Run(DismissMessageBox, Json("sendToApplication", entry + "|Hello, World 1"), Json("sendToApplication", "nothing;No such window|x"));
            Assert.Equal("Hello, World 1", (string)form!.Invoke(new Func<string>(() => box!.Text)));
            Assert.Contains("Target application 'nothing;No such window' was not found.", Log);
            Assert.Contains("1,\"sendToApplication\"", File.ReadAllText(Path.Combine(AppFolder, "usage.csv")));
        }
        finally
        {
            // Closing on the form's own thread lets Application.Run return, so Join can finish.
            form!.Invoke(new Action(form.Close));
            thread.Join();
        }
    }
}
