/*
 * Keeps named integer counters, each with a priority that sets its listing order and defaults to
 * 50. Keys compare ordinally unless a comparer is given. Enumeration and ToList both return a
 * snapshot of key and value pairs, sorted by priority from highest, then by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace CalnoVia.Utility;

public sealed class Counters : IEnumerable<KeyValuePair<string, int>>
{
    public const int kDefaultPriority = 50;     // 50%
    
    private readonly Dictionary<string, CounterValue> _counters;

    public Counters()
    {
        _counters = new(StringComparer.Ordinal);
    }
    public Counters(StringComparer comparer)
    {
        _counters = new(comparer);
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the copy always uses ordinal keys whatever
    /// comparer the source had.
    /// </summary>
    public Counters(Counters counters) : this()
    {
        foreach (string name in counters._counters.Keys)
        {
            if (counters._counters.TryGetValue(name, out CounterValue? value))
            {
                _counters.Add(name, new CounterValue(value.Value, value.Priority));
            }
        }
    }

    /// <summary>
    /// Removes the key first because Set uses Dictionary.Add, which throws on an existing key.
    /// </summary>
    public void Assign(string key, int value)
    {
        _counters.Remove(key);
        Set(key, value);
    }

    public void Assign(string key, int value, int priority)
    {
        _counters.Remove(key);
        Set(key, value, priority);
    }

    public int Inc(string key)
    {
        if (!_counters.TryGetValue(key, out CounterValue? value))
        {
            value = new CounterValue(1);
            _counters.Add(key, value);
            return 1;
        }
        // CounterValue is a class, so incrementing the stored instance updates the dictionary
        // entry without reassigning it.
        return ++value.Value;
    }

    /// <summary>
    /// The priority is used only when the counter is created; incrementing an existing counter
    /// keeps its old priority.
    /// </summary>
    public int Inc(string key, int priority)
    {
        if (!_counters.TryGetValue(key, out CounterValue? value))
        {
            value = new CounterValue(1, priority);
            _counters.Add(key, value);
            return 1;
        }
        return ++value.Value;
    }

    public int Priority(string key)
    {
        if (_counters.TryGetValue(key, out CounterValue? value))
        {
            return value.Priority;
        }
        return kDefaultPriority;
    }

    public void Set(string key, int value)
    {
        _counters.Add(key, new CounterValue(value));
    }

    public void Set(string key, int value, int priority)
    {
        _counters.Add(key, new CounterValue(value, priority));
    }

    public int Val(string key)
    {
        if (_counters.TryGetValue(key, out CounterValue? value))
        {
            return value.Value;
        }
        return 0;
    }

    public int Count => _counters.Count;

    public bool Contains(string key)
    {
        return _counters.ContainsKey(key);
    }

    public List<KeyValuePair<string, int>> ToList()
    {
        // ThenBy breaks priority ties with the default string comparer, not the dictionary's
        // comparer.
        var content = _counters.ToList().OrderByDescending(c => c.Value.Priority).ThenBy(c => c.Key);
        List<KeyValuePair<string, int>> result = [];
        foreach (var item in content)
        {
            result.Add(new KeyValuePair<string, int>(item.Key, item.Value.Value));
        }
        return result;
    }

    public int TotalWidth()
    {
        long total = 0;
        foreach (var item in _counters)
        {
            total += item.Value.Value;
        }
        if (total == 0)
        {
            return 0;
        }
        // Gives the width of the sum formatted with group separators in the current culture:
        // 1234567 gives "1,234,567", width 9 under en-US. A zero sum returns 0 instead of the
        // width of "0".
        return total.ToString("N0").Length;
    }

    public int MaxCountWidth()
    {
        // Because the maximum starts at 0, negative counters never set it.
        int max = 0;
        foreach (var item in _counters)
        {
            if (item.Value.Value > max)
            {
                max = item.Value.Value;
            }
        }
        if (max == 0)
        {
            return 0;
        }
        return max.ToString("N0").Length;
    }

    private sealed class CounterValue
    {
        public int Value { get; set; }

        public int Priority { get; }

        public CounterValue(int value)
        {
            Value = value;
            Priority = kDefaultPriority;
        }

        public CounterValue(int value, int priority)
        {
            Value = value;
            Priority = priority;
        }
    }

    public static int KeyCompareAscending(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        // string.CompareTo compares using the current culture.
        return a.Key.CompareTo(b.Key);
    }

    public static int ValueCompareDescending(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        // Subtracts a from b, so larger values sort first.
        return b.Value - a.Value;
    }

    public IEnumerator<KeyValuePair<string, int>> GetEnumerator()
    {
        return ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return ToList().GetEnumerator();
    }
}
