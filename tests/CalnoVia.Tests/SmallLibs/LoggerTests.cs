/*
 * Checks the log4net wrapper. Loggers from Log4NetFactory write through a RollingAppender to a
 * file and count calls per level. When rolled, the appender keeps a set number of older
 * generations. Each test writes its own XML config into a new temporary folder.
 */
using CalnoVia.Logger;
using Xunit;

namespace CalnoVia.Tests.SmallLibs;

/// <summary>log4net's configuration is process-wide: each test configures it from its own file and resets it.</summary>
public class LoggerTests
{
    private static (Log4NetFactory, string) NewFactory(string level)
    {
        string folder = Path.Combine(Path.GetTempPath(), "logger-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        string config = Path.Combine(folder, "logger.xml");
        // The config sends every event at or above the given level to the roll appender, starts
        // the file fresh and keeps two older generations. The pattern writes level, logger name
        // and message on one line, which the asserts compare exactly.
        File.WriteAllText(config, $@"<log4net>
  <appender name=""roll"" type=""CalnoVia.Logger.RollingAppender, CalnoVia"">
    <file value=""{Path.Combine(folder, "file.log")}"" />
    <appendToFile value=""false"" />
    <encoding value=""utf-8"" />
    <generations value=""2"" />
    <layout type=""log4net.Layout.PatternLayout""><conversionPattern value=""%level %logger %message%newline"" /></layout>
  </appender>
  <root><level value=""{level}"" /><appender-ref ref=""roll"" /></root>
</log4net>");
        return (new Log4NetFactory { ConfigFilePath = config }, folder);
    }

    private static string Read(string path)
    {
        // FileShare.ReadWrite lets the read open the log while the appender still holds it for
        // writing.
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd();
    }

    [Fact]
    public void Log4NetFactory_GivesLoggersThatWriteToTheConfiguredFileAndCount()
    {
        var (factory, folder) = NewFactory("INFO");
        try
        {
            var logger = factory.GetLogger("Test.One");
            logger.Info("hello {0}", 42);
            logger.Debug("hidden");
            logger.Error("bad");

            // The same name gives back the same logger instance, and the debug call under INFO is
            // neither counted nor written.
            Assert.Same(logger, factory.GetLogger("Test.One"));
            Assert.Equal((1, 0, 1, false), (logger.InfoCount, logger.DebugCount, logger.ErrorCount, logger.IsDebugEnabled));
            Assert.Equal("INFO Test.One hello 42" + Environment.NewLine + "ERROR Test.One bad" + Environment.NewLine,
                Read(Path.Combine(folder, "file.log")));
        }
        finally
        {
            log4net.LogManager.ResetConfiguration();
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void RollingAppender_RollsFileLogToFileDash1AndDropsTheOldest()
    {
        var (factory, folder) = NewFactory("DEBUG");
        try
        {
            var logger = factory.GetLogger("Test.Roll");
            var appender = (RollingAppender)factory.GetAppenderByName("roll")!;
            logger.Info("first");
            appender.RollLogFile();
            logger.Info("second");
            appender.RollLogFile();
            logger.Info("third");
            // After three rolls the text has shifted from file.log to file-1 to file-2. With two
            // generations kept, "first" is dropped and no file-3.log is made.
            appender.RollLogFile();
            logger.Info("fourth");

            Assert.Equal("INFO Test.Roll fourth", Read(Path.Combine(folder, "file.log")).Trim());
            Assert.Equal("INFO Test.Roll third", Read(Path.Combine(folder, "file-1.log")).Trim());
            Assert.Equal("INFO Test.Roll second", Read(Path.Combine(folder, "file-2.log")).Trim());
            Assert.False(File.Exists(Path.Combine(folder, "file-3.log")));
        }
        finally
        {
            log4net.LogManager.ResetConfiguration();
            System.IO.Directory.Delete(folder, true);
        }
    }
}
