/*
 * Exposes one string key, GroupKey, for pagers that group items.
 */
namespace CalnoVia.Utility
{
    public interface IPagerByGroupsKey
    {
        string GroupKey { get; }

    }
}
