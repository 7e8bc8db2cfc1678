using System.Diagnostics;
using Xunit;

namespace CalnoVia.Tests.Example;

/// <summary>
/// Starts the example program (examples/CalnoViaExample, built beside this project) with mono.
/// </summary>
public class ExampleTests
{
    /// <summary>
    /// Swaps the test project's bin folder for the example's and keeps the rest of the path, so the
    /// example must be built into the same configuration and framework subfolders.
    /// </summary>
    private static readonly string ExampleFolder = AppDomain.CurrentDomain.BaseDirectory.Replace(
        Path.Combine("tests", "CalnoVia.Tests", "bin"), Path.Combine("examples", "CalnoViaExample", "bin"));

    private static (int ExitCode, string Output, string Error) Run(params string[] args)
    {
        // Each argument is wrapped in quotes so a path with spaces stays one argument.
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ExampleFolder, "CalnoViaExample.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using var process = Process.Start(start)!;
        // Standard error is read asynchronously while standard output is read to the end. Reading
        // both pipes synchronously, one after the other, can deadlock once the child fills the
        // buffer of the pipe not yet being read.
        Task<string> error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Line endings are made "\n" so the expected lines match on Windows too.
        return (process.ExitCode, output.Replace("\r\n", "\n"), error.Result);
    }

    [Fact]
    public void Gedcom_PrintsPeopleAndFamiliesOfTheSample_OrTheLibrarysErrorForAMissingFile()
    {
        var (exitCode, output, error) = Run("gedcom", Path.Combine(ExampleFolder, "samples", "family.ged"));
        Assert.True(exitCode == 0, error);
        Assert.Contains("Sour=CalnoViaExample, Vers=1.0", output);
        Assert.Contains("  1 John Smith (b. 12 Mar 1850, d. 1921), born in Leeds, Yorkshire, England\n", output);
        Assert.Contains("  4 Ann Smith (b. Between 1878 and 1879), born in Leeds, Yorkshire, England\n", output);
        Assert.Contains("  John Smith + Mary Jones, married About 1875 in Leeds, Yorkshire, England; children: William Henry Smith, Ann Smith\n", output);

        // A new GUID in the name keeps the file from existing.
        string missing = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N") + ".ged");
        (exitCode, output, error) = Run("gedcom", missing);
        Assert.Equal(1, exitCode);
        Assert.Contains("Could not find file", error);
        Assert.Contains(missing, error);
    }
}
