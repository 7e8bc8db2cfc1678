/*
 * Wraps a log4net ILog and counts how many messages were written at each level, so callers can
 * check, for example, whether any errors occurred, and can zero all counts with ResetCounts.
 */
using log4net;

using CalnoVia.Utility;

namespace CalnoVia.Logger
{
    public class Log4NetLogger : ILogger
    {
        public Log4NetLogger(ILog log){ this.log = log; }

        #region Public Properties

        public bool IsFatalEnabled { get { return log.IsFatalEnabled; } }
        public bool IsErrorEnabled { get { return log.IsErrorEnabled; } }
        public bool IsWarnEnabled { get { return log.IsWarnEnabled; } }
        public bool IsInfoEnabled { get { return log.IsInfoEnabled; } }
        public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }

        /// <summary>
        /// Setters are protected, so only this class or a subclass can change the counts.
        /// </summary>
        public int FatalCount { get; protected set; }
        public int ErrorCount { get; protected set; }
        public int WarnCount { get; protected set; }
        public int InfoCount { get; protected set; }
        public int DebugCount { get; protected set; }

        #endregion Public Properties

        #region Logging

        /// <summary>
        /// Writes at Info level without checking IsInfoEnabled, yet still raises InfoCount.
        /// </summary>
        public void WriteLine(string message) { log.Info(message); InfoCount++; }

        /// <summary>
        /// Fatal and Error go to log4net and are counted whether or not their level is enabled, so
        /// these counts reflect calls made, not messages written.
        /// </summary>
        public void Fatal(string message)          { log.Fatal(message); FatalCount++; }
        public void Fatal(string format, params object[] args) { log.FatalFormat(format, args); FatalCount++; }
        
        public void Error(string message)          { log.Error(message); ErrorCount++; }
        public void Error(string format, params object[] args) { log.ErrorFormat(format, args); ErrorCount++; }
        
        /// <summary>
        /// Warn, Info and Debug check the level first and count only when it is enabled; a Debug
        /// call made while Debug is off leaves DebugCount unchanged.
        /// </summary>
        public void Warn(string message)           { if (log.IsWarnEnabled) { log.Warn(message); WarnCount++; } }
        public void Warn(string format, params object[] args)  { if (log.IsWarnEnabled) { log.WarnFormat(format, args); WarnCount++;} }
        
        public void Info(string message)           { if (log.IsInfoEnabled) { log.Info(message); InfoCount++; } }
        public void Info(string format, params object[] args)  { if (log.IsInfoEnabled) { log.InfoFormat(format, args); InfoCount++; } }
        
        public void Debug(string message)          { if (log.IsDebugEnabled) { log.Debug(message); DebugCount++;} }
        public void Debug(string format, params object[] args) { if (log.IsDebugEnabled) { log.DebugFormat(format, args); DebugCount++; } }

        #endregion Logging
        #region Misc
        
        public void ResetCounts()
        {
            FatalCount = ErrorCount = WarnCount = InfoCount = DebugCount = 0;
        }
        #endregion

        #region Fields

        private readonly ILog log;

        #endregion
    }
}
