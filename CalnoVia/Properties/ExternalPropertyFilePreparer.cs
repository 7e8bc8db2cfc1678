namespace CalnoVia.Properties;

/// <summary>
/// Gets an external property file ready for editing and puts the result in place afterwards.
/// The system files are "{culture}" files in a folder (the file name format has {0} for the
/// culture); the user's file is the same format with the scope name in the local folder. A
/// subclass may edit a temporary copy: CleanUp(true) then copies it over the original, and
/// CleanUp deletes it either way.
/// </summary>
public abstract class ExternalPropertyFilePreparer(PropertiesContext propertiesContext, string language)
{
    protected string _fileNameFormat = "{0}.xml";
    protected string _localFolderPath = string.Empty;
    protected string? temporaryFilePath;
    protected bool _usingTemporaryFile;

    /// <summary>
    /// The file the edits belong to.
    /// </summary>
    public string OriginalFilePath { get; protected set; } = string.Empty;

    /// <summary>
    /// The path of the file to edit for the scope.
    /// </summary>
    public abstract string GetFile(ExternalPropertyFileScope scope);

    public virtual void CleanUp(bool success)
    {
        if (!_usingTemporaryFile || temporaryFilePath is null)
        {
            return;
        }

        if (success)
        {
            File.Copy(temporaryFilePath, OriginalFilePath, overwrite: true);
        }
        File.Delete(temporaryFilePath);
        temporaryFilePath = null;
        _usingTemporaryFile = false;
    }

    /// <summary>
    /// The system file of the most specific of the language's cultures found in the folder.
    /// </summary>
    protected string GetMostSpecificSystemLanguageFile(string basePath)
    {
        List<string> cultures = propertiesContext.Localizer.GetCultures(language);
        for (int i = cultures.Count - 1; i >= 0; i--)
        {
            string path = Path.Combine(basePath, string.Format(_fileNameFormat, cultures[i]));
            if (File.Exists(path))
            {
                return path;
            }
        }
        throw new FileNotFoundException($"No {string.Format(_fileNameFormat, language)} file in {basePath}");
    }

    /// <summary>
    /// The user's file of the scope in the local folder, e.g. "user-tag-types.xml".
    /// </summary>
    protected string GetUserPropertyFilePath(ExternalPropertyFileScope scope)
        => Path.Combine(_localFolderPath, string.Format(_fileNameFormat, scope.ToString().ToLowerInvariant()));
}
