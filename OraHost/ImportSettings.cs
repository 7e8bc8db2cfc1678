/*
 * Imports settings by letting Prompt ask for a file, reading it whole and sending its text back as
 * an "importSettings" message. An empty response means no file was chosen: it counts as success
 * and nothing is sent. A read failure is logged and stored in LastError, and Execute returns false
 * so the host can show that text.
 */
using CalnoVia.Text;
using System;
using System.IO;

namespace OraHost;

internal sealed class ImportSettings : ICommandHandler
{
    private readonly OraLog _oraLog;
    private readonly OraHost _oraHost;

    string _lastError;
    public ImportSettings(OraHost oraHost)
    {
        _oraHost = oraHost;
        _oraLog = oraHost.OraLog;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        var prompt = new Prompt(_oraHost);
        var response = prompt.GetResponse(_oraHost.ProgramDirectory, _oraHost.ApplicationFolder, message.Code);
        // SendSettings runs only when a path was returned, because of the short-circuiting "||".
        return response.IsNullOrEmpty() || SendSettings(response);
    }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private bool SendSettings(string filePath)
    {
        try
        {
            _oraLog.Info("Importing settings from '" + filePath + "'.");
            var contents = File.ReadAllText(filePath);
            _oraHost.WriteMessage(new OraMessage() { Code = "importSettings", Data = contents });
        }
        catch (Exception e)
        {
            Failure("Error loading settings file: '" + e.Message + "'");
            return false;
        }
        return true;
    }

    public string LastError
    {
        get => _lastError;
        private set => _lastError = value;
    }
}
