/*
 * Keeps a Dictionary for key lookup beside a List of keys in the order they were added.
 * Enumeration and Items(index) follow the order of the Add calls. Both stores are created together
 * on the first Add and stay null until then, so readers check items for null and treat null as
 * empty. Add and Remove must change both stores in step for the index-based paths to stay correct.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

/*
 * Iterating values returns items added as a collection of KeyValuePair
 *
*/
public class DictionaryMemberOrdered<T1, T2> : IDictionaryMember<T1, T2>, IEnumerable<KeyValuePair<T1, T2>>
{
    protected Dictionary<T1, T2>? items;
    protected List<T1>? itemList;

    public T2 this[T1 key]
    {
        get
        {
            if (items is null)
            {
                throw new KeyNotFoundException($"Key '{key}' not found");
            }
            return items[key];
        }
        // Setting goes through Add, so assigning to a key that is already present throws from
        // Dictionary.Add instead of replacing the value.
        set { Add(key, value); }
    }

    public T2 Add(T1 key, T2 item)
    {
        if (items is null)
        {
            items = new Dictionary<T1, T2>();
            itemList = new List<T1>();
        }
        // The dictionary is updated first, so a duplicate key throws before the key list is
        // touched and both stores keep the same length.
        items.Add(key, item);
        itemList!.Add(key);
        return item;
    }

    public bool ContainsKey(T1 key)
    {
        return items is not null && items.ContainsKey(key);
    }

    public bool ContainsValue(T2 value)
    {
        return items is not null && items.ContainsValue(value);
    }

    public bool TryGetValue(T1 key, [MaybeNullWhen(false)] out T2 value)
    {
        value = default;
        if (items is null)
        {
            return false;
        }
        if (items.TryGetValue(key, out T2? item))
        {
            value = item;
            return true;
        }
        return false;
    }

    public int Count
    {
        get
        {
            return items?.Count ?? 0;
        }
    }

    public bool Remove(T1 key)
    {
        if (items is not null)
        {
            // Keys in itemList are unique, so removing the first match removes the only one, and
            // every later index shifts down by one.
            itemList!.Remove(key);
            return items.Remove(key);
        }
        return false;
    }

    // Note that this returns the value, while the other methods operate on the key
    // This accounts for the fact that lists index values, wheras Dictionary works on keys
    public T2 Items(int index)
    {
        // Requires at least one earlier Add and an index in 0..Count-1; index 0 gives the value of
        // the oldest key still present.
        return items![itemList![index]];
    }

    // Enumerate items in add order
    public IEnumerator<KeyValuePair<T1, T2>> GetEnumerator()
    {
        if (items is null)
        {
            yield break;
        }
        for (int index = 0; index < itemList!.Count; ++index)
        {
            T1 itemKey = itemList[index];
            yield return new KeyValuePair<T1, T2>(itemKey, items[itemKey]);
        }
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
        if (items is null)
        {
            yield break;
        }
        for (int index = 0; index < itemList!.Count; ++index)
        {
            T1 itemKey = itemList[index];
            yield return new KeyValuePair<T1, T2>(itemKey, items[itemKey]);
        }
    }
}
