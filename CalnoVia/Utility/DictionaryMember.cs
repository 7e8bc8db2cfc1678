/*
 * Wraps a dictionary that is created only on the first Add or indexer write, so an empty member
 * holds no dictionary. Until then, lookups return false or 0, and enumeration walks a shared
 * static empty dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public class DictionaryMember<T1, T2> : IDictionaryMember<T1, T2>, IEnumerable<KeyValuePair<T1, T2>>
{
    /// <summary>
    /// Stays null until the first write, so subclasses that use it directly must allow for null.
    /// </summary>
    protected Dictionary<T1, T2>? items;

    public T2 this[T1 key] 
    { 
        get
        {
            if (items == null)
            {
                // Throws the same exception an empty dictionary's indexer would throw for a
                // missing key.
                throw new KeyNotFoundException($"Key '{key}' not found");
            }
            return items[key];
        }
        set
        {
            items ??= [];
            items[key] = value;
        } 
    }

    public T2 Add(T1 key, T2 item)
    {
        items ??= [];
        items.Add(key, item);
        return item;
    }

    public bool ContainsKey(T1 key)
    {
        return items != null && items.ContainsKey(key);
    }

    public bool ContainsValue(T2 value)
    {
        return items != null && items.ContainsValue(value);
    }

    public bool TryGetValue(T1 key, [MaybeNullWhen(false)] out T2 value)
    {
        if (items != null && items.TryGetValue(key, out T2? result))
        {
            value = result;
            return true;
        }
        value = default;
        return false;
    }

    public int Count
    {
        get
        {
            if (items != null)
            {
                return items.Count;
            }
            return 0;
        }
    }

    public bool Remove(T1 key)
    {
        return items != null && items.Remove(key); 
    }

    /// <summary>
    /// Being static, one instance is shared by every DictionaryMember with the same type arguments.
    /// </summary>
    protected static Dictionary<T1, T2> emptyList = [];

    public IEnumerator<KeyValuePair<T1, T2>> GetEnumerator()
    {
        return (items ?? emptyList).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return (items ?? emptyList).GetEnumerator();
    }
}
