/*
 * Lineage node for ancestor trees that adds an Ahnentafel number, a child node, a partner and
 * ordering.
 */
namespace CalnoVia.Genealogy;

public interface IAncestorNode : ILineageNode, System.IComparable<IAncestorNode>
{
    long Ahnentafel { get; }

    IAncestorNode Child { get; }

    Person Partner { get; }
}
