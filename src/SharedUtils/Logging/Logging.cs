/*
 * Provides the front end of the logging layer. Static Logger keeps the process-wide level and the
 * list of sinks. Its Write drops an entry whose level shares no bit with that level, formats the
 * entry, and passes it to a copy of the list, where each sink applies its own Level again.
 * ComponentLogger stores one component name and forwards every call to Logger; its level-named
 * methods only fix the level. DisposableBase gives subclasses such as FileLoggerBase one
 * Dispose(bool) override, reached from both Dispose and the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    [DebuggerNonUserCode]
    public sealed class ComponentLogger
    {
        /// <summary>
        /// The constructor turns null into an empty string, so this is never null and FileLogger
        /// pads it to blanks.
        /// </summary>
        private readonly string m_CurrentComponent;

        /// <summary>
        /// The constructor is internal, so instances come from Logger.GetComponentLogger.
        /// </summary>
        internal ComponentLogger(string currentComponent)
        {
            m_CurrentComponent = currentComponent ?? "";
        }

        #region Public Methods

        /// <summary>
        /// Passes null args, so Logger.Write never runs string.Format on this message and any
        /// braces in it are kept.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            Logger.Log(level, m_CurrentComponent, message, null);
        }

        /// <summary>
        /// With one or more args the message is a format string, so "{0} of {1}" with 3 and 5 gives
        /// "3 of 5". With none, it is written as is.
        /// </summary>
        public void Log(LogLevel level, string message, params object[] args)
        {
            Logger.Log(level, m_CurrentComponent, message, args);
        }

        /// <summary>
        /// The written message is the exception's ToString() alone.
        /// </summary>
        public void Log(LogLevel level, Exception e)
        {
            Logger.Log(level, m_CurrentComponent, e);
        }

        /// <summary>
        /// Reaches the params overload of Logger.Log with an empty args array, so the message is
        /// not formatted.
        /// </summary>
        public void Log(LogLevel level, Exception e, string message)
        {
            Logger.Log(level, m_CurrentComponent, e, message);
        }

        public void Log(LogLevel level, Exception e, string message, params object[] args)
        {
            Logger.Log(level, m_CurrentComponent, e, message, args);
        }

        /// <summary>
        /// The Log* helpers below only fix the level; each one goes through the matching Log
        /// overload above.
        /// </summary>
        public void LogFatal(string message)
        {
            Log(LogLevel.Fatal, message);
        }

        public void LogFatal(string message, params object[] args)
        {
            Log(LogLevel.Fatal, message, args);
        }
        public void LogFatal(Exception e)
        {
            Log(LogLevel.Fatal, e);
        }
        public void LogFatal(Exception e, string message)
        {
            Log(LogLevel.Fatal, e, message);
        }

        public void LogFatal(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Fatal, e, message, args);
        }

        public void LogError(string message)
        {
            Log(LogLevel.Error, message);
        }

        public void LogError(string message, params object[] args)
        {
            Log(LogLevel.Error, message, args);
        }
        public void LogError(Exception e)
        {
            Log(LogLevel.Error, e);
        }
        public void LogError(Exception e, string message)
        {
            Log(LogLevel.Error, e, message);
        }

        public void LogError(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Error, e, message, args);
        }
        
        public void LogWarning(string message)
        {
            Log(LogLevel.Warning, message);
        }

        public void LogWarning(string message, params object[] args)
        {
            Log(LogLevel.Warning, message, args);
        }

        public void LogWarning(Exception e)
        {
            Log(LogLevel.Warning, e);
        }

        public void LogWarning(Exception e, string message)
        {
            Log(LogLevel.Warning, e, message);
        }

        public void LogWarning(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Warning, e, message, args);
        }

        public void LogInformation(string message)
        {
            Log(LogLevel.Information, message);
        }

        public void LogInformation(string message, params object[] args)
        {
            Log(LogLevel.Information, message, args);
        }
        public void LogInformation(Exception e)
        {
            Log(LogLevel.Information, e);
        }
        public void LogInformation(Exception e, string message)
        {
            Log(LogLevel.Information, e, message);
        }

        public void LogInformation(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Information, e, message, args);
        }

        public void LogDebug(string message)
        {
            Log(LogLevel.Debug, message);
        }

        public void LogDebug(string message, params object[] args)
        {
            Log(LogLevel.Debug, message, args);
        }
        public void LogDebug(Exception e)
        {
            Log(LogLevel.Debug, e);
        }
        public void LogDebug(Exception e, string message)
        {
            Log(LogLevel.Debug, e, message);
        }

        public void LogDebug(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Debug, e, message, args);
        }

        public void LogTrace(string message)
        {
            Log(LogLevel.Trace, message);
        }

        public void LogTrace(string message, params object[] args)
        {
            Log(LogLevel.Trace, message, args);
        }
        public void LogTrace(Exception e)
        {
            Log(LogLevel.Trace, e);
        }
        public void LogTrace(Exception e, string message)
        {
            Log(LogLevel.Trace, e, message);
        }

        public void LogTrace(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Trace, e, message, args);
        }

        public void LogVerbose(string message)
        {
            Log(LogLevel.Verbose, message);
        }

        public void LogVerbose(string message, params object[] args)
        {
            Log(LogLevel.Verbose, message, args);
        }
        public void LogVerbose(Exception e)
        {
            Log(LogLevel.Verbose, e);
        }
        public void LogVerbose(Exception e, string message)
        {
            Log(LogLevel.Verbose, e, message);
        }

        public void LogVerbose(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Verbose, e, message, args);
        }

        #endregion
    }

    [Serializable]
    public abstract class DisposableBase : IDisposable
    {
        /// <summary>
        /// The base Dispose(bool) sets this flag, so an override that doesn't call base leaves it
        /// false.
        /// </summary>
        private bool m_Disposed;
        private string m_ObjectName;

        /// <summary>
        /// Suppressing finalization after the managed dispose keeps the finalizer from calling
        /// Dispose(false) a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides release their own resources and then call base so that IsDisposed becomes
        /// true, as FileLoggerBase does.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_Disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was not called. disposing is false here, so overrides must not
        /// touch other managed objects.
        /// </summary>
        ~DisposableBase()
        {
            Dispose(false);
        }

        public bool IsDisposed
        {
            get { return m_Disposed; }
        }

        protected string ObjectName
        {
            get
            {
                // Falls back to the runtime type name, so a FileLogger reports "FileLogger" in
                // ObjectDisposedException.
                if (String.IsNullOrEmpty(m_ObjectName))
                {
                    return GetType().Name;
                }
                return m_ObjectName;
            }
            set { m_ObjectName = value; }
        }

        /// <summary>
        /// Throws ObjectDisposedException, named by ObjectName, once Dispose has run.
        /// </summary>
        protected void CheckDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(ObjectName);
            }
        }
    }

    /// <summary>
    /// Levels are bit flags, so a configured level can hold several of them. All holds every
    /// level, and Serious holds Error and Fatal.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        /// <summary>
        /// None is 0, so a sink or Logger set to None drops every entry, and an entry tagged None
        /// never passes, because (x &amp; None) is always 0.
        /// </summary>
        None = 0,
        Verbose = 1,
        Debug = 2,
        Trace = 4,
        Information = 8,
        Warning = 16,
        Error = 32,
        Fatal = 64,
        /// <summary>
        /// All is 127 and Serious is 96. A setting of Serious lets Error and Fatal entries through
        /// and drops the rest.
        /// </summary>
        All = Verbose | Debug | Trace | Information | Warning | Error | Fatal,
        Serious = Error | Fatal
    }

    /// <summary>
    /// A sink in Logger.Loggers. It gets each entry already formatted and filters on its own Level.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// FileLoggerBase compares this with each entry's level using &amp;.
        /// </summary>
        LogLevel Level { get; set; }

        void Log(LogLevel level, string productName, string component, string message);
    }

    /// <summary>
    /// Filters and formats every entry, then hands it with the product name to each sink in
    /// Loggers. Initialize sets the product name and the level; until then nothing is written.
    /// </summary>
    [DebuggerNonUserCode]
    public static class Logger
    {
        /// <summary>
        /// The list is not locked. Write iterates over a copy, and SharedUtilsLog adds the file
        /// sink in its static constructor.
        /// </summary>
        private static readonly List<ILogger> s_Loggers = new List<ILogger>();
        /// <summary>
        /// Null until Initialize; each sink receives it with every entry.
        /// </summary>
        private static string s_ProductName;
        private static LogLevel s_Level;

        /// <summary>
        /// Can be called again to change the name or level. Sinks keep their own Level, which this
        /// does not touch.
        /// </summary>
        public static void Initialize(string productName, LogLevel level)
        {
            s_ProductName = productName;
            s_Level = level;
        }

        /// <summary>
        /// Returns the live list, not a copy, so adding or removing here changes which sinks the
        /// next Write reaches.
        /// </summary>
        public static List<ILogger> Loggers
        {
            get { return s_Loggers; }
        }

        /// <summary>
        /// Hands out a logger that tags every entry with the given component name.
        /// </summary>
        public static ComponentLogger GetComponentLogger(string component)
        {
            return new ComponentLogger(component);
        }

        #region Public Methods

        /// <summary>
        /// Every public Log overload ends in Write, which applies the level filter.
        /// </summary>
        public static void Log(LogLevel level, string component, string message, params object[] args)
        {
            Write(level, component, null, message, args);
        }

        public static void Log(LogLevel level, string component, Exception e)
        {
            Write(level, component, e, null, null);
        }

        public static void Log(LogLevel level, string component, Exception e, string message, params object[] args)
        {
            Write(level, component, e, message, args);
        }

        public static void LogDebug(string component, string message, params object[] args)
        {
            Log(LogLevel.Debug, component, message, args);
        }

        /// <summary>
        /// No args reach Write here, so the message is written without string.Format.
        /// </summary>
        public static void LogDebug(string component, Exception e, string message)
        {
            Log(LogLevel.Debug, component, e, message);
        }

        public static void LogInformation(string component, string message, params object[] args)
        {
            Log(LogLevel.Information, component, message, args);
        }

        public static void LogInformation(string component, Exception e, string message)
        {
            Log(LogLevel.Information, component, e, message);
        }

        public static void LogWarning(string component, string message, params object[] args)
        {
            Log(LogLevel.Warning, component, message, args);
        }

        public static void LogWarning(string component, Exception e, string message)
        {
            Log(LogLevel.Warning, component, e, message);
        }

        public static void LogError(string component, string message, params object[] args)
        {
            Log(LogLevel.Error, component, message, args);
        }

        public static void LogError(string component, Exception e, string message)
        {
            Log(LogLevel.Error, component, e, message);
        }

        public static void LogFatal(string component, string message, params object[] args)
        {
            Log(LogLevel.Fatal, component, message, args);
        }

        public static void LogFatal(string component, Exception e, string message)
        {
            Log(LogLevel.Fatal, component, e, message);
        }

        #endregion

        /// <summary>
        /// An entry that shares no bit with the level is dropped before any formatting. Only a
        /// message with args goes through string.Format, so a plain message may hold braces. The
        /// exception's ToString() follows the message.
        /// </summary>
        private static void Write(LogLevel level, string component, Exception e, string message, object[] args)
        {
            if ((s_Level & level) == 0)
            {
                return;
            }
            // Formatting waits until the level check has passed, so a filtered entry costs no
            // string.Format.
            if (args != null && args.Length > 0)
            {
                message = string.Format(message, args);
            }
            if (e != null)
            {
                // An exception with no message is written as its ToString() alone, without a
                // leading space.
                message = message == null ? e.ToString() : message + " " + e;
            }
            // ToArray copies the list, so a sink added or removed during the loop doesn't break
            // this enumeration.
            foreach (var logger in s_Loggers.ToArray())
            {
                // Sinks are called on the caller's thread, one after another, and an exception
                // from one stops the rest.
                logger.Log(level, s_ProductName, component, message);
            }
        }
    }
}
