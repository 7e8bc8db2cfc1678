/*
 * Names five distance units, from feet to nautical miles.
 */
using System.Runtime.CompilerServices;

namespace CalnoVia.Utility;

public enum DistanceConversionUnit
{
    Feet,
    Kilometer,
    Meter,
    Mile,
    NauticalMile
}
