using System.Diagnostics;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Utility;

/// <summary>
/// A collection that implements the INamedParts interface. Preserves the input order.
/// </summary>
[DebuggerDisplay("{Count} Parts")]
public sealed class NamedPartsList : INamedParts
{
    /// <summary>
    /// Shared result for a missing key; its Value gives the indexer its empty-string default.
    /// </summary>
    private static readonly KeyValuePair<string, string> _empty = new(string.Empty, string.Empty);

    // Returned by GetIndexByKey when a key is not found
    private const int kNotFound = -1;

    // Stores keys and values
    private readonly List<KeyValuePair<string, string>> _parts;

    public NamedPartsList()
    {
        _parts = [];
    }

    /// <summary>
    /// Gets or Sets a string by "key" value.
    /// </summary>
    /// <param name="name">The key of the value to Get or Set.</param>
    /// <returns>A string or string.Empty.</returns>
    public string this[string name]
    {
        get => GetItemByKey(name).Value;
        // Overwriting keeps the entry at its original position, so insertion order is preserved.
        set => SetValue(name, value, true);
    }

    /// <summary>
    /// Adds a new item if its key does not already exist.
    /// </summary>
    public bool TryAdd(string name, string value)
    {
        if (GetIndexByKey(name) != kNotFound)
        {
            return false;
        }

        AddValue(name, value);
        return true;
    }

    private void SetValue(string key, string value, bool overWrite)
    {
        int valueIndex = GetIndexByKey(key);
        // With overWrite false an existing key throws; the indexer always passes true.
        if (overWrite)
        {
            if (valueIndex != kNotFound)
            {
                _parts[valueIndex] = new KeyValuePair<string, string>(key, value);
            }
            else
            {
                AddValue(key, value);
            }
            return;
        }
        if (valueIndex == kNotFound)
        {
            AddValue(key, value);
            return;
        }
        // Reached only when overWrite is false and the key already exists.
        throw new ArgumentException("Duplicate key '" + key + "'");
    }

    private void AddValue(string key, string value)
    {
        _parts.Add(new KeyValuePair<string, string>(key, value));
    }

    /// <summary>
    /// Gets a string by key if it exists in the collection.
    /// </summary>
    /// <param name="key">Key of the setting.</param>
    /// <returns>If the setting value does not exist "string.Empty" will be returned.</returns>
    public string GetValue(string key)
    {
        int index = GetIndexByKey(key);
        if (index != kNotFound)
        {
            return _parts[index].Value;
        }
        return string.Empty;
    }

    private int GetIndexByKey(string key)
    {
        if (_parts.Count == 0)
        {
            return kNotFound;
        }
        // Linear search with case-insensitive compare; each lookup is O(n) and the first match
        // wins.
        for (int i = 0; i < _parts.Count; i++)
        {
            if (key.EqualsIgnoreCase(_parts[i].Key))
            {
                return i;
            }
        }
        return kNotFound;
    }

    private KeyValuePair<string, string> GetItemByKey(string key)
    {
        for (int i = 0; i < _parts.Count; i++)
        {
            if (key.EqualsIgnoreCase(_parts[i].Key))
            {
                return _parts[i];
            }
        }
        return _empty;
    }

    #region INamedParts

    /// <summary>
    /// The number of items in the collection.
    /// </summary>
    public int Count
    {
        [DebuggerStepThrough]
        get => _parts.Count;
    }

    /// <summary>
    /// An IEnumerable of all the keys in the collection.
    /// </summary>
    public IEnumerable<string> Keys
    {
        [DebuggerStepThrough]
        get
        {
            for (int index = 0; index < _parts.Count; index++)
            {
                yield return _parts[index].Key;
            }
        }
    }

    public bool ContainsKey(string key) => GetIndexByKey(key) != kNotFound;


    public void CopyFrom(INamedParts source)
    {
        if (source.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, string> part in source)
        {
            this[part.Key] = part.Value;
        }
    }

    /// <summary>
    /// Copies string from a standard dictionary.
    /// </summary>
    /// <param name="source">A standard dictionary.</param>
    public void CopyFrom(Dictionary<string, string> source)
    {
        if (source.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, string> field in source)
        {
            this[field.Key] = field.Value;
        }
    }

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        for (int index = 0; index < _parts.Count; index++)
        {
            yield return _parts[index];
        }
    }

    #endregion

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public StringBuilder Show(StringBuilder sb)
    {
        for (int i = 0; i < _parts.Count; i++)
        {
            sb.Append($"{_parts[i].Key}='{_parts[i].Value}' ");
        }
        return sb;
    }
}
