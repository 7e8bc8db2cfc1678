/*
 * Keeps a most-recent-first list of distinct items, capped at maxSize.
 */
using System.Collections;

namespace CalnoVia.Utility;

public class RecentlyUsed<T>(int maxSize) : IEnumerable<T>
{
    private readonly List<T> _list = new();
    private readonly int _maxSize = maxSize;

    public T this[int index] => _list[index];

    public int MaxSize => _maxSize;

    public int Count => _list.Count;

    /// <summary>
    /// Re-adding an item moves it to the front, and a full list drops its last, oldest entry. With
    /// maxSize 3 and C, B, A, adding D gives D, C, B.
    /// </summary>
    public void Add(T item)
    {
        var index = _list.IndexOf(item);
        if(index != -1) {
            _list.RemoveAt(index);
        }
        if(_list.Count == MaxSize) {
            _list.RemoveAt(_list.Count - 1);
        }
        _list.Insert(0, item);
    }
    public IEnumerator<T> GetEnumerator()
    {
        return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
