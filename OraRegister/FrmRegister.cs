/*
 * Registers the application from a modal form: the constructor works out the install folder, beta
 * status and per-install registry key name, sets up logging and the AppData folder, then fills the
 * text boxes from a ContactInformation object. When OK is pressed, the trimmed entries go into a
 * new ContactInformation, which is checked by VerifyLicense and saved. Outside the development
 * tree, SetRegistyAndManifests then writes a Chrome and a Firefox manifest into AppData, points
 * each browser's NativeMessagingHosts registry key at its manifest, and logs a check of the
 * result. Most failures show a message box, are logged and end the process through
 * ShowErrorAndExit.
 */
namespace OraRegister;

using Microsoft.Win32;
using OraHost;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using CalnoVia.Utility;
using CalnoVia.Text;

/// <summary>
/// Register ORA by saving serial # and installing native hosts
/// </summary>
public partial class FrmRegister : Form
{
    #region Fields

    private const string kApplication = "Online Repository Assistant";
    private const string kApplicationFolder = "ORA";
    private const string kHostExe = "OraHost.exe";
    private const string kChromeKeyPrefix =
        "HKEY_CURRENT_USER\\Software\\Google\\Chrome\\NativeMessagingHosts\\";
    private const string kFirefoxKeyPrefix =
        "HKEY_CURRENT_USER\\SOFTWARE\\Mozilla\\NativeMessagingHosts\\";
    /// <summary>
    /// Base native-messaging host name; the beta suffix is appended to form both the registry
    /// subkey and the name the manifests must carry.
    /// </summary>
    private const string kHostNamePrefix = "com.family_history_hosting.ora_host";
    /// <summary>
    /// An empty value name makes Registry.SetValue and Registry.GetValue use the key's default
    /// value, which is where the manifest path is stored.
    /// </summary>
    private const string kDefaultRegistryValue = "";
    private readonly string _appDataDirectory;
    private readonly string _betaSuffix;
    private readonly bool _isBeta;
    private readonly bool _isDevelopmentEnvironment;
    private readonly OraLog _oraLog;
    private readonly string _programDirectory;
    private readonly string _registryKey;
    /// <summary>
    /// Counts failed OK presses; the form closes after the fourth failure.
    /// </summary>
    private int _attempts = 0;
    /// <summary>
    /// Set by LoadExistingValues, which the constructor calls, so it is non-null once construction
    /// completes.
    /// </summary>
    private ContactInformation _existingKey;
    #endregion

    public FrmRegister()
    {
        InitializeComponent();

        Text += " v" + GetVersion();
        // The order here matters: GetIsBeta reads _programDirectory, and _registryKey, the AppData
        // path and the log folder all depend on _betaSuffix, so these must run first.
        _programDirectory = GetProgramDirectory();
        _isDevelopmentEnvironment = _programDirectory.Contains("Dev\\vsProjects\\ORA");
        _isBeta = GetIsBeta();
        if (_isBeta)
        {
            _betaSuffix = "_beta";
            Text += " (beta)";
        }
        else
        {
            _betaSuffix = string.Empty;
        }

        _registryKey = kHostNamePrefix + _betaSuffix;

        _appDataDirectory = GetAppDataDirectory();
        // The log folder lives under Documents (ORA or ORA_beta) and is created there if missing;
        // the log must exist before CreateAppDataFolder and LoadExistingValues, which can report
        // errors through it.
        _oraLog = new(GetApplicationFolder());
        _oraLog.Info("Version: " + GetVersion());
        _oraLog.Info("ProgramDirectory: " + _programDirectory);
        _oraLog.Info("IsBeta: " + _isBeta + (_betaSuffix.Length > 0 ? " (" + _betaSuffix + ")" : ""));
        _oraLog.Info("RegistryKey: " + _registryKey);

        CreateAppDataFolder();

        LoadExistingValues();
    }

