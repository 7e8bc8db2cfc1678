namespace CalnoVia.Utility
{
    /// <summary>
    /// Makes the loggers LogManager hands out; install one in LogManager.LoggerFactory.
    /// </summary>
    public interface ILoggerFactory
    {
        ILogger GetLogger(string name);
    }
}
