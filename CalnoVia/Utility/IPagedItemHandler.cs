/*
 * Declares the callbacks a pager drives while rendering a collection in pages: start and end of
 * the whole collection, start and end of each page with its first and last item, and each item.
 */
using System.Collections.Generic;

namespace CalnoVia.Utility
{
    public interface IPagedItemHandler<T>
    {
        int ItemsPerPage { get; }
        int Reserve { get; }
        void CollectionStart(IPager<T> pager, IEnumerable<T> collection);
        void CollectionEnd(IPager<T> pager, IEnumerable<T> collection);
        void PageStart(IPager<T> pager, IEnumerable<T> collection, int pageNumber, int firstItem, int lastItem);
        void PageEnd(IPager<T> pager, IEnumerable<T> collection, int pageNumber, int firstItem, int lastItem);
        void RenderItem(IPager<T> pager, IEnumerable<T> collection, T item);
    }
}
