/*
 * Precision of a date, from None (0) up to TimeFraction (5), each step finer.
 */
namespace CalnoVia.Genealogy;

public enum DateDepth
{
    None = 0,
    Year = 1,
    Month = 2,
    Day = 3,
    Time = 4,
    TimeFraction = 5
}
