/*
 * Command handler that writes the received message straight back through the host and always
 * reports success.
 */
namespace OraHost;

class Echo : ICommandHandler
{
    public Echo(OraHost oraHost)
    {
        _oraHost = oraHost;
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        _oraHost.WriteMessage(message);
        return true;
    }

    public string LastError { get; }

    private readonly OraHost _oraHost;
}
