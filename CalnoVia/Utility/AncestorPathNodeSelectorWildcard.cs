/*
 * Scores a "*" segment that matches any non-null node, adding only 1 so that literal segments
 * outweigh it.
 */
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public sealed class AncestorPathNodeSelectorWildcard : IAncestorPathNodeSelector
{
    private const int kPathNodeWildcardMatch = 1;
    public AncestorPathNodeSelectorWildcard(IAncestorPathNodeSelector parent)
    {
        ParentSelector = parent;
    }

    public IAncestorPathNodeSelector ParentSelector { get; }
    public string NodeName => "*";

    public int Evaluate(IAncestorPathNode node)
    {
        if (node == null)
        {
            return 0;
        }
        if (ParentSelector != null)
        {
            int parentResult = ParentSelector.Evaluate(node.ParentNode);
            if (parentResult > 0)
            {
                return parentResult + kPathNodeWildcardMatch;
            }

            // When the parent selector fails on the immediate parent, the same wildcard retries
            // one level higher. So "a.*" matches a node with a at any ancestor depth and still
            // scores 3.
            return Evaluate(node.ParentNode);
        }

        return kPathNodeWildcardMatch;
    }
}
