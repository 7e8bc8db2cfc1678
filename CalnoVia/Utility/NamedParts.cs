using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CalnoVia.Utility;

/// <summary>
/// Used to parse web forms and query strings.
/// </summary>
[DebuggerDisplay("{Count} Parts")]
public class NamedParts : INamedParts
{
    /// <summary>
    /// A dictionary of field strings.
    /// </summary>
    private Dictionary<string, string>? parts;

    #region INamedParts

    /// <summary>
    /// The number of items in the collection.
    /// </summary>
    public int Count
    {
        [DebuggerStepThrough]
        get
        {
            // The dictionary is created lazily, so an instance that was never written to reports
            // zero without allocating.
            if (parts is null)
            {
                return 0;
            }
            return parts.Count;
        }
    }

    /// <summary>
    /// Get or set a string by name.
    /// </summary>
    /// <param name="name">The key of the value to get or set.</param>
    /// <returns>A string or string.Empty.</returns>
    public string this[string name]
    {
        // Missing keys read as an empty string rather than throwing, and lookups ignore case.
        get =>
            (parts is not null && parts.TryGetValue(name, out string? value)
                ? value
                : string.Empty);
        set
        {
            // Clearing a value on an instance that never allocated is a no-op, so it stays
            // unallocated.
            if (string.IsNullOrEmpty(value) && parts is null)
            {
                return;
            }
            if (parts is null)
            {
                InitializeParts();
            }
            // Setting null or empty removes the key, so a stored value is never empty and Count
            // only counts real values.
            if (string.IsNullOrEmpty(value))
            {
                parts.Remove(name);
            }
            else
            {
                parts[name] = value;
            }
        }
    }

    [MemberNotNull(nameof(parts))]
    private void InitializeParts()
    {
        // Keys compare case-insensitively, so "Name" and "name" are the same entry.
        parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Determines whether the instance contains a part with a given key.
    /// </summary>
    /// <param name="key">The key to locate.</param>
    /// <returns>true if the NamedParts contains a part with the specified name; otherwise, false.</returns>
    public bool ContainsKey(string key)
    {
        if (parts is null)
        {
            return false;
        }
        return parts.ContainsKey(key);
    }

    /// <summary>
    /// Adds a new item to a group if it does not already exist.
    /// </summary>
    public bool TryAdd(string name, string value)
    {
        if (parts is null)
        {
            InitializeParts();
        }
        // Unlike the indexer, an empty value is stored here, so ContainsKey can be true while the
        // indexer returns empty.
        return parts.TryAdd(name, value);
    }

    /// <summary>
    /// A collection containing the keys in the NamedParts, in arbitrary order.
    /// </summary>
    public IEnumerable<string> Keys =>
        (parts is null
            ? []
            : parts.Keys);

    /// <summary>
    /// Copy strings from a standard Dictionary.
    /// </summary>
    /// <param name="source">A Dictionary.</param>
    public void CopyFrom(Dictionary<string, string> source)
    {
        // An empty source returns early so no dictionary is allocated.
        if (source.Count == 0)
        {
            return;
        }
        if (parts is null)
        {
            InitializeParts();
        }
        foreach (KeyValuePair<string, string> field in source)
        {
            // Copies go straight into the dictionary, so empty values from the source are kept
            // instead of removing the key.
            parts[field.Key] = field.Value;
        }
    }

    /// <summary>
    /// Copy strings from another NamedParts.
    /// </summary>
    /// <param name="source">NamedParts</param>
    public void CopyFrom(INamedParts source)
    {
        if (source.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, string> part in source)
        {
            // Goes through the indexer, so empty source values remove existing keys here.
            this[part.Key] = part.Value;
        }
    }

    /// <summary>
    /// Append the names and values of the NamedParts to a StringBuilder instance.
    /// </summary>
    /// <returns>A StringBuilder instance.</returns>
    public StringBuilder Show(StringBuilder sb)
    {
        if (parts is not null)
        {
            foreach (KeyValuePair<string, string> part in parts)
            {
                sb.Append($"{part.Key}='{part.Value}' ");
            }
        }
        return sb;
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>An enumerator that can be used to iterate through the collection. </returns>
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        // An iterator is used so an unallocated instance enumerates as empty.
        if (parts is null)
        {
            yield break;
        }
        foreach (var part in parts)
        {
            yield return part;
        }
    }
    #endregion


    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
