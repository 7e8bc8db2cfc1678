/*
 * Declares a pager over items of type T that renders the collection and exposes the current item
 * and its page navigation numbers.
 */
namespace CalnoVia.Utility
{
    public interface IPager<T>
    {
        void RenderCollection();
        int ItemsPerPage { get; }
        T Item { get; }
        int ItemCount { get; }
        int PageCount { get; }
        int FirstPage { get; }
        int PreviousPage { get; }
        int CurrentPage { get; }
        int NextPage { get; }
        int LastPage { get; }

    }
}
