/*
 * Converts a distance in miles to another unit by multiplying by a fixed factor; for example, 2
 * miles to Feet gives 2 * 5280 = 10560.
 */
namespace CalnoVia.Utility;

public static class DistanceConversion
{
	public const double MilesToFeetFactor = 5280d;
	public const double MilesToKilometersFactor = 1.609344 /* Exactly 1609.344 meters */;
	public const double MilesToMetersFactor = 1609.344;
	public const double MilesToNauticalMilesFactor = 0.8690;

	public static double MilesTo(double miles, DistanceConversionUnit unit)
	{
		// Mile returns the input unchanged; any unit outside the listed cases throws
		// ArgumentException.
		return unit switch
		{
			DistanceConversionUnit.Feet => miles * MilesToFeetFactor,
			DistanceConversionUnit.Kilometer => miles * MilesToKilometersFactor,
			DistanceConversionUnit.Meter => miles * MilesToMetersFactor,
			DistanceConversionUnit.Mile => miles,
			DistanceConversionUnit.NauticalMile => miles * MilesToNauticalMilesFactor,
			_ => throw new ArgumentException($"Unexpected DistanceConversionUnit {unit}")
		};
	}
}
