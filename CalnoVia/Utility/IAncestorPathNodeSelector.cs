/*
 * A named selector with its own parent chain, whose Evaluate scores an IAncestorPathNode as an
 * int.
 */
namespace CalnoVia.Utility;

public interface IAncestorPathNodeSelector
{
    IAncestorPathNodeSelector? ParentSelector { get; }

    string NodeName { get; }

    int Evaluate(IAncestorPathNode node);
}
