/*
 * Creates log4net-backed loggers and sets log4net up lazily on the first GetLogger call. The
 * constructor fills in default names and makes sure a per-product folder exists under the user's
 * Documents folder. The first GetLogger then adds a Logs subfolder path to CustomProperties,
 * copies every custom property into log4net's global context, and loads ConfigFilePath with
 * ConfigureAndWatch. Each log4net ILog is wrapped once and cached, so GetLoggers returns every
 * wrapper handed out so far.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

using log4net;
using log4net.Config;

using CalnoVia.Utility;

namespace CalnoVia.Logger
{
    public class Log4NetFactory : ILoggerFactory
    {
        public Log4NetFactory()
        {
            Trace.WriteLine("Log4NetFactory created");
            RuntimeFolder = "Runtime";
            ConfigFilename = "logger.xml";
            _loggers = new Dictionary<ILog, ILogger>();
            CustomProperties = new Dictionary<string, string>();
            UserApplicationFolder = GetUserApplicationFolder();
        }

        #region Public Properties

        public string RuntimeFolder { get; set; }
        public string ConfigFilename { get; set; }
        /// <summary>
        /// Has no default and must name an existing file before the first GetLogger, or
        /// initialization throws.
        /// </summary>
        public string ConfigFilePath { get; set; }
        public string UserApplicationFolder { get; private set;  }
        /// <summary>
        /// Entries added before the first GetLogger reach log4net's global context; a LogFolderPath
        /// key added beforehand makes that call throw, because Dictionary.Add rejects duplicates.
        /// </summary>
        public Dictionary<string, string> CustomProperties { get; }

         #endregion
        #region Initialize log

        private void InitializeLog4net()
        {
            UserApplicationFolder = GetUserApplicationFolder();
            // The flag is set before the steps below, so if one of them throws, later GetLogger
            // calls skip initialization instead of retrying it.
            _initialized = true;
            InitializeProperties();
            // Properties go first so they are already in the global context when the configuration
            // file is read.
            InitializeConfigFile();
        }
        
        private void InitializeProperties()
        {
            CustomProperties.Add("LogFolderPath", VerifyFolder(Path.Combine(UserApplicationFolder, "Logs")));
            foreach (var item in CustomProperties)
            {
                log4net.GlobalContext.Properties[item.Key] = item.Value;
            }
        }

        private void InitializeConfigFile()
        {
            if (String.IsNullOrEmpty(ConfigFilePath))
                throw new InvalidOperationException(
                    "log4net ConfigFilePath is null or empty; must be set before GetLogger.");
            if (!File.Exists(ConfigFilePath))
                throw new FileNotFoundException("log4net configuration file '" + ConfigFilePath + "' not found.");
            XmlConfigurator.ConfigureAndWatch(new FileInfo(this.ConfigFilePath));
        }

        // Get the user's application folder.
        private static String GetUserApplicationFolder()
        {
            Assembly? CurrentAssem = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            FileVersionInfo VerInfo = FileVersionInfo.GetVersionInfo(CurrentAssem.Location);
            String OutFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                VerInfo.ProductName ?? "log4net");
            return VerifyFolder(OutFile);
        }

        private static string VerifyFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
            return folderPath;
        }

        #endregion

        #region GetLogger
        
        public ILogger GetLogger(string name)
        {
            if (!_initialized)
                InitializeLog4net();
            ILog log = log4net.LogManager.GetLogger(name);
            // log4net returns the same ILog for a repeated name, so this lookup hands back the
            // earlier wrapper together with its counts.
            if (_loggers.TryGetValue(log, out ILogger Out))
                return Out;
            Out = new Log4NetLogger(log);
            _loggers.Add(log, Out);
            return Out;
        }

        #endregion

        #region GetLoggers

        public List<ILogger> GetLoggers()
        {
            return [.. _loggers.Values];
        }

        #endregion

        #region GetAppenderByName

        public log4net.Appender.IAppender? GetAppenderByName(string name)
        {
            return log4net.LogManager.GetRepository()
                .GetAppenders()
                .FirstOrDefault(a => a.Name.Equals(name));
        }

        #endregion

        #region Fields
        
        private readonly Dictionary<ILog, ILogger> _loggers;
        private bool _initialized;

        #endregion
    }
}
