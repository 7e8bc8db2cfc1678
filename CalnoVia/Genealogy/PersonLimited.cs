/*
 * Two-state marker for whether a person is limited or unlimited.
 */
namespace CalnoVia.Genealogy
{
	public enum PersonLimited
	{
		Unlimited = 0,
		Limited = 1
	}
}
