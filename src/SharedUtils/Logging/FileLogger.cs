/*
 * Writes each entry as one line of the form time|level|component|thread|message, such as
 * 09:05:03.007|Warn   |Network             |12 |text, while holding the base class lock so lines
 * from several threads don't interleave. The base class opens and rotates the file. This class
 * only formats the line, and it drops the entry when no writable file is open. Each line is
 * flushed at once. Any failure other than running out of memory is swallowed, so logging never
 * throws to the caller.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    [DebuggerNonUserCode]
    public class FileLogger : FileLoggerBase
    {
        private const int c_MaxComponent = 20;
        private const string c_ComponentFormat = "{0,-20}";

        /// <summary>
        /// Uses the default folder under local application data. No file is opened until the first
        /// entry that passes Level.
        /// </summary>
        public FileLogger(LogLevel level)
        {
            Level = level;
        }

        /// <summary>
        /// Logs under defaultLogPath instead; the product name still adds a subfolder below it.
        /// </summary>
        public FileLogger(string defaultLogPath, LogLevel level)
            :base(defaultLogPath)
        {
            Level = level;
        }


        protected override void Log(LogLevel level, string component, string message)
        {
            try
            {
                // Initialize sets this flag. It is false when the file could not be opened, and
                // the entry is then dropped.
                if (m_CanLogToFile)
                {
                    lock (m_LockableObject)
                    {
                        // Each field is zero padded by hand, so a time of 9:05:03 plus 7 ms is
                        // written as 09:05:03.007.
                        var now = DateTime.Now;
                        if (now.Hour < 10)
                        {
                            m_Stream.Write('0');
                        }
                        m_Stream.Write(now.Hour);
                        m_Stream.Write(':');
                        if (now.Minute < 10)
                        {
                            m_Stream.Write('0');
                        }
                        m_Stream.Write(now.Minute);
                        m_Stream.Write(':');
                        if (now.Second < 10)
                        {
                            m_Stream.Write('0');
                        }
                        m_Stream.Write(now.Second);
                        m_Stream.Write('.');
                        if (now.Millisecond < 10)
                        {
                            m_Stream.Write("00");
                        }
                        else if (now.Millisecond < 100)
                        {
                            m_Stream.Write('0');
                        }
                        m_Stream.Write(now.Millisecond);
                        m_Stream.Write('|');

                        // Level names are padded to 7 characters so the columns line up. Combined
                        // flag values other than All and Serious fall to the blank default.
                        switch (level)
                        {
                            case LogLevel.None:
                                m_Stream.Write("None   ");
                                break;
                            case LogLevel.Verbose:
                                m_Stream.Write("Verbose");
                                break;
                            case LogLevel.Debug:
                                m_Stream.Write("Debug  ");
                                break;
                            case LogLevel.Trace:
                                m_Stream.Write("Trace  ");
                                break;
                            case LogLevel.Information:
                                m_Stream.Write("Info   ");
                                break;
                            case LogLevel.Warning:
                                m_Stream.Write("Warn   ");
                                break;
                            case LogLevel.Error:
                                m_Stream.Write("Error  ");
                                break;
                            case LogLevel.Fatal:
                                m_Stream.Write("Fatal  ");
                                break;
                            case LogLevel.All:
                                m_Stream.Write("All    ");
                                break;
                            case LogLevel.Serious:
                                m_Stream.Write("Serious");
                                break;
                            default:
                                m_Stream.Write("       ");
                                break;
                        }

                        m_Stream.Write('|');

                        // Component names are cut or right padded to exactly 20 characters. A null
                        // component throws here, and the catch below drops the entry.
                        if (component.Length <= c_MaxComponent)
                        {
                            m_Stream.Write(c_ComponentFormat, component);
                        }
                        else
                        {
                            m_Stream.Write(c_ComponentFormat, component.Substring(0, c_MaxComponent));
                        }

                        m_Stream.Write('|');
                        // The thread id is left aligned in at least 3 characters; a longer id
                        // widens the column.
                        m_Stream.Write("{0,-3}", Thread.CurrentThread.ManagedThreadId);
                        m_Stream.Write('|');

                        m_Stream.Write(message);
                        m_Stream.Write("\r\n");
                        // Flushing per entry puts the text in the file before the lock is
                        // released. This also lets PerformFileRollover read the current length
                        // from the file.
                        m_Stream.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                // Out of memory is rethrown; any other failure, including a null or disposed
                // writer, loses only this entry.
                if (e is OutOfMemoryException)
                    throw;

                // ignored
            }
        }

        /// <summary>
        /// LoggingFileName uses this as the extension of the names it builds.
        /// </summary>
        protected override string FileExtension
        {
            get { return "log"; }
        }

        /// <summary>
        /// Encoding of the StreamWriter that Initialize wraps around the file.
        /// </summary>
        protected override Encoding FileEncoding
        {
            get { return Encoding.UTF8; }
        }
    }
}
