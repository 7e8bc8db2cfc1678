/*
 * Loads the text of a file beside filePath with the same base name, trying the extensions htm,
 * html and txt in that order and keeping the first that exists.
 */
using System.IO;

namespace CalnoVia.Utility;

public sealed class AssociatedText
{
    public AssociatedText(string filePath)
    {
        string fileName = Path.GetFileNameWithoutExtension(filePath);
        string directory = FileUtility.GetDirectoryName(filePath);
        if (GetText(directory, fileName, "htm"))
        {
            return;
        }
        if (GetText(directory, fileName, "html"))
        {
            return;
        }
        GetText(directory, fileName, "txt");
    }

    /// <summary>
    /// All three properties stay null when no candidate file exists, and Extension is null only in
    /// that case.
    /// </summary>
    public string Extension { get; private set; } = null;
    public string FullPath { get; private set; } = null!;
    public string Text { get; private set; } = null!;

    private bool GetText(string directory, string baseName, string extension)
    {
        string testFilePath = Path.Combine(directory, baseName + "." + extension);
        if (File.Exists(testFilePath))
        {
            Extension = extension;
            Text = File.ReadAllText(testFilePath);
            FullPath = testFilePath;
            return true;
        }
        return false;
    }
}
