using System.IO;
using System.Linq;
using System.Reflection;
using NUnit.Framework;

namespace DortaVo.Tests
{
    public class LoggerTests
    {
        // The logger writes beside the program (or, with no program, beside its own assembly).
        static readonly string Dir = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? typeof(OLogger).Assembly).Location);
        static string LogOf(string project) => Path.Combine(Dir, project + ".txt");

        [TearDown]
        public void Clean()
        {
            foreach (var f in Directory.GetFiles(Dir, "DortaVoTest*.txt").Concat(new[] { Path.Combine(Dir, "debug.mode") }))
                File.Delete(f);
        }

        [Test]
        public void WritesEntriesUpToItsLevelToTheProjectFile()
        {
            var log = new OLogger("DortaVoTestLevel", true);
            log.WriteLine("kept entry", LogLevels.LOGGER_INFO);
            log.WriteLine("filtered entry", LogLevels.LOGGER_PROCESS);
            log.Close();

            string text = File.ReadAllText(LogOf("DortaVoTestLevel"));
            StringAssert.Contains("DortaVoTestLevel", text);
            StringAssert.Contains("Level: LOGGER_DEBUG(2)", text);
            StringAssert.Contains("kept entry", text);
            StringAssert.DoesNotContain("filtered entry", text);
        }

        [Test]
        public void ReadsTheLevelFromDebugMode()
        {
            File.WriteAllText(Path.Combine(Dir, "debug.mode"), "level=0\r\n");
            var log = new OLogger("DortaVoTestMode");
            log.WriteLine("debug entry", LogLevels.LOGGER_DEBUG);
            log.WriteLine("info entry", LogLevels.LOGGER_INFO);
            log.Close();

            string text = File.ReadAllText(LogOf("DortaVoTestMode"));
            StringAssert.Contains("info entry", text);
            StringAssert.DoesNotContain("debug entry", text);
        }

        [Test]
        public void LogsNothingWithoutDebugMode()
        {
            var log = new OLogger("DortaVoTestOff");
            log.WriteLine("entry");
            log.Close();
            Assert.IsFalse(File.Exists(LogOf("DortaVoTestOff")));
        }

        [Test]
        public void WrapperIsSharedPerProjectAndNamesItsCaller()
        {
            var wrapper = LoggerWrapper.GetInstance("DortaVoTestWrapper", true);
            Assert.AreSame(wrapper, LoggerWrapper.GetInstance("DortaVoTestWrapper"));
            wrapper.WriteLine("from the test");
            wrapper.FlushToLog();

            string line = File.ReadAllLines(LogOf("DortaVoTestWrapper")).Single(l => l.Contains("from the test"));
            StringAssert.Contains("LoggerTests:Void WrapperIsSharedPerProjectAndNamesItsCaller", line);
        }

        [Test]
        public void FlushKeepsTheLastHundredLinesOfAnOversizedFile()
        {
            File.WriteAllLines(LogOf("DortaVoTestTrim"), Enumerable.Range(0, 2000).Select(i => "old " + i + new string('x', 100)));
            var log = new OLogger("DortaVoTestTrim", true);
            log.LogSize = 1;    // raised to the minimum, 102,400 bytes
            log.WriteLine("new entry");
            log.Close();

            string[] lines = File.ReadAllLines(LogOf("DortaVoTestTrim"));
            Assert.AreEqual(100, lines.Count(l => l.StartsWith("old ")));
            Assert.IsTrue(lines.First().StartsWith("old 1900"));
            StringAssert.Contains("new entry", lines.Last());
        }

        [Test]
        public void ASecondCloseLeavesAnOversizedFileAsItIs()
        {
            var log = new OLogger("DortaVoTestTwice", true);
            log.LogSize = 1;
            log.Close();
            File.WriteAllLines(LogOf("DortaVoTestTwice"), Enumerable.Range(0, 2000).Select(i => "old " + i + new string('x', 100)));
            log.Close();    // as the finalizer does

            Assert.AreEqual(2000, File.ReadAllLines(LogOf("DortaVoTestTwice")).Length);
        }
    }
}
