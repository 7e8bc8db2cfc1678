namespace OraHost;

/// <summary>
/// Handles one message code. Execute returns false on failure, and ProcessMessage then shows
/// LastError.
/// </summary>
internal interface ICommandHandler
{
    bool Execute(OraMessage message);

    string LastError { get; }
}
