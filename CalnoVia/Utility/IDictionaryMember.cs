/*
 * Dictionary-style contract over key/value pairs whose indexer and Add use T2?. Per
 * MaybeNullWhen(false), TryGetValue's value may be null only when it returns false.
 */
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public interface IDictionaryMember<T1, T2> : System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<T1, T2>>
{
    T2? this[T1 key] { get; set; }

    T2? Add(T1 key, T2 item);

    bool ContainsKey(T1 key);

    bool TryGetValue(T1 key, [MaybeNullWhen(false)] out T2 value);

    int Count { get; }

    bool Remove(T1 key);
}
