/*
 * Stores items by integer ID in three nested levels of IndexById, so widely spread IDs allocate
 * only the blocks they use. GetLocation splits an ID into group, block and record. AddItem creates
 * group and block containers on first use and tracks counts and HighestID. Lookups stop early when
 * a level lies beyond the allocated capacity. Enumeration walks groups, then blocks, then records.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public sealed class SparseIndexById<T> : IIndexById<T>, IEnumerable<T>
        where T : class
{
    private readonly IndexById<IndexById<IndexById<T>>> _groups;
    public SparseIndexById()
    {
        _groups = new IndexById<IndexById<IndexById<T>>>(1 /* don't waste space until there is an item to store */);
    }

    public T this[int ID] {
        get {
            return GetItem(ID);
        }
    }

    public int BlockCount { get; private set; } = 0;

    public int Count { get; private set; } = 0;

    public int GroupCount { get; private set; } = 0;

    public int HighestID { get; private set; } = 0;

    public int Length => HighestID + 1;

    public void AddItem(T item, int ID)
    {
        var (group, block, record) = GetLocation(ID);

        // GroupCount and BlockCount rise only when a new container is created, so they count
        // allocated containers.
        if(!_groups.TryGetItem(group, out IndexById<IndexById<T>>? blocks)) {
            _groups.AddItem(new IndexById<IndexById<T>>(), group);
            blocks = _groups[group];
            GroupCount++;
        }

        if(!blocks.TryGetItem(block, out IndexById<T>? records)) {
            blocks.AddItem(new IndexById<T>(), block);
            records = blocks[block];
            BlockCount++;
        }

        records.AddItem(item, record);
        Count++;
        if(ID > HighestID) {
            HighestID = ID;
        }
    }


    public T GetItem(int ID)
    {
        var (group, block, record) = GetLocation(ID);
        // Only a group or block past its container's capacity raises RecordNotFoundException here;
        // an ID inside capacity that was never added is left to the indexers below.
        if(group >= _groups.Capacity) {
            throw new RecordNotFoundException();
        }

        var blocks = _groups[group]!;
        if(block >= blocks.Capacity) {
            throw new RecordNotFoundException();
        }

        return blocks[block][record]!;
    }
    public T? GetItemOrNull(int ID)
    {
        // IDs above HighestID return default at once, without walking the levels.
        return ID <= HighestID && TryGetItem(ID, out var item)
            ? item
            : default;
    }

    public bool TryGetItem(int ID, [MaybeNullWhen(false)] out T item)
    {
        var (group, block, record) = GetLocation(ID);
        if(group >= _groups.Capacity) {
            item = default;
            return false;
        }

        var blocks = _groups[group]!;
        if(block >= blocks.Capacity) {
            item = default;
            return false;
        }

        if(blocks[block].TryGetItem(record, out T? _item)) {
            item = _item;
            return true;
        }

        item = default;
        return false;
    }

    public (int Group, int Block, int Record) GetLocation(int index)
    {
        // Each block holds 8192 records and each group 8192 blocks. Example: ID 100000 gives group
        // 0, block 12 (100000 >> 13) and record 1696 (100000 - 12 * 8192).
        var group = index >> 26; /* divide by 2^26 */
        var block = (index >> 13) & 8191; /* divide by 2^13, then mod(8192) */
        var record = index & 8191;
        return (group, block, record);
    }


    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    public IEnumerator<T> GetEnumerator()
    {
        if(Count == 0) {
            yield break;
        }

        foreach(var blocks in _groups) {
            foreach(var items in blocks) {
                foreach(var item in items) {
                    yield return item;
                }
            }
        }
    }
}
