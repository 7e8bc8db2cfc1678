/*
 * Wraps a Stopwatch together with an optional message template that Stop fills in with the elapsed
 * time.
 */
namespace CalnoVia.Utility;

using Util = CalnoVia.Utility;
using System.Diagnostics;
using System.Globalization;

public sealed class Timer
{
    public string Message { get; private set; } = string.Empty;

    public Timer()
    {
    }

    public long ElapsedMilliseconds { get { return sw.ElapsedMilliseconds; } }

    public void Start()
    {
        Message = string.Empty;
        sw.Restart();
    }

    public void Start(string format, params object[] args)
    {
        Message = string.Format(format, args);
        sw.Restart();
    }

    public long Stop(bool WriteToConsole = false)
    {
        sw.Stop();
        if (!string.IsNullOrEmpty(Message))
        {
            // Argument 0 is the elapsed time. Start("Read {0} rows in {{0}} ms", 10) stores "Read
            // 10 rows in {0} ms", and a stop at 1234 ms gives "Read 10 rows in 1,234 ms"; 5 ms
            // would print as 005.
            Message = string.Format(Message, sw.ElapsedMilliseconds.ToString(kNumFormat, CultureInfo.InvariantCulture));
        }
        if(WriteToConsole)
        {
            System.Console.WriteLine(Message);
        }
        return sw.ElapsedMilliseconds;
    }

    #region Private Data
    private const string kNumFormat = "#,000";
    private readonly Stopwatch sw = new Stopwatch();
    #endregion Private Data
}
