using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using ZalriLio.Logging.SharedUtilsLog;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;

// Logger.Loggers and the manager's single instance are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalriLio.Logging.Tests
{
    internal static class LogFile
    {
        /// <summary>
        /// The logger keeps its file open for writing, so it is read with shared access.
        /// </summary>
        public static string[] ReadLines(string path)
        {
            var lines = new List<string>();
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }
            return lines.ToArray();
        }

        /// <summary>
        /// The message field of each line.
        /// </summary>
        public static string[] Messages(string path)
        {
            return ReadLines(path).Select(line => line.Split('|')[4]).ToArray();
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "SharedUtilsLogTests", Guid.NewGuid().ToString("N"));
        }
    }

    /// <summary>
    /// Makes a FileLogger in a folder of its own the only sink of Logger and puts the manager's
    /// sinks and level back on Dispose.
    /// </summary>
    internal sealed class LoggerScope : IDisposable
    {
        private readonly ILogger[] m_Saved;

        public LoggerScope(string productName, LogLevel level)
        {
            // The manager's first use adds its own sink and initializes Logger, so it comes first.
            Manager = SharedUtilsLogManager.Instance;
            m_Saved = Logger.Loggers.ToArray();
            Folder = LogFile.NewFolder();
            File = new FileLogger(Folder, LogLevel.All);
            Logger.Loggers.Clear();
            Logger.Loggers.Add(File);
            Logger.Initialize(productName, level);
        }

        public SharedUtilsLogManager Manager { get; private set; }
        public string Folder { get; private set; }
        public FileLogger File { get; private set; }

        public void Dispose()
        {
            Logger.Loggers.Clear();
            Logger.Loggers.AddRange(m_Saved);
            Logger.Initialize(Process.GetCurrentProcess().ProcessName, LogLevel.All);
            File.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
