/*
 * Each value equals PersonIncluded times two plus PersonLimited, e.g. Excluded (1) × 2 + Limited
 * (1) = 3.
 */
namespace CalnoVia.Genealogy
{
	public enum PersonFilterGroup
	{
		IncludedUnlimited = 0,
		IncludedLimited = 1,
		ExcludedUnlimited = 2,
		ExcludedLimited = 3
	}
}
