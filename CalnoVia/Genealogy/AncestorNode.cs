/*
 * One ancestor in a pedigree, linked to the descendant it was reached from, with its generation
 * and Ahnentafel number.
 */
namespace CalnoVia.Genealogy;

public class AncestorNode
    : IAncestorNode
{
    private readonly long ahnentafel;
    private readonly IAncestorNode child;
    private readonly Person person;
    private readonly int generation;
    private int generationIndex;
    private readonly Person partner;

    public AncestorNode(Person person, IAncestorNode child, Person partner, int generation)
    {
        this.child = child;
        this.person = person;
        this.partner = partner;
        this.generation = generation;
        // The root node is 1. A father gets twice the child's number and a mother twice plus one,
        // so the subject's mother is 3 and her father is 6.
        if (child == null)
        {
            this.ahnentafel = 1;
        }
        else
        {
            this.ahnentafel = child.Ahnentafel * 2;
            if (person.Gender == 'F')
            {
                ++this.ahnentafel;
            }
        }
    }

    public long Ahnentafel
    {
        get { return ahnentafel; }
    }

    public IAncestorNode Child
    {
        get { return child; }
    }

    public Person Partner
    {
        get { return partner; }
    }

    public int Generation
    {
        get { return generation; }
    }

    public int GenerationIndex
    {
        get { return generationIndex; }
        set { generationIndex = value; }
    }

    public Person Person
    {
        get { return person; }
    }

    /// <summary>
    /// Ordering is by generation and then by GenerationIndex. A null other sorts before this node.
    /// </summary>
    public int CompareTo(IAncestorNode? other)
    {
        if (other == null)
        {
            return 1;
        }
        int result = Generation - other.Generation;
        if (result == 0)
        {
            result = GenerationIndex - other.GenerationIndex;
        }

        return result;
    }
}
