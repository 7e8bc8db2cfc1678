/*
 * Kinds of record an exhibit can belong to, with None as the default.
 */
namespace CalnoVia.Genealogy;

public enum ExhibitParent
{
    None,
    Person,
    PersonPrimary,
    Tag,
    Citation,
    Source,
    Place,
    Family,
}
