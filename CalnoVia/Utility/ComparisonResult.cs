/*
 * Names the -1, 0 and 1 results of comparing x with y.
 */
namespace CalnoVia.Utility;

public static class ComparisonResult
{
    public static readonly int XisLessThanY = -1;
    public static readonly int XisEqualToY = 0;
    public static readonly int XisGreaterThanY = 1;
}
