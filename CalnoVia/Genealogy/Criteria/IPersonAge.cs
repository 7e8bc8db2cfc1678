/*
 * Contract for checking a person's age, optionally against one tag.
 */
namespace CalnoVia.Genealogy.Criteria;


internal interface IPersonAge
{

	bool Evaluate(Person person);
	bool Evaluate(Person person, Tag tag);
}
