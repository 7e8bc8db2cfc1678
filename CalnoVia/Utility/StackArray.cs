namespace CalnoVia.Utility;

/// <summary>
/// A stack that can also be read by position: index 0 is the bottom and Count - 1 the top.
/// </summary>
public sealed class StackArray<T>(int capacity)
{
    private readonly List<T> _items = new(capacity);

    public int Count => _items.Count;

    public T this[int index] => _items[index];

    /// <summary>The top item; throws InvalidOperationException on an empty stack.</summary>
    public T Top => _items.Count > 0 ? _items[_items.Count - 1] : throw new InvalidOperationException("Stack is empty");

    public void Push(T item)
    {
        _items.Add(item);
    }

    public T Pop()
    {
        T top = Top;
        _items.RemoveAt(_items.Count - 1);
        return top;
    }
}
