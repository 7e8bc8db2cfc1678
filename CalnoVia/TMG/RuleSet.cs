/*
 * Selects no rule set, one of two named rule sets, or a custom one.
 */
namespace CalnoVia.TMG
{
	public enum RuleSet
	{
		None,
		Mills,
		Lackey,
		Custom,
	}
}
