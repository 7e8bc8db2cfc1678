/*
 * Creates the host with the command-line arguments and runs its message loop.
 */
namespace OraHost;

internal class Program
{
    public static void Main(string[] args)
    {
        var host = new OraHost(args);
        host.Listen();
    }
}
