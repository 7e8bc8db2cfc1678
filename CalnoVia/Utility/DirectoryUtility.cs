namespace CalnoVia.Utility;

public static class DirectoryUtility
{
    /// <summary>
    /// The full path of a folder, ending with a directory separator.
    /// </summary>
    public static string QualifyPath(string path)
    {
        string full = Path.GetFullPath(path);
        return full.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) ? full : full + Path.DirectorySeparatorChar;
    }
}
