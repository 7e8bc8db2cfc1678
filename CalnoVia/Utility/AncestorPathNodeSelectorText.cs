/*
 * Scores a literal segment of an ancestor path pattern: the node's name must equal NodeName
 * ignoring case, and any parent selector must match starting from the node's immediate parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public class AncestorPathNodeSelectorText : IAncestorPathNodeSelector
{
    private const int kPathNodeExactMatch = 2;
    public AncestorPathNodeSelectorText(IAncestorPathNodeSelector parent, string name)
    {
        ParentSelector = parent;
        NodeName = name;
    }

    public IAncestorPathNodeSelector ParentSelector { get; }
    public string NodeName { get; }

    /// <summary>
    /// Each matched segment adds 2. For "a.b" on a node b under a, the selector for a scores 2 and
    /// this one returns 4. Zero means no match.
    /// </summary>
    public int Evaluate(IAncestorPathNode node)
    {
        if (node == null)
        {
            return 0;
        }
        if (NodeName.Equals(node.NodeName, StringComparison.OrdinalIgnoreCase))
        {
            if (ParentSelector != null)
            {
                int parentResult = ParentSelector.Evaluate(node.ParentNode);
                if (parentResult > 0)
                {
                    return parentResult + kPathNodeExactMatch;
                }
                return 0;
            }

            return kPathNodeExactMatch;
        }
        return 0;
    }
}
