using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// The program as a user starts it: from its folder, with the access-control server stand-in
    /// running, "/username:operator /password:secret".
    /// </summary>
    [TestFixture, Apartment(ApartmentState.STA), NonParallelizable]
    public class StartTests
    {
        internal static readonly string[] Login = { "/username:operator", "/password:secret" };
        internal static AccessControlServer.Server Server;
        internal static string Folder;

        [OneTimeSetUp]
        public void StartServer()
        {
            Folder = TestContext.CurrentContext.TestDirectory;
            Environment.CurrentDirectory = Folder;
            foreach (string database in Directory.GetFiles(Path.Combine(Folder, "AccessControl"), "*.mdb"))
                File.Delete(database);
            Server = new AccessControlServer.Server("AccessControl");
            Server.Start();
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            Server.Stop();
            Environment.CurrentDirectory = Folder;
        }

        [Test]
        public void StartReadsTheConfigurationLogsInAndShowsTheMainForm()
        {
            ProgramRun.Run(Login, GetType(), "Start");
            Assert.That(Server.Received, Has.Some.StartsWith("<Authorize User=\"operator\""));
        }

        private static IEnumerable<Func<bool>> Start(ProgramRun run)
        {
            yield return () => ProgramRun.MainForm != null && ProgramRun.MainForm.Visible && MainForm.userID == 1;
            MainForm form = ProgramRun.MainForm;
            yield return () => form.camerasNVR.Count == 2;
            Assert.That(form.camerasNVR.Values, Has.All.EqualTo("NVR1"));
            Assert.That(MainForm.globalParams["companyname"], Is.EqualTo("Milestone"));
        }

        [Test]
        public void StartWithoutConfigurationSaysSoAndEnds()
        {
            string empty = Path.Combine(Path.GetTempPath(), "vplus-noconfig");
            Directory.CreateDirectory(empty);
            Environment.CurrentDirectory = empty;
            List<string> messages;
            try
            {
                messages = ProgramRun.Run(Login, GetType(), "Nothing", 30);
            }
            finally
            {
                Environment.CurrentDirectory = Folder;
            }
            Assert.That(messages, Is.EqualTo(new[] { "Failed to load configV+.xml " }));
        }

        private static IEnumerable<Func<bool>> Nothing(ProgramRun run)
        {
            yield break;
        }
    }
}
