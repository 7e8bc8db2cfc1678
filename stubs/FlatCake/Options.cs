// Stand-in for the FlatCake themed-controls library (not served by any package registry):
// the options, colours and native helpers its callers use, as a small working replacement.
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FlatCake
{
    /// <summary>Light or dark user interface mode.</summary>
    public enum FlatMode
    {
        Light = 0,
        Dark = 1,
    }

    /// <summary>Accent colour of the themed controls (cast from an int setting).</summary>
    public enum FlatCakeColor
    {
        Blue = 0,
        Green = 1,
        Orange = 2,
        Purple = 3,
        Red = 4,
        Gray = 5,
    }
}

namespace FlatCake.FlatOptions
{
    /// <summary>Process-wide theme options; Changed is raised when the mode or colour changes.</summary>
    public static class Options
    {
        private static FlatMode _mode = FlatMode.Light;
        private static FlatCakeColor _color = FlatCakeColor.Blue;

        public static event EventHandler? Changed;

        public static FlatMode Mode
        {
            get => _mode;
            set
            {
                if (_mode == value) return;
                _mode = value;
                Changed?.Invoke(null, EventArgs.Empty);
            }
        }

        public static FlatCakeColor Color
        {
            get => _color;
            set
            {
                if (_color == value) return;
                _color = value;
                Changed?.Invoke(null, EventArgs.Empty);
            }
        }

        public static Font LabelFont { get; set; } = new Font("Segoe UI", 10F);

        /// <summary>Sets the mode at start-up without raising Changed.</summary>
        public static void SetInitialMode(FlatMode mode) => _mode = mode;

        /// <summary>Gives the window a dark title bar in dark mode (Windows 10 and later only).</summary>
        public static void SetWindowMode(Form form)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || !form.IsHandleCreated)
                return;
            try
            {
                int dark = _mode == FlatMode.Dark ? 1 : 0;
                DwmSetWindowAttribute(form.Handle, 20, ref dark, sizeof(int));
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }

        /// <summary>Makes menus and tool strips draw with the themed renderer.</summary>
        public static void SetMenuRenderer() => ToolStripManager.Renderer = new Menu.FlatToolStripRenderer();

        public static void SetLabelFont(ToolStrip? toolStrip)
        {
            if (toolStrip != null)
                toolStrip.Font = LabelFont;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);
    }
}

namespace FlatCake.Colors.FlatPaint
{
    /// <summary>Form colours of each mode.</summary>
    public static class FormColor
    {
        public static Color BackColor(FlatMode mode) =>
            mode == FlatMode.Dark ? Color.FromArgb(32, 32, 32) : Color.FromArgb(248, 248, 248);

        public static Color ForeColor(FlatMode mode) =>
            mode == FlatMode.Dark ? Color.FromArgb(230, 230, 230) : Color.FromArgb(51, 51, 51);
    }
}

namespace FlatCake.Native
{
    /// <summary>Operating system settings.</summary>
    public static class Windows
    {
        /// <summary>
        /// The colour mode chosen in the Windows personalisation settings: 0 = dark, 1 = light.
        /// systemMode reads the taskbar/system setting, else the applications setting. Light where
        /// the setting does not exist (other systems, older Windows).
        /// </summary>
        public static int GetColorMode(bool systemMode)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return 1;
            try
            {
                using RegistryKey? key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
                object? value = key?.GetValue(systemMode ? "SystemUsesLightTheme" : "AppsUseLightTheme");
                return value is int i ? i : 1;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
