/*
 * Writes timestamped log lines to a per-run file in a Logs subfolder of the given base path. The
 * constructor names the file from the entry assembly's name and the current time, writes name and
 * version header lines, then prunes older logs of the same program down to ten. Each write reopens
 * the file in append mode.
 */
namespace OraHost;

using CalnoVia.Text;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

public class OraLog
{
	private readonly string _programName;
	private const string kTimeFormat = "MM-dd HH:mm:ss.fff";
	private const string kFileNameTime = "MMddHHmmss.fff";

	#region Public Constructors

	public OraLog(string basePath)
	{
		var assemblyName = Assembly.GetEntryAssembly()!.GetName();
		_programName = assemblyName.Name!;
		FileName = _programName + "-" + DateTime.Now.ToString(kFileNameTime) + ".log";
		Directory.CreateDirectory(Path.Combine(basePath, "Logs"));
		FilePath = Path.Combine(basePath, "Logs", FileName);
		WriteHeaderMessages(assemblyName);
		RemoveOldFiles(10);
	}

	#endregion Public Constructors

	#region Private Methods

	private void WriteHeaderMessages(AssemblyName assemblyName)
	{
		Info("Name: " + assemblyName.Name);
		var version = assemblyName.Version!;
		// Minor is padded to two digits, so version 2.5 with build 0 gives "2.05"; a positive
		// build is appended after it.
		var message = $"{version.Major}.{version.Minor:00}{(version.Build > 0 ? $"{version.Build:00}".Prefix(".") : string.Empty)}";
		Info("Version: " + message);
	}

	#endregion Private Methods

	#region Public Methods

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

	public void Trace(string prefix, string text)
	{
		Write(prefix, text);
	}

	#endregion Public Methods

	#region Private Methods

	private void RemoveOldFiles(int filesToKeep)
	{
		try
		{
			var directory = Path.GetDirectoryName(FilePath);
			if (directory == null)
			{
				return;
			}

			var keepCount = 0;
			var directoryInfo = new DirectoryInfo(directory);
			// Sorted newest first by creation time, so the first filesToKeep matches survive.
			var files = directoryInfo
				.GetFiles()
				.OrderByDescending(p => p.CreationTime)
				.ToArray();
			foreach (var file in files)
			{
				// Matches by name prefix, so any file starting with the program name counts,
				// including the one just created.
				if (file.Name.StartsWith(_programName))
				{
					keepCount = keepCount + 1;
					if (keepCount > filesToKeep)
					{
						Info("Deleting '" + file.FullName + "'");
						try
						{
							File.Delete(file.FullName);
						}
						catch (Exception e)
						{
							// Lock or permission failures are logged and skipped; other errors
							// rethrow to the outer catch, which logs the message and ends pruning.
							if (e is IOException or UnauthorizedAccessException)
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
		}
		catch (Exception error)
		{
			Error(error.Message);
		}
	}

	private void Write(string prefix, string text)
	{
		// Opens and closes the file on each call, so no handle is held between writes.
		using var sw = File.AppendText(FilePath);
		sw.Write(DateTime.Now.ToString(kTimeFormat));
		sw.Write(' ');
		sw.Write(prefix);
		sw.Write(": ");
		sw.WriteLine(text);
	}

	#endregion Private Methods
}
