/*
 * Collection of reference-type items keyed by integer ID. It offers GetItem, a nullable
 * GetItemOrNull and TryGetItem, whose item is non-null when it returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public interface IIndexById<T> : System.Collections.Generic.IEnumerable<T> where T : class
{
    T this[int ID] { get; }

    int Count { get; }

    int HighestID { get; }

    int Length { get; }

    void AddItem(T item, int ID);

    T GetItem(int ID);

    T? GetItemOrNull(int ID);

    bool TryGetItem(int ID, [MaybeNullWhen(false)] out T item);
}
