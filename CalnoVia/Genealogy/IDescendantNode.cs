/*
 * Descendant-tree node that knows its parent and child index, can add children, and can reach a
 * child or a sibling of a given node; nodes are comparable.
 */
namespace CalnoVia.Genealogy;

public interface IDescendantNode : ILineageNode, System.IComparable<IDescendantNode>
{
    int ChildIndex { get; }

    IDescendantNode? Parent { get; }

    void AddChild(IDescendantNode child);

    IDescendantNode? GetChild(int childIndex);

    IDescendantNode? GetNextSibling(IDescendantNode subject);

    IDescendantNode? GetPriorSibling(IDescendantNode subject);
}
