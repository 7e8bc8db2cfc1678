/*
 * Buffers log messages in memory, each tagged with a level letter, until a real logger is
 * available, then CopyToLog replays them in their original order. Each level has an enable flag,
 * with debug off by default, and a counter of accepted messages. Messages for a disabled level are
 * neither stored nor counted. CopyToLog does nothing on an empty buffer; otherwise it writes an
 * end marker, empties the buffer and resets the counts, so a later call replays only newer
 * messages.
 */
namespace CalnoVia.Utility;

public sealed class Prologue() : ILogger
{
    /// <summary>
    /// A list of pairs keeps the arrival order and allows any number of messages per level.
    /// </summary>
    private readonly List<KeyValuePair<char, string>> _messages = new();
    
    public void CopyToLog(ILogger log)
    {
        if(_messages.Count == 0) {
            return;
        }

        for(var i = 0; i < _messages.Count; i++) {
            var message = _messages[i];
            // 'L' from WriteLine and any unknown letter fall to the default branch and are
            // replayed as Info.
            switch(message.Key) {
            case 'D':
                log.Debug(message.Value);
                break;
            case 'E':
                log.Error(message.Value);
                break;
            case 'F':
                log.Fatal(message.Value);
                break;
            case 'W':
                log.Warn(message.Value);
                break;
            default:
            case 'I':
                log.Info(message.Value);
                break;
            }
        }
        log.Info("End of Prologue");
        _messages.Clear();
        ResetCounts();
    }

    #region ILog Members

    #region IsEnabled
    public bool IsDebugEnabled { get; set; } = false;

    public bool IsErrorEnabled { get; set; } = true;

    public bool IsFatalEnabled { get; set; } = true;

    public bool IsInfoEnabled { get; set; } = true;

    public bool IsWarnEnabled { get; set; } = true;

    #endregion
    #region Method counts
    public int DebugCount { get; private set; }

    public int ErrorCount { get; private set; }

    public int FatalCount { get; private set; }

    public int InfoCount { get; private set; }

    public int WarnCount { get; private set; }
    #endregion
    #region Method Debug
    public void Debug(string message)
    {
        if(IsDebugEnabled) {
            Write('D', message);
            DebugCount++;
        }
    }
    /// <summary>
    /// The format string is applied only when the level is enabled. The formatted text then goes
    /// through the plain overload, which stores and counts it.
    /// </summary>
    public void Debug(string format, params object[] args)
    {
        if(IsDebugEnabled) {
            Debug(string.Format(format, args));
        }
    }
    #endregion
    #region Method Error
    public void Error(string message)
    {
        if(IsErrorEnabled) {
            Write('E', message);
            ErrorCount++;
        }
    }
    public void Error(string format, params object[] args)
    {
        if(IsErrorEnabled) {
            Error(string.Format(format, args));
        }
    }
    #endregion
    #region Method Fatal
    public void Fatal(string message)
    {
        if(IsFatalEnabled) {
            Write('F', message);
            FatalCount++;
        }
    }
    public void Fatal(string format, params object[] args)
    {
        if(IsFatalEnabled) {
            Fatal(string.Format(format, args));
        }
    }
    #endregion
    #region Method Info
    public void Info(string message)
    {
        if(IsInfoEnabled) {
            Write('I', message);
            InfoCount++;
        }
    }
    public void Info(string format, params object[] args)
    {
        if(IsInfoEnabled) {
            Info(string.Format(format, args));
        }
    }
    #endregion
    #region Method ResetCounts
    public void ResetCounts()
    {
        DebugCount = 0;
        ErrorCount = 0;
        FatalCount = 0;
        InfoCount = 0;
        WarnCount = 0;
    }
    #endregion
    #region Method Warn
    public void Warn(string message)
    {
        if(IsWarnEnabled) {
            Write('W', message);
            WarnCount++;
        }
    }
    public void Warn(string format, params object[] args)
    {
        if(IsWarnEnabled) {
            Warn(string.Format(format, args));
        }
    }
    #endregion

    private void Write(char level, string message)
    {
        _messages.Add(new KeyValuePair<char, string>(level, message));
    }
    /// <summary>
    /// This skips the enable flags and counters: the message is always stored and later replayed at
    /// Info level.
    /// </summary>
    public void WriteLine(string message)
    {
        Write('L', message);
    }
    #endregion
}
