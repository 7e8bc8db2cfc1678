/*
 * Exposes an object's memo content as named parts.
 */
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public interface IGenMemoParts
{
    INamedParts MemoParts { get; }
}
