using System;
using System.Windows.Forms;

namespace OraPrompt;

static class Program
{
    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();
        // Arguments are positional: output path, application directory, prompt code, parameters.
        // Missing ones become empty, so ValidateArguments can report them.
        Application.Run(new FrmMain() 
            { 
                 TopMost = true,
                 OutputPath = args.Length > 0 ? args[0] : "",
                 ApplicationDirectory = args.Length > 1 ? args[1] : "",
                 PromptCode = args.Length > 2 ? args[2] : "",
                 Parameters = args.Length > 3 ? args[3] : ""
            }
        );
    }
}
