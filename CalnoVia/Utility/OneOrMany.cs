/*
 * Stores a list of items without allocating a list until a second item arrives. The single field
 * _value is null when empty, holds the item itself when there is one, and holds a List<T> once
 * there are two or more; every member switches on these three shapes. Add and Insert promote a
 * single item to a two-element list, while Remove and RemoveAt call CollapseListIfPossible so a
 * list left with one item is unwrapped back to the bare item and an empty one becomes null.
 */
namespace CalnoVia.Utility;

public sealed class OneOrMany<T> : IList<T>
{
    /// <summary>
    /// Null, a single T, or a List&lt;T&gt;; the "is not List&lt;T&gt;" guards keep a stored list
    /// from being read as a single item.
    /// </summary>
    private object? _value;

    public int Count =>
        _value switch
        {
            null => 0,
            T when _value is not List<T> => 1,
            List<T> list => list.Count,
            _ => throw new InvalidOperationException(),
        };

    public bool IsReadOnly => false;

    public T this[int index]
    {
        // A single item is reachable only at index 0; list indexes are range-checked by List<T>
        // itself.
        get =>
            _value switch
            {
                T value when index == 0 && value is not List<T> =>
                    value,
                List<T> list =>
                    list[index],
                _ =>
                    throw new ArgumentOutOfRangeException(nameof(index))
            };
        set
        {
            switch (_value)
            {
                case T _ when index == 0 && _value is not List<T>:
                    _value = value;
                    break;
                case List<T> list:
                    list[index] = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(index));
            };
        }
    }

    /// <summary>
    /// With one item stored, for example 5, adding 7 replaces _value with the list [5, 7].
    /// </summary>
    public void Add(T item)
    {
        switch (_value)
        {
            case null:
                _value = item;
                break;
            case T previous when previous is not List<T>:
                _value = new List<T> { previous, item };
                break;
            case List<T> list:
                list.Add(item);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Dropping the reference discards any list and returns to the empty shape.
    /// </summary>
    public void Clear() => _value = null;

    public bool Contains(T item) => IndexOf(item) >= 0;

    /// <summary>
    /// Writes nothing when empty; a single item goes to array[arrayIndex].
    /// </summary>
    public void CopyTo(T[] array, int arrayIndex)
    {
        switch (_value)
        {
            case T value when value is not List<T>:
                array[arrayIndex] = value;
                break;
            case List<T> list:
                list.CopyTo(array, arrayIndex);
                break;
            default:
                break;
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        switch (_value)
        {
            case T value when value is not List<T>:
                yield return value;
                break;
            case List<T> list:
                foreach (var item in list)
                {
                    yield return item;
                }
                break;
            default:
                break;
        }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// A single item is compared with EqualityComparer&lt;T&gt;.Default, giving 0 on a match and -1
    /// otherwise.
    /// </summary>
    public int IndexOf(T item)
    {
        switch (_value)
        {
            case null:
                return -1;
            case T value when value is not List<T>:
                return EqualityComparer<T>.Default.Equals(value, item) ? 0 : -1;
            case List<T> list:
                return list.IndexOf(item);
            default:
                return -1;
        }
    }

    public void Insert(int index, T item)
    {
        // Index may equal Count, which appends.
        if (index < 0 || index > Count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        switch (_value)
        {
            case null:
                ArgumentOutOfRangeException.ThrowIfNotEqual(index, 0);
                _value = item;
                return;
            case T value when value is not List<T>:
                // Inserting 9 at index 0 before a stored 4 yields [9, 4]; index 1 yields [4, 9],
                // since the range check above limits index to 0 or 1 here.
                List<T> fresh = new(capacity: 2);
                if (index == 0)
                {
                    fresh.Add(item);
                    fresh.Add(value);
                }
                else
                {
                    fresh.Add(value);
                    fresh.Add(item);
                }
                _value = fresh;
                break;
            case List<T> list:
                list.Insert(index, item);
                break;
            default:
                break;
        }
    }

    public bool Remove(T item)
    {
        switch (_value)
        {
            case null:
                return false;
            case T value when value is not List<T>:
                if (EqualityComparer<T>.Default.Equals(value, item))
                {
                    _value = null;
                    return true;
                }
                return false;
            case List<T> list:
                // Removing from a two-item list leaves one item, which is then unwrapped, so a
                // stored list keeps at least two items.
                bool removed = list.Remove(item);
                if (removed)
                {
                    CollapseListIfPossible(list);
                }
                return removed;
            default:
                return false;
        }
    }

    public void RemoveAt(int index)
    {
        switch (_value)
        {
            // A single item can only be removed at index 0; an empty collection throws for any
            // index.
            case T _ when _value is not List<T>:
                ArgumentOutOfRangeException.ThrowIfNotEqual(index, 0);
                _value = null;
                break;
            case List<T> list:
                list.RemoveAt(index);
                CollapseListIfPossible(list);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(index));
        }
    }

    public void Sort()
    {
        // Zero or one item is already in order, so only a stored list is sorted, in place.
        switch (_value)
        {
            case null:
            case T _ when _value is not List<T>:
                break;
            case List<T> list:
                list.Sort();
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    public void Sort(IComparer<T>? comparer)
    {
        switch (_value)
        {
            case null:
            case T _ when _value is not List<T>:
                break;
            case List<T> list:
                list.Sort(comparer);
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    public void Sort(Comparison<T> comparison)
    {
        // The null check runs before the shape test, so a null comparison throws even when there
        // is nothing to sort.
        ArgumentNullException.ThrowIfNull(comparison);

        switch (_value)
        {
            case null:
            case T _ when _value is not List<T>:
                break;
            case List<T> list:
                list.Sort(comparison);
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Counts of two or more leave the list in place.
    /// </summary>
    private void CollapseListIfPossible(List<T> list)
    {
        switch (list.Count)
        {
            case 0:
                _value = null;
                break;
            case 1:
                _value = list[0];
                break;
        }
    }
}
