using System;
using System.IO;
using PExceptionLogger;
using Xunit;

namespace PExceptionLogger.Tests
{
    public class FileLoggerTests
    {
        [Fact]
        public void Log_WritesEachLevelToItsOwnFile_AndDropsDebug()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            PFileLogger logger = new PFileLogger(dir);
            string errorPath = logger.GetLogPath(eLogLevel.Error);

            logger.log("user", new PLoggerMessage { Message = "disk full", LogLevel = eLogLevel.eError });
            logger.log("user", new PLoggerMessage { Message = "details", LogLevel = eLogLevel.eDebug });
            logger.Shutdown();

            Assert.Equal(Path.Combine(dir, "Log Files"), Path.GetDirectoryName(errorPath));
            Assert.Contains("_Err_", Path.GetFileName(errorPath));
            // The writer threads flush after Shutdown returns.
            for (int i = 0; i < 50 && !File.ReadAllText(errorPath).Contains("disk full"); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("disk full", File.ReadAllText(errorPath));
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "Log Files")))
                Assert.DoesNotContain("details", File.ReadAllText(file));
        }

        /// <summary>Writes through the handler's own log on the calling thread, so no read races the writer thread.</summary>
        class DirectFileHandler : PFileEventHandler
        {
            public DirectFileHandler(string filename, int size) : base(filename, size) { }
            public void Write(PLoggerMessage message) { log(message); }
        }

        [Fact]
        public void Log_PastTheSizeCap_KeepsTheNewestEntries()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".psltmlog");
            // A 1 KB cap with entries of about 60 bytes: the file is trimmed many times.
            DirectFileHandler handler = new DirectFileHandler(path, 1);
            for (int i = 0; i < 40; i++)
                handler.Write(new PLoggerMessage { Message = "entry " + i.ToString("00"), LogLevel = eLogLevel.eError });
            handler.shutdown();

            string text = File.ReadAllText(path);
            Assert.Contains("[entry 38 ]", text);
            Assert.Contains("[entry 39 ]", text);
            Assert.DoesNotContain("[entry 00 ]", text);
            Assert.StartsWith("[", text);
        }
    }
}
