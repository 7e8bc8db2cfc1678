/*
 * Static entry point handing out named loggers from a replaceable factory. If no factory has been
 * set, the first GetLogger call installs a NullLoggerFactory, which returns itself as a logger
 * that discards messages and reports every level off and every count zero. The MethodBase and
 * object overloads reduce their argument to a type's full name, with fixed fallback names.
 */
using System;
using System.Reflection;

namespace CalnoVia.Utility
{
   /// <summary>
   /// This is provided to seperate your code from a logging solution.
   /// </summary>
   /// <example>Replace with your own logger, this is provided as an example for console applications.
   /// <code>
   /// Logger.LoggerFactory = new ConsoleLoggerFactory();
   /// </code>
   /// </example>
   public static class LogManager
   {
      /// <summary>
      /// Loggers already returned stay with the factory that produced them; assigning null lets the
      /// next GetLogger call install a null factory again.
      /// </summary>
      public static ILoggerFactory? LoggerFactory { get; set; }

      public static ILogger GetLogger(string name)
      {
         // Lazy default so logging calls work before any configuration.
         if (LoggerFactory == null) LoggerFactory = new NullLoggerFactory();
         return LoggerFactory.GetLogger(name);
      }

      /// <summary>
      /// Paired with MethodBase.GetCurrentMethod() in a static field initializer, as MemoryUsage
      /// does, this names the logger after the declaring class, e.g. CalnoVia.Utility.MemoryUsage.
      /// </summary>
      public static ILogger GetLogger(MethodBase methodBase)
      {
         if (methodBase != null)
         {
            var type = methodBase.DeclaringType;
            if (type != null && type.FullName != null)
            {
               return GetLogger(type.FullName);
            }
         }
         // A null method, a null declaring type or a null full name all give MethodBase.Unknown.
         return GetLogger($"{nameof(MethodBase)}.Unknown");
      }

      /// <summary>
      /// Takes object, so an instance passed here is not named after its class; anything but a Type
      /// with a full name gets Type.Unknown.
      /// </summary>
      public static ILogger GetLogger(object type)
      {
         if (type is Type t && t.FullName != null)
         {
            return GetLogger(t.FullName);
         }
         return GetLogger($"{nameof(Type)}.Unknown");
      }
   }

   /// <summary>
   /// Factory to create null loggers. Return null loggers if not configured.
   /// </summary>
   public class NullLoggerFactory : ILoggerFactory, ILogger
   {
      /// <summary>
      /// The same instance serves every name, so all unconfigured loggers share one object.
      /// </summary>
      public ILogger GetLogger(string name)
      {
         return this;
      }

      public ILogger GetLogger(Type type)
      {
         return this;
      }

      /// <summary>
      /// Every level flag is false, so callers that check a level first skip building the message.
      /// </summary>
      public bool IsFatalEnabled
      {
         get
         {
            return false;
         }
      }

      public bool IsErrorEnabled
      {
         get
         {
            return false;
         }
      }

      public bool IsWarnEnabled
      {
         get
         {
            return false;
         }
      }

      public bool IsInfoEnabled
      {
         get
         {
            return false;
         }
      }

      public bool IsDebugEnabled
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Counts stay zero because nothing is recorded, which leaves ResetCounts nothing to clear.
      /// </summary>
      public int FatalCount
      {
         get { return 0; }
      }

      public int ErrorCount
      {
         get { return 0; }
      }

      public int WarnCount
      {
         get { return 0; }
      }

      public int InfoCount
      {
         get { return 0; }
      }

      public int DebugCount
      {
         get { return 0; }
      }

      /// <summary>
      /// Write methods ignore their arguments; format strings are never expanded.
      /// </summary>
      public void Debug(string message)
      {
      }

      public void Debug(string format, params object[] args)
      {
      }

      public void Error(string message)
      {
      }

      public void Error(string format, params object[] args)
      {
      }

      public void Fatal(string message)
      {
      }

      public void Fatal(string format, params object[] args)
      {
      }

      public void Info(string message)
      {
      }

      public void Info(string format, params object[] args)
      {
      }

      public void ResetCounts()
      {
      }

      public void Warn(string message)
      {
      }

      public void Warn(string format, params object[] args)
      {
      }

      public void WriteLine(string message)
      {
      }
   }
}
