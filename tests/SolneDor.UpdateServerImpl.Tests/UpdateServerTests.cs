using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel.Web;
using System.Text;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.UpdateServer;
using SolneDor.UpdateServer.Enums;
using SolneDor.UpdateServerImpl;
using SolneDor.UpdateServerImpl.Helper;

namespace SolneDor.UpdateServerImpl.Tests
{
    /// <summary>
    /// An installation directory of its own for each test (SolneDorINSTALL), with the server
    /// configuration and the stored update, patch and group files of an earlier run.
    /// </summary>
    public abstract class InstallationTest
    {
        protected string Install;
        protected string ConfDir => Path.Combine(Install, "conf");
        protected string UpdateDir => FileUtils.CombinePath(Install, @"Tools\Update\UpdateService\Updates\x86\");
        protected string Update64Dir => FileUtils.CombinePath(Install, @"Tools\Update\UpdateService\Updates\x64\");
        protected string PatchDir => FileUtils.CombinePath(Install, @"Tools\Update\UpdateService\Patches\");

        [SetUp]
        public void CreateInstallation()
        {
            Install = Path.Combine(Path.GetTempPath(), "upd080_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfDir);
            Environment.SetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR, Install);
            Write("updateserver.conf.xml", new ServerConfiguration { Port = FreePort(), DownloadFromInternet = DownloadOption.Disabled, RemoteLocation = "", RemoteUser = "", RemotePasswordPlain = "" });
            Write("upd.conf.xml", new UpdateInformation { Path = UpdateDir, Version = "", Md5sum = new string[0] });
            Write("upd64.conf.xml", new UpdateInformation { Path = Update64Dir, Version = "", Md5sum = new string[0] });
            Write("patch.conf.xml", new PatchInformation { Path = PatchDir, Md5sum = new string[0] });
            Write("clientsAndGroups.xml", new Groups { GroupList = { new Group { GroupName = "default" } } });
        }

        [TearDown]
        public void RemoveInstallation()
        {
            Environment.SetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR, null);
            try { Directory.Delete(Install, true); } catch (IOException) { }
        }

        protected void Write<T>(string file, T data)
        {
            using (var stream = File.Create(Path.Combine(ConfDir, file)))
                new XmlSerializer(typeof(T)).Serialize(stream, data);
        }

        protected T Read<T>(string file)
        {
            using (var stream = File.OpenRead(Path.Combine(ConfDir, file)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        protected UpdateServerControl CreateControl(IDownloadManagerFactory factory = null, IUploadManager uploadManager = null)
        {
            return new UpdateServerControl(Oem.CAYUGA, factory, uploadManager, new FileSystem());
        }

        protected static ClientInformation Client(string address, params string[] features)
        {
            return new ClientInformation { IPAdress = address, InstalledSolneDorVersion = "7.4.3_05", InstalledFeatures = features.ToList(), AppliedPatchesForThisVersion = new List<string>() };
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    public class ServiceStartTests : InstallationTest
    {
        private class StartedUpdateServer : UpdateServer
        {
            public void Start() => OnStart(new string[0]);
            public void End() => OnStop();
        }

        private const string TestContextSlot = "NUnit.Framework.TestExecutionContext";

        /// <summary>
        /// NUnit keeps its test context, a remoting object, in the logical call context that each remote call
        /// carries (the server, logging to NUnit's console in this process, hands one back); the server takes
        /// no such object, and a client of the update server, in a process of its own, sends none.
        /// </summary>
        private static T Remote<T>(Func<T> call)
        {
            CallContext.FreeNamedDataSlot(TestContextSlot);
            return call();
        }

        [Test]
        public void TheStartedServiceAnswersAClientOverItsRemotingPortAndKeepsItInTheDefaultGroup()
        {
            int port = Read<ServerConfiguration>("updateserver.conf.xml").Port;
            var service = new StartedUpdateServer();
            service.Start();
            object testContext = CallContext.GetData(TestContextSlot);
            UpdateInformation first, second;
            string[] clients;
            try
            {
                ChannelServices.RegisterChannel(new TcpClientChannel("updateClient", null), false);
                var server = (SolneDorUpdateServer)Activator.GetObject(typeof(SolneDorUpdateServer), "tcp://127.0.0.1:" + port + "/server");

                first = Remote(() => server.UpdatesAvailable(Client("10.1.1.5")));
                second = Remote(() => server.UpdatesAvailable(Client("10.1.1.5")));
                clients = Remote(() => ((ISolneDorUpdateServerGui)server).GetAllClients().Select(c => c.IPAdress).ToArray());
            }
            finally
            {
                CallContext.SetData(TestContextSlot, testContext);
                service.End();
            }
            Assert.That(first.Md5sum, Is.Empty, "a client of no group yet gets nothing");
            Assert.That(second.Path, Is.EqualTo(UpdateDir), "known, it gets the update of its group");
            Assert.That(clients, Is.EqualTo(new[] { "10.1.1.5" }));
            Assert.That(Read<Groups>("clientsAndGroups.xml").GroupList.Single().ClientInformations.Single().IPAdress, Is.EqualTo("10.1.1.5"));
        }

        [Test]
        public void AFreshInstallationWithoutServerConfigurationStopsWithoutPublishingTheServer()
        {
            foreach (string file in Directory.GetFiles(ConfDir))
                File.Delete(file);
            int channels = ChannelServices.RegisteredChannels.Length;
            var service = new StartedUpdateServer();

            service.Start();
            service.End();

            Assert.That(ChannelServices.RegisteredChannels.Length, Is.EqualTo(channels), "no remoting channel without a configured port");
            Assert.That(File.Exists(Path.Combine(ConfDir, "updateserver.conf.xml")), Is.False, "no configuration is made up and stored");
        }
    }

    public class GroupTests : InstallationTest
    {
        [Test]
        public void GroupsAndTheirClientsAreKeptInTheGroupFile()
        {
            UpdateServerControl control = CreateControl();
            control.SendInformation(Client("10.1.1.7"));

            Assert.That(control.AddOrUpdateGroup(new Group { GroupName = "lobby", ClientInformations = { Client("10.1.1.7") }, Restart = true }), Is.True);
            Assert.That(control.RenameGroup("lobby", "hall"), Is.True);

            UpdateServerControl restarted = CreateControl();
            Assert.That(restarted.GroupExists("hall"), Is.True);
            Assert.That(restarted.RestartNecessary(Client("10.1.1.7")), Is.True);
            Assert.That(restarted.GetAllGroupsWithClients().GroupList.Single(g => g.GroupName == "default").ClientInformations, Is.Empty,
                "a client moved into a group leaves the default group");

            Assert.That(restarted.DeleteGroup("hall"), Is.True);
            Groups stored = Read<Groups>("clientsAndGroups.xml");
            Assert.That(stored.GroupList.Select(g => g.GroupName), Is.EqualTo(new[] { "default" }));
            Assert.That(stored.GroupList[0].ClientInformations.Single().IPAdress, Is.EqualTo("10.1.1.7"), "the clients of a deleted group go back to the default group");
            Assert.That(restarted.RestartNecessary(Client("10.1.1.7")), Is.False, "the default group never restarts");
        }

        [Test]
        public void DeletedAndClearedClientsAreGoneFromTheFileAndRenamingAMissingGroupFails()
        {
            UpdateServerControl control = CreateControl();
            control.SendInformation(Client("10.1.1.8"));
            control.SendInformation(Client("10.1.1.9"));
            control.SendInformation(Client(" "));

            Assert.That(control.DeleteFollowingClients(new List<string> { "10.1.1.8" }), Is.True);
            Assert.That(Read<Groups>("clientsAndGroups.xml").GroupList[0].ClientInformations.Select(c => c.IPAdress), Is.EqualTo(new[] { "10.1.1.9" }));
            control.ClearClientList();
            Assert.That(Read<Groups>("clientsAndGroups.xml").GroupList[0].ClientInformations, Is.Empty);
            Assert.That(control.RenameGroup("nowhere", "x"), Is.False);
        }

        [Test]
        public void ClientsWithoutAddressAreDroppedFromTheGroupFileOnStart()
        {
            Write("clientsAndGroups.xml", new Groups { GroupList = { new Group { GroupName = "default", Clients = { "10.1.1.3" }, ClientInformations = { new ClientInformation { IPAdress = "" } } } } });

            UpdateServerControl control = CreateControl();

            Assert.That(control.GetAllClients().Select(c => c.IPAdress), Is.EqualTo(new[] { "10.1.1.3" }), "old address lists become clients, blank ones go");
        }
    }

    public class UpdateInformationTests : InstallationTest
    {
        [Test]
        public void UpdateAndPatchInformationSetThroughTheGuiIsStoredAndReadAgain()
        {
            UpdateServerControl control = CreateControl();
            control.SetUpdateInformation(new UpdateInformation { Path = UpdateDir, Version = "7.4.4", Md5sum = new[] { "aa;SolneDor_Cayuga.msi" } },
                new UpdateInformation { Path = Update64Dir, Version = "7.4.4", Md5sum = new[] { "bb;SolneDor_Cayuga.msi" } },
                new PatchInformation { Path = PatchDir, Md5sum = new[] { "cc;Core_7.4.3_06.zip" } });

            UpdateServerControl restarted = CreateControl();

            Assert.That(restarted.GetUpdateInformation().Md5sum, Is.EqualTo(new[] { "aa;SolneDor_Cayuga.msi" }));
            Assert.That(restarted.GetUpdateInformation64().Version, Is.EqualTo("7.4.4"));
            Assert.That(restarted.GetPatchInformation().Md5sum, Is.EqualTo(new[] { "cc;Core_7.4.3_06.zip" }));
        }

        [Test]
        public void StoredInformationOfAnotherDirectoryIsClearedOnStart()
        {
            Write("upd.conf.xml", new UpdateInformation { Path = "/elsewhere/", Version = "7.4.4", Md5sum = new[] { "aa;x.msi" } });

            UpdateServerControl control = CreateControl();

            Assert.That(control.GetUpdateInformation().Path, Is.EqualTo(UpdateDir));
            Assert.That(control.GetUpdateInformation().Version, Is.Empty);
            Assert.That(Read<UpdateInformation>("upd.conf.xml").Md5sum, Is.Empty);
        }

        [Test]
        public void DistributingDownloadedPatchesListsTheirChecksums()
        {
            Directory.CreateDirectory(PatchDir);
            File.WriteAllText(Path.Combine(PatchDir, "Core_7.4.3_06.zip"), "");
            Write("updateserver.conf.xml", new ServerConfiguration { DownloadFromInternet = DownloadOption.Disabled, OnlinePatchesAvailable = true, RemoteLocation = "", RemoteUser = "", RemotePasswordPlain = "" });
            UpdateServerControl control = CreateControl();

            Assert.That(control.UpdateOrPatchesReadyForDistribution(), Is.True);
            Assert.That(control.StartDistributingPatchesAndUpdate(), Is.True);

            Assert.That(control.GetPatchInformation().Md5sum, Is.EqualTo(new[] { "d41d8cd98f00b204e9800998ecf8427e;Core_7.4.3_06.zip" }));
            Assert.That(control.UpdateOrPatchesReadyForDistribution(), Is.False);
            Assert.That(Read<ServerConfiguration>("updateserver.conf.xml").OnlinePatchesAvailable, Is.False);
        }

        [Test]
        public void AClientWithBVIFeaturesTurnsOnFetchingTheirPatches()
        {
            var factory = new Mock<IDownloadManagerFactory>();
            UpdateServerControl control = CreateControl(factory.Object);

            control.PatchesAvailable(Client("10.1.1.4", "Core"));
            factory.Verify(f => f.EnableFetchingRALVETOPatches(), Times.Never);
            control.PatchesAvailable(Client("10.1.1.4", "Core", "BVIClient"));
            factory.Verify(f => f.EnableFetchingRALVETOPatches(), Times.Once);
        }

        [Test]
        public void PatchVersionsAndTheHighestLicensedVersionComeFromTheClients()
        {
            var clients = new List<ClientInformation>
            {
                new ClientInformation { InstalledSolneDorVersion = "7.4.3_05", SolneDorVersionInLicense = "7.5.0" },
                new ClientInformation { InstalledSolneDorVersion = "7.4.3.2" },
                new ClientInformation { InstalledSolneDorVersion = "7.3.1_01", SolneDorVersionInLicense = "7.4.9" },
                null
            };

            Assert.That(FileInformationHandler.GetVersionsForPatches(clients), Is.EqualTo(new[] { "7.4.3", "7.3.1" }));
            Assert.That(FileInformationHandler.GetVersionString(clients, "7.4.3"), Is.EqualTo("7.5.0"));
            Assert.That(FileInformationHandler.GetVersionString(clients, "8.0.0"), Is.EqualTo("8.0.0"));
        }
    }

    public class UpdatePackageTests : InstallationTest
    {
        private class TimedControl : UpdateServerControl
        {
            public TimedControl(IDownloadManagerFactory factory) : base(Oem.CAYUGA, factory, null, new FileSystem()) { }
            public void TimerElapses() => CheckAndDownloadTimer_Elapsed(CheckAndDownloadTimer, null);
            public bool TimerRuns => CheckAndDownloadTimer.Enabled;
        }

        private static void Package(string zip, string content)
        {
            using (var stream = new ZipOutputStream(File.Create(zip)))
            {
                stream.PutNextEntry(new ZipEntry("ISSetupPrerequisites/setup.ini"));
                stream.PutNextEntry(new ZipEntry("SolneDor_Cayuga.msi"));
                byte[] bytes = Encoding.ASCII.GetBytes(content);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        [Test]
        public void DownloadedPackagesAreExtractedByTheirNameUnderAnX86InstallationFolder()
        {
            string x86Install = Install + " (x86)";
            Directory.Move(Install, x86Install);
            Install = x86Install;
            Environment.SetEnvironmentVariable(Constants.ENVIRONMENT_INSTALL_DIR, Install);
            string downloads = FileUtils.CombinePath(Install, @"Tools\Update\UpdateService\Updates\");
            Directory.CreateDirectory(downloads);
            Package(Path.Combine(downloads, "SolneDor_V7.5.0_x86.zip"), "x86 package");
            Package(Path.Combine(downloads, "SolneDor_V7.5.0_x64.zip"), "x64 package");
            Write("updateserver.conf.xml", new ServerConfiguration { DownloadFromInternet = DownloadOption.Disabled, OnlineUpdatesAvailable = true, RemoteLocation = "", RemoteUser = "", RemotePasswordPlain = "" });
            UpdateServerControl control = CreateControl();

            Assert.That(control.StartDistributingPatchesAndUpdate(), Is.True);

            Assert.That(File.ReadAllText(Path.Combine(UpdateDir, "SolneDor_Cayuga.msi")), Is.EqualTo("x86 package"));
            Assert.That(File.ReadAllText(Path.Combine(Update64Dir, "SolneDor_Cayuga.msi")), Is.EqualTo("x64 package"));
            Assert.That(control.GetUpdateInformation64().Md5sum, Does.Contain(FileInformationHandler.ComputeMd5Sum(Path.Combine(Update64Dir, "SolneDor_Cayuga.msi"), new FileSystem()) + ";SolneDor_Cayuga.msi"));
        }

        [Test]
        public void TheDailyCheckKeepsRunningWhenAClientsLicenceVersionHasTwoParts()
        {
            string offered = Path.Combine(Install, "offered");
            Directory.CreateDirectory(Path.Combine(offered, "Patches", "7.4.3"));
            File.WriteAllText(Path.Combine(offered, "Patches", "7.4.3", "index.txt"), "");
            var factory = new Mock<IDownloadManagerFactory>();
            factory.Setup(f => f.CreateDownloadManager(It.IsAny<string>())).Returns((string dir) => new DownloadManager(Oem.CAYUGA, dir, new Uri(offered + "/"), null, false));
            var control = new TimedControl(factory.Object);
            Write("updateserver.conf.xml", new ServerConfiguration { DownloadFromInternet = DownloadOption.WebDownload, RemoteLocation = "", RemoteUser = "", RemotePasswordPlain = "" });
            Assert.That(control.LoadConfiguration(), Is.True);
            // The server's own major and minor version, so the comparison reaches the missing third part.
            string[] own = FileVersionInfo.GetVersionInfo(typeof(UpdateServerControl).Assembly.Location).FileVersion.Split('.');
            ClientInformation client = Client("10.1.1.6");
            client.SolneDorVersionInLicense = own[0] + "." + own[1];
            control.SendInformation(client);

            control.TimerElapses();

            Assert.That(control.TimerRuns, Is.True, "the next check is still due");
        }
    }

    public class UploadManagerTests
    {
        private string _dir;

        [SetUp]
        public void CreateDirectories()
        {
            _dir = Path.Combine(Path.GetTempPath(), "upl080_" + Guid.NewGuid().ToString("N"));
            foreach (string d in new[] { "x86", "x64", "patches" })
                Directory.CreateDirectory(Path.Combine(_dir, d));
            File.WriteAllText(Path.Combine(_dir, "x86", "SolneDor_Cayuga.msi"), "x86 package");
            File.WriteAllText(Path.Combine(_dir, "x64", "SolneDor_Cayuga.msi"), "x64 package");
            File.WriteAllText(Path.Combine(_dir, "patches", "Core_7.4.3_06.zip"), "patch");
        }

        [TearDown]
        public void RemoveDirectories() => Directory.Delete(_dir, true);

        private UploadManager Create(IRemoteEndpointReader reader)
        {
            return new UploadManager(new FileSystem(), Path.Combine(_dir, "x86"), Path.Combine(_dir, "x64"), Path.Combine(_dir, "patches"), reader);
        }

        [Test]
        public void ClientsCheckAndGetTheUpdateAndPatchFilesOverRest()
        {
            int port = InstallationTest.FreePort();
            var host = new WebServiceHost(Create(new RemoteEndpointReader()), new Uri("http://127.0.0.1:" + port + "/"));
            host.Open();
            try
            {
                var web = new WebClient();
                string root = "http://127.0.0.1:" + port + "/";
                Assert.That(web.DownloadString(root + "CheckFile/SolneDor_Cayuga.msi"), Is.EqualTo("true"));
                Assert.That(web.DownloadString(root + "GetFile/SolneDor_Cayuga.msi"), Is.EqualTo("x86 package"));
                Assert.That(web.DownloadString(root + "GetFile64/SolneDor_Cayuga.msi"), Is.EqualTo("x64 package"));
                Assert.That(web.DownloadString(root + "GetFile/Core_7.4.3_06.zip"), Is.EqualTo("patch"));
                Assert.That(web.DownloadString(root + "CheckFile64/missing.zip"), Is.EqualTo("false"));
                var notFound = Assert.Throws<WebException>(() => web.DownloadString(root + "GetFile/missing.zip"));
                Assert.That(((HttpWebResponse)notFound.Response).StatusCode, Is.EqualTo(HttpStatusCode.NotFound));
            }
            finally
            {
                host.Close();
            }
        }

        [Test]
        public void OnlyTenClientsDownloadAtOnceUntilOneFinishesOrTimesOut()
        {
            string address = null;
            var reader = new Mock<IRemoteEndpointReader>();
            reader.Setup(r => r.GetIpAddress()).Returns(() => address);
            UploadManager manager = Create(reader.Object);

            for (int i = 0; i < UploadManager.MaxConcurrentDownloads; i++)
            {
                address = "10.0.0." + i;
                Assert.That(manager.CheckFile("SolneDor_Cayuga.msi"), Is.True);
            }
            address = "10.0.0.99";
            Assert.That(manager.CheckFile("SolneDor_Cayuga.msi"), Is.False, "the eleventh has to wait");
            address = "10.0.0.0";
            Assert.That(manager.CheckFile64("SolneDor_Cayuga.msi"), Is.True, "one already downloading goes on");
            manager.FinishedFile();
            address = "10.0.0.99";
            Assert.That(manager.CheckFile("SolneDor_Cayuga.msi"), Is.True);
            Assert.That(manager.CheckFile("..") || manager.CheckFile("../x86/SolneDor_Cayuga.msi"), Is.False, "only plain file names");

            address = "10.0.0.98";
            Assert.That(manager.CheckFile("SolneDor_Cayuga.msi"), Is.False);
            manager.OnClientStatusUpdate(new List<ClientInformation> { new ClientInformation { RemoteClientIpAdress = "10.0.0.1" } });
            Assert.That(manager.CheckFile("SolneDor_Cayuga.msi"), Is.True);
        }
    }
}
