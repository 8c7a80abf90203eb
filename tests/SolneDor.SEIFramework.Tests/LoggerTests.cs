using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;
using NUnit.Framework;

namespace SolneDor.SEIFramework.Logging.Tests
{
    public class LoggerTests
    {
        [Test]
        public void OnlyMessagesAtOrAboveTheChosenLevelReachLog4net()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), appender);
            Logger.SetMessagePrefix("<Doors>");
            try
            {
                Logger.SetLogLevel("warning");
                Logger.Info("connected");
                Logger.Error("door forced");
            }
            finally
            {
                Logger.SetLogLevel(Logger.LogLevel.INF);
                Logger.SetMessagePrefix("");
            }

            var lines = appender.GetEvents().Select(e => e.RenderedMessage).ToList();
            Assert.AreEqual(1, lines.Count(l => l.Contains("door forced")));
            Assert.IsFalse(lines.Any(l => l.Contains("connected")));
            StringAssert.StartsWith("<Doors> [ERR]", lines.Single(l => l.Contains("door forced")));
        }
    }
}
