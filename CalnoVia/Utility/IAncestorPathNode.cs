/*
 * A named node linked to its parent, so ParentNode can be followed up the ancestor chain until it
 * is null.
 */
namespace CalnoVia.Utility;

public interface IAncestorPathNode
{
    IAncestorPathNode? ParentNode { get; }

    string NodeName { get; }
}
