using System.Diagnostics;
using System.Runtime.InteropServices;
using Xunit;

// Windows share one X display and keyboard focus, and the library keeps static state (the
// Database, LogManager): the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ora.Tests;

/// <summary>The X display (xvfb-run) that every program's windows open on.</summary>
internal static class XDisplay
{
    /// <summary>Long enough for a program's first window on a cold machine.</summary>
    public static readonly TimeSpan WindowBound = TimeSpan.FromSeconds(90);

    private static IntPtr _connection;

    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    /// <summary>
    /// Xvfb resets when its last client leaves, and a program that connects during the reset
    /// fails with "Could not open display". Between one program and the next the tests leave no
    /// client, so the test process holds a connection of its own for the whole run.
    /// </summary>
    public static void Hold()
    {
        if (_connection == IntPtr.Zero)
        {
            Assert.True(Until(() => (_connection = XOpenDisplay(IntPtr.Zero)) != IntPtr.Zero, TimeSpan.FromSeconds(10)), "No X display");
        }
    }

    /// <summary>Polls until the condition holds or the bound has passed; returns whether it held.</summary>
    public static bool Until(Func<bool> condition, TimeSpan bound)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > bound)
            {
                return false;
            }
            Thread.Sleep(200);
        }
        return true;
    }
}
