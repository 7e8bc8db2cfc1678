/*
 * Declares a readable and writable string indexer addressed by integer position.
 */
namespace CalnoVia.Utility
{
    public interface IParts
    {
        string this[int index]
        {
            get;
            set;
        }
    }
}
