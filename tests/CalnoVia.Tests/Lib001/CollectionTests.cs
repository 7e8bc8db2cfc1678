/*
 * Exercises the library's small collections and pagers with xUnit facts. Covered are an id-keyed
 * index, case-insensitive named parts, a one-or-many list, a bit array, a most-recently-used list,
 * named counters, an ancestor path selector and two pagers. The pager facts pass a Recorder
 * handler that logs the collection start and end and each page start as strings. Page boundaries
 * are then checked by comparing that event list. Each fact builds its own objects, so no state is
 * shared between them.
 */
using System.Globalization;
using Xunit;

namespace CalnoVia.Tests.Lib001;

public class CollectionTests
{
    [Fact]
    public void IndexByIdNamedPartsAndOneOrMany()
    {
        // Id 9 is higher than the constructor argument 4 and is still stored and read back.
        // GetItemOrNull gives null for an id never added, while GetItem throws
        // RecordNotFoundException.
        var index = new IndexById<string>(4);
        index.AddItem("x", 9);
        Assert.Equal("x", index[9]);
        Assert.Null(index.GetItemOrNull(3));
        Assert.Throws<RecordNotFoundException>(() => index.GetItem(100));

        var parts = new NamedParts();
        // The name is stored as Given and read as given, so lookups ignore case. An absent name
        // reads as an empty string, not null.
        parts["Given"] = "John";
        Assert.Equal("John", parts["given"]);
        Assert.Equal(string.Empty, parts["Missing"]);

        // After Add and Sort the items read 1, 3. Indexing past the single item of a new list
        // throws ArgumentOutOfRangeException, and three items in an initializer enumerate in the
        // order given.
        var many = new OneOrMany<int> { 3 };
        Assert.Equal(new[] { 3 }, many);
        many.Add(1);
        many.Sort();
        Assert.Equal(new[] { 1, 3 }, many);
        Assert.Throws<ArgumentOutOfRangeException>(() => new OneOrMany<int> { 5 }[1]);
        Assert.Equal(new object[] { "a", "b", "c" }, new OneOrMany<object> { "a", "b", "c" });
    }

    [Fact]
    public void BitArrayRecentlyUsedAndCounters()
    {
        // Bits 1, 65 and 66 lie on both sides of 64. And keeps only 65, the bit set in both
        // arrays, and a.Or(b) then brings in 66 from b.
        var a = new BooleanBitArray(70) { [1] = true, [65] = true };
        var b = new BooleanBitArray(70) { [65] = true, [66] = true };
        var and = new BooleanBitArray(a);
        and.And(b);
        Assert.False(and[1]);
        Assert.True(and[65]);
        a.Or(b);
        Assert.True(a[66]);

        // Trace: adding c, b, a gives a, b, c. Adding b again moves it to the front (b, a, c), and
        // adding d drops c, so at most three items remain.
        var mru = new MostRecentlyUsed<string>(3);
        foreach (var s in new[] { "c", "b", "a" })
            mru.AddFirst(s);
        mru.AddFirst("b");
        mru.AddFirst("d");
        Assert.Equal(new[] { "d", "b", "a" }, mru);

        var counters = new Counters();
        // Inc returns the new count, so the second Inc on x gives 2. Assign overwrites it, and a
        // name never counted reads as 0.
        counters.Inc("x");
        Assert.Equal(2, counters.Inc("x"));
        counters.Assign("x", 7);
        Assert.Equal(7, counters.Val("x"));
        Assert.Equal(0, counters.Val("none"));
    }

    /// <summary>
    /// Gives the pager-by-groups items a group key through IPagerByGroupsKey, taken from the
    /// constructor argument.
    /// </summary>
    private sealed record Item(string GroupKey) : IPagerByGroupsKey;

    /// <summary>
    /// Logs page starts as "p{page}:{first}-{last}", with page numbers from 1 and item indices from
    /// 0. ItemsPerPage and Reserve come from the primary constructor; PageEnd and RenderItem do
    /// nothing.
    /// </summary>
    private sealed class Recorder<T>(int itemsPerPage, int reserve = 0) : IPagedItemHandler<T>
    {
        public readonly List<string> Events = [];
        public int ItemsPerPage => itemsPerPage;
        public int Reserve => reserve;
        public void CollectionStart(IPager<T> pager, IEnumerable<T> collection) => Events.Add("start");
        public void CollectionEnd(IPager<T> pager, IEnumerable<T> collection) => Events.Add("end");
        public void PageStart(IPager<T> pager, IEnumerable<T> collection, int page, int first, int last) => Events.Add($"p{page}:{first}-{last}");
        public void PageEnd(IPager<T> pager, IEnumerable<T> collection, int page, int first, int last) { }
        public void RenderItem(IPager<T> pager, IEnumerable<T> collection, T item) { }
    }

    [Fact]
    public void AncestorPathSelectorMatchesAWildcardLeaf()
    {
        // The pattern INDI.* matches a NAME node under INDI, so Evaluate returns the value
        // registered with it instead of the default "none".
        var selector = new AncestorPathSelector<string>();
        selector.AddSelector("INDI.*", "under INDI");
        var indi = new AncestorPathNode(null!, "INDI");
        Assert.Equal("under INDI", selector.Evaluate(new AncestorPathNode(indi, "NAME"), "none"));
    }

    [Fact]
    public void PagerAndPagerByGroups()
    {
        // Seven items at three per page give pages 0-2, 3-5 and 6-6, so LastPage is 3.
        var recorder = new Recorder<int>(3);
        var pager = new Pager<int>(Enumerable.Range(0, 7), recorder);
        pager.RenderCollection();
        Assert.Equal(new[] { "start", "p1:0-2", "p2:3-5", "p3:6-6", "end" }, recorder.Events);
        Assert.Equal(3, pager.LastPage);

        // A page starts at each group with less than Reserve room left; keys differing only in
        // case are one group.
        var items = new[] { "Adams", "adams", "Brown", "Cole" }.Select(k => new Item(k)).ToList();
        // Trace with 3 per page and Reserve 3: Adams and adams fill indices 0-1. Brown at 2 would
        // have 1 slot left on page 1, so page 2 starts. Cole at 3 has 2 slots left on page 2, so
        // page 3 starts.
        var groupRecorder = new Recorder<Item>(3, 3);
        var byGroups = new PagerByGroups<Item>(items, groupRecorder, CultureInfo.InvariantCulture);
        byGroups.RenderCollection();
        Assert.Equal(new[] { "start", "p1:0-1", "p2:2-2", "p3:3-3", "end" }, groupRecorder.Events);
    }

    [Fact]
    public void OrderedDictionaryMemberTryGetValueMissesAnAbsentKey()
    {
        // TryGetValue returns false for a key that was never set.
        var members = new OrderedDictionaryMember<string, int>();
        members["a"] = 1;
        Assert.False(members.TryGetValue("b", out _));
    }
}
