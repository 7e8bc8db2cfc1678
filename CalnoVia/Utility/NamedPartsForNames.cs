using CalnoVia.Text;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CalnoVia.Utility;

/// <summary>
/// Used to parse web forms and query strings.
/// </summary> 
[DebuggerDisplay("{Count} Parts")]
public sealed class NamedPartsForNames : INamedParts
{
    /// <summary>
    /// These two names are held in fields instead of the dictionary; any casing of them maps to the
    /// same field.
    /// </summary>
    private const string kPartGiven = "given";
    private const string kPartSurname = "surname";


    private string? given;
    private string? surname;

    /// <summary>
    /// A collection of additional name parts.
    /// </summary>
    private Dictionary<string, string>? parts;

    /// <summary>
    /// Gets or sets the given strings.
    /// </summary>
    /// <param name="name">The name of the string.</param>
    /// <returns>A string or string.Empty.</returns>
    public string this[string name]
    {
        get
        {
            if (name.EqualsIgnoreCase(kPartGiven))
            {
                return given ?? string.Empty;
            }
            if (name.EqualsIgnoreCase(kPartSurname))
            {
                return surname ?? string.Empty;
            }
            if (parts == null)
            {
                return string.Empty;
            }
            return (parts.TryGetValue(name, out string? value)
                ? value
                : string.Empty);
        }
        set
        {
            if (name.EqualsIgnoreCase(kPartGiven))
            {
                // Given and surname keep whatever is assigned, including empty; Count, ContainsKey
                // and enumeration treat empty as absent.
                given = value;
                return;
            }
            if (name.EqualsIgnoreCase(kPartSurname))
            {
                surname = value;
                return;
            }
            // The dictionary is allocated before the empty check, so clearing an unknown key still
            // allocates it.
            if (parts is null)
            {
                InitializeParts();
            }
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

    /// <summary>
    /// Adds a new item to a group if it does not already exist.
    /// </summary>
    public bool TryAdd(string name, string value)
    {
        // A key holding an empty value counts as free, so it is overwritten and true is returned.
        if (this[name].IsNullOrEmpty())
        {
            this[name] = value;
            return true;
        }
        return false;
    }

    [MemberNotNull(nameof(parts))]
    private void InitializeParts()
    {
        // Small initial capacity, sized for a few extra name parts beyond the two fields.
        parts = new Dictionary<string, string>(2, StringComparer.OrdinalIgnoreCase);
    }
    /// <summary>
    /// The number of items in the collection.
    /// </summary>
    public int Count
    {
        get
        {
            int count = 0;
            // Empty or null name fields are not counted, matching what the enumerator yields.
            if (!string.IsNullOrEmpty(given))
            {
                count++;
            }
            if (!string.IsNullOrEmpty(surname))
            {
                count++;
            }
            if (parts != null)
            {
                count += parts.Count;
            }
            return count;
        }
    }

    #region INamedParts

    /// <summary>
    /// Copy strings from a standard Dictionary.
    /// </summary>
    /// <param name="source">A Dictionary.</param>
    public void CopyFrom(Dictionary<string, string> source)
    {
        foreach (KeyValuePair<string, string> field in source)
        {
            this[field.Key] = field.Value;
        }
    }

    /// <summary>
    /// Copy strings from another NamedParts.
    /// </summary>
    /// <param name="source">NamedParts</param>
    public void CopyFrom(INamedParts source)
    {
        foreach (KeyValuePair<string, string> part in source)
        {
            this[part.Key] = part.Value;
        }
    }

    /// <summary>
    /// Determines whether the instance contains a part with a given key.
    /// </summary>
    /// <param name="key">The key to locate.</param>
    /// <returns>true if the NamedParts contains a part with the specified name; otherwise, false.</returns>
    public bool ContainsKey(string key)
    {
        if (key.EqualsIgnoreCase(kPartGiven))
        {
            return !string.IsNullOrEmpty(given);
        }
        else if (key.EqualsIgnoreCase(kPartSurname))
        {
            return !string.IsNullOrEmpty(surname);
        }
        else if (parts == null)
        {
            return false;
        }
        return parts.ContainsKey(key);
    }

    /// <summary>
    /// A collection containing the keys in the NamedParts, in arbitrary order.
    /// </summary>
    public IEnumerable<string> Keys
    {
        get
        {
            // Keys are built as a snapshot list, so changes made afterwards do not show in the
            // result.
            List<string> keys = new(this.Count);
            foreach (KeyValuePair<string, string> keypair in this)
            {
                keys.Add(keypair.Key);
            }
            return keys;
        }
    }

    /// <summary>
    /// Gets an enumerator for this collection.
    /// </summary>
    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        if (!string.IsNullOrEmpty(given))
        {
            // The key yielded is the lowercase constant, not the casing the caller used when
            // setting it.
            yield return new KeyValuePair<string, string>(kPartGiven, given);
        }
        if (!string.IsNullOrEmpty(surname))
        {
            yield return new KeyValuePair<string, string>(kPartSurname, surname);
        }
        if (parts is null)
        {
            yield break;
        }
        foreach (KeyValuePair<string, string> keypair in parts)
        {
            yield return keypair;
        }
    }

    #endregion

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Append the names and values of the NamedParts to a StringBuilder instance.
    /// </summary>
    /// <returns>A StringBuilder instance.</returns>
    public StringBuilder Show(StringBuilder sb)
    {
        foreach (KeyValuePair<string, string> part in this)
        {
            sb.Append($"{part.Key}='{part.Value}' ");
        }
        return sb;
    }
}
