/*
 * Declares a named logger's contract: five severities, each written in four forms (a plain
 * message, a message with an exception, a composite format string with arguments, and the same
 * with an IFormatProvider), plus one IsXEnabled property per severity.
 */
using System;

namespace ZalriLio.Logging.Interfaces
{
    /// <summary>
    /// A named logger, handed out by ILogManager. Every entry is tagged with the logger's name.
    /// </summary>
    public interface ILog
    {
        void Debug(object message);
        void Debug(object message, Exception exception);
        void DebugFormat(string format, params object[] args);
        /// <summary>
        /// The provider controls culture-specific formatting of the arguments, such as the decimal
        /// separator of a number.
        /// </summary>
        void DebugFormat(IFormatProvider provider, string format, params object[] args);

        void Info(object message);
        void Info(object message, Exception exception);
        void InfoFormat(string format, params object[] args);
        void InfoFormat(IFormatProvider provider, string format, params object[] args);

        void Warn(object message);
        void Warn(object message, Exception exception);
        void WarnFormat(string format, params object[] args);
        void WarnFormat(IFormatProvider provider, string format, params object[] args);

        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormat(string format, params object[] args);
        void ErrorFormat(IFormatProvider provider, string format, params object[] args);

        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void FatalFormat(string format, params object[] args);
        void FatalFormat(IFormatProvider provider, string format, params object[] args);

        /// <summary>
        /// Each property tells whether entries at that severity would currently be written, so a
        /// caller can skip building an expensive message.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
    }
}
