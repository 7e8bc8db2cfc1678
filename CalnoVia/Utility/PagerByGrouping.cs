using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public class PagerByGrouping<T>
{
    private int[] pageNumbers;

    /// <summary>
    /// Pages is enumerated twice, once to count and once to copy keys, so it must yield the same
    /// groups each time. The keys must be in ascending order for the binary search to find them.
    /// </summary>
    public PagerByGrouping(IEnumerable<IGrouping<int, T>> pages)
    {
        this.Pages = pages;
        Count = pages.Count();
        if(Count <= 0) {
            throw new ArgumentOutOfRangeException(nameof(pages), "cannot be empty");
        }

        SetPageNumbers();
        FirstPage = pageNumbers[0];
        LastPage = pageNumbers[Count - 1];
    }
    [MemberNotNull(nameof(pageNumbers))]
    private void SetPageNumbers()
    {
        // linear search of sequence can be costly. Convert it to an array and use the very fast BinarySearch
        pageNumbers = new int[Count];
        var counter = 0;
        foreach(var group in Pages) {
            pageNumbers[counter++] = group.Key;
        }
    }
    /// <summary>
    ///     Returns the next page number from the supplied page number
    /// </summary>
    public int NextPage(int pageNumber)
    {
        var currentPageIndex = GetPageIndex(pageNumber);
        if(currentPageIndex < Count - 1) {
            return pageNumbers[currentPageIndex + 1];
        }
        // 0 means there is no next page, so a page keyed 0 cannot be told apart from this result.
        return 0;
    }

    /// <summary>
    ///     Returns the previous page number before the supplied page number
    /// </summary>
    public int PreviousPage(int pageNumber)
    {
        var currentPageIndex = GetPageIndex(pageNumber);
        if(currentPageIndex > 0) {
            return pageNumbers[currentPageIndex - 1];
        }
        return 0;
    }

    public IEnumerable<IGrouping<int, T>> Pages { get; private set; }

    public int Count { get; private set; }

    public int FirstPage { get; private set; }

    public int LastPage { get; private set; }

    private int GetPageIndex(int pageNumber)
    {
        // BinarySearch assumes ascending keys. Unsorted keys can report a page as missing or
        // return the wrong neighbour.
        var currentPageIndex = Array.BinarySearch(pageNumbers, pageNumber);

        if(currentPageIndex < 0) {
            throw new ArgumentException($"{nameof(pageNumber)} {pageNumber} not found in {nameof(pageNumbers)} array");
        }
        return currentPageIndex;
    }
}
