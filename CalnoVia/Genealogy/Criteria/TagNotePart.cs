/*
 * Text supplier that tests one named memo part of a tag; the part name fixed in the constructor
 * picks which memo entry the predicate sees.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;

internal sealed class TagNotePart
{
    private readonly string _partName;

    public TagNotePart(string partName)
    {
        _partName = partName;
        TextSupplier = new TermTagTextSupplier(Filter);
    }

    public TermTagTextSupplier TextSupplier { get; }

    private bool Filter(Person person, Tag tag, TextPredicate textPredicate)
    {
        return textPredicate.Filter(tag.Memo[_partName]);
    }
}
