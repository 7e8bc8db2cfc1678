/*
 * Contract for testing an item count against a condition.
 */
namespace CalnoVia.Genealogy.Criteria;


internal interface ICountCompare
{
	bool TrueIfAny { get; }
	bool Compare(int count);
}
