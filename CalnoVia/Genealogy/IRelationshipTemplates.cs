/*
 * Looks up the template for a relationship; the result may be null.
 */
namespace CalnoVia.Genealogy;

public interface IRelationshipTemplates
{
    RelationshipTemplate? GetTemplate(Relationship relationship);
}
