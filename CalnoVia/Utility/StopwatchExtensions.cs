/*
 * Runs an action a given number of times on one stopwatch and returns the total milliseconds; zero
 * iterations time nothing.
 */
namespace CalnoVia.Utility;

using System.Diagnostics;

public static class StopwatchExtensions
{
    public static long Time(this Stopwatch sw, System.Action action, int iterations)
    {
        sw.Reset();
        sw.Start();
        for (int i = 0; i < iterations; i++)
        {
            action();
        }
        sw.Stop();

        return sw.ElapsedMilliseconds;
    }   // Time

}
