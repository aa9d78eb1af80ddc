using System;
using System.IO;
using ZalriLio.Logging.Interfaces;
using ZalriLio.Logging.SharedUtilsLog;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;

namespace ZalriLio.Logging.Example
{
    /// <summary>
    /// Logs at each ILog level, leaves some entries out by level, then prints the log file.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var manager = SharedUtilsLogManager.Instance;
            ILog log = manager.GetLogger("Example");

            log.Debug("Starting");
            log.InfoFormat("Loaded {0} items in {1} ms", 42, 17);
            log.Warn("Disk almost full");
            log.Error("Could not save", new IOException("Access denied"));
            log.Fatal("Shutting down");

            // Only Error and Fatal are written from here on.
            manager.Level = LogLevel.Serious;
            log.Info("Left out");
            log.Error("Still written");

            string fileName;
            if (!manager.TryGetLogFileName(out fileName))
            {
                Console.WriteLine("No log file was opened.");
                return;
            }
            Console.WriteLine(fileName);
            // The logger keeps the file open for writing, so it is read with shared access.
            using (var reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Console.Write(reader.ReadToEnd());
            }
        }
    }
}
