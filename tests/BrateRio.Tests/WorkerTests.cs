using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NUnit.Framework;
using SolneDor.Base;

namespace BrateRio.Tests
{
    /// <summary>
    /// The VA worker as the VA service starts it, VMS_VA.exe &lt;moduleType&gt; &lt;configId&gt;, in an installation
    /// directory of its own. Under Mono a runtime stops at its start: Runtime.Start first sets the WPF dispatcher, whose
    /// wrapper (058's IDispatcherWrapper) names DispatcherOperation&lt;TResult&gt;, which Mono's WindowsBase lacks; so
    /// its login and registration at the core can't be reached here.
    /// </summary>
    [TestFixture]
    public class WorkerTests
    {
        private string _installDir;

        [SetUp]
        public void SetUp()
        {
            _installDir = Path.Combine(Path.GetTempPath(), "va-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_installDir);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_installDir, true);
        }

        private string ConfigFile => Path.Combine(_installDir, "conf", "va.conf.xml");

        private Process StartWorker(string arguments)
        {
            var start = new ProcessStartInfo(Path.Combine(TestContext.CurrentContext.TestDirectory, "VMS_VA.exe"), arguments) { UseShellExecute = false };
            start.EnvironmentVariables[Constants.ENVIRONMENT_INSTALL_DIR] = _installDir;
            return Process.Start(start);
        }

        [Test]
        public void TheWorkerLogsAsItsModuleTypeAndCreatesThatTypesRuntimeWithItsConfiguration()
        {
            var log = Path.Combine(_installDir, "log", "VA_DVR_4.log");
            using (var worker = StartWorker("9 4 nosyslog"))
            {
                for (int i = 0; i < 300 && !worker.HasExited && !(File.Exists(log) && Read(log).Contains("Config ID: 4")); i++)
                {
                    Thread.Sleep(100);
                }
                try
                {
                    worker.Kill();
                }
                catch (InvalidOperationException)
                {
                    // It ended on its own, between the loop's check and here.
                }
                worker.WaitForExit();
            }

            StringAssert.Contains("Load VA Process as Generic DVR module.", Read(log));
            var row = XDocument.Load(ConfigFile).Root.Elements("GenericDVRConfig").Single();
            Assert.AreEqual("4", (string)row.Element("ConfigID"), "the generic DVR runtime read (and so wrote) its configuration row");
        }

        [Test]
        public void AModuleTypeWithoutRuntimeOrTooFewArgumentsEndTheWorkerBeforeAnyModuleStarts()
        {
            foreach (var arguments in new[] { "1 4", "9" })
            {
                using (var worker = StartWorker(arguments))
                {
                    Assert.IsTrue(worker.WaitForExit(60000), arguments + ": the worker ends");
                }
            }
            Assert.IsFalse(File.Exists(ConfigFile), "no runtime read a configuration");
        }

        private static string Read(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
