/*
 * Exposes an INamedParts collection, the kind TextCodes.GetNamedParts fills.
 */
namespace CalnoVia.Utility;

public interface IHasNamedParts
{
    INamedParts Parts { get; }
}
