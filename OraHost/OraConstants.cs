/*
 * Holds constants, including the name used when the parent process is unknown.
 */
namespace OraHost;
internal class OraConstants
{
    public const string kUnknownParentBrowser = "unknown";

    public const string kDevelopmentDirectoryPath = @"C:\Dev\vsProjects\ORA\HostWindows\OraHost\bin\Release\net8.0-windows";
}
