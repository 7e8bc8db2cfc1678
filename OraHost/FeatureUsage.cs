/*
 * Counts how often each named feature is used in a session and saves the totals to a CSV file.
 * Execute and Increment both raise an in-memory counter for the key and stamp it with today's
 * date. WriteCounters calls GetMergedCounters, which adds these counts to the ones already in the
 * file. It then rewrites the file, leaving out features whose last-use date is DaysToSave days old
 * or older.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace OraHost;

internal class FeatureUsage : ICommandHandler
{
    private readonly Counters _counters;
    /// <summary>
    /// Maps each feature key to its last-use date as "yyyy-MM-dd", updated together with _counters
    /// so a merged key always has a date for WriteCounters to look up.
    /// </summary>
    private readonly Dictionary<string, string> _dates;

    public FeatureUsage()
    {
        _counters = new Counters();
        _dates = [];
        DaysToSave = 28;
        LastError = string.Empty;
    }

    public int DaysToSave { get; set; }

    public bool Execute(OraMessage message)
    {
        var jdo = new JsonDocumentOptions() { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        using var doc = JsonDocument.Parse(message.Data, jdo);
        var root = doc.RootElement;
        // Only properties named exactly "feature" (case-sensitive) are counted; any other
        // properties in the message are ignored.
        foreach (var ele in root.EnumerateObject())
        {
            if (ele.Name.Equals("feature"))
            {
                // JsonElement.ToString gives a string value without its quotes and any other value
                // as its raw JSON text.
                var key = ele.Value.ToString();
                _counters.Inc(key);
                _dates[key] = DateTime.Today.ToString("yyyy-MM-dd");
            }
        }
        return true;
    }

    internal void Increment(string key)
    {
        _counters.Inc(key);
        _dates[key] = DateTime.Today.ToString("yyyy-MM-dd");
    }

    private (Counters, Dictionary<string, string>) GetMergedCounters(string filepath)
    {
        // Without a file, the live collections are returned directly rather than copies.
        if (!File.Exists(filepath))
            return (_counters, _dates);

        var counters = new Counters(_counters);
        var dates = new Dictionary<string, string>(_dates);
        using var sr = new StreamReader(filepath);
        while (!sr.EndOfStream)
        {
            var s = sr.ReadLine() ?? "";
            // Each row is "date,count,feature"; the limit of 3 keeps commas inside a feature name
            // in the third field, and the header row fails int.TryParse and is skipped.
            var a = s.Split(',', 3);
            if (a.Length == 3 && int.TryParse(a[1], out var count))
            {
                var feature = a[2].RemoveQuotes('"');
                // A feature used this session gets the stored count added and keeps today's date,
                // e.g. 2 now plus 5 stored gives 7; a feature only in the file keeps its stored
                // count and date.
                if (_counters.Contains(feature))
                {
                    counters.Assign(feature, _counters.Val(feature) + count);
                }
                else
                {
                    counters.Set(feature, count);
                    dates[feature] = a[0];
                }
            }
        }
        return (counters, dates);
    }

    public void WriteCounters(string filepath)
    {
        (var counters, var dates) = GetMergedCounters(filepath);
        // The merge has already read and closed the file, which matters because this writer
        // truncates it.
        using var sw = new StreamWriter(filepath, false, Encoding.UTF8);
        sw.WriteLine("LastUpdate,Count,Feature");
        var today = DateTime.Today;
        foreach (var pair in counters)
        {
            // Rows with unparseable dates are dropped. With DaysToSave 28, a feature last used 27
            // days ago is kept and one used 28 days ago is dropped.
            if (DateTime.TryParse(dates[pair.Key], out var dt))
            {
                if ((today - dt).Days < DaysToSave)
                    sw.WriteLine($"{dates[pair.Key]},{pair.Value:D},\"{pair.Key}\"");
            }
        }
    }
    public string LastError { get; }
}
