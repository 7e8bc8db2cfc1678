/*
 * Exports one collection's JSON to a file path chosen through a prompt. The message data has the
 * form "name:properties". The mode set at construction chooses between writing a new file and
 * appending to an existing file that holds a JSON array; any other mode writes nothing. An empty
 * path from the prompt counts as success. Write failures are logged, kept in LastError, and return
 * false.
 */
namespace OraHost;

sealed class ExportCollection : ICommandHandler
{
    public ExportCollection(OraHost oraHost, ExportCollectionMode mode)
    {
        _oraHost = oraHost;
        _mode = mode;
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var prompt = new Prompt(_oraHost);
        var (name, properties) = GetNameAndProperties(message.Data);

        _oraLog.Info($"code={message.Code}, name={name}, properties={properties}");

        var filePath = prompt.GetResponse(_oraHost.ProgramDirectory, _oraHost.ApplicationFolder, message.Code, name);

        if (filePath.IsNullOrEmpty())
        {
            return true;
        }

        // A mode that is neither New nor Existing returns true without writing anything.
        return _mode == ExportCollectionMode.New
            ? SaveToNewFile(filePath!, name, properties)
            : _mode == ExportCollectionMode.Existing
            ? SaveToExistingFile(filePath!, name, properties)
            : true;
    }

    public string LastError { get; private set; }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private bool SaveToExistingFile(string filePath, string name, string data)
    {
        try
        {
            _oraLog.Info($"exporting collection '{name}' to exiting file '{filePath}'.");

            var json = File.ReadAllText(filePath).Trim();

            // For example, "[\n{a}\n]" becomes "[\n{a},\n<data>]", and "[]" becomes "[\n<data>]".
            // An empty file throws on the index and is reported as a failure.
            if (json[^1] == ']')
            {
                json = json[..^1].TrimEnd();
                json += (json.EndsWith('[') ? "\n" : ",\n") + data + "]";
                File.WriteAllText(filePath, json);
            }
            else
            {
                throw new Exception($"'{Path.GetFileName(filePath)}' is not in expected format.");
            }
        }
        catch (Exception x)
        {
            Failure($"Error saving collection JSON file: '{x.Message}'");
            return false;
        }

        return true;
    }

    private bool SaveToNewFile(string filePath, string name, string data)
    {
        try
        {
            _oraLog.Info($"exporting collection '{name}' to '{filePath}'.");

            File.WriteAllText(filePath, data);
        }
        catch (Exception x)
        {
            Failure($"Error saving collection JSON file: '{x.Message}'");
            return false;
        }

        return true;
    }

    private static (string name, string properties) GetNameAndProperties(string data)
    {
        // The data is split at ':' into the name and the properties; the third value is discarded.
        var (name, properties, _) = data.SplitAt(':');

        return (name, properties);
    }

    private readonly OraHost _oraHost;
    private readonly OraLog _oraLog;
    private readonly ExportCollectionMode _mode;
}
