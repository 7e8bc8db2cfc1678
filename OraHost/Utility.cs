using System.Diagnostics;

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

    /// <summary>
    /// Opens a file with the program the desktop associates with it: the shell on Windows,
    /// xdg-open elsewhere (Mono's shell execute fails there for a file that is not executable).
    /// </summary>
    public static ProcessStartInfo GetShellStartInfo(string filePath)
    {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            return new ProcessStartInfo { FileName = filePath, UseShellExecute = true };
        }
        return new ProcessStartInfo { FileName = "xdg-open", Arguments = QuoteArgument(filePath), UseShellExecute = false };
    }

    /// <summary>
    /// Starts a process. The host's stdout is the channel to the browser, so what a process not
    /// started through the shell prints is read and dropped.
    /// </summary>
    public static Process StartDiscardingOutput(ProcessStartInfo startInfo)
    {
        startInfo.RedirectStandardOutput = !startInfo.UseShellExecute;
        var process = Process.Start(startInfo)!;
        if (startInfo.RedirectStandardOutput)
        {
            process.BeginOutputReadLine();
        }
        return process;
    }

    /// <summary>
    /// Quotes one argument: Windows splits the command line by the C runtime's rules, Mono
    /// elsewhere like a POSIX shell, where a backslash escapes '"' and '\' inside quotes.
    /// </summary>
    public static string QuoteArgument(string argument)
    {
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        var sb = new StringBuilder("\"");
        var backslashes = 0;
        foreach (var c in argument)
        {
            if (c == '\\')
            {
                backslashes++;
                continue;
            }
            // Backslashes before a quote are doubled, and the quote escaped.
            sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
            backslashes = 0;
        }
        // Backslashes before the closing quote are doubled too.
        return sb.Append('\\', backslashes * 2).Append('"').ToString();
    }
}
