using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;

namespace SolneDor.ServerExtensionProcessController.Tests
{
    public class ProcessManagerTests
    {
        [Test]
        public void ManagerStartsItsChildRestartsItWhenItExitsAndStopsIt()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Assert.Ignore("The child is the system's sleep program.");

            // The manager starts ProcessPath\ProcessName, which Mono resolves as a path.
            string processPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(processPath);
            File.Copy("/bin/sleep", Path.Combine(processPath, "sleep"));

            ProcessManager manager = ProcessManager.CreateProcessController();
            manager.ProcessPath = processPath;
            manager.ProcessName = "sleep";
            manager.ProcessArguments = "1";
            manager.Description = "child";
            manager.RestartMode = -1;
            manager.RestartDelay = TimeSpan.FromMilliseconds(100);

            var messages = new List<string>();
            var started = new Semaphore(0, 10);
            var stopped = new ManualResetEvent(false);
            manager.Message += (sender, e, message, error, ex) =>
            {
                lock (messages)
                    messages.Add(message);
                if (message == "Process started.")
                    started.Release();
            };
            manager.RunStateChanged += (sender, e) =>
            {
                if (!manager.Runstate)
                    stopped.Set();
            };

            try
            {
                Assert.IsTrue(manager.Start(false));
                Assert.IsTrue(started.WaitOne(5000));
                Assert.IsTrue(manager.Runstate);

                // The child ends by itself after a second and is started again after RestartDelay.
                Assert.IsTrue(started.WaitOne(10000), "not restarted");
                lock (messages)
                    Assert.Contains("Process [child] exited [0].", messages);

                manager.Stop();
                Assert.IsTrue(stopped.WaitOne(10000), "not stopped");
                Assert.IsFalse(manager.ProcessRunning);
                Assert.IsFalse(started.WaitOne(1500), "restarted after Stop");
            }
            finally
            {
                manager.Stop();
                Directory.Delete(processPath, true);
            }
        }

        [Test]
        public void AFailedStartAndAStopBeforeTheNextStartLeaveTheChildToStartAndRestart()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Assert.Ignore("The child is the system's sleep program.");

            string processPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(processPath);

            ProcessManager manager = ProcessManager.CreateProcessController();
            manager.ProcessPath = processPath;
            manager.ProcessName = "sleep";
            manager.ProcessArguments = "1";
            manager.RestartMode = -1;
            manager.RestartDelay = TimeSpan.FromMilliseconds(100);
            var started = new Semaphore(0, 10);
            manager.Message += (sender, e, message, error, ex) =>
            {
                if (message == "Process started.")
                    started.Release();
            };

            try
            {
                Assert.IsFalse(manager.Start(false), "the program is not there yet");
                manager.Stop();
                File.Copy("/bin/sleep", Path.Combine(processPath, "sleep"));

                Assert.IsTrue(manager.Start(false));
                Assert.IsTrue(started.WaitOne(5000));
                Assert.IsTrue(started.WaitOne(10000), "not restarted");
            }
            finally
            {
                manager.Stop();
                Directory.Delete(processPath, true);
            }
        }
    }
}
