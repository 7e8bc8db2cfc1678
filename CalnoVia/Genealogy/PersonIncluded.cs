/*
 * Two-state marker for whether a person is included or excluded.
 */
namespace CalnoVia.Genealogy
{
	public enum PersonIncluded
	{
		Included = 0,
		Excluded = 1
	}
}
