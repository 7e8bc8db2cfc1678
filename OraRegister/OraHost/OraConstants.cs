/*
 * Shared constants: a fallback parent-browser label and a fixed directory path.
 */
namespace OraHost;

internal class OraConstants
{
	public const string kUnknownParentBrowser = "unknown";
	public const string kDevelopmentDirectoryPath = @"C:\Dev\vsProjects\ORA\HostWindows\OraHost\bin\Release\net8.0-windows";
}
