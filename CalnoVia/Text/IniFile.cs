using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using CalnoVia.Utility;

namespace CalnoVia.Text;

/// <summary>
/// IniFile
/// </summary>
public sealed class IniFile(char commentDelimiter = ';')
{
    /// <summary>
    /// Delegate ItemCallBack
    /// </summary>
    public delegate void ItemCallBack(string section, string key, string value);

    /// <summary>
    /// Delegate OtherCallBack
    /// </summary>
    public delegate void OtherCallBack(string text);

    /// <summary>
    /// The comment delimiter character (default is &apos;;&apos;)
    /// </summary>
    public char CommentDelimiter { get; set; } = commentDelimiter;

    /// <summary>
    /// Key value pairs
    /// </summary>
    private readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Path to this ini file
    /// </summary>
    public string IniFilePath { get; private set; } = string.Empty;

    /// <summary>
    /// Load an ini file
    /// </summary>
    /// <param name="iniFilePath">The path to the ini file</param>
    public void Load(string iniFilePath)
    {
        IniFilePath = iniFilePath;

        // A missing file is ignored without error, leaving earlier values in place, while
        // IniFilePath still records the path.
        if (File.Exists(IniFilePath))
            using (var file = new StreamReader(IniFilePath))
                ProcessLines(file);
    }

    /// <summary>
    /// Process the file lines
    /// </summary>
    /// <param name="stream">Stream to read lines from</param>
    private void ProcessLines(StreamReader stream)
    {
        TextParser tp = new();
        // Until a section header is read, items belong to the empty section.
        var section1 = "";
        string? line;
        while ((line = stream.ReadLine()) is not null)
        {
            tp.Reset(line);
            _ = tp.MovePastWhitespace();
            // A comment is recognised only when the delimiter is the first non-whitespace
            // character, so a delimiter later on a line stays part of the value.
            var c = tp.Peek();

            if (c == '[')
            {
                // Section
                section1 = ParseSection(tp);
            }
            else if (c == CommentDelimiter)
            {
                // Comment
            }
            else
            {
                // Value
                var kv = ParseValue(tp);
                if (!string.IsNullOrEmpty(kv.Key))
                {
                    // Stored keys combine section and key as "section.key", so lookups must use
                    // that form: key Port under [Db] is read as "Db.Port", matched ignoring case.
                    // Keys that appear before any section header become ".Port".
                    var sectionAndKey = section1 + "." + kv.Key;

                    // The first occurrence of a key wins; later duplicates are only logged and
                    // never overwrite the stored value.
                    if (!values.ContainsKey(sectionAndKey))
                        values.Add(sectionAndKey, kv.Value);
                    else
                        log.Error("Duplicate item ignored: '{0}'", sectionAndKey);
                }
            }
        }
    }

    /// <summary>
    /// Parse a value
    /// </summary>
    /// <param name="tp">The text parser to use</param>
    /// <returns></returns>
    private static KeyValuePair<string, string> ParseValue(TextParser tp)
    {
        _ = tp.MovePastWhitespace();
        var key = tp.GetToken('=').TrimEnd();
        // Only one '=' is consumed, so any further '=' characters remain part of the value.
        if (tp.Peek() == '=')
            tp.MoveAhead();

        // The value is the rest of the line with surrounding whitespace trimmed; a line ending
        // right after the key gives an empty value.
        var value = tp.EndOfText ? string.Empty : tp.Substring(tp.Position).Trim();

        return new KeyValuePair<string, string>(key, value);
    }

    /// <summary>
    /// Parse a section
    /// </summary>
    /// <param name="tp">The text parser to use</param>
    /// <returns></returns>
    private static string ParseSection(TextParser tp)
    {
        tp.MoveAhead();
        // The section name is trimmed only at its end.
        return tp.GetToken(']').TrimEnd();
    }

    /// <summary>
    /// Try to get the value associated with the key
    /// </summary>
    /// <returns></returns>
    private bool TryGetValue(string key, [MaybeNullWhen(false)] out string value) => values.TryGetValue(key, out value);

    /// <summary>
    /// Get a value as a string
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    public string GetString(string key, string defaultValue = "") =>
        TryGetValue(key, out var result) ? result : defaultValue;

    public string this[string key] => GetString(key, "");

    /// <summary>
    /// Get a value as an integer
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    public int GetInteger(string key, int defaultValue = 0) =>
        TryGetValue(key, out var result)
            ? (int.TryParse(result, out var n) ? n : defaultValue)
            : defaultValue;

    /// <summary>
    /// Get a value as a double
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    public double GetDouble(string key, double defaultValue = 0) =>
        TryGetValue(key, out var result)
            ? (double.TryParse(result, out var n) ? n : defaultValue)
            : defaultValue;

    /// <summary>
    /// Get a value as a boolean
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    public bool GetBoolean(string key, bool defaultValue = false)
    {
        if (!TryGetValue(key, out var result))
            return defaultValue;

        // A key that is present with an empty value returns false even when the default is true.
        if (result.Length == 0)
            return false;

        // True only when the first character is 1, T, t, Y or y, so "yes" and "True" give true
        // while "no", "0" and any other text give false, never the default.
        return !("1TtYy".IndexOf(result[0]) == -1);
    }

    /// <summary>
    /// Pass the entire contents of a configuration file by using a callback
    /// </summary>
    /// <param name="iniFilePath">Path to the ini file to load</param>
    /// <param name="itemCallBack">Delegate called with a list of key value parameters for each item</param>
    /// <param name="otherCallBack">Delegate called with each other line (comments, blanks, deserialization errors)</param>
    public void PassFile(string iniFilePath, ItemCallBack itemCallBack, OtherCallBack otherCallBack)
    {
        IniFilePath = iniFilePath;

        // As in Load, a missing file produces no callbacks and no error, yet IniFilePath is
        // updated.
        if (File.Exists(IniFilePath))
            using (var file = new StreamReader(IniFilePath))
                PassLines(file, itemCallBack, otherCallBack);
    }

    /// <summary>
    /// Pass through all lines of a stream
    /// </summary>
    /// <param name="stream">Stream to pass lines from</param>
    /// <param name="itemCallBack">Delegate called with a list of key value parameters for each item</param>
    /// <param name="otherCallBack">Delegate called with each other line (comments, blanks, deserialization errors)</param>
    private void PassLines(StreamReader stream, ItemCallBack itemCallBack, OtherCallBack otherCallBack)
    {
        TextParser tp = new();
        var section1 = "";
        string? line;
        while ((line = stream.ReadLine()) is not null)
        {
            tp.Reset(line);
            _ = tp.MovePastWhitespace();
            var c = tp.Peek();

            if (c == '[')
            {
                // Section
                section1 = ParseSection(tp);
                // A section header is reported as an item with empty key and value, letting
                // callers see where each section starts.
                itemCallBack(section1, string.Empty, string.Empty);
            }
            else if (c == CommentDelimiter)
            {
                // Comment
                otherCallBack(line);
            }
            else
            {
                // Value
                var kv = ParseValue(tp);
                // Blank lines and lines starting with "=" yield an empty key and are handed to the
                // other callback unchanged, preserving their original spacing.
                if (!string.IsNullOrEmpty(kv.Key))
                    itemCallBack(section1, kv.Key, kv.Value);
                else
                    otherCallBack(line);
            }
        }
    }

    /// <summary>
    /// Logger
    /// </summary>
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
}
