/*
 * Keeps one append-mode log file per product, in a folder named after the product, and leaves
 * formatting of each line to a subclass. The first entry that passes Level, and the first one on a
 * new day, calls Initialize. Initialize picks a fresh timestamped name, deletes files older than
 * DaysToKeep, trims the folder by size and opens the file. Every hundredth entry repeats the size
 * and age checks, and rolls to a new file once the current one exceeds MaxFileSize.
 * m_LockableObject is taken by the subclass's Log, by Initialize and by both deletion loops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    [DebuggerNonUserCode]
    public abstract class FileLoggerBase : DisposableBase, ILogger
    {
        /// <summary>
        /// The default base folder is a Logs folder inside a ZalriLio folder under local
        /// application data.
        /// </summary>
        static readonly string c_DefaultLogFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriLio"), "Logs");
        /// <summary>
        /// The same 19-character format stamps new file names and parses them back in
        /// CleanupOldLoggingFiles, so both uses must stay in step.
        /// </summary>
        protected const string c_DateTimeFormat = "yyyy_MM_dd_HH_mm_ss";

        private readonly string m_BaseLogPath;
        private int m_DaysToKeep = 30;

        /// <summary>
        /// The defaults are 50 MiB per file (52,428,800 bytes) and 500 MiB for the whole folder.
        /// </summary>
        private long m_MaxFileSize = 1024 * 1024 * 50;
        private long m_MaxTotalSize = 1024 * 1024 * 500;

        protected string m_LoggingFileName;
        protected string m_LoggingPath;
        protected bool m_Initialized;

        protected DateTime m_DateInitialized = DateTime.MinValue;

        protected FileStream m_FileStream;
        protected StreamWriter m_Stream;

        protected LogLevel m_Level;
        protected bool m_CanLogToFile;

        protected readonly object m_LockableObject = new object();

        private string m_ProductName;
        private int m_LogCount;

        protected abstract void Log(LogLevel level, string component, string message);

        protected FileLoggerBase()
        {
            m_BaseLogPath = c_DefaultLogFolder;
        }

        protected FileLoggerBase(string folder)
        {
            m_BaseLogPath = folder;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Stream != null)
                {
                    m_Stream.Dispose();
                    m_Stream = null;
                }
                if (m_FileStream != null)
                {
                    m_FileStream.Dispose();
                    m_FileStream = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Does nothing while no file is open: before the first entry, after a failed Initialize
        /// or after Dispose.
        /// </summary>
        public void Flush()
        {
            if (m_FileStream != null)
            {
                m_FileStream.Flush();
            }
        }

        protected abstract string FileExtension { get; }
        protected abstract Encoding FileEncoding { get; }

        protected virtual void InitializePaths(out string loggingPath, out string loggingFileName)
        {
            // The folder uses the product name as given, while file names replace each '-' with
            // '_'.
            loggingPath = Path.Combine(m_BaseLogPath, m_ProductName);
            // LoggingFileName reads LogFolder. Initialize passes m_LoggingPath itself as the out
            // argument, so the folder assigned on the line above is already visible there, and
            // this order must stay.
            loggingFileName = LoggingFileName(m_ProductName, true);
        }

        protected virtual void Initialize(string productName)
        {
            lock (m_LockableObject)
            {
                m_ProductName = productName;
                // Closing here lets a rollover or a new day reopen the log under a new name while
                // the lock is held.
                if (m_FileStream != null)
                {
                    m_FileStream.Flush();
                    m_FileStream.Close();
                    m_FileStream = null;
                }

                try
                {
                    // Paths are set first because the cleanup and size checks read LogFolder and
                    // Filename.
                    InitializePaths(out m_LoggingPath, out m_LoggingFileName);
                    CleanupOldLoggingFiles(productName);
                    // The name just chosen normally doesn't exist yet, so here this step mostly
                    // trims the folder by total size.
                    HandleLogSize();

                    // Append keeps any existing text, and FileShare.Read lets other processes read
                    // the log while it is open.
                    m_FileStream = new FileStream(m_LoggingFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    if (!m_FileStream.CanWrite)
                    {
                        m_CanLogToFile = false;
                    }
                    else
                    {
                        m_Stream = new StreamWriter(m_FileStream, FileEncoding);
                        m_CanLogToFile = true;
                    }
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException)
                        throw;

                    m_CanLogToFile = false;
                }
                // When opening fails, m_Initialized stays false, so Log calls Initialize again for
                // the next entry.
                m_Initialized = m_FileStream != null && m_FileStream.CanWrite;

                m_DateInitialized = DateTime.Now;
            }
        }

        public void NewFile()
        {
            Initialize(m_ProductName);
        }

        public void Log(LogLevel level, string productName, string component, string message)
        {
            if ((Level & level) == 0)
            {
                return;
            }

            // The whole date is compared, so the same day of a later month also starts a new file.
            if (!m_Initialized || m_DateInitialized.Date != DateTime.Now.Date)
            {
                Initialize(productName);
            }

            // Initialize does not reset the count, so the checks run on every hundredth accepted
            // entry whatever reopening happens in between.
            ++m_LogCount;
            if (m_LogCount % 100 == 0)
            {
                // The rollover runs before the age cleanup, and the entry below goes into
                // whichever file is open afterwards.
                HandleLogSize();
                CleanupOldLoggingFiles(productName);
                m_LogCount = 0;
            }

            Log(level, component, message);
        }

        public string Filename
        {
            get { return m_LoggingFileName; }
        }

        public string LogFolder
        {
            get { return m_LoggingPath; }
        }

        public LogLevel Level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        public int DaysToKeep
        {
            get { return m_DaysToKeep; }
            set { m_DaysToKeep = value; }
        }

        public long MaxFileSize
        {
            get { return m_MaxFileSize; }
            set
            {
                // The getter returns the scaled value. Setting 100 stores 95, so a rollover starts
                // a little below the requested size.
                m_MaxFileSize = (long)(value*0.95);
            }
        }

        public long MaxTotalSize
        {
            get { return m_MaxTotalSize; }
            set
            { 
                // Setting 100 stores 105, and the getter then returns 105.
                m_MaxTotalSize = (long)(value * 1.05);
            }
        }

        /// <summary>
        /// Initialize and every hundredth Log call this. The rollover may itself call Initialize,
        /// which runs both checks again for the new file.
        /// </summary>
        protected void HandleLogSize()
        {
            PerformFileRollover();
            DeleteOlderFiles();
        }

        private void PerformFileRollover()
        {
            // If max file size has been set to nothing then there's nothing to do.
            if (MaxFileSize <= 0)
                return;

            try
            {
                if (File.Exists(Filename)
                    && new FileInfo(Filename).Length > MaxFileSize)
                {
                    NewFile();
                }
            }
            catch (Exception)
            {
            }
        }

        private void DeleteOlderFiles()
        {
            // If max total size has been set to nothing then there's nothing to do.
            if (MaxTotalSize <= 0)
                return;

            try
            {
                List<DeleteFileInfo> filesFoundWithSize;
                // Sums every file directly inside LogFolder, whatever its product or extension,
                // not only this logger's files.
                var size = GetTopLevelFilesSize(out filesFoundWithSize);

                // Files are deleted only when the folder is over the limit, and then down to 80%
                // of it.
                if (size > MaxTotalSize)
                {
                    DeleteOlderFiles(filesFoundWithSize, size);
                }
            }
            catch (Exception)
            {
            }
        }

        private long GetTopLevelFilesSize(out List<DeleteFileInfo> filesFoundWithSize)
        {
            long size = 0;
            filesFoundWithSize = new List<DeleteFileInfo>();
            foreach (var filename in Directory.EnumerateFiles(LogFolder))
            {
                var info = new FileInfo(filename);
                size += info.Length;
                filesFoundWithSize.Add(new DeleteFileInfo(filename, info.Length, info.LastWriteTimeUtc));
            }
            return size;
        }

        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate", MessageId = "multiplier")]
        internal static long ConvertToLong(uint lowWord, uint highWord)
        {
            // lowWord fills bits 0 to 31 and highWord fills bits 32 to 63, so low 5 and high 1
            // give 4,294,967,301.
            return lowWord | ((long)highWord << 32);
        }

        private void DeleteOlderFiles(List<DeleteFileInfo> files, long size)
        {
            lock (m_LockableObject)
            {
                // Sorts oldest first by last write time. With the default limit, a folder of 520
                // MiB is over 500 MiB, so files are deleted until at most 400 MiB remain.
                files.Sort();
                var max = (long)(MaxTotalSize*0.8);
                // ensure we dont knock back to < 0 : that may happen with time
                if (max < 0)
                {
                    max = MaxFileSize;
                }
                foreach (var file in files)
                {
                    if (size <= max)
                    {
                        return;
                    }
                    try
                    {
                        File.Delete(file.FilePath);
                        // A file whose delete fails is skipped and its length still counts, so the
                        // loop moves on to the next oldest file.
                        size -= file.Length;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        protected void CleanupOldLoggingFiles(string productName)
        {
            // A value of zero or less turns age cleanup off.
            if (m_DaysToKeep <= 0)
            {
                return;
            }

            try
            {
                if (!Directory.Exists(LogFolder)) Directory.CreateDirectory(LogFolder);

                // find all files
                string searchName = string.Format("{0}-*", productName.Replace('-', '_'));
                // Matches the names LoggingFileName builds. Their product part has '-' replaced,
                // so the only '-' left is the one before the timestamp.
                string[] files = Directory.GetFiles(LogFolder, searchName, SearchOption.TopDirectoryOnly);

                if (files == null || files.Length == 0)
                {
                    return;
                }

                // The age comes from the timestamp in the name, which marks when the file was
                // created, not its last write time.
                DateTime removeFilesUpTo = DateTime.Now.Subtract(new TimeSpan(m_DaysToKeep, 0, 0, 0, 0));

                lock (m_LockableObject)
                {
                    foreach (string oldFile in files)
                    {
                        // For App-yyyy_MM_dd_HH_mm_ss_0.log, the 19 characters after the last '-'
                        // are the timestamp. A matching name that doesn't parse throws, and the
                        // outer catch ends the whole pass.
                        int dateStartIndex = oldFile.LastIndexOf('-') + 1;
                        string dateString = oldFile.Substring(dateStartIndex, c_DateTimeFormat.Length);
                        if (DateTime.ParseExact(dateString,c_DateTimeFormat, null)  < removeFilesUpTo)
                        {
                            try
                            {
                                File.Delete(oldFile);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                if (e is OutOfMemoryException)
                    throw;
            }
        }

        protected string LoggingFileName(string productName, bool fullPath)
        {
            string filename = string.Format("{0}-{1}", productName.Replace('-', '_'), DateTime.Now.ToString(c_DateTimeFormat));

            if (!Directory.Exists(LogFolder)) Directory.CreateDirectory(LogFolder);
            string[] loggingFiles = Directory.GetFiles(LogFolder, string.Format("{0}*", filename), SearchOption.TopDirectoryOnly);

            // The index is 0 when no file with this timestamp exists; otherwise it is the count
            // plus one, so one existing file gives index 2.
            string name = string.Format("{0}_{1}.{2}", filename, (loggingFiles == null || loggingFiles.Length == 0) ? 0 : loggingFiles.Length + 1, FileExtension);

            if (!fullPath)
            {
                return name;
            }
            return Path.Combine(LogFolder, name);
        }
    }
}
