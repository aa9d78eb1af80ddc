using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    /// <summary>
    /// Binds a component name to the static Logger so callers pass only a level and a message.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class ComponentLogger
    {
        private readonly string m_CurrentComponent;

        internal ComponentLogger(string currentComponent)
        {
            // A null component is stored as an empty string, so later code always gets a non-null
            // name.
            m_CurrentComponent = currentComponent ?? "";
        }

        #region Public Methods

        /// <summary>
        /// Passes null args. A single string argument resolves to this overload rather than the
        /// params one.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            Logger.Log(level, m_CurrentComponent, message, null);
        }

        /// <summary>
        /// args are handed on to Logger, which does the formatting.
        /// </summary>
        public void Log(LogLevel level, string message, params object[] args)
        {
            Logger.Log(level, m_CurrentComponent, message, args);
        }

        public void Log(LogLevel level, Exception e)
        {
            Logger.Log(level, m_CurrentComponent, e);
        }

        public void Log(LogLevel level, Exception e, string message)
        {
            Logger.Log(level, m_CurrentComponent, e, message);
        }

        public void Log(LogLevel level, Exception e, string message, params object[] args)
        {
            Logger.Log(level, m_CurrentComponent, e, message, args);
        }

        /// <summary>
        /// The level-named methods below only choose the level. All formatting and filtering happen
        /// in Logger.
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

        /// <summary>
        /// Trace and Verbose can be reached here but not through ILog, which stops at Debug.
        /// </summary>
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

    /// <summary>
    /// Base for the dispose pattern. Dispose passes true, and the finalizer passes false.
    /// </summary>
    [Serializable]
    public abstract class DisposableBase : IDisposable
    {
        private bool m_Disposed;
        private string m_ObjectName;

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is not needed, so it is suppressed and will
            // not run Dispose(false) again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides must call the base so IsDisposed becomes true. With disposing false (the
        /// finalizer path), overrides should leave other managed objects alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            m_Disposed = true;
        }

        ~DisposableBase()
        {
            Dispose(false);
        }

        public bool IsDisposed
        {
            get { return m_Disposed; }
        }

        /// <summary>
        /// Used as the object name in ObjectDisposedException. It falls back to the type name when
        /// unset or empty.
        /// </summary>
        protected string ObjectName
        {
            get
            {
                if (String.IsNullOrEmpty(m_ObjectName))
                {
                    return GetType().Name;
                }
                return m_ObjectName;
            }
            set { m_ObjectName = value; }
        }

        /// <summary>
        /// Call this at the start of a member to throw once the object is disposed.
        /// </summary>
        protected void CheckDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(ObjectName);
            }
        }
    }
}
