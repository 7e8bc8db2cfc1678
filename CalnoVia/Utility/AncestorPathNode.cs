/*
 * Stores one named node and a link to its parent, so a path can be followed upward from any node.
 */
namespace CalnoVia.Utility;

public sealed class AncestorPathNode : IAncestorPathNode
{
	public AncestorPathNode(AncestorPathNode parentNode, string nodeName)
	{
		ParentNode = parentNode;
		NodeName = nodeName;
	}

	public IAncestorPathNode? ParentNode { get; set; }

	public string NodeName { get; set; }
}
