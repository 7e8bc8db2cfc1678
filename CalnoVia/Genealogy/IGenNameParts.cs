/*
 * Exposes an object's name as a set of named parts.
 */
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public interface IGenNameParts
{
    INamedParts NameParts { get; }
}
