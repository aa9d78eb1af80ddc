/*
 * Tests the shared SharedUtilsLogManager instance: one logger per name, all four forms at every
 * level, how Level changes both what is written and IsXEnabled, and how a thread exception is
 * logged. Each test checks the newest lines of the reported file, which relies on tests running
 * one at a time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;
using ZalriLio.Logging.SharedUtilsLog;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;

namespace ZalriLio.Logging.Tests
{
    public class LogManagerTests
    {
        /// <summary>
        /// Reads every line of the file the manager currently writes to, failing the test if there
        /// is none.
        /// </summary>
        private static string[] CurrentLines()
        {
            string path;
            Assert.True(SharedUtilsLogManager.Instance.TryGetLogFileName(out path));
            return LogFile.ReadLines(path);
        }

        [Fact]
        public void GetLoggerHandsOutOneLogPerNameThatWritesToTheReportedFile()
        {
            var manager = SharedUtilsLogManager.Instance;
            var log = manager.GetLogger("JobA");
            // The same name gives the same ILog, and a Type, its generic form and its full name
            // all give one logger.
            Assert.Same(log, manager.GetLogger("JobA"));
            Assert.Same(manager.GetLogger(typeof(LogManagerTests).FullName), manager.GetLogger(typeof(LogManagerTests)));
            Assert.Same(manager.GetLogger(typeof(LogManagerTests)), manager.GetLogger<LogManagerTests>());

            log.Info("job a entry");

            // The logger's name fills the component field, padded to twenty characters.
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3}\|Info   \|JobA {16}\|\d+ *\|job a entry$", CurrentLines().Last());
        }

        [Fact]
        public void EveryLevelWritesPlainExceptionFormatAndProviderForms()
        {
            var log = SharedUtilsLogManager.Instance.GetLogger("JobB");
            var error = new InvalidOperationException("bad");
            var provider = new NumberFormatInfo { NumberDecimalSeparator = "," };
            // The provider forms format in SharedUtilsLog, so their text is written as it is.
            log.Debug("m"); log.Debug("m", error); log.DebugFormat("m {0}", 2); log.DebugFormat(provider, "{{m}} {0:F1}", 1.5);
            log.Info("m"); log.Info("m", error); log.InfoFormat("m {0}", 2); log.InfoFormat(provider, "{{m}} {0:F1}", 1.5);
            log.Warn("m"); log.Warn("m", error); log.WarnFormat("m {0}", 2); log.WarnFormat(provider, "{{m}} {0:F1}", 1.5);
            log.Error("m"); log.Error("m", error); log.ErrorFormat("m {0}", 2); log.ErrorFormat(provider, "{{m}} {0:F1}", 1.5);
            log.Fatal("m"); log.Fatal("m", error); log.FatalFormat("m {0}", 2); log.FatalFormat(provider, "{{m}} {0:F1}", 1.5);

            // For each level there are four lines: the plain message, the message followed by a
            // space and the exception's text, the formatted message, and the provider form, where
            // {{m}} becomes {m} and 1.5 is written with the provider's comma.
            var expected = new[] { "Debug  ", "Info   ", "Warn   ", "Error  ", "Fatal  " }
                .SelectMany(level => new[] { "m", "m System.InvalidOperationException: bad", "m 2", "{m} 1,5" }
                    .Select(message => level + "|" + message));
            // Five levels times four forms gives twenty entries, so the last twenty lines are
            // compared in order.
            var written = CurrentLines().Reverse().Take(20).Reverse()
                .Select(line => line.Split('|'))
                .Select(parts => parts[1] + "|" + parts[4]);
            Assert.Equal(expected, written);
        }

        [Fact]
        public void LevelChangesWhatIsWrittenAndWhatIsEnabled()
        {
            var manager = SharedUtilsLogManager.Instance;
            var log = manager.GetLogger("JobC");
            manager.Level = LogLevel.Serious;
            // The manager is shared, so the finally puts the level back to All for the other tests
            // even if an assertion fails.
            try
            {
                Assert.Equal(new[] { false, false, false, true, true },
                    new[] { log.IsDebugEnabled, log.IsInfoEnabled, log.IsWarnEnabled, log.IsErrorEnabled, log.IsFatalEnabled });
                log.Info("c info");
                log.Error("c error");
                log.Fatal("c fatal");
            }
            finally
            {
                manager.Level = LogLevel.All;
            }
            Assert.True(log.IsDebugEnabled);
            // The info entry was dropped, so the two newest lines are the error entry and the
            // fatal entry.
            Assert.Equal(new[] { "c error", "c fatal" }, CurrentLines().Reverse().Take(2).Reverse().Select(line => line.Split('|')[4]));
        }

        [Fact]
        public void ThreadExceptionIsWrittenAsWarningWithTheException()
        {
            SharedUtilsLogManager.Instance.OnApplicationThreadException(this, new ThreadExceptionEventArgs(new InvalidOperationException("thread failed")));

            // A thread exception becomes a Warn entry with a fixed message followed by the
            // exception, under a component name starting ZalriLio.Logging.Sha.
            Assert.Matches(@"\|Warn   \|ZalriLio\.Logging\.Sha\|\d+ *\|Thread exception occurred System\.InvalidOperationException: thread failed$", CurrentLines().Last());
        }
    }
}
