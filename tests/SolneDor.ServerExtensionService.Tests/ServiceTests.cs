using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.Transcoding;

namespace SolneDor.ServerExtensionService.Tests
{
    /// <summary>
    /// The VA service, started in the console (-console) in an installation directory of its own, with the VA worker
    /// (VMS_VA.exe) beside it.
    /// </summary>
    [TestFixture]
    public class ServiceTests
    {
        private string _installDir;

        [SetUp]
        public void SetUp()
        {
            _installDir = Path.Combine(Path.GetTempPath(), "vasvc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_installDir);
            Environment.SetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR, _installDir);
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR, null);
            Directory.Delete(_installDir, true);
        }

        /// <summary>
        /// Starts the service with one configured module: a transcoding module of configuration 5, as the configuration
        /// writes it; 32 bit, so that its worker is the VMS_VA.exe beside the service (a 64-bit one sits in the sibling
        /// folder with "64" appended). Its worker writes the log file returned in workerLog.
        /// </summary>
        private Process StartServiceWithOneModule(out string workerLog)
        {
            var config = new VideoAnalyticsConfigTranscodingEngine(new FileSystem());
            config.Read(5);
            config.Force32Bit = true;
            config.Write();

            var start = new ProcessStartInfo(Path.Combine(TestContext.CurrentContext.TestDirectory, "SolneDor.ServerExtensionService.exe"), "-console")
            {
                UseShellExecute = false, RedirectStandardInput = true
            };
            start.EnvironmentVariables[Constants.ENVIRONMENT_INSTALL_DIR] = _installDir;
            // The service starts the worker as <folder>\VMS_VA.exe; Mono takes the part before the last '/' for the
            // worker's application base, so MONO_PATH names the folder its assemblies are in.
            start.EnvironmentVariables["MONO_PATH"] = TestContext.CurrentContext.TestDirectory;
            workerLog = Path.Combine(_installDir, "log", "VA_STE_5.log");
            return Process.Start(start);
        }

        [Test]
        public void TheServiceStartsAWorkerForEachConfiguredModuleWithItsTypeAndConfigurationNumber()
        {
            using (var service = StartServiceWithOneModule(out string workerLog))
            {
                try
                {
                    // The service waits 30 seconds for the system before it starts the workers.
                    for (int i = 0; i < 900 && !File.Exists(workerLog); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.IsTrue(File.Exists(workerLog), "the worker of module type 3, configuration 5, was started");
                    service.StandardInput.WriteLine();
                    Assert.IsTrue(service.WaitForExit(30000), "the service stops");
                }
                finally
                {
                    if (!service.HasExited)
                    {
                        service.Kill();
                    }
                }
            }
        }

        [Test]
        public void AServiceStoppedWhileItWaitsForTheSystemStartsNoWorker()
        {
            using (var service = StartServiceWithOneModule(out string workerLog))
            {
                try
                {
                    service.StandardInput.WriteLine();
                    Assert.IsTrue(service.WaitForExit(60000), "the service stops");
                    Assert.IsFalse(File.Exists(workerLog), "no worker was started");
                }
                finally
                {
                    if (!service.HasExited)
                    {
                        service.Kill();
                    }
                }
            }
        }
    }
}
