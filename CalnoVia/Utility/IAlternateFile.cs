/*
 * Maps file paths against an alternate Folder; GetFilePathAndSource returns the path together with
 * a bool flag.
 */
namespace CalnoVia.Utility;

public interface IAlternateFile
{
    string Folder { get; }

    bool IgnoreMissingFileErrors { get; set; }

    string RelativeToFolder { get; }

    string GetFilePath(string filePath);

    (string, bool) GetFilePathAndSource(string filePath);
}
