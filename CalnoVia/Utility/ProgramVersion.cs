using System.Reflection;

namespace CalnoVia.Utility;

public static class ProgramVersion
{
    public static bool IsDummyVersion { get; private set; }

    public static Version Version { get; private set; }

    static ProgramVersion()
    {
        var assembly = Assembly.GetEntryAssembly();
        if(assembly != null) {
            Version = assembly.GetName().Version!;
            IsDummyVersion = false;
        } else {
            Version = new Version(1, 0, 0, 0);
            IsDummyVersion = true;
        }
    }
    public static string VersionString()
    {
        return VersionString(Version);
    }
    public static string VersionString(Version version)
    {
        // Each part is padded to three digits, so 1.2.3 becomes 001.002.003; Revision is dropped.
        return $"{version.Major:d3}.{version.Minor:d3}.{version.Build:d3}";
    }

    public static string ShortVersionString()
    {
        return ShortVersionString(Version);
    }
    public static string ShortVersionString(Version version)
    {
        // Build is omitted when it is zero: 2.5.0 gives 2.05, and 2.5.7 gives 2.05.07.
        return version.Build == 0
            ? $"{version.Major}.{version.Minor:00}"
            : $"{version.Major}.{version.Minor:00}.{version.Build:00}";
    }
}
