/*
 * Builds an ancestor list generation by generation from a subject. Every route to an ancestor is
 * kept in the list, while a by-ID dictionary keeps the node found at the lowest generation.
 * Enumeration follows the list, so nodes come in generation order.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy;

[System.Diagnostics.DebuggerDisplay("Nodes={nodes.Count}")]
public class AncestorNodes
    : System.Collections.Generic.IEnumerable<IAncestorNode>
{
    private const int kDefaultMaxGenerations = 999;
    private readonly Dictionary<int, IAncestorNode> _nodeDictionary;
    private readonly List<IAncestorNode> _nodeList;
    public AncestorNodes()
    {
        this.Subject = null!;
        this._nodeDictionary = [];
        this._nodeList = [];
        this.MaxGeneration = kDefaultMaxGenerations;
    }

    public Person Subject { get; private set; }

    public int Count
    {
        get { return _nodeList.Count; }
    }

    public int MaxGeneration { get; set; }

    public void AddAncestors(Person subject)
    {
        // A null subject throws rather than producing an empty tree.
        this.Subject = subject ?? throw new NullReferenceException("Subject is null");
        int generation = 0;
        _ = AddAncestor(this.Subject, null!, null!, generation);
        int start = this._nodeList.Count;
        int stop = 0;
        // The slice from stop up to start holds the previous generation. After the root, start is
        // 1 and stop is 0; adding two parents then moves these to stop 1 and start 3. The loop
        // ends when a generation adds no one or MaxGeneration is reached.
        while (start > stop && generation < this.MaxGeneration)
        {
            ++generation;
            for (int index = stop; index < start; ++index)
            {
                IAncestorNode node = this._nodeList[index];
                Person? person = node.Person;
                if (person.Father != null)
                {
                    // The other parent is passed as the partner and may be null.
                    _ = AddAncestor(person.Father, node, person.Mother!, generation);
                }
                if (person.Mother != null)
                {
                    _ = AddAncestor(person.Mother, node, person.Father!, generation);
                }
            }
            stop = start;
            start = this._nodeList.Count;
        }
    }

    private AncestorNode AddAncestor(Person person, IAncestorNode child, Person partner, int generation)
    {
        var node = new AncestorNode(person, child, partner, generation);
        this._nodeList.Add(node);
        // An ancestor reached again keeps its first node unless the new one is at a lower
        // generation. Since generations only rise here, the first node is kept.
        if (this._nodeDictionary.TryGetValue(person.ID, out IAncestorNode? oldValue))
        {
            if (oldValue.Generation > generation)
            {
                this._nodeDictionary.Remove(person.ID);
                this._nodeDictionary.Add(person.ID, node);
            }
        }
        else
        {
            this._nodeDictionary.Add(person.ID, node);
        }
        return node;
    }

    /// <summary>
    /// Returns null when the person is not among the ancestors.
    /// </summary>
    public IAncestorNode GetNode(Person person)
    {
        if (this._nodeDictionary.TryGetValue(person.ID, out var node))
        {
            return node;
        }
        return null!;
    }

    /// <summary>
    /// Follows Child links from the person's node back to the subject. The list therefore starts
    /// with the person and ends with the subject, or is null if the person is absent.
    /// </summary>
    public List<IAncestorNode> GetLine(Person person)
    {
        if (!this._nodeDictionary.TryGetValue(person.ID, out IAncestorNode? node))
        {
            return null!;
        }
        var listNodes = new List<IAncestorNode>();
        while (node != null)
        {
            listNodes.Add(node);
            node = node.Child;
        }
        return listNodes;
    }

    public IEnumerator<IAncestorNode> GetEnumerator()
    {
        return this._nodeList.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this._nodeList.GetEnumerator();
    }
}
