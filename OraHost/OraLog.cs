/*
 * Writes timestamped lines to a log file for each run, kept in a "Logs" folder, and removes older
 * log files. The constructor names the file after the entry assembly and the start time, then
 * writes the name and version. It then deletes all but the ten newest files whose names start with
 * the program name. Each Error, Info or Trace call opens the file, appends one line "MM-dd
 * HH:mm:ss.fff PREFIX: text" and closes it again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CalnoVia.Text;

namespace OraHost;

public class OraLog
{
    private const string kTimeFormat = "MM-dd HH:mm:ss.fff";
    private const string kFileNameTime = "MMddHHmmss.fff";

    private readonly string _programName;

    public OraLog(string basePath)
    {
        AssemblyName name = Assembly.GetEntryAssembly()!.GetName();
        _programName = name.Name!;
        // Milliseconds in the name keep runs started in the same second in separate files.
        FileName = _programName + "-" + DateTime.Now.ToString(kFileNameTime) + ".log";
        Directory.CreateDirectory(Path.Combine(basePath, "Logs"));
        FilePath = Path.Combine(basePath, "Logs", FileName);
        WriteHeaderMessages(name);
        RemoveOldFiles(10);
    }

    private void WriteHeaderMessages(AssemblyName assemblyName)
    {
        Info("Name: " + assemblyName.Name);
        var v = assemblyName.Version!;
        // The minor number is padded to two digits, and the build part is appended only when it is
        // above zero.
        var version = $"{v.Major}.{v.Minor.ToString("00")}{(v.Build > 0 ? $"{v.Build.ToString("00").Prefix(".")}" : string.Empty)}";
        Info("Version: " + version);
    }

    public void Error(string text)
    {
        Write("ERROR", text);
    }

    public string FileName { get; }

    public string FilePath { get; }

    public void Info(string text)
    {
        Write("INFO", text);
    }

    void RemoveOldFiles(int filesToKeep)
    {
        try
        {
            var folderName = Path.GetDirectoryName(FilePath);
            if (folderName is null)
                return;
            var files = 0;
            DirectoryInfo dir = new(folderName);
            // Files are sorted newest first by creation time, so the first filesToKeep matching
            // files survive; the new file for this run is among them, and files from other
            // programs are skipped.
            foreach (FileInfo file in dir.GetFiles().OrderByDescending(p => p.CreationTime).ToArray())
            {
                if (!file.Name.StartsWith(_programName))
                    continue;
                files++;
                if (files > filesToKeep)
                {
                    Info("Deleting '" + file.FullName + "'");
                    try
                    {
                        File.Delete(file.FullName);
                    }
                    catch (Exception e)
                    {
                        // Locked or protected files are logged and skipped; any other error goes
                        // to the outer catch, which logs it and stops further deletion.
                        if (e is IOException || e is UnauthorizedAccessException) // File is in use.
                        {
                            Error("Unable to delete '" + file.FullName + "': " + e.Message);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Error(e.Message);
        }
    }

    public void Trace(string prefix, string text)
    {
        Write(prefix, text);
    }

    void Write(string prefix, string text)
    {
        using StreamWriter w = File.AppendText(FilePath);
        w.Write(DateTime.Now.ToString(kTimeFormat));
        w.Write(' ');
        w.Write(prefix);
        w.Write(": ");
        w.WriteLine(text);
    }
}
