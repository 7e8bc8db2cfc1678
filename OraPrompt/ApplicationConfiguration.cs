namespace OraPrompt;

/// <summary>
/// Application start-up settings; .NET's source generator writes this class, net48 has none.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
