using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CalnoVia.NativeWindows;

/// <summary>
/// A top-level window of another program: its title and process, whether it shows in Alt-Tab,
/// bringing it to the front and typing into it. Windows answers through user32; where user32 is
/// absent the X display stands in (XDesktop).
/// </summary>
public sealed class AppWindow
{
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOOLWINDOW = 0x00000080;
    private const int WS_EX_APPWINDOW = 0x00040000;
    private const uint GA_ROOTOWNER = 3;

    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern IntPtr GetAncestor(IntPtr hWnd, uint gaFlags);

    [DllImport("user32.dll")]
    private static extern IntPtr GetLastActivePopup(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32.dll")]
    private static extern int GetWindowTextLength(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    private static readonly bool _isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

    private readonly int _processId;
    private readonly string? _title;

    private AppWindow(IntPtr handle, int processId, string? title)
    {
        Handle = handle;
        _processId = processId;
        _title = title;
    }

    public static IEnumerable<AppWindow> AllToplevelWindows
    {
        get
        {
            if (!_isWindows)
            {
                return XDesktop.ListWindows().Select(w => new AppWindow(w.Window, w.ProcessId, w.Title)).ToList();
            }

            var windows = new List<AppWindow>();
            EnumWindows((hWnd, _) =>
            {
                GetWindowThreadProcessId(hWnd, out var processId);
                windows.Add(new AppWindow(hWnd, (int)processId, null));
                return true;
            }, IntPtr.Zero);
            return windows;
        }
    }

    private IntPtr Handle { get; }

    public Process Process => Process.GetProcessById(_processId);

    public string Title
    {
        get
        {
            if (_title is not null)
            {
                return _title;
            }
            var sb = new StringBuilder(GetWindowTextLength(Handle) + 1);
            GetWindowText(Handle, sb, sb.Capacity);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Brings the window to the front with the keyboard focus.
    /// </summary>
    public bool BringToFront()
    {
        return _isWindows ? SetForegroundWindow(Handle) : XDesktop.Activate(Handle);
    }

    /// <summary>
    /// A window that Alt-Tab shows: visible, no tool window, and the last active popup of its
    /// root owner (or marked as an application window). The X stand-in lists only such windows.
    /// </summary>
    public bool IsAltTabWindow()
    {
        if (!_isWindows)
        {
            return true;
        }
        if (!IsWindowVisible(Handle))
        {
            return false;
        }
        var exStyle = GetWindowLong(Handle, GWL_EXSTYLE);
        if ((exStyle & WS_EX_APPWINDOW) != 0)
        {
            return true;
        }
        if ((exStyle & WS_EX_TOOLWINDOW) != 0)
        {
            return false;
        }
        // Walks from the root owner through its last active popups to the visible one.
        var walk = GetAncestor(Handle, GA_ROOTOWNER);
        IntPtr popup;
        while ((popup = GetLastActivePopup(walk)) != walk)
        {
            walk = popup;
            if (IsWindowVisible(popup))
            {
                break;
            }
        }
        return walk == Handle;
    }

    /// <summary>
    /// Types the text into the window that has the focus, as keystrokes.
    /// </summary>
    public bool SendText(string text)
    {
        if (!_isWindows)
        {
            return XDesktop.Type(text);
        }
        // SendKeys reads + ^ % ~ ( ) { } [ ] as codes; braces make them plain characters.
        var keys = new StringBuilder();
        foreach (var c in text)
        {
            if ("+^%~(){}[]".IndexOf(c) >= 0)
            {
                keys.Append('{').Append(c).Append('}');
            }
            else if (c == '\n')
            {
                keys.Append("{ENTER}");
            }
            else if (c != '\r')
            {
                keys.Append(c);
            }
        }
        SendKeys.SendWait(keys.ToString());
        return true;
    }
}
