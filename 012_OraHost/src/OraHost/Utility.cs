namespace OraHost;

/// <summary>
/// Program and application folders, as OraRegister finds them.
/// </summary>
internal static class Utility
{
    private const string kApplicationFolder = "ORA";

    /// <summary>
    /// The ORA folder under the user's documents, with the beta suffix; created when missing.
    /// </summary>
    public static string GetApplicationFolder(string betaSuffix)
    {
        string folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            kApplicationFolder + betaSuffix);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        return folder;
    }

    public static string GetProgramDirectory()
    {
        string output = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;

        // Under the development tree, files are read from the release build instead.
        if (output.ContainsIgnoreCase(@"c:\Dev\vsProjects\ORA"))
        {
            output = OraConstants.kDevelopmentDirectoryPath;
        }

        return output;
    }
}
