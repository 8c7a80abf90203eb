using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.DataAccess;
using SolneDor.VersatileApplicationBase.AVExport;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The AV export module: an export job's files are delivered to the FTP server of the module's configuration or
    /// mailed through the installation's SMTP server, each announced as the camera's automated export, and an export
    /// that can't be encoded ends its job as failed. The installation is the core server stand-in's; the FTP and SMTP
    /// servers are small listeners on 127.0.0.1.
    /// </summary>
    [TestFixture]
    public class AvExportTests
    {
        private CoreServer _core;
        private Guid _installationId;
        private string _root;

        [SetUp]
        public void SetUp()
        {
            _root = Path.Combine(Path.GetTempPath(), "avexport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_root, "Gate_ftp"));
            File.WriteAllBytes(Path.Combine(_root, "Gate_ftp", "Gate.avi"), Encoding.ASCII.GetBytes("RIFF....AVI LIST"));

            ProductInfo.SetCurrentProduct(Product.Axis);
            BusinessLogic.Tests.WpfUnderMono.Resolve();
            _core = new CoreServer();
            _core.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            _core.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            _core.AddEntity(Below(new Profile { ID = 30, Name = "Services", Type = EntityType.UserGroup, Enabled = true }, 0));
            _core.AddUser(Below(new User { ID = 20, Name = "avexport", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            _core.Start(0);
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = _core.Port, User = "avexport", Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            _installationId = login.ReturnValue;
        }

        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = -1;
            return vmsEntity;
        }

        [TearDown]
        public void TearDown()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
            _core.Dispose();
            Directory.Delete(_root, true);
            Environment.SetEnvironmentVariable(Base.Constants.ENVIRONMENT_INSTALL_DIR, null);
        }

        private FtpJob Upload(AvExportConfiguration configuration)
        {
            var done = new ManualResetEventSlim();
            var job = new FtpJob { LocalRootDirectory = _root, LocalSubDirectory = "Gate_ftp", VideoSourceID = 41, VideoSourceName = "Gate", MediaTimeStart = 1000, MediaTimeStop = 5000, FinishedAction = done.Set };
            using (var handler = new FtpHandler(configuration))
            {
                handler.SetInstallationID(_installationId);
                handler.StartJob(job);
                Assert.IsTrue(done.Wait(TimeSpan.FromSeconds(20)), "the upload ends");
            }
            return job;
        }

        private VideoSourceAutomatedExport AutomatedExport()
        {
            for (int i = 0; i < 50; i++)
            {
                var found = _core.Events.FirstOrDefault(e => e.Type == EventType.VideoSourceAutomatedExport);
                if (found != null)
                {
                    return (VideoSourceAutomatedExport)HeavyweightEventFactory.CreateFromVmsEvent(found);
                }
                Thread.Sleep(100);
            }
            Assert.Fail("no automated export announced");
            return null;
        }

        [Test]
        public void AnExportsFilesAreUploadedToTheFtpServerAndAnnouncedAsTheCamerasAutomatedExport()
        {
            using (var ftp = new FtpServer())
            {
                var configuration = new AvExportConfiguration(new System.IO.Abstractions.FileSystem()) { FtpHost = "127.0.0.1", FtpPort = ftp.Port, FtpUser = "export", FtpPassPlain = "pa55" };

                var job = Upload(configuration);

                Assert.IsTrue(job.JobSuccessful);
                Assert.AreEqual("export/pa55", ftp.Login, "the stored password is decrypted for the login");
                Assert.AreEqual("RIFF....AVI LIST", Encoding.ASCII.GetString(ftp.Files["Gate.avi"]));
                var announced = AutomatedExport();
                Assert.AreEqual(41, announced.SourceID);
                Assert.AreEqual("127.0.0.1", announced.ExportTarget);
            }
        }

        [Test]
        public void WhenThePrimaryFtpServerRefusesTheSecondaryGetsTheExport()
        {
            using (var primary = new FtpServer { Refuse = true })
            using (var secondary = new FtpServer())
            {
                var configuration = new AvExportConfiguration(new System.IO.Abstractions.FileSystem())
                {
                    FtpHost = "127.0.0.1", FtpPort = primary.Port, FtpUser = "export", FtpPassPlain = "pa55",
                    SecondaryFtpHost = "localhost", SecondaryFtpPort = secondary.Port, SecondaryFtpUser = "backup", SecondaryFtpPassPlain = "b4ck"
                };

                var job = Upload(configuration);

                Assert.IsTrue(job.JobSuccessful);
                Assert.AreEqual(0, primary.Files.Count);
                Assert.AreEqual("backup/b4ck", secondary.Login);
                Assert.IsTrue(secondary.Files.ContainsKey("Gate.avi"));
            }
        }

        [Test]
        public void AnExportIsMailedWithItsFilesToTheRecipientsAndASenderWithoutDomainGetsOne()
        {
            using (var smtp = new SmtpServer())
            {
                var job = new EmailJob
                {
                    SmtpConfiguration = new ServerInfo { Enabled = true, Server = "127.0.0.1", Port = smtp.Port, Sender = "vms" },
                    Subject = "Gate forced",
                    Body = "See the attached video.",
                    Recipients = new[] { "guard@example.com", "chief@example.com" },
                    FullFilenames = new[] { Path.Combine(_root, "Gate_ftp", "Gate.avi") },
                    VideoSourceID = 41,
                    VideoSourceName = "Gate"
                };
                var handler = new EmailHandler();
                handler.SetInstallationID(_installationId);

                handler.StartJob(job);
                job.BlockUntilJobIsDone();

                Assert.IsTrue(job.JobSuccessful);
                Assert.AreEqual("<vms@system.info>", smtp.From);
                CollectionAssert.AreEquivalent(new[] { "<guard@example.com>", "<chief@example.com>" }, smtp.Recipients);
                StringAssert.Contains("Subject: Gate forced", smtp.Data);
                StringAssert.Contains("filename=Gate.avi", smtp.Data.Replace("\"", ""));
                Assert.AreEqual("guard@example.com,chief@example.com", AutomatedExport().ExportTarget);
            }
        }

        [Test]
        public void AJobFileWithLineBreaksAfterItsDeclarationAndAtItsEndIsLoaded()
        {
            var file = Path.Combine(_root, "Gate.job");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<ExportJob>\r\n<CameraID>41</CameraID>\r\n<StartTimestamp>1000</StartTimestamp>\r\n<StopTimestamp>5000</StopTimestamp>\r\n</ExportJob>\r\n");

            var job = ExportJobDescription.Load(file);

            Assert.IsNotNull(job);
            Assert.AreEqual(41, job.CameraID);
            Assert.AreEqual(1000, job.MediaTimeStart);
            Assert.AreEqual(5000, job.MediaTimeStop);
        }

        [Test, Timeout(30000)]
        public void AnExportThatCannotBeEncodedFailsItsJobAndARepeatedJobGetsAFolderOfItsOwn()
        {
            Environment.SetEnvironmentVariable(Base.Constants.ENVIRONMENT_INSTALL_DIR, _root);
            // (Privacy masks need WPF colours, which Mono lacks.)
            var handler = new VideoHandler(new AvExportConfiguration(new System.IO.Abstractions.FileSystem()) { SuppressPrivacyMasksInAviExportService = true });
            handler.SetInstallationID(_installationId);
            var camera = new VideoSourceEntity { ID = 99, Name = "Deleted camera" };

            var folders = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                var job = new EncodingJob { MediaTimeStart = 1000, MediaTimeStop = 5000, SubDirectory = "Deleted_email", FileName = "Deleted" };
                handler.StartJob(job, camera);
                job.BlockUntilJobIsDone();

                Assert.IsFalse(job.JobSuccessful);
                Assert.AreEqual((int)ErrorCode.MediaExportErrorAviFileWrite, job.Error);
                Assert.IsFalse(handler.JobRunning);
            }

            var videos = Path.Combine(_root, "Tools", "AVExport", "videos");
            CollectionAssert.AreEquivalent(new[] { "Deleted_email", "Deleted_email_01" }, Directory.GetDirectories(videos).Select(Path.GetFileName));
        }

        /// <summary>
        /// An FTP server on 127.0.0.1 that keeps the files stored to it (passive mode); a refusing one answers every
        /// store with 550.
        /// </summary>
        private sealed class FtpServer : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
            public string Login;
            public bool Refuse;

            public FtpServer()
            {
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var client = _listener.AcceptTcpClient();
                            new Thread(() => Serve(client)) { IsBackground = true }.Start();
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            private void Serve(TcpClient client)
            {
                using (client)
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    TcpListener data = null;
                    string user = null;
                    writer.WriteLine("220 ready");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string command = line.Split(' ')[0].ToUpperInvariant();
                        string argument = line.Length > command.Length ? line.Substring(command.Length + 1) : "";
                        switch (command)
                        {
                            case "USER": user = argument; writer.WriteLine("331 password"); break;
                            case "PASS": Login = user + "/" + argument; writer.WriteLine("230 logged in"); break;
                            case "PWD": writer.WriteLine("257 \"/\""); break;
                            case "PASV":
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int port = ((IPEndPoint)data.LocalEndpoint).Port;
                                writer.WriteLine($"227 Entering Passive Mode (127,0,0,1,{port / 256},{port % 256})");
                                break;
                            case "STOR":
                                if (Refuse)
                                {
                                    writer.WriteLine("550 refused");
                                    break;
                                }
                                writer.WriteLine("150 sending");
                                using (var connection = data.AcceptTcpClient())
                                using (var content = new MemoryStream())
                                {
                                    connection.GetStream().CopyTo(content);
                                    Files[Path.GetFileName(argument)] = content.ToArray();
                                }
                                data.Stop();
                                writer.WriteLine("226 stored");
                                break;
                            case "QUIT": writer.WriteLine("221 bye"); return;
                            default: writer.WriteLine("200 ok"); break;
                        }
                    }
                }
            }

            public void Dispose() => _listener.Stop();
        }

        /// <summary>An SMTP server on 127.0.0.1 that keeps the sender, the recipients and the data of the mail sent.</summary>
        private sealed class SmtpServer : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Recipients = new List<string>();
            public string From;
            public string Data;

            public SmtpServer()
            {
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        using (var client = _listener.AcceptTcpClient())
                        using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                        using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                        {
                            writer.WriteLine("220 ready");
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                string upper = line.ToUpperInvariant();
                                if (upper.StartsWith("MAIL FROM:")) From = line.Substring(10).Trim();
                                if (upper.StartsWith("RCPT TO:")) Recipients.Add(line.Substring(8).Trim());
                                if (upper == "DATA")
                                {
                                    writer.WriteLine("354 send");
                                    var text = new StringBuilder();
                                    while ((line = reader.ReadLine()) != null && line != ".")
                                    {
                                        text.AppendLine(line);
                                    }
                                    Data = text.ToString();
                                }
                                if (upper == "QUIT")
                                {
                                    writer.WriteLine("221 bye");
                                    return;
                                }
                                writer.WriteLine("250 ok");
                            }
                        }
                    }
                    catch (SocketException)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public void Dispose() => _listener.Stop();
        }
    }
}
