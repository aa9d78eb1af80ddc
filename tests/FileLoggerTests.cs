/*
 * Tests FileLogger on its own, each test in a fresh folder that it deletes afterwards. It covers
 * rolling an oversized file, trimming the product folder to a total size, deleting files older
 * than a number of days, NewFile, Flush and Dispose, and the layout and level filter of a line.
 * Entries land in a subfolder named after the product passed to Log.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;

namespace ZalriLio.Logging.Tests
{
    public class FileLoggerTests
    {
        /// <summary>
        /// Makes a zero-filled file of the given length with a chosen write time, so a test
        /// controls both the size and the age that the logger sees.
        /// </summary>
        private static string MakeFile(string folder, string name, int length, DateTime lastWriteTimeUtc)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, new byte[length]);
            File.SetLastWriteTimeUtc(path, lastWriteTimeUtc);
            return path;
        }

        [Fact]
        public void EveryHundredthEntryRollsAnOversizedFileOver()
        {
            var folder = LogFile.NewFolder();
            using (var logger = new FileLogger(folder, LogLevel.All) { MaxFileSize = 1000 })
            {
                for (var i = 1; i < 100; i++)
                {
                    logger.Log(LogLevel.Information, "Roll", "C", "entry " + i);
                }
                var first = logger.Filename;
                // Ninety-nine entries already exceed MaxFileSize, yet all of them are still in the
                // first file.
                Assert.True(new FileInfo(first).Length > logger.MaxFileSize);

                // The hundredth entry is the one that rolls the file over, so it already goes into
                // the new file, with entry 101 after it.
                logger.Log(LogLevel.Information, "Roll", "C", "entry 100");
                logger.Log(LogLevel.Information, "Roll", "C", "entry 101");

                Assert.NotEqual(first, logger.Filename);
                Assert.Equal(99, LogFile.Messages(first).Length);
                Assert.Equal(new[] { "entry 100", "entry 101" }, LogFile.Messages(logger.Filename));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OldestFilesAreDeletedDownTo80PercentOfMaxTotalSizeInARelativeFolder()
        {
            var folder = Path.Combine("SharedUtilsLogTests", Guid.NewGuid().ToString("N"));
            var productFolder = Path.Combine(folder, "Trim");
            Directory.CreateDirectory(productFolder);
            var now = DateTime.UtcNow;
            // Names run against age, so only the write time can give the order.
            foreach (var name in new[] { "a", "b", "c", "d", "e" })
            {
                MakeFile(productFolder, name + ".dat", 1000, now.AddHours(-1 - name[0]));
            }

            // With MaxTotalSize 0 the first open deletes nothing, so the five old files and the
            // new log make six.
            using (var logger = new FileLogger(folder, LogLevel.All) { MaxTotalSize = 0 })
            {
                logger.Log(LogLevel.Information, "Trim", "C", "first");
                Assert.Equal(6, Directory.GetFiles(productFolder).Length);

                // Stored as 4200, so the folder of 5000 bytes and a line goes down to 3360.
                logger.MaxTotalSize = 4000;
                var first = logger.Filename;
                logger.NewFile();

                // By write time e and d are the oldest. Deleting e leaves about 4000 bytes plus
                // the line, still above 3360. Deleting d leaves about 3000 plus the line, so a, b,
                // c and both log files stay.
                Assert.Equal(new[] { "a.dat", "b.dat", "c.dat", Path.GetFileName(first), Path.GetFileName(logger.Filename) }.OrderBy(name => name),
                    Directory.GetFiles(productFolder).Select(Path.GetFileName).OrderBy(name => name));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FilesOfTheProductOlderThanDaysToKeepAreDeletedWhenAFileIsOpened()
        {
            var folder = LogFile.NewFolder();
            var productFolder = Path.Combine(folder, "Age");
            Directory.CreateDirectory(productFolder);
            // The write time is set to now, so only the date in the name can make a file old.
            Func<string, int, string> make = (product, days) =>
                MakeFile(productFolder, product + "-" + DateTime.Now.AddDays(-days).ToString("yyyy_MM_dd_HH_mm_ss") + "_0.log", 10, DateTime.UtcNow);
            var old = make("Age", 40);
            var recent = make("Age", 10);
            var otherProduct = make("Other", 40);

            using (var logger = new FileLogger(folder, LogLevel.All) { DaysToKeep = 0 })
            {
                logger.Log(LogLevel.Information, "Age", "C", "first");
                Assert.True(File.Exists(old));

                logger.DaysToKeep = 30;
                // With DaysToKeep 0 the first open kept even the 40-day-old file. Opening the next
                // file now deletes only this product's file older than 30 days.
                logger.NewFile();

                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(otherProduct));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NewFileFlushAndDispose()
        {
            var folder = LogFile.NewFolder();
            var logger = new FileLogger(folder, LogLevel.All);
            // Before any entry no file is open, and Flush has nothing to do.
            logger.Flush();
            logger.Log(LogLevel.Information, "New", "C", "one");
            var first = logger.Filename;

            logger.NewFile();
            logger.Log(LogLevel.Information, "New", "C", "two");
            logger.Flush();

            Assert.NotEqual(first, logger.Filename);
            Assert.Equal(new[] { "one" }, LogFile.Messages(first));
            Assert.Equal(new[] { "two" }, LogFile.Messages(logger.Filename));
            // While the logger is open, its file cannot be opened exclusively, which shows that
            // the logger still holds it.
            Assert.Throws<IOException>(() => new FileStream(logger.Filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());

            logger.Dispose();

            Assert.True(logger.IsDisposed);
            // After Dispose the exclusive open succeeds, so the file has been released, and
            // Filename still gives the last file.
            new FileStream(logger.Filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LineLayoutAndLevelFilter()
        {
            var folder = LogFile.NewFolder();
            using (var logger = new FileLogger(folder, LogLevel.Serious))
            {
                logger.Log(LogLevel.Warning, "Line", "Short", "dropped");
                logger.Log(LogLevel.Error, "Line", "Short", "kept");
                logger.Log(LogLevel.Serious, "Line", "AComponentNameLongerThanTwenty", "named");
                // A combined flag is still written under Serious but has no level name, so its
                // level field is seven spaces.
                logger.Log(LogLevel.Error | LogLevel.Warning, "Line", "C", "blank");

                var lines = LogFile.ReadLines(logger.Filename);
                Assert.Equal(3, lines.Length);
                // A line is the time to milliseconds, the level padded to seven, the component
                // padded or cut to twenty, a number field, then the message.
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}\|Error  \|Short {15}\|\d+ *\|kept$", lines[0]);
                Assert.Matches(@"\|Serious\|AComponentNameLonger\|\d+ *\|named$", lines[1]);
                Assert.Matches(@"\| {7}\|C {19}\|\d+ *\|blank$", lines[2]);
            }
            Directory.Delete(folder, true);
        }
    }
}
