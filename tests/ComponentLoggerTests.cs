/*
 * Tests Logger.GetComponentLogger inside a LoggerScope whose own FileLogger is Logger's only sink.
 * One test checks that all seven levels reach a file in a folder named after the product. The
 * other checks level filtering, formatting only when arguments are given, and how an exception is
 * appended.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging;

namespace ZalriLio.Logging.Tests
{
    public class ComponentLoggerTests
    {
        [Fact]
        public void ComponentLoggerWritesAllSevenLevelsToTheCallersFileLogger()
        {
            using (var scope = new LoggerScope("JobE", LogLevel.All))
            {
                string path;
                // Nothing has been logged yet, so no file is open and the manager has no name to
                // report.
                Assert.False(scope.Manager.TryGetLogFileName(out path));

                var log = Logger.GetComponentLogger("Worker");
                log.LogVerbose("v");
                log.LogTrace("t");
                log.LogDebug("d");
                log.LogInformation("i");
                log.LogWarning("w");
                log.LogError("e");
                log.LogFatal("f");

                Assert.True(scope.Manager.TryGetLogFileName(out path));
                Assert.Equal(Path.Combine(scope.Folder, "JobE"), Path.GetDirectoryName(path));
                // Field 1 is the level name padded to seven characters and field 4 is the message.
                Assert.Equal(new[] { "Verbose|v", "Trace  |t", "Debug  |d", "Info   |i", "Warn   |w", "Error  |e", "Fatal  |f" },
                    LogFile.ReadLines(path).Select(line => line.Split('|')).Select(parts => parts[1] + "|" + parts[4]));
            }
        }

        [Fact]
        public void LoggerFiltersOnItsLevelFormatsOnlyWithArgsAndAppendsTheException()
        {
            using (var scope = new LoggerScope("Rules", LogLevel.Serious))
            {
                var log = Logger.GetComponentLogger("Rules");
                log.LogWarning("dropped {0}", 1);
                // Without arguments the text is not formatted, so the braces are written
                // unchanged.
                log.LogError("{kept} as is");
                log.LogError("formatted {0}", 7);
                log.LogFatal(new Exception("e1"));
                log.LogFatal(new Exception("e2"), "with {0}", "args");

                Assert.Equal(new[] { "{kept} as is", "formatted 7", "System.Exception: e1", "with args System.Exception: e2" },
                    LogFile.Messages(scope.File.Filename));
            }
        }
    }
}
