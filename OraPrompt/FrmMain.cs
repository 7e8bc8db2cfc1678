/*
 * Runs a single prompt per launch and reports the outcome through a file. Once the form is shown,
 * it checks the required arguments and uses StringExtensions.EqualsIgnoreCase to match PromptCode
 * to one file dialog. It then writes the response to OutputPath and closes. A response is "OK "
 * followed by the chosen path, an empty string if the dialog was cancelled, or an "ERR " message.
 * Each dialog method updates the label, makes sure a Settings folder exists under
 * ApplicationDirectory, and opens its dialog there.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CalnoVia.Text;

namespace OraPrompt
{
    public partial class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The label text while a dialog is open; {0} is the dialog title, so "Export ORA Settings"
        /// gives "Please respond to 'Export ORA Settings' window."
        /// </summary>
        private const string kTitleFormat = "Please respond to '{0}' window.";

        // ------------------------------------------------------------
        // Parameters passed in from the calling application.
        public required string OutputPath { get; set; }
        /// <summary>
        /// Read only by ExportCollectionToNew, which cleans it and offers it as the suggested file
        /// name.
        /// </summary>
        public required string Parameters { get; set; }
        public required string PromptCode { get; set; }
        public required string ApplicationDirectory { get; set; }

        /// <summary>
        /// Runs after the form is displayed, so each dialog opens with this form as its owner; the
        /// response file is written and the form closes on every path through this handler.
        /// </summary>
        private void FrmMainShown(object? sender, EventArgs e)
        {
            // Execute any actions required with this prompt.
            string response = ValidateArguments();
            // A validation error skips the dispatch and goes straight into the response file.
            if (string.IsNullOrEmpty(response))
            {
                if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "exportSettings"))
                {
                    response = ExportSettings("OraSettings|*.ora-settings");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "exportCollectionToNew"))
                {
                    response = ExportCollectionToNew("OraCollection|*.ora-collection");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "exportCollectionToExisting"))
                {
                    response = ExportCollectionToExisting("OraCollection|*.ora-collection");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "importCollectionFromFile"))
                {
                    // All three import codes share ImportSettings; only the title and filter
                    // differ.
                    response = ImportSettings("Import ORA Collection", "OraCollection|*.ora-collection");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "exportTemplates"))
                {
                    response = ExportTemplates("OraTemplates|*.ora-templates");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "importSettings"))
                {
                    response = ImportSettings("Import ORA Settings", "OraSettings|*.ora-settings");
                }
                else if (StringExtensions.EqualsIgnoreCase(this.PromptCode, "importTemplates"))
                {
                    response = ImportSettings("Import ORA Templates", "OraTemplates|*.ora-templates");
                }
                else
                {
                    // An unknown code still produces a response, so the caller is not left without
                    // one.
                    response = $"ERR Unrecognized PromptCode '{this.PromptCode}'";
                }
            }

            // Write response file to indicate that the process is complete.
            WriteResponseFile(response);

            // Shut me down.
            Close();
        }

        /// <summary>
        /// Returns the message for the first missing argument, checked in this order, or an empty
        /// string when all are present. Program passes "" for absent command-line arguments, so
        /// these checks catch them. Parameters is not checked, and an empty value is accepted.
        /// </summary>
        private string ValidateArguments()
        {
            if (string.IsNullOrEmpty(OutputPath))
            {
                return "ERR OutputPath parameter is missing.";
            }
            else if (string.IsNullOrEmpty(ApplicationDirectory))
            {
                return "ERR ApplicationDirectory parameter is missing.";
            }
            else if (string.IsNullOrEmpty(PromptCode))
            {
                return "ERR PromptCode parameter is missing.";
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses an OpenFileDialog, so the user can only pick a file that already exists; the method
        /// returns that path and writes nothing to it.
        /// </summary>
        private string ExportCollectionToExisting(string filter)
        {
            string title = "Export Collection to Existing File";
            this.label1.Text = string.Format(kTitleFormat, title);

            string settingsPath = Path.Combine(this.ApplicationDirectory, "Settings");
            // CreateDirectory does nothing if the folder already exists; calling it ensures
            // InitialDirectory points at a real folder.
            Directory.CreateDirectory(settingsPath);

            using OpenFileDialog dialog = new();
            dialog.DefaultExt = "json";
            dialog.Filter = filter;
            dialog.InitialDirectory = settingsPath;
            dialog.Title = title;

            // Cancelling returns an empty string, which is written out as an empty response.
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                return $"OK {dialog.FileName}";
            }

            return string.Empty;
        }

        private string ExportCollectionToNew(string filter)
        {
            string title = "Export Collection to New File";
            this.label1.Text = string.Format(kTitleFormat, title);

            string settingsPath = Path.Combine(this.ApplicationDirectory, "Settings");
            Directory.CreateDirectory(settingsPath);

            using SaveFileDialog dialog = new();
            dialog.DefaultExt = "json";
            // Invalid characters in the caller's text are replaced first, so the dialog receives a
            // usable name.
            dialog.FileName = GetFileNameFromParameters(this.Parameters);
            dialog.Filter = filter;
            dialog.InitialDirectory = settingsPath;
            dialog.Title = title;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                return $"OK {dialog.FileName}";
            }

            return string.Empty;
        }

        private string ExportSettings(string filter)
        {
            string title = "Export ORA Settings";
            this.label1.Text = string.Format(kTitleFormat, title);

            string settingsPath = Path.Combine(this.ApplicationDirectory, "Settings");
            Directory.CreateDirectory(settingsPath);

            using SaveFileDialog dialog = new();
            dialog.DefaultExt = "json";
            // The time format uses hyphens and a space instead of colons, so the suggested name
            // contains no characters that are invalid in Windows file names.
            dialog.FileName = "Settings-" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            dialog.Filter = filter;
            dialog.InitialDirectory = settingsPath;
            dialog.Title = title;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                return $"OK {dialog.FileName}";
            }

            return string.Empty;
        }

        private string ExportTemplates(string filter)
        {
            string title = "Export ORA Templates";
            this.label1.Text = string.Format(kTitleFormat, title);

            string settingsPath = Path.Combine(this.ApplicationDirectory, "Settings");
            Directory.CreateDirectory(settingsPath);

            using SaveFileDialog dialog = new();
            dialog.DefaultExt = "json";
            dialog.Filter = filter;
            dialog.InitialDirectory = settingsPath;
            dialog.Title = title;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                return $"OK {dialog.FileName}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the name unchanged when it is already valid. Otherwise it replaces each invalid
        /// character with '-' and keeps the length the same; on Windows, "Q1: Sales" becomes "Q1-
        /// Sales". An empty name comes back empty.
        /// </summary>
        private static string GetFileNameFromParameters(string candidateName)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            // This early check avoids building a new string in the common case.
            if (candidateName.IndexOfAny(invalidChars) == -1)
            {
                return candidateName;
            }

            StringBuilder result = new(candidateName.Length);
            for (int i = 0; i < candidateName.Length; i++)
            {
                char ch = candidateName[i];
                if (invalidChars.Contains(ch))
                {
                    result.Append('-');
                }
                else
                {
                    result.Append(ch);
                }
            }

            return result.ToString();
        }

        private string ImportSettings(string title, string filter)
        {
            this.label1.Text = string.Format(kTitleFormat, title);

            string settingsPath = Path.Combine(this.ApplicationDirectory, "Settings");
            Directory.CreateDirectory(settingsPath);

            using OpenFileDialog dialog = new();
            dialog.DefaultExt = "json";
            dialog.Filter = filter;
            dialog.InitialDirectory = settingsPath;
            dialog.Title = title;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                return $"OK {dialog.FileName}";
            }

            return string.Empty;
        }

        private void WriteResponseFile(string response)
        {
            // Overwrites any existing file. Encoding.UTF8 puts a byte order mark before non-empty
            // text, so whatever reads the file must allow for it.
            File.WriteAllText(this.OutputPath, response, Encoding.UTF8);
        }

        /// <summary>
        /// Restores the window first, because raising a minimized window would not make it visible.
        /// </summary>
        private void Form_Activated(object? sender, EventArgs e)
        {
            // Ensure this gets focus.
            if (this.WindowState == FormWindowState.Minimized || this.WindowState == FormWindowState.Maximized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            // Setting TopMost on and then off brings the window above others without leaving it
            // pinned on top.
            this.TopMost = true;
            this.Focus();
            this.BringToFront();
            this.TopMost = false;
        }
    }
}
