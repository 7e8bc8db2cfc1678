/*
 * Keeps key/value pairs in insertion order by wrapping a non-generic OrderedDictionary that is
 * created on the first write, casting keys and values to T1 and T2 on the way out. While items is
 * null the dictionary counts as empty.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public class OrderedDictionaryMember<T1, T2> : IDictionaryMember<T1, T2>
{
    public OrderedDictionaryMember() { }

    protected OrderedDictionary? items;

    public T2 this[T1 key]
    {
        get
        {
            if (items == null)
            {
                throw new KeyNotFoundException($"Key '{key}' not found");
            }
            return (T2)items[key!]!;
        }
        set
        {
            if (items == null)
            {
                items = new OrderedDictionary();
            }
            // Replaces the value of an existing key in its position or appends a new key at the
            // end.
            items[key!] = value;
        }
    }

    public T2 Add(T1 key, T2 item)
    {
        items ??= new OrderedDictionary();
        // OrderedDictionary.Add throws on a key already present, unlike the indexer.
        items.Add(key!, item);
        return item;
    }
    /// <summary>
    /// Determines whether the IDictionary contained key.
    /// </summary>
    /// <param name="key">The key to locate in the IDictionary.</param>
    /// <returns>true if the IDictionary contains an element with the key; otherwise, false.</returns>
    public bool ContainsKey(T1 key) => 
        items is not null && items.Contains(key!);

    public bool TryGetValue(T1 key, [MaybeNullWhen(returnValue: false)] out T2 value)
    {
        if (items is null || !items.Contains(key!))
        {
            value = default;
            return false;
        }
        value = (T2)items[key!]!;
        // A key that is present but stored with a null value also reports false.
        return value is not null;
    }

    public int Count => items is null ? 0 : items!.Count;

    public bool Remove(T1 key)
    {
        items?.Remove(key!);
        // Returns true whether or not the key was present.
        return true;
        
    }

    /// <summary>
    /// Position follows insertion order, so index 0 is the first key added.
    /// </summary>
    public T2 Items(int index) => (T2)items![index]!;

    public IEnumerator<KeyValuePair<T1, T2>> GetEnumerator()
    {
        if (items == null)
        {
            yield break;
        }
        var enumerator = items.GetEnumerator();
        while (enumerator.MoveNext())
        {
            yield return new((T1)enumerator.Key, (T2)enumerator.Value!);
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => items!.GetEnumerator();
}