    /// <summary>
    /// Get application data folder name
    /// </summary>
    /// <returns>Name of application data folder</returns>
    private string GetApplicationFolder()
    {
        string folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            kApplicationFolder + _betaSuffix);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        return folder;
    }

    /// <summary>
    /// Determines if this is the "beta" installation
    /// </summary>
    /// <returns>True if running from a folder ending  in "b" or "b/"</returns>
    private bool GetIsBeta()
    {
        // Looks at the last character, skipping one trailing separator; for "C:\Apps\ORAb\" the
        // index moves past '\' and lands on 'b', giving true.
        int index = _programDirectory.Length - 1;
        if (_programDirectory.EndsWith('\\') || _programDirectory.EndsWith('/'))
        {
            index -= 1;
        }

        return _programDirectory[index] == 'b';
    }

    /// <summary>
    /// Program directory
    /// </summary>
    /// <returns>Path to program</returns>
    private static string GetProgramDirectory()
    {
        // RelativeSearchPath is used when set, otherwise the application base directory.
        string output = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;

        // Any run from inside the development tree is redirected to the host's Release build
        // folder, whose path contains the text checked for _isDevelopmentEnvironment.
        if (output.ContainsIgnoreCase(@"c:\Dev\vsProjects\ORA"))
        {
            output = @"C:\Dev\vsProjects\ORA\HostWindows\OraHost\bin\Release\net8.0-windows";
        }

        return output;
    }

    /// <summary>
    /// Determine the assembly version
    /// </summary>
    /// <returns>ddd.ddd.ddd format</returns>
    private static string GetVersion()
    {
        Assembly? assembly = Assembly.GetEntryAssembly();
        if (assembly is null)
        {
            return "000.000.000";
        }

        Version? version = assembly.GetName().Version;
        if (version is null)
        {
            return "000.000.000";
        }

        // Each part is zero-padded to three digits, so version 1.2.15 becomes "001.002.015".
        return $"{version.Major:000}.{version.Minor:000}.{version.Build:000}";
    }

    /// <summary>
    /// Put manifests in AppData folder and create then reference them in the registry
    /// </summary>
    private void SetRegistyAndManifests()
    {
        // Both manifests are written before any registry change, so each key points at a file that
        // already exists.
        string manifestPathChrome = CopyManifest("chrome.json");
        string manifestPathFirefox = CopyManifest("firefox.json");

        // set registry
        Registry.SetValue(
            kChromeKeyPrefix + _registryKey,
            kDefaultRegistryValue,
            manifestPathChrome);
#pragma warning disable CA1416
        // VerifyHost reads back what was just written and only logs problems; it does not stop
        // registration.
        VerifyHost("chrome", kChromeKeyPrefix);
#pragma warning restore

        Registry.SetValue(
            kFirefoxKeyPrefix + _registryKey,
            kDefaultRegistryValue,
            manifestPathFirefox);
#pragma warning disable CA1416
        VerifyHost("firefox", kFirefoxKeyPrefix);
#pragma warning restore
    }

    /// <summary>
    /// Copy a manifest file to the AppData folder, replacing tokens
    /// </summary>
    /// <param name="fileName">Name of file (e.g., chrome.json)</param>
    /// <returns>Path to copied manifest file</returns>
    private string CopyManifest(string fileName)
    {
        try
        {
            _oraLog.Info($"Host Manifest: {fileName}");
            string data = File.ReadAllText(Path.Combine(_programDirectory, fileName));
            string? replacement = Path.Combine(_programDirectory, kHostExe);
            _oraLog.Info($"  Program Path: {replacement}");
            // Backslashes are doubled so the path stays valid inside a JSON string;
            // C:\ORA\OraHost.exe becomes C:\\ORA\\OraHost.exe.
            replacement = replacement.Replace(@"\", @"\\");
            _oraLog.Info($"  Escaped Program Path: {replacement}");
            data = data.Replace("%path%", replacement);
            // %beta% becomes "_beta" or nothing, matching the suffix used in _registryKey.
            data = data.Replace("%beta%", _betaSuffix);
            string output = Path.Combine(_appDataDirectory, fileName);
            _oraLog.Info($"  Manifest Path: {output}");
            File.WriteAllText(output, data);
            return output;
        }
        catch (Exception ex)
        {
            // Environment.Exit ends the process, so the empty return value never reaches callers.
            ShowErrorAndExit($"Error copying host manifest '{fileName}': {ex.Message}");
            return string.Empty;
        }
    }

    /// <summary>
    /// Loads filled key or empty key (not null)
    /// </summary>
    [MemberNotNull(nameof(_existingKey))]
    private void LoadExistingValues()
    {
        try
        {
            // The text boxes are filled from a new ContactInformation built from the application
            // name; any failure here ends the process.
            _existingKey = new ContactInformation(kApplication, kApplication);
            txtFirstName.Text = _existingKey.FirstName;
            txtLastName.Text = _existingKey.LastName;
            txtEmailAddress.Text = _existingKey.EmailAddress;
            txtValidThrough.Text = _existingKey.Date;
            txtSerialNumber.Text = _existingKey.FranksConstant;
        }
        catch (Exception ex)
        {
            ShowErrorAndExit($"Error loading existing values: {ex.Message}");
            throw;
        }
    }


    /// <summary>
    /// AppData is the place where we register the hosts for the browsers so it has to be right
    /// </summary>
    private void CreateAppDataFolder()
    {
        try
        {
            // This recomputes the same path that the constructor stored in _appDataDirectory, so
            // both stay in step as long as _betaSuffix is set first.
            string appDataDir = GetAppDataDirectory();
            _oraLog.Info($"AppDataFolder: {appDataDir}");
            if (!Directory.Exists(appDataDir))
            {
                Directory.CreateDirectory(appDataDir);
            }
        }
        catch (Exception ex)
        {
            ShowErrorAndExit("Error creating application data folder under Documents: " + ex.Message);
        }
    }

    /// <summary>
    /// Where we save our registration values - GetFolderPath may throw an exception
    /// </summary>
    private string GetAppDataDirectory()
    {
        return Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData),
            kApplication + _betaSuffix);
    }

    /// <summary>
    /// Displays the message before logging it, then ends the process with exit code 0.
    /// </summary>
    private void ShowErrorAndExit(string message)
    {
        MessageBox.Show(
            message,
            "ORA Register",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
        _oraLog.Error(message);
        Environment.Exit(0);
    }

    /// <summary>
    /// Close without saving values for serial number or hosts in registry
    /// </summary>
    /// <param name="sender">not used</param>
    /// <param name="e">not used</param>
    private void BtnCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Verify the serial number and install the native hosts
    /// </summary>
    /// <param name="sender">not used</param>
    /// <param name="e">not used</param>
    private void BtnOk_Click(object sender, EventArgs e)
    {
        // Values are trimmed so stray spaces from pasting do not affect validation or what is
        // saved.
        ContactInformation instanceKey = new(kApplication, kApplication)
        {
            FirstName = txtFirstName.Text.Trim(),
            LastName = txtLastName.Text.Trim(),
            EmailAddress = txtEmailAddress.Text.Trim(),
            FranksConstant = txtSerialNumber.Text.Trim(),
            Date = txtValidThrough.Text.Trim(),
        };

        if (VerifyLicense(instanceKey))
        {
            instanceKey.Save();
            // In the development tree the license is saved but the browser registry keys and
            // manifests are left untouched.
            if (!_isDevelopmentEnvironment)
            {
                SetRegistyAndManifests();
            }

            MessageBox.Show("Online Repository Assistant now registered and unlocked.",
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            _oraLog.Info("OK");
            Close();
        }
        else
        {
            MessageBox.Show("The registration data is expired or invalid.",
                Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            _attempts++;
            // The counter is incremented before the test, so the first three failures leave the
            // form open and the fourth closes it.
            if (_attempts > 3)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Write an error entry to the log if the host config is not in place
    /// </summary>
    /// <param name="browser">name of browser</param>
    /// <param name="registryKeyPrefix">Chrome or Firefox key</param>
    private void VerifyHost(string browser, string registryKeyPrefix)
    {
        _oraLog.Info($"Verifying {browser}");
        // Registry.GetValue returns null when the key is missing; a null default is passed here,
        // so a missing default value also gives null.
        string? hostManifest = (string?)Registry.GetValue(registryKeyPrefix + _registryKey, kDefaultRegistryValue, null);
        if (hostManifest is null)
        {
            _oraLog.Error("  *** Host manifest path from registry is null");
            return;
        }
        else
        {
            _oraLog.Info($"  Host manifest path: {hostManifest}");
        }

        if (!File.Exists(hostManifest))
        {
            _oraLog.Error($"  Host manifest file does not exist");
            return;
        }

        // Parsing happens before the try block, so malformed JSON is not caught by the handler
        // below.
        JsonDocument doc = JsonDocument.Parse(File.ReadAllText(hostManifest));

        try
        {
            string? name = doc.RootElement.GetProperty("name").GetString();
            if (string.IsNullOrEmpty(name))
            {
                _oraLog.Error("  Host manifest name property is empty or not defined");
                return;
            }

            _oraLog.Info($"  Host manifest.name: {name}");

            // The comparison is ordinal, so the manifest name must exactly equal the registry
            // subkey name, e.g. com.family_history_hosting.ora_host_beta for a beta install.
            if (!name.Equals(_registryKey))
            {
                _oraLog.Error($"  Host manifest name {name} does not match registry name {_registryKey}");
                return;
            }

            // This checks that the host executable the browser will launch exists at the
            // manifest's path, which CopyManifest filled in from the program directory.
            string? path = doc.RootElement.GetProperty("path").GetString();
            _oraLog.Info($"  Host path from manifest (manifest.path): {path}");
            if (!File.Exists(path))
            {
                _oraLog.Error($"  File {path} does not exist");
            }
        }
        catch (Exception ex)
        {
            _oraLog.Error($"  Error {ex.Message} verifying {browser} manifest");
        }
    }

    /// <summary>
    /// Check values 'by hand'
    /// </summary>
    private bool VerifyLicense(ContactInformation instanceKey)
    {
        // Runs the ContactInformation check first; the date test below can only turn a valid
        // result into an invalid one.
        bool valid = instanceKey.IsValid();
        if (valid)
        {
            // need to check expiration specifically here
            if (DateTime.TryParseExact(
                instanceKey.Date,
                "yyyy-MM-dd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime date))
            {
                // The parsed date is midnight at the start of that day, so "2030-01-31" stays
                // valid until the end of 2030-01-30 and a date equal to today already fails.
                valid = date > DateTime.Now;
            }
        }

        return valid;
    }

    /// <summary>
    /// One button to load the various text boxes from a paste
    /// </summary>
    private void BtnPaste_Click(object sender, EventArgs e)
    {
        if (Clipboard.ContainsText())
        {
            string text = Clipboard.GetText();
            // Tab-separated text takes priority over the labelled form below.
            if (text.IndexOf('\t') != -1)
            {
                TextBox[] boxes = [txtFirstName, txtLastName, txtEmailAddress, txtSerialNumber, txtValidThrough];
                string[] values = text.Split('\t');
                for (int i = 0; i < values.Length; i++)
                {
                    // Extra tab-separated fields past the fifth are ignored; fewer fields leave
                    // the remaining boxes unchanged.
                    if (i >= boxes.Length)
                    {
                        break;
                    }
                    string value = values[i].Trim();
                    boxes[i].Text = value;

                }
            }
            else if (text.IndexOf("First Name") != -1)
            {
                foreach (string line in text.SplitLines())
                {
                    (string name, string value, _) = line.SplitAt(':');
                    // Labels are lowercased, so "FIRST NAME: Ann" and "first name: Ann" both fill
                    // the first-name box.
                    name = name.Trim().ToLower();
                    value = value.Trim();
                    switch (name.Trim().ToLower())
                    {
                        case "first name":
                            {
                                txtFirstName.Text = value;
                                break;
                            }
                        case "last name":
                            {
                                txtLastName.Text = value;
                                break;
                            }
                        // Both spellings of the email label fill the same box.
                        case "e-mail":
                        case "email address":
                            {
                                txtEmailAddress.Text = value;
                                break;
                            }
                        case "valid through":
                            {
                                txtValidThrough.Text = value;
                                break;
                            }
                        case "serial number":
                            {
                                txtSerialNumber.Text = value;
                                break;
                            }
                        // Unrecognised labels are skipped; clipboard text with neither tabs nor
                        // "First Name" changes nothing.
                        default:
                            {
                                break;
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Make the disabled state more obvious
    /// </summary>
    private void BtnEnabledChanged(object sender, EventArgs e)
    {
        if (sender is Button button)
        {
            // An enabled button gets the darker gray and a disabled one the lighter, widening the
            // contrast between the two states.
            button.ForeColor = button.Enabled ? Color.DarkGray : Color.LightGray;
        }
    }
}
