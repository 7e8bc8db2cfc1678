namespace CalnoVia.Utility
{
    /// <summary>
    /// Creates the loggers LogManager hands out.
    /// </summary>
    public interface ILoggerFactory
    {
        ILogger GetLogger(string name);
    }
}
