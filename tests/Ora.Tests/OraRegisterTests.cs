using System.Diagnostics;
using CalnoVia.Utility;
using Xunit;

namespace Ora.Tests;

/// <summary>
/// OraRegister started as a person starts it, with a home folder of its own, and used through
/// its window under Xvfb: xdotool clicks and types, xclip stands for the person's clipboard.
/// </summary>
public class OraRegisterTests
{
    private const string kApplication = "Online Repository Assistant";
    private const string kFormTitle = "OraRegister v.*";
    // Client positions of the five boxes, top to bottom (FrmRegister.Designer.cs).
    private static readonly int[] BoxTops = [45, 117, 189, 261, 333];

    private static string Tool(string tool, string args, string? input = null)
    {
        var info = new ProcessStartInfo(tool, args)
        { UseShellExecute = false, RedirectStandardOutput = input is null, RedirectStandardInput = input is not null };
        using var process = Process.Start(info)!;
        if (input is not null)
        {
            process.StandardInput.Write(input);
            process.StandardInput.Close();
        }
        // xclip -i stays behind to own the clipboard, so its output is not waited for.
        string output = input is null ? process.StandardOutput.ReadToEnd() : "";
        process.WaitForExit();
        return output.Trim();
    }

    public OraRegisterTests() => XDisplay.Hold();

    private static string FindWindow(string name) =>
        Tool("xdotool", $"search --onlyvisible --name \"^{name}$\"").Split('\n').First();

    /// <summary>Waits for the window; a program that has ended shows none, which is reported at once.</summary>
    private static string WaitForWindow(string name, Process? program = null)
    {
        string id = "";
        XDisplay.Until(() => (id = FindWindow(name)).Length > 0 || program?.HasExited == true, XDisplay.WindowBound);
        if (id.Length == 0)
        {
            throw new TimeoutException(program?.HasExited == true ? $"{name}: the program ended ({program.ExitCode})" : name);
        }
        Thread.Sleep(300);
        return id;
    }

    private static void WaitUntilGone(string name) =>
        Assert.True(XDisplay.Until(() => FindWindow(name).Length == 0, XDisplay.WindowBound), name + " stayed open");

    private static string Clipboard() => Tool("xclip", "-selection clipboard -o");

    private sealed class Window : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "oraregister-" + Guid.NewGuid().ToString("N"));
        public readonly Process Process;
        private string _form = "";

        public Window(Action<string>? beforeStart = null)
        {
            Directory.CreateDirectory(Home);
            beforeStart?.Invoke(Home);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OraRegister.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Home, ".config");
            Process = Process.Start(info)!;
            _form = WaitForWindow(kFormTitle, Process);
        }

        public void ClickButton(string label) =>
            Tool("xdotool", $"mousemove --window {WaitForWindow(label)} 5 5 click 1");

        public string ReadBox(int index)
        {
            string before = Clipboard();
            Tool("xdotool", $"mousemove --window {_form} 30 {BoxTops[index]} click 1 key ctrl+a ctrl+c");
            // The copy has landed once the clipboard changes; a box holding the text before reads the same.
            string text = before;
            XDisplay.Until(() => (text = Clipboard()) != before, TimeSpan.FromSeconds(10));
            return text;
        }

        public void TypeInBox(int index, string text)
        {
            Tool("xdotool", $"mousemove --window {_form} 30 {BoxTops[index]} click 1 key ctrl+a BackSpace");
            Tool("xdotool", $"type \"{text}\"");
        }

        public string[] ReadBoxes() => Enumerable.Range(0, 5).Select(ReadBox).ToArray();

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill();
            }
            // The next test finds its window by the same title, so this one must be gone first.
            Process.WaitForExit();
            WaitUntilGone(kFormTitle);
        }
    }

    [Theory]
    [InlineData("Ann\tLee\tann@example.org\tSERIAL\t2030-01-31")]
    [InlineData("First Name: Ann\nLast name: Lee\nEmail address: ann@example.org\nValid Through: 2030-01-31\nSerial Number: SERIAL\n")]
    public void PasteAllFillsTheBoxesFromTabsOrLabelledLines(string clipboard)
    {
        using var window = new Window();
        Tool("xclip", "-selection clipboard -i", clipboard);
        // Paste All reads the clipboard, so xclip must own it first.
        Assert.True(XDisplay.Until(() => Clipboard() == clipboard.Trim(), TimeSpan.FromSeconds(10)));
        window.ClickButton("&Paste All");
        Assert.Equal(["Ann", "Lee", "ann@example.org", "2030-01-31", "SERIAL"], window.ReadBoxes());
    }

    [Fact]
    public void SavedLicenceDetailsShowAtStart()
    {
        using var window = new Window(home =>
        {
            // The licence file as ContactInformation.Save() writes it, under the program's own home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            new ContactInformation(kApplication, kApplication)
            {
                FirstName = "Cy", LastName = "Dee", EmailAddress = "cy@example.org", FranksConstant = "XYZ", Date = "2029-03-01"
            }.Save();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        });
        Assert.Equal(["Cy", "Dee", "cy@example.org", "2029-03-01", "XYZ"], window.ReadBoxes());
    }

    [Fact]
    public void MadeUpDetailsAreRefusedAndTheFourthRefusalCloses()
    {
        using var window = new Window();
        string[] madeUp = ["Made", "Up", "made@example.org", "2099-12-31", "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE"];
        for (int i = 0; i < madeUp.Length; i++)
        {
            window.TypeInBox(i, madeUp[i]);
        }
        for (int i = 1; i <= 4; i++)
        {
            Assert.False(window.Process.HasExited);
            window.ClickButton("&OK");
            // The refusal: a message box whose only button is "OK". It must be gone before the next OK.
            window.ClickButton("OK");
            WaitUntilGone("OK");
        }
        Assert.True(window.Process.WaitForExit(20000));
        Assert.Empty(Directory.GetFiles(window.Home, "*.lic", SearchOption.AllDirectories));
    }

    [Fact]
    public void CancelCloses()
    {
        using var window = new Window();
        window.ClickButton("&Cancel");
        Assert.True(window.Process.WaitForExit(20000));
    }
}
