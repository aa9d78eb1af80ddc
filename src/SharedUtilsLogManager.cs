/*
 * Hands out ILog instances from one process-wide manager and caches one per name, so repeated
 * requests share it. The first access to Instance builds the manager, which subscribes its own
 * logger to the AppDomain's unhandled exceptions and logs each one as a warning. Level reads
 * through to SharedUtilsLog, and the log file lookup reads through to the sinks in Logger.Loggers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZalriLio.Logging.Interfaces;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;
using LogLevel=ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging.LogLevel;

namespace ZalriLio.Logging.SharedUtilsLog
{
    public class SharedUtilsLogManager : ILogManager
    {
        private static readonly object s_Lock = new object();
        private readonly object m_Lock = new object();
        private static SharedUtilsLogManager s_LogManager;
        private readonly Dictionary<string,ILog> m_Loggers;
        private readonly ILog m_LogManagerLog;

        public static SharedUtilsLogManager Instance
        {
            get
            {
                // The lock stops two threads from each creating a manager and subscribing twice to
                // UnhandledException.
                lock (s_Lock)
                    return s_LogManager ?? (s_LogManager = new SharedUtilsLogManager());
            }
        }

        private SharedUtilsLogManager()
        {
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
            // The dictionary must exist before GetLogger is called on the next line.
            m_Loggers = new Dictionary<string, ILog>();
            m_LogManagerLog = GetLogger("ZalriLio.Logging.SharedUtilsLog.SharedUtilsLogManager");
        }

        void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            if (exception != null)
                m_LogManagerLog.Warn(string.Format("Unhandled Exception: {0}.  IsTerminating : {1}", exception.Message, e.IsTerminating), exception);
            else // Could be any object including null
                m_LogManagerLog.WarnFormat("Unhandled non exception {0}.  IsTerminating : {1}", e.ExceptionObject, e.IsTerminating);
         }

        /// <summary>
        /// Public so a caller can attach it to a thread-exception event; the exception is appended
        /// to the warning text.
        /// </summary>
        public void OnApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            m_LogManagerLog.Warn("Thread exception occurred", e.Exception);
        }

        public bool TryGetLogFileName(out string logFileName)
        {
            // Returns the first file sink's name. Filename stays null until that sink has opened a
            // file, so the result is false before any entry passes its level.
            foreach (var logger in Logger.Loggers)
            {
                var fileLogger = logger as FileLoggerBase;
                if (fileLogger != null && fileLogger.Filename != null)
                {
                    logFileName = fileLogger.Filename;
                    return true;
                }
            }
            logFileName = null;
            return false;
        }

        public LogLevel Level
        {
            get
            {
                return SharedUtilsLog.Level;
            }
            set
            {
                SharedUtilsLog.Level = value;
            }
        }

        public ILog GetLogger<T>()
        {
            return GetLogger(typeof (T));
        }

        public ILog GetLogger(Type type)
        {
            // Type requests are keyed by the type's full name, so GetLogger<Foo>() and
            // GetLogger("Namespace.Foo") share one instance.
            return GetLogger(type.FullName);
        }

        public ILog GetLogger(string name)
        {
            lock (m_Lock)
            {
                // Constructing the first SharedUtilsLog triggers its static constructor, which
                // registers the FileLogger.
                if (!m_Loggers.ContainsKey(name))
                {
                    m_Loggers[name] = new SharedUtilsLog(name);
                }

                return m_Loggers[name];
            }
        }
    }
}
