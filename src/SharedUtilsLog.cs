/*
 * Adapts ILog calls onto the static Logger. The static constructor runs before the first instance
 * or Level access; it starts Logger with the process name and registers a single FileLogger, both
 * at All. Each instance carries only a component name. Plain messages go through ToString()
 * unformatted, the *Format methods without a provider leave formatting to Logger, and those with a
 * provider format before the level check. Level and the Is*Enabled checks share one static level,
 * which the setter copies to every sink.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ZalriLio.Logging.Interfaces;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;
using LogLevel=ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging.LogLevel;

namespace ZalriLio.Logging.SharedUtilsLog
{
    internal class SharedUtilsLog : ILog
    {
        readonly string m_ComponentName;

        /// <summary>
        /// Starts at All. The Is*Enabled properties test this value, not Logger's level.
        /// </summary>
        static LogLevel s_Level = LogLevel.All;
        public static LogLevel Level
        {
            get
            {
                return s_Level;
            }
            // The value goes to each registered sink's Level and not to Logger.Initialize, so
            // Logger's own filter keeps the level set in the static constructor.
            set
            {
                s_Level = value;
                foreach (var logger in Logger.Loggers.ToArray())
                {
                    logger.Level = s_Level;
                }
            }
        }

        static SharedUtilsLog()
        {
            // Logger's level is set to All here, so filtering is left to each sink's Level.
            Logger.Initialize(Process.GetCurrentProcess().ProcessName, s_Level);

            Logger.Loggers.Add(new FileLogger(s_Level));
        }

        public SharedUtilsLog(string componentName)
        {
            m_ComponentName = componentName;
        }

        public void Debug(object message)
        {
            // The ToString() output is passed without args, so any braces in it are written as is.
            Logger.LogDebug(m_ComponentName, message.ToString());
        }

        public void Debug(object message, Exception exception)
        {
            Logger.LogDebug(m_ComponentName, exception, message.ToString());
        }

        public void DebugFormat(string format, params object[] args)
        {
            // Logger formats only if Debug passes. With no args the format string is written
            // unchanged, so "a{{b}}" stays doubled.
            Logger.LogDebug(m_ComponentName, format, args);
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            // Formats here, before any level check, so the cost is paid even when Debug is off,
            // and "a{{b}}" becomes "a{b}".
            Logger.LogDebug(m_ComponentName, string.Format(provider, format, args));
        }

        public void Info(object message)
        {
            Logger.LogInformation(m_ComponentName, message.ToString());
        }

        public void Info(object message, Exception exception)
        {
            // Logger.Write appends the exception's ToString() after the message.
            Logger.LogInformation(m_ComponentName, exception, message.ToString());
        }

        public void InfoFormat(string format, params object[] args)
        {
            Logger.LogInformation(m_ComponentName, format, args);
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            Logger.LogInformation(m_ComponentName, string.Format(provider, format, args));
        }

        public void Warn(object message)
        {
            Logger.LogWarning(m_ComponentName, message.ToString());
        }

        public void Warn(object message, Exception exception)
        {
            Logger.LogWarning(m_ComponentName, exception, message.ToString());
        }

        public void WarnFormat(string format, params object[] args)
        {
            Logger.LogWarning(m_ComponentName, format, args);
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            Logger.LogWarning(m_ComponentName, string.Format(provider, format, args));
        }

        public void Error(object message)
        {
            Logger.LogError(m_ComponentName, message.ToString());
        }

        public void Error(object message, Exception exception)
        {
            Logger.LogError(m_ComponentName, exception, message.ToString());
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Logger.LogError(m_ComponentName, format, args);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            Logger.LogError(m_ComponentName, string.Format(provider, format, args));
        }

        public void Fatal(object message)
        {
            Logger.LogFatal(m_ComponentName, message.ToString());
        }

        public void Fatal(object message, Exception exception)
        {
            Logger.LogFatal(m_ComponentName, exception, message.ToString());
        }

        public void FatalFormat(string format, params object[] args)
        {
            Logger.LogFatal(m_ComponentName, format, args);
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            Logger.LogFatal(m_ComponentName, string.Format(provider, format, args));
        }

        public bool IsDebugEnabled
        {
            // Tests only this static level, which the setter keeps equal to the Level of every
            // sink it reached.
            get { return (s_Level & LogLevel.Debug) != 0; }
        }

        public bool IsInfoEnabled
        {
            get { return (s_Level & LogLevel.Information) != 0; }
        }

        public bool IsWarnEnabled
        {
            get { return (s_Level & LogLevel.Warning) != 0; }
        }

        public bool IsErrorEnabled
        {
            get { return (s_Level & LogLevel.Error) != 0; }
        }

        public bool IsFatalEnabled
        {
            get { return (s_Level & LogLevel.Fatal) != 0; }
        }
    }
}
