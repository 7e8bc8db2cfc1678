/*
 * Static helpers for file system work: changing attributes, waiting for a folder to disappear,
 * recursive size and entry counts, recursive copying, reading a date out of a file name, and
 * writing StringBuilder text to disk. Both WriteAllText overloads first clean the builder through
 * EndOfSentence.RemoveSignalCharacters and then stream it out chunk by chunk. The shorter overload
 * takes its low-binary setting from RemoveLowBinary.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CalnoVia.Text;

namespace CalnoVia.Utility;

public static class FileUtility
{
    /// <summary>
    /// Process-wide default, read only by the two-argument WriteAllText overload.
    /// </summary>
    public static bool RemoveLowBinary { get; set; } = true;

    public static bool RemoveAttributes(string filePath, FileAttributes currentAttributes, FileAttributes attributesToRemove)
    {
        // The caller supplies the current attributes, so no disk read is made; for example,
        // current ReadOnly|Hidden with ReadOnly removed leaves Hidden, which differs, so the file
        // is updated and true is returned.
        FileAttributes attributes = (currentAttributes & ~attributesToRemove);
        if (attributes != currentAttributes)
        {
            File.SetAttributes(filePath, attributes);
            return true;
        }
        return false;
    }

    public static void WaitForDeletion(string directoryName, int maxMilliseconds)
    {
        // Polls every 100 ms until the directory is gone or the budget runs out; with 250 ms that
        // is at most three sleeps. It returns silently in both cases, so callers must check
        // Directory.Exists themselves.
        for (int ms=0; Directory.Exists(directoryName) && (ms < maxMilliseconds); ms += 100)
        {
            Thread.Sleep(100);
        }
    }

    public static long GetDirectorySize(DirectoryInfo directory, bool includeSubDirectories=true)
    {
        long size = 0;
        foreach (FileInfo file in directory.EnumerateFiles())
        {
            size += file.Length;
        }
        if (includeSubDirectories)
        {
            foreach (DirectoryInfo subDirectory in directory.EnumerateDirectories())
            {
                size += GetDirectorySize(subDirectory, includeSubDirectories);
            }
        }
        return size;
    }

    public static int GetFileFolderCount(DirectoryInfo directory, bool includeSubFolders=true)
    {
        int count = 0;
        foreach (FileInfo file in directory.EnumerateFiles())
        {
            ++count;
        }
        if (includeSubFolders)
        {
            foreach (DirectoryInfo subDirectory in directory.EnumerateDirectories())
            {
                // Each subfolder counts once for itself and then once for each entry inside it.
                ++count;
                count += GetFileFolderCount(subDirectory, includeSubFolders);
            }
        }
        return count;
    }

    public static void WriteUnEscaped(string filePath, StringBuilder fileContent)
    {
        int end = fileContent.Length, begin = 0;
        using (StreamWriter writer = File.CreateText(filePath))
        {
            while (begin < end)
            {
                // Writes the text between backslashes and skips each backslash, so a\b is written
                // as ab; a trailing backslash sets begin to end, which ends the loop.
                int next = fileContent.IndexOf('\\', begin);
                if (next == -1)
                {
                    next = end;
                }
                writer.Write(fileContent.ToString(begin, next - begin));
                begin = next+1;
            }
        }
    }

    /// <summary>
    /// Group 1 captures four digits, a separator, two digits, a separator and two digits, where
    /// each separator is a hyphen, dot or underscore; the match must sit at the start or end of the
    /// name or next to a hyphen, dot, comma, parenthesis or space.
    /// </summary>
    private const string kFilenameDatePattern = @"(?:^|[-.,( ])(\d{4}[-._]\d{2}[-._]\d{2})(?:[-.,) ]|$)";
    public static string GetDateSubstring(string fileName)
    {
        Match match = Regex.Match(fileName, kFilenameDatePattern);
        return match.Success ? match.Groups[1].Value : String.Empty;
    }

    public static DateTime GetDateTime(string fileName)
    {
        Match match = Regex.Match(fileName, kFilenameDatePattern);
        if (match.Success)
        {
            var text = match.Groups[1].Value;
            // The fixed offsets read digits at 0-3, 5-6 and 8-9, skipping the separators; a month
            // or day of 00 is raised to 1, while out-of-range values such as month 13 make the
            // DateTime constructor throw.
            return new DateTime(
                int.Parse(text.Substring(0, 4)),
                Math.Max(int.Parse(text.Substring(5, 2)), 1),
                Math.Max(int.Parse(text.Substring(8, 2)), 1)
                );
        }
        return DateTime.MinValue;
    }

    public static int CompareFileDates(string filePathA, string filePathB)
    {
        FileInfo fileInfoA = new FileInfo(filePathA);
        FileInfo fileInfoB = new FileInfo(filePathB);
        // Negative when A was last written before B, zero when the times are equal, positive
        // otherwise.
        return fileInfoA.LastWriteTimeUtc.CompareTo(fileInfoB.LastWriteTimeUtc);
    }

    public static void CopyDirectory(
        string sourceDirectory,
        string destDirectory,
        bool recursive, // Copy subdirs/files
        bool overWrite) // Overwrite existingitems at destination
    {
        // Get the subdirectories for the specified directory.
        DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
        if (!directory.Exists)
        {
            throw new DirectoryNotFoundException($"Directory '{sourceDirectory}' not found");
        }
        // If the destination directory doesn't exist, create it.       
        if (!System.IO.Directory.Exists(destDirectory))
        {
            System.IO.Directory.CreateDirectory(destDirectory);
        }
        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = directory.GetFiles();
        // Files are copied before any recursion; with overWrite false, an existing target file
        // makes CopyTo throw IOException.
        foreach (FileInfo file in files)
        {
            file.CopyTo(Path.Combine(destDirectory, file.Name), overWrite);
        }
        // If recursion is specified, copy sub-directories
        if (recursive) 
        {
            DirectoryInfo[] subDirs = directory.GetDirectories();
            foreach (DirectoryInfo subDir in subDirs)
            {
                string temp = Path.Combine(destDirectory, subDir.Name);
                // Each subfolder is copied into a folder of the same name under the destination,
                // which the recursive call creates.
                CopyDirectory(subDir.FullName, temp, recursive, overWrite);
            }
        }
    }

    public static void CopyFileToDirectory(string sourceDirectory, string destDirectory, string fileName, bool overWrite)
    {
        System.IO.File.Copy(Path.Combine(sourceDirectory, fileName), Path.Combine(destDirectory, fileName), overWrite);
    }

    public static string GetDirectoryName(string path)
    {
        string? dir = Path.GetDirectoryName(path);
        if (dir is null)
        {
            throw new InvalidDataException($"'{path}' is a root directory and does not contain a directory name");
        }
        return dir;
    }
    public static void WriteAllText(string path, StringBuilder sb)
    {
        CalnoVia.Text.EndOfSentence.RemoveSignalCharacters(sb, FileUtility.RemoveLowBinary, true);
        WriteChunks(path, sb);
    }
    public static void WriteAllText(string path, StringBuilder sb, bool removeLowBinary, bool removeEscapes)
    {
        CalnoVia.Text.EndOfSentence.RemoveSignalCharacters(sb, removeLowBinary, removeEscapes);
        WriteChunks(path, sb);
    }
    private static void WriteChunks(string path, StringBuilder sb)
    {
        using (StreamWriter writer = new StreamWriter(path))
        {
            // Writing each chunk's span avoids building one string for the whole builder.
            foreach (var chunk in sb.GetChunks())
            {
                writer.Write(chunk.Span);
            }
        }
    }
}
