/*
 * Declares a leveled logging contract with five severities, Fatal through Debug, each offering a
 * plain message write, a format-with-arguments write, an enabled flag and a running count.
 */
namespace CalnoVia.Utility
{
    public interface ILogger
    {
        bool IsFatalEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsDebugEnabled { get; }
        void WriteLine(string message);
        void Fatal(string message);
        void Fatal(string format, params object[] args);
        int FatalCount { get; }
        void Error(string message);
        void Error(string format, params object[] args);
        int ErrorCount { get; }
        void Warn(string message);
        void Warn(string format, params object[] args);
        int WarnCount { get; }
        void Info(string message);
        void Info(string format, params object[] args);
        int InfoCount { get; }
        void Debug(string message);
        void Debug(string format, params object[] args);
        int DebugCount { get; }
        /// <summary>
        /// ResetCounts pairs with the five count properties, so callers can read the counts after a
        /// stage to see what it logged.
        /// </summary>
        void ResetCounts();
    }
}
