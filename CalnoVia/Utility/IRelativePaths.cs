/*
 * Declares path helpers around a settable base path that build input and output file and folder
 * paths, optionally under a subfolder, and turn a file path into a relative path or URL.
 */
namespace CalnoVia.Utility
{
    public interface IRelativePaths
    {
        string BasePath { get; set; }
        string GetInputFolderPath(string path);
        string InputFile(string filename);
        string InputFile(string subfolder, string filename);
        string InputFolder();
        string InputFolder(string subfolder);
        string OutputFile(string filename);
        string OutputFile(string subfolder, string filename);
        string OutputFolder();
        string OutputFolder(string subfolder);
        string RelativePath(string filepath);
        string RelativeUrl(string filepath);
    }
}
