using System;
using System.Collections.Generic;
using System.Linq;

namespace CalnoVia.Utility;

public class Pager<T> : IPager<T>
{
    private readonly IPagedItemHandler<T> pageHandler;
    private readonly IEnumerable<T> collection;
    private T? _item;

    public Pager(IEnumerable<T> collection, IPagedItemHandler<T> pageHandler)
    {
        this.collection = collection;
        this.pageHandler = pageHandler;
        ItemsPerPage = pageHandler.ItemsPerPage;
        // The collection is enumerated once here to count and again while rendering, so it must
        // yield the same items each time.
        ItemCount = collection.Count();

        // ItemsPerPage of zero makes this division throw.
        AdjustPageCount();
    }

    public void RenderCollection()
    {
        pageHandler.CollectionStart(this, collection);

        // An empty collection still gets CollectionStart and CollectionEnd but no page events.
        if (ItemCount > 0)
        {
            RenderPages();
        }

        pageHandler.CollectionEnd(this, collection);
    }

    private void RenderPages()
    {
        var currentPage = 0;
        var firstItemOnPage = 0;
        var itemNumber = 0;
        var lastItemOnPage = 0;

        foreach (var row in collection)
        {
            Item = row;

            if (IsFirstOnPage(itemNumber))
            {
                firstItemOnPage = itemNumber;
                // The last index is capped at ItemCount - 1. Example: 7 items at 3 per page give
                // pages 0-2, 3-5 and 6-6.
                lastItemOnPage = ((itemNumber + ItemsPerPage) > ItemCount ? ItemCount : (itemNumber + ItemsPerPage)) - 1;
                // Page properties are updated before PageStart so the handler sees the current
                // page.
                AdjustCurrentPage(currentPage);

                // Page numbers passed to the handler are 1-based while row indexes are 0-based.
                pageHandler.PageStart(this, collection, currentPage + 1, firstItemOnPage, lastItemOnPage);

            }

            pageHandler.RenderItem(this, collection, row);

            // PageEnd fires after the last item on each page, including a short final page.
            if (itemNumber == lastItemOnPage)
            {
                pageHandler.PageEnd(this, collection, currentPage + 1, firstItemOnPage, lastItemOnPage);

                currentPage++;
            }
            itemNumber++;
        }
    }

    private void AdjustPageCount()
    {
        FirstPage = 1;
        PageCount = ((ItemCount / ItemsPerPage) + (((ItemCount % ItemsPerPage) != 0) ? 1 : 0));
        LastPage = PageCount;
    }

    private void AdjustCurrentPage(int currentPage)
    {
        if (currentPage > 0)
        {
            // PreviousPage stays 0 on the first page and then holds the 1-based number of the page
            // before.
            PreviousPage = currentPage;
        }

        CurrentPage = (currentPage + 1);

        if (CurrentPage < PageCount)
        {
            NextPage = (CurrentPage + 1);
        }
        else
        {
            // NextPage is 0 on the last page.
            NextPage = 0;
        }
    }

    private bool IsFirstOnPage(int itemNumber)
    {
        return ((itemNumber % ItemsPerPage) == 0);
    }

    public int ItemsPerPage { get; private set; }

    /// <summary>
    /// Gets the one item/row of the datasource. This is the object that corresponds to the current iteration within this IEnumerable&lt;T&gt; datasource. This
    /// </summary>
    /// <returns>The object instance that is the CURRENT item/row of the datasource.</returns>
    public T Item
    {
        get
        {
            // Reading Item before rendering, or when the current row is null, throws.
            if (_item is null)
            {
                throw new InvalidOperationException("Item is null");
            }
            return _item;
        }
        private set => _item = value;
    }

    /// <summary>
    /// Gets the numbwer of items in this datasource.
    /// <para>Note: The CURRENT item/row correspond to "Item[x]" in the IEnumerable&lt;T&gt; datasource, where index is the (CurrentItemNumber - 1).</para>
    /// </summary>
    public int ItemCount { get; private set; }

    /// <summary>
    /// Gets the number of pages ((ItemCount / ItemsPerPage) + (remainder? 1 : 0)) that are necessary to convey all items/rows of the datasource.
    /// </summary>
    public int PageCount { get; private set; }

    /// <summary>
    /// Gets the FirstPage number of pages (this always equal one).
    /// </summary>
    public int FirstPage { get; private set; }

    /// <summary>
    /// Gets the PreviousPage pages.
    /// </summary>
    public int PreviousPage { get; private set; }

    /// <summary>
    /// Gets the CurrentPage of pages.
    /// </summary>
    public int CurrentPage { get; private set; }

    /// <summary>
    /// Gets the NextPage pages.
    /// </summary>
    public int NextPage { get; private set; }

    /// <summary>
    /// Gets the LastPage number of pages that is equivalent to IPager.PageCount.
    /// </summary>
    public int LastPage { get; private set; }
}
