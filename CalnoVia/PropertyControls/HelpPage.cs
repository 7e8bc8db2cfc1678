/*
 * Turns a help key into a local help file or a help URL and opens it with the shell; when nothing
 * matches it shows a localized message instead. AddHelpFiles loads an XML list of known page names
 * into a set, and FindHelpPage checks that set before building a URL from BaseUrlFormat. Lookup
 * tries each key segment across the localizer's cultures, then an optional key transform, then
 * retries with the key passed through RemoveFrom.
 */
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace CalnoVia.PropertyControls
{
    public class HelpPage
    {
        /// <summary>
        /// Passed as the first format argument, so IsBeta moves every built URL into this
        /// subfolder; when IsBeta is off the argument is empty.
        /// </summary>
        private const string kBetaFolder = "betahelp/";

        /// <summary>
        /// Entries have the form culture + "-" + page file, for example "en-index.htm", matching
        /// the lookup in FindHelpPage.
        /// </summary>
        private readonly HashSet<string> _helpFiles;
        private string _betaFolder = string.Empty;

        public string Culture { get; set; } = "en";
        public string RootKey { get; set; } = "index";

        /// <summary>
        /// Formatted with three arguments in this order: the beta folder, the culture and the page
        /// file name.
        /// </summary>
        public required string BaseUrlFormat { get; set; }
        public required string BaseDirectoryPath { get; set; }
        public bool IsDebug { get; set; } = false;
        public bool IsBeta 
        { 
            get => !string.IsNullOrEmpty(_betaFolder); 
            set => _betaFolder = value ? kBetaFolder : ""; 
        }

        public ICustomStringTransform? KeyTransform { get; set; } = null;

        public HelpPage()
        {
            _helpFiles = [];
        }

        public void OpenHelpPage(PropertiesContext propertiesContext, string key)
        {
            // The "root-groups" key is mapped to the configured root page.
            if (key.Equals("root-groups", StringComparison.OrdinalIgnoreCase))
            {
                key = RootKey;
            }

            string helpPageFile = FindHelpPage(propertiesContext, key);
            if (!string.IsNullOrEmpty(helpPageFile))
            {
                _ = Process.Start(new ProcessStartInfo(helpPageFile) { UseShellExecute = true });
            }
            else
            {
                string s = string.Format(propertiesContext.GetName("ui.no-help-page"), GetHelpVisibleKey(key));
                Messenger.ShowMsg(Messenger.MessageSeverity.Info, s, MessageBoxButtons.OK, "");
            }
        }

        private string FindHelpPage(PropertiesContext propertiesContext, string key)
        {
            if (BaseUrlFormat == null || BaseDirectoryPath == null)
            {
                return string.Empty;
            }

            string basePath = Path.Combine(BaseDirectoryPath, "Help");

            // The list is reversed, so the last culture returned by GetCultures is tried first.
            List<string> cultures = propertiesContext.Localizer.GetCultures(Culture);
            cultures.Reverse();

            // A key can list several alternatives joined by the help key separator; the first
            // segment and culture that match win.
            foreach (string s1 in key.Split(PropertyHelpHandler.kHelpKeySeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                string key2 = s1 + ".htm";

                foreach (string culture in cultures)
                {
                    // In debug mode a file on disk under BaseDirectoryPath/Help/culture takes
                    // priority over the URL for the same culture.
                    if (IsDebug)
                    {
                        string filename = Path.Combine(basePath, culture, key2);
                        if (File.Exists(filename))
                        {
                            return filename;
                        }
                    }

                    if (_helpFiles.TryGetValue(culture + "-" + key2, out _))
                    {
                        return string.Format(BaseUrlFormat, _betaFolder, culture, key2);
                    }
                }
            }

            // A transformed key always uses the "en" culture and is returned without checking the
            // known-file set.
            if (KeyTransform?.Transform(key) is string key3 && !string.IsNullOrEmpty(key3))
            {
                return string.Format(BaseUrlFormat, _betaFolder, "en", key3);
            }

            // The recursion ends once RemoveFrom leaves the key unchanged, compared without regard
            // to case.
            string s2 = key.RemoveFrom("-", true);
            if (!s2.EqualsIgnoreCase(key))
            {
                return FindHelpPage(propertiesContext, s2);
            }

            return string.Empty;
        }

        /// <summary>
        /// An empty name or a missing file is skipped silently, while malformed XML makes
        /// XmlDocument.Load throw; duplicate names collapse in the set and elements with an empty
        /// "n" are ignored.
        /// </summary>
        public void AddHelpFiles(string filename)
        {
            if (filename.IsNullOrEmpty())
            {
                return;
            }

            filename = Path.Combine(BaseDirectoryPath, filename);
            if (!File.Exists(filename))
            {
                return;
            }

            var doc = new XmlDocument();
            doc.Load(filename);

            foreach (XmlElement e1 in doc.DocumentElement.GetNodeList("file"))
            {
                string filename2 = e1.GetAttribute("n");
                if (!filename2.IsNullOrEmpty())
                {
                    _helpFiles.Add(filename2);
                }
            }
        }

        /// <summary>
        /// Turns a multi-part key into a readable list for the "no help page" message.
        /// </summary>
        private static string GetHelpVisibleKey(string key)
        {
            return key.Replace(PropertyHelpHandler.kHelpKeySeparator, ", ");
        }
    }
}
