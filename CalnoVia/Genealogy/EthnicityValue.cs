/*
 * One ethnicity name with its share as a percentage from 0 to 100.
 */
namespace CalnoVia.Genealogy
{
	public readonly struct EthnicityValue(string name, float percentage)
	{
		public string Name { get; } = name;
		public float Percentage { get; } = percentage;
	}
}
