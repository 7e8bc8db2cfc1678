/*
 * Runs a native messaging host. It reads length-prefixed JSON messages from standard input, passes
 * each one to a handler chosen by its code, and writes replies to standard output in the same
 * framing. The constructor picks beta or release folders, opens the log, reads the parent process
 * name, checks the ContactInformation record and builds the handler table. Listen loops until
 * input ends or a zero length arrives, then saves feature usage. Outgoing messages are split into
 * chunks of at most 768000 characters before framing.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using IndividualHandler = OraHost.ICommandHandler;

namespace OraHost;

internal sealed class OraHost : IOraHost
{
    private const string kApplication = "Online Repository Assistant";
    /// <summary>
    /// Maximum number of JSON characters copied into a trace line; longer text is cut and marked
    /// with "...".
    /// </summary>
    private const int kJsonLimit = 500;
    /// <summary>
    /// "_beta" when the program folder name ends in 'b', otherwise empty; passed to
    /// GetApplicationFolder.
    /// </summary>
    private readonly string _betaSuffix;
    private readonly Dictionary<string, IndividualHandler> _commandHandlers;
    private readonly string _connectVersion;
    private readonly FeatureUsage _featureUsage;
    private readonly JsonSerializerOptions _jsonDeserializerOptions;
    private readonly JsonSerializerOptions _jsonSerializerOptions;
    private readonly UTF8Encoding _utf8;

    /// <summary>
    /// 'T' when the expiry date is no more than 14 days ahead, otherwise 'F'; sent in connect and
    /// refresh replies.
    /// </summary>
    char _expirySoon;
    /// <summary>
    /// Keeps the constructor's value unless PropertiesLoaded finds a valid record whose date
    /// parses.
    /// </summary>
    string _expiryDate;
    string _franksConstant;
    bool _propertiesLoaded;

    public OraHost(string[] args)
    {
        ProgramDirectory = Utility.GetProgramDirectory();

        if (GetIsBeta())
            _betaSuffix = "_beta";
        else
            _betaSuffix = string.Empty;

        _jsonDeserializerOptions = new JsonSerializerOptions()
        {
            AllowTrailingCommas = true,
            PropertyNameCaseInsensitive = true
        };
        // Relaxed escaping leaves non-ASCII and HTML-sensitive characters such as < > & unescaped
        // in outgoing JSON.
        _jsonSerializerOptions = new JsonSerializerOptions()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        _utf8 = new UTF8Encoding();

        ApplicationFolder = Utility.GetApplicationFolder(_betaSuffix);
        // The log has to exist before the steps below, because GetParentBrowserName's result and
        // CheckSetForegroundWindow both write to it.
        OraLog = new OraLog(ApplicationFolder);
        OraLog.Info("Location: " + ProgramDirectory);
        OraLog.Info("Arguments: " + string.Join(" ", args));

        ParentProcessName = GetParentBrowserName();
        OraLog.Info("Parent Process Name: " + ParentProcessName);

        CheckSetForegroundWindow();

        _connectVersion = GetVersion();
        _expiryDate = "1928-02-17";
        _expirySoon = 'F';
        // Matching ignores case, and ProcessMessage looks up only the first part of a message code
        // split at '-'.
        _commandHandlers = new Dictionary<string, IndividualHandler>(StringComparer.OrdinalIgnoreCase)
        {
            { "collectionReport", new CollectionReport(this) },
            { "connect", new Connect(this) },
            { "echo", new Echo(this) },
            { "exportCollectionToExisting", new ExportCollection(this, ExportCollectionMode.Existing) },
            { "exportCollectionToNew", new ExportCollection(this, ExportCollectionMode.New) },
            { "exportSettings", new ExportSettings(this) },
            { "exportTemplates", new ExportTemplates(this) },
            { "getTargetApplications", new GetTargetApplications(this) },
            { "importCollectionFromFile", new ImportCollection(this) },
            { "importSettings", new ImportSettings(this) },
            { "importTemplates", new ImportTemplates(this) },
            { "invalidJson", new InvalidJson(this) },
            { "log", new ExtensionLog(this) },
            { "openLog", new OpenLog(this) },
            { "refresh", new Refresh(this) },
            { "sendToApplication", new SendToApplication(this) },
            { "templateLibraryReport", new TemplateLibraryReport(this) },
            { "usage", new FeatureUsage() },
        };
        // The "usage" handler is also kept with its own type so that IncrementUsage and WriteUsage
        // can call it directly.
        _featureUsage = (FeatureUsage)_commandHandlers["usage"];
        // Also sets _franksConstant, _expiryDate and _expirySoon; the result decides whether
        // connect replies begin with OK or are just ERR.
        _propertiesLoaded = PropertiesLoaded(true);
    }

    private static string GetParentBrowserName()
    {
        try
        {
            var parent = ParentProcessUtilities.GetParentProcess();
            // When the host was started through cmd, the process that started cmd is reported
            // instead.
            if (parent is not null && parent.ProcessName == "cmd")
            {
                parent = ParentProcessUtilities.GetParentProcess(parent.Id);
            }
            if (parent is null)
            {
                return OraConstants.kUnknownParentBrowser;
            }
            return parent.ProcessName;
        }
        catch (Exception)
        {
            return OraConstants.kUnknownParentBrowser;
        }
    }

    public string ApplicationFolder { get; }

    public int ForegroundLockTimeout { get; private set; }

    public OraLog OraLog { get; }

    public string ParentProcessName { get; }

    public string ProgramDirectory { get; }

    private void CheckSetForegroundWindow()
    {
        // GetValue returns null when the key is missing, and returns the default 0 when only the
        // value is missing.
        var value = (int?)Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "ForegroundLockTimeout", defaultValue: 0);
        if (value is null)
        {
            ForegroundLockTimeout = 0;
            OraLog.Info(@"Unable to read HKEY_CURRENT_USER\Control Panel\Desktop\ForegroundLockTimeout; assuming 0");
            return;
        }
        ForegroundLockTimeout = (int)value;
        OraLog.Info($"{nameof(ForegroundLockTimeout)}={ForegroundLockTimeout}");
    }

    public void Connect()
    {
        WriteConnectMessage("connect");
    }

    private void WriteConnectMessage(string code)
    {
        // On success the data holds space-separated fields: version, _franksConstant, the T/F
        // expiry flag and the expiry date; on failure it is just "ERR".
        WriteMessage(new OraMessage()
        {
            Code = code,
            Data = _propertiesLoaded
            ? $"OK {_connectVersion} {_franksConstant} {_expirySoon} {_expiryDate}"
            : "ERR"
        });
    }

    private static bool GetIsBeta()
    {
        var dir = Utility.GetProgramDirectory();
        // A trailing separator is removed first, so a folder ending in "b\" counts as beta just
        // like one ending in "b".
        if (dir.EndsWith('\\') || dir.EndsWith('/'))
        {
            dir = dir[..^1];
        }
        return dir.EndsWith('b');
    }

    /// <summary>
    /// Example: length 300 read from bytes 2c 01 00 00 gives " (0x12c from 0x2c010000)".
    /// </summary>
    static string GetLengthInHex(int length, byte[] lengthBytes)
    {
        var sb = new StringBuilder();
        sb.Append(" (0x").Append(length.ToString("x"));
        sb.Append(" from 0x");
        for (var i = 0; i < lengthBytes.Length; i++)
        {
            sb.Append(lengthBytes[i].ToString("x2"));
        }
        sb.Append(')');
        return sb.ToString();
    }

    private static string GetVersion()
    {
        Assembly? assembly = Assembly.GetEntryAssembly();
        if (assembly is null)
            return "000.000.000";

        var name = assembly.GetName();
        var version = name.Version;
        if (version is null)
            return "000.000.000";

        // Each part is padded to three digits, so version 1.2.3 becomes "001.002.003".
        return string.Format("{0}.{1}.{2}", version.Major.ToString("000"), version.Minor.ToString("000"), version.Build.ToString("000"));
    }

    public void Listen()
    {
        OraLog.Info("Starting");
        // Read from Standard Input
        OraMessage? message;
        // ReadMessage returns null at end of input, on a zero or invalid length, or on a short
        // read, and this ends the loop; bad JSON instead comes back as an "invalidJson" message,
        // so the loop goes on.
        while ((message = ReadMessage()) != null)
        {
            OraLog.Trace("RECV", message.Code);
            ProcessMessage(message);
        }

        // Usage counts are written once, after the loop ends.
        WriteUsage();

        OraLog.Info("Stopping");
    }

    void WriteUsage()
    {
        var filepath = Path.Combine(ApplicationFolder, "usage.csv");
        OraLog.Info("Writing " + filepath);
        // Errors are logged rather than thrown, so "Stopping" is still logged.
        try
        {
            _featureUsage.WriteCounters(filepath);
        }
        catch (Exception e)
        {
            OraLog.Error("Error writing " + filepath + ": " + e.Message);
        }
    }

    public void IncrementUsage(string key)
    {
        _featureUsage.Increment(key);
    }

    private void ProcessMessage(OraMessage message)
    {
        var errorMessage = "";
        // For example, code "exportSettings-2" selects the "exportSettings" handler, which still
        // receives the full message.
        var key = message.Code.SplitAt('-').Item1;
        if (_commandHandlers.TryGetValue(key, out var commandHandler))
        {
            if (!commandHandler.Execute(message))
            {
                errorMessage = commandHandler.LastError;
            }
        }
        else
        {
            errorMessage = "Unknown command '" + message.Code + "'.";
        }
        if (!string.IsNullOrEmpty(errorMessage))
        {
            // Unknown commands and failed handlers both end here, shown in a dialog on the default
            // desktop.
            MessageBox.Show(errorMessage, "ORA Host Application", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
    }

    [MemberNotNull(nameof(_franksConstant))]
    private bool PropertiesLoaded(bool logResult)
    {
        var cont = new ContactInformation(kApplication, kApplication);
        _franksConstant = cont.FranksConstant;
        var result = cont.IsValid();
        // The date is used only if the record is valid and the date parses exactly as yyyy-MM-dd;
        // otherwise the result is IsValid's and the expiry fields keep their values.
        if (result && DateTime.TryParseExact(cont.Date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
        {
            _expiryDate = cont.Date;
            // The date is midnight, so the check passes through the expiry day itself and fails
            // from the next day, once now minus one day is later than that midnight.
            result = date > DateTime.Now.AddDays(-1);
            _expirySoon = date > DateTime.Now.AddDays(14) ? 'F' : 'T';
        }

        if (logResult)
        {
            OraLog.Info($"{nameof(PropertiesLoaded)}={result}");
        }
        return result;
    }

    // https://developer.chrome.com/extensions/nativeMessaging#native-messaging-host-protocol
    private OraMessage? ReadMessage()
    {
        var stdin = Console.OpenStandardInput();
        byte[] lengthBytes = new byte[4];
        // The first four bytes hold the length in native byte order, which BitConverter reads the
        // same way.
        stdin.Read(lengthBytes, 0, 4);
        var length = BitConverter.ToInt32(lengthBytes, 0);

        OraLog.Trace("RECV", "Length: " + length.ToString() + GetLengthInHex(length, lengthBytes));
        // At end of input nothing is read, the fresh array stays zero, and this branch also ends
        // listening.
        if (length == 0)
            return null; // Exit

        // Negative lengths and lengths too large for a byte array end listening.
        if (length < 0 || length > Array.MaxLength)
        {
            OraLog.Error("Reading message: invalid length " + length.ToString());
            return null;
        }

        var buffer = new byte[length];
        var bufferLength = 0;
        using (var reader = new BinaryReader((stdin)))
        {
            // A pipe read can return fewer bytes than requested, so reading repeats until the full
            // length arrives; a read of zero means input ended mid-message.
            while (bufferLength < length)
            {
                var read = reader.Read(buffer, bufferLength, length - bufferLength);
                if (read <= 0)
                {
                    OraLog.Error("Reading message: end of input after " + bufferLength.ToString() + " of " + length.ToString() + " bytes");
                    return null;
                }
                bufferLength += read;
                if (bufferLength != length)
                {
                    OraLog.Info("Bytes read=" + bufferLength.ToString());
                }
            }
        }

        var inputContents = _utf8.GetString(buffer, 0, length);

        try
        {
            OraLog.Trace("RECV", string.Concat("JSON: ", inputContents.AsSpan(0, Math.Min(inputContents.Length, kJsonLimit)), inputContents.Length > kJsonLimit ? "..." : ""));
            // A JSON literal null deserializes to null and so also ends the loop.
            return JsonSerializer.Deserialize<OraMessage>(inputContents, _jsonDeserializerOptions);
        }
        catch (Exception e)
        {
            OraLog.Error("Reading message: " + e.Message);
            // Unparseable text becomes an "invalidJson" message carrying the raw input, which the
            // handler table sends to InvalidJson.
            return new OraMessage() { Code = "invalidJson", Data = inputContents ?? "" };
        }
    }

    public void Refresh()
    {
        // Runs the check again without logging, then reports the new state under the code
        // "refresh".
        _propertiesLoaded = PropertiesLoaded(false);
        WriteConnectMessage("refresh");
    }

    /// <summary>
    /// Data under 768000 characters goes out as one message. Longer data is cut into
    /// 768000-character chunks sent as "part", and only the last chunk carries the original code.
    /// Example: 1,600,000 characters gives two "part" chunks and a final 64,000-character one with
    /// the real code. Exactly 1,536,000 gives two chunks, the second with the real code.
    /// </summary>
    private static List<OraMessage> GetMessages(OraMessage message)
    {
        var result = new List<OraMessage>();
        if (message.Data.Length < 768000)
        {
            result.Add(message);
        }
        else
        {
            var count = message.Data.Length / 768000;
            var remaining = message.Data.Length - count * 768000;
            for (int i = 0; i < count; i++)
            {
                var code = "part";
                if (i == count - 1 && remaining == 0)
                {
                    code = message.Code;
                }
                var start = i * 768000;
                var length = 768000;
                if (start + length > message.Data.Length)
                {
                    length = message.Data.Length - start;
                }
                var nm = new OraMessage() { Code = code, Data = message.Data.Substring(start, length) };
                result.Add(nm);
            }
            if (remaining != 0)
            {
                var nm = new OraMessage() { Code = message.Code, Data = message.Data[^remaining..] };
                result.Add(nm);
            }
        }
        return result;
    }

    // https://developer.chrome.com/extensions/nativeMessaging
    // Chrome-native browsers
    public void WriteMessage(OraMessage message)
    {
        var sizes = 0;
        foreach (var part in GetMessages(message))
        {
            WriteMessageInt(part);
            sizes += part.Data.Length;
        }
        // The chunk lengths are added up and compared with the original, and any mismatch is
        // logged.
        if (sizes != message.Data.Length)
        {
            OraLog.Error($"Parts ({sizes}) don't equal full message length ({message.Data.Length})");
        }
    }

    private void WriteMessageInt(OraMessage message)
    {
        OraLog.Trace("SEND", message.Code);
        var json = JsonSerializer.Serialize(message, _jsonSerializerOptions);

        var forLog = string.Concat(json.AsSpan(0, Math.Min(json.Length, kJsonLimit)), json.Length > kJsonLimit ? "..." : "");
        // For connect and refresh replies, a space followed by five dash-separated groups of five
        // letters or digits is removed from the logged copy; the JSON that is sent stays
        // unchanged.
        if (message.Code.Equals("connect") || message.Code.Equals("refresh"))
        {
            const string kPattaern = " [0-9a-z]{5}-[0-9a-z]{5}-[0-9a-z]{5}-[0-9a-z]{5}-[0-9a-z]{5}";
            forLog = Regex.Replace(forLog, kPattaern, "", RegexOptions.IgnoreCase);
        }
        OraLog.Trace("SEND", "JSON: " + forLog);

        // The frame length counts UTF-8 bytes, so non-ASCII text is longer on the wire than
        // Data.Length.
        var bytes = Encoding.UTF8.GetBytes(json);
        var text_length_bytes = new byte[4];
        // The length is written lowest byte first; e.g. 300 bytes gives 2c 01 00 00.
        text_length_bytes[0] = (byte)((bytes.Length >> 0) & 0xFF);
        text_length_bytes[1] = (byte)((bytes.Length >> 8) & 0xFF);
        text_length_bytes[2] = (byte)((bytes.Length >> 16) & 0xFF);
        text_length_bytes[3] = (byte)((bytes.Length >> 24) & 0xFF);
        OraLog.Trace("SEND", "Length: " + bytes.Length.ToString() + GetLengthInHex(bytes.Length, text_length_bytes));
        var stdout = Console.OpenStandardOutput();
        stdout.Write(text_length_bytes, 0, text_length_bytes.Length);
        stdout.Write(bytes, 0, bytes.Length);
        // Flushing sends the frame now instead of leaving it in a buffer.
        stdout.Flush();
    }
}
