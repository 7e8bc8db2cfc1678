/*
 * Holds process-wide application settings as static properties that other code sets and reads.
 * RtPath must be assigned, directly or through InitializeDefaults, before it is read.
 */
namespace CalnoVia.Utility;

public static class ApplicationInformation
{
    public static bool BetaVersion { get; set; }

    public static object FormIcon { get; set; } = null;

    public static bool PropertiesLoaded { get; set; } = false;

    private static RuntimeConfigurationPath _rtPath = null;

    /// <summary>
    /// Both accessors throw InitializationException rather than returning or storing null, so a
    /// read before setup fails at the read itself.
    /// </summary>
    public static RuntimeConfigurationPath RtPath
    {
        get
        {
            if (_rtPath == null) 
            {
                throw new InitializationException($"{nameof(RtPath)}");
            }
            return _rtPath;
        }
        set
        {
            if (value == null)
            {
                throw new InitializationException($"{nameof(RtPath)}");
            }
            _rtPath = value;
        }
    }

    public static string ApplicationCode { get; set; } = string.Empty;

    public static string ApplicationKey { get; set; } = string.Empty;

    public static string ApplicationName { get; set; } = string.Empty;

    public static string ComponentDetails { get; set; } = string.Empty;

    public static string LogsFolderPath { get; set; } = string.Empty;

    public static string NewsLetterPrefix { get; set; } = string.Empty;

    public static int UserInterfaceColorMode { get; set; } = -1;

    public static int UserInterfaceThemeColor { get; set; } = 0;

    public static string UserApplicationFolder { get; set; } = string.Empty;

    public static string VersionCheckUrl { get; set; } = string.Empty;

    /// <summary>
    /// Sets only ApplicationKey and RtPath; every other property keeps its initializer value.
    /// </summary>
    public static void InitializeDefaults()
    {
        ApplicationKey = "Default Application";
        RtPath = new RuntimeConfigurationPath("Runtime");
    }
}
