/*
 * Saves the message data unchanged to a file chosen through a prompt, replacing any existing
 * content. An empty path from the prompt short-circuits to success. A write error is logged,
 * stored in LastError, and returns false.
 */
namespace OraHost;

sealed class ExportTemplates: ICommandHandler
{
    public ExportTemplates(OraHost oraHost)
    {
        _oraHost = oraHost;
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var prompt = new Prompt(_oraHost);
        var filePath = prompt.GetResponse(_oraHost.ProgramDirectory, _oraHost.ApplicationFolder, message.Code);

        // Short-circuit evaluation means SaveTemplates runs only when the prompt returned a path.
        return filePath.IsNullOrEmpty() || SaveTemplates(filePath!, message.Data);
    }

    public string LastError { get; private set; }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private bool SaveTemplates(string filePath, string data)
    {
        try
        {
            _oraLog.Info($"exporting templates to '{filePath}'.");

            File.WriteAllText(filePath, data);
        }
        catch (Exception x)
        {
            Failure($"Error saving templates file: '{x.Message}'");
            return false;
        }

        return true;
    }

    private readonly OraHost _oraHost;
    private readonly OraLog _oraLog;
}
