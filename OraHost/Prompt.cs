using System.Diagnostics;

namespace OraHost;

/// <summary>
/// Runs OraPrompt.exe from the program directory and reads the path the user chose from its
/// response file: "OK &lt;path&gt;", "ERR &lt;message&gt;", or empty when cancelled.
/// </summary>
internal sealed class Prompt
{
    private const string kResponseFileName = "prompt-response.txt";

    private readonly OraLog _oraLog;

    public Prompt(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
    }

    /// <summary>
    /// Returns the chosen path, or null when the prompt was cancelled or failed.
    /// </summary>
    public string? GetResponse(string programDirectory, string applicationFolder, string promptCode, string parameters = "")
    {
        var responseFile = Path.Combine(applicationFolder, kResponseFileName);
        // An answer left over from an earlier prompt must not be read as this one's.
        File.Delete(responseFile);

        var startInfo = new ProcessStartInfo
        {
            FileName = Path.Combine(programDirectory, "OraPrompt.exe"),
            Arguments = string.Join(" ", new[] { responseFile, applicationFolder, promptCode, parameters }.Select(Utility.QuoteArgument)),
            UseShellExecute = false,
        };
        _oraLog.Info($"prompting '{promptCode}'");
        using (var process = Utility.StartDiscardingOutput(startInfo))
        {
            process!.WaitForExit();
        }

        var response = File.Exists(responseFile) ? File.ReadAllText(responseFile) : "";
        if (response.StartsWith("OK "))
        {
            return response[3..];
        }
        if (response.StartsWith("ERR"))
        {
            _oraLog.Error("Prompt '" + promptCode + "': " + response);
        }
        return null;
    }
}
