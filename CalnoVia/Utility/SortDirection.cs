/*
 * Defines a sort order with None for when no order applies.
 */
namespace CalnoVia.Utility
{
    public enum SortDirection { None, Ascending, Descending }
}
