/*
 * Pages a collection so that items sharing a GroupKey, compared without regard to case, stay on
 * one page where possible. The constructor groups the items and records each page's first item
 * index in pageStarts. RenderCollection then walks the collection and calls the handler's start,
 * item and end hooks, updating Item and the page navigation properties as it goes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

namespace CalnoVia.Utility;

public class PagerByGroups<T> : IPager<T>
    where T : IPagerByGroupsKey
{
    /// <summary>
    /// Keys that differ only in case under the given culture are equal. GetHashCode uppercases with
    /// the same culture, so such keys, like "abc" and "ABC", get the same hash.
    /// </summary>
    private class GroupKeyCompare(CultureInfo culture) : IEqualityComparer<string>
    {
        private readonly CultureInfo _culture = culture;

        public bool Equals(string? x, string? y)
        {
            return string.Compare(x, y, ignoreCase: true, _culture) == 0;
        }

        public int GetHashCode(string obj)
        {
            return obj.ToUpper(_culture).GetHashCode();
        }
    }

    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

    private readonly IEnumerable<T> collection;
    private readonly IPagedItemHandler<T> pageHandler;
    private readonly CultureInfo culture;

    private IEnumerable<IGrouping<string, T>> groups;
    private List<int> pageStarts;

    /// <summary>
    /// RenderPages sets this just before each item goes to the handler, so the handler can read the
    /// current item from the pager.
    /// </summary>
    private T? _item;
    public T Item
    {
        get
        {
            if(_item is null) {
                throw new InvalidOperationException("Item is null");
            }
            return _item;
        }
        private set
        {
            _item = value;
        }
    }

    public int ItemsPerPage { get; private set; }
    public int Reserve { get; private set; }
    public int ItemCount { get; private set; }
    public int PageCount { get; private set; }

    public int FirstPage { get; private set; }
    public int PreviousPage { get; private set; }
    public int CurrentPage { get; private set; } // a.k.a. pageIndex+1
    public int NextPage { get; private set; }
    public int LastPage { get; private set; }

    public bool WriteGroupsFile { get; set; }

    public PagerByGroups(IEnumerable<T> collection, IPagedItemHandler<T> pageHandler, CultureInfo culture)
    {
        this.collection = collection;
        this.pageHandler = pageHandler;
        this.culture = culture ?? CultureInfo.CurrentCulture; /* use caller's current culture if not supplied */

        ItemsPerPage = pageHandler.ItemsPerPage;
        // Zero or a negative value becomes 1, so a group never starts on a page with no free slot.
        Reserve = pageHandler.Reserve > 0 ? pageHandler.Reserve : 1; /* use 0 to 1 */
        ItemCount = collection.Count();

        AllocateItemsToPages();
    }
    [MemberNotNull(nameof(groups))]
    [MemberNotNull(nameof(pageStarts))]
    private void AllocateItemsToPages()
    {
        // GroupBy is deferred, so every Count() or foreach over groups runs the grouping again.
        // Groups come out in the order each key first appears, and items inside a group keep their
        // source order.
        groups = collection.GroupBy(item => item.GroupKey, new GroupKeyCompare(culture));

        if(WriteGroupsFile) {
            WriteGroupsToFile(pageHandler.GetType().Name, groups);
        }

        int pageEstimate = GetPageEstimate(groups.Count());
        
        pageStarts = new List<int>(pageEstimate);

        int currentItemIndex = 0;
        int freeSpaceOnPageForNextGroup = 0; // reserving space for at least Reserve[, up to ItemsPerPage] items
        foreach(var group in groups) {
        
            // Starting with free space 0, below Reserve, makes the first group open page one at
            // index 0. Example with 10 per page and reserve 3, and groups of 6, 5 and 4 items: the
            // second group starts on page 1 because 4 >= 3 slots are free, then spills its fifth
            // item to a new page at index 10. The third group fits after it, giving pageStarts 0,
            // 10 and the closing 15.
            if(freeSpaceOnPageForNextGroup < Reserve) {
                // page starts at currentItemIndex when the group size is more than <this page's length> - Reserve
                pageStarts.Add(currentItemIndex); 
                
                freeSpaceOnPageForNextGroup = ItemsPerPage;
            }

            foreach(var _ in group) {
                // The page filled up partway through a group, so the group continues on a fresh
                // page rather than moving there whole.
                if(freeSpaceOnPageForNextGroup == 0) {
                    // this group crosses a page boudary -- safe to start a new page with this item
                    pageStarts.Add(currentItemIndex);
                    
                    freeSpaceOnPageForNextGroup = ItemsPerPage;
                }
                currentItemIndex++;
                freeSpaceOnPageForNextGroup--;
            }
        }

        AdjustPageCount();

        log.Info("{0}: Items per Page={1}, Reserve={2}, Groups={3}", pageHandler.GetType().Name, ItemsPerPage.ToString(), Reserve.ToString(), groups.Count().ToString());
        log.Info("{0}: Page Estimate={1}, Actual Pages={2}", pageHandler.GetType().Name, pageEstimate.ToString(), PageCount.ToString());

        // This closing entry equals ItemCount, so RenderPages can read pageStarts[page + 1] - 1 as
        // the last index of every page. It is added after AdjustPageCount so it is not counted as
        // a page.
        pageStarts.Add(currentItemIndex); // add the last page
    }
    private static void WriteGroupsToFile(string name, IEnumerable<IGrouping<string, T>> groups)
    {
        using var writer = new StreamWriter($@"c:\temp\{name}.txt");
        int itemCount = 0, groupCount = 0;
        foreach(var group in groups) {
            foreach(var item in group) {
                writer.Write($"{name} {groupCount}/{itemCount}: ");
                writer.WriteLine(item.ToString());
                itemCount++;
            }
            groupCount++;
        }   

    }
    /// <summary>
    /// The estimate only sizes pageStarts and is written to the log. Example: 15 items, 10 per page
    /// and reserve 3 give ceil(15 / 7) = 3. When ItemsPerPage does not exceed Reserve, the group
    /// count is used instead.
    /// </summary>
    private int GetPageEstimate(int groupCount)
    {
        return ItemsPerPage > Reserve
            ? (int)Math.Ceiling((double)ItemCount / (ItemsPerPage - Reserve))
            : groupCount;
    }

    public void RenderCollection()
    {
        pageHandler.CollectionStart(this, collection);
        if(ItemCount > 0) {
            RenderPages();
        }
        pageHandler.CollectionEnd(this, collection);
    }
    private void RenderPages()
    {
        // if we use group padding to bring some or all of group into the current page,
        // then the rest of the group might be forced on to the next page
        // if this is to the next+1 page, then the actual report count will be more than the estimate.
        int pageCounter = 0;
        int firstItemIndex = 0, lastItemIndex = 0;
        int currentItemIndex = 0;
        // pageStarts was counted in grouped order, while this loop follows the collection's own
        // order. The two agree when items with equal keys are already next to each other in the
        // collection.
        foreach(T item in collection) {
            Item = item;
            if(currentItemIndex == pageStarts[pageCounter]) {
                firstItemIndex = currentItemIndex;
                lastItemIndex = pageStarts[pageCounter + 1] - 1;

                AdjustCurrentPage(pageCounter);
                pageHandler.PageStart(this, collection, pageCounter + 1, firstItemIndex, lastItemIndex);
            }

            pageHandler.RenderItem(this, collection, item);

            if(currentItemIndex == lastItemIndex) {
                pageHandler.PageEnd(this, collection, pageCounter + 1, firstItemIndex, lastItemIndex);
                pageCounter++;
            }
            currentItemIndex++;
        }
    }

    private void AdjustPageCount()
    {
        FirstPage = 1;
        PageCount = pageStarts.Count;
        LastPage = PageCount;
    }
    /// <summary>
    /// currentPage is zero-based. With 3 pages and currentPage 2, the result is PreviousPage 2,
    /// CurrentPage 3 and NextPage 0. On the first page PreviousPage keeps its initial 0.
    /// </summary>
    private void AdjustCurrentPage(int currentPage)
    {
        if(currentPage > 0) {
            PreviousPage = currentPage;
        }
        CurrentPage = currentPage + 1;

        if(CurrentPage < PageCount) {
            NextPage = CurrentPage + 1;
        } else {
            NextPage = 0;
        }
    }
}
