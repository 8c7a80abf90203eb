using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NUnit.Framework;
using Ocularis;

namespace SynopsisAdapter.Tests
{
    /// <summary>
    /// The adapter is loaded as the client loads it, from the Adapters folder through the adapter
    /// repository, and talks to the server stand-in on 127.0.0.1.
    /// </summary>
    public class SynopsisAdapterTests
    {
        SynopsisServerStandIn _server;
        INVRAdapter _adapter;

        [OneTimeSetUp]
        public void FillAdaptersFolder()
        {
            string bin = Path.GetDirectoryName(typeof(NvrAdapterRepository).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(bin, "Adapters"));
            File.Copy(Path.Combine(bin, "SynopsisAdapter.dll"), Path.Combine(bin, "Adapters", "SynopsisAdapter.dll"), true);
            NvrAdapterRepository.UseExecutingAssembly.Set();
        }

        [SetUp]
        public void Start()
        {
            _server = new SynopsisServerStandIn();
            _adapter = NvrAdapterRepository.GetAvailable().Single(d => d.ToString() == "Synopsis").GetINVRAdapter();
        }

        [TearDown]
        public void Stop() { _server.Dispose(); }

        string Host { get { return "127.0.0.1:" + _server.Port; } }

        [Test]
        public void RepositoryCreatesTheAdapterThatDetectsTheServerAndLogsInWithoutAskingAgain()
        {
            _server.Pages["/"] = "<HTML><HEAD><TITLE>Welcome! - BriefCam</TITLE></HEAD></HTML>";
            Assert.IsTrue(_adapter.Detect(Host, TimeSpan.FromSeconds(10)));
            Assert.AreEqual(LoginResult.Success, _adapter.Login(Host, "user", "pass", Authentication.BASIC, TimeSpan.FromSeconds(10)));
            Assert.AreEqual(1, _server.Requests);
        }

        [Test]
        public void OtherPagesAndMissingServersAreNotDetected()
        {
            _server.Pages["/"] = "<HTML><HEAD><TITLE>Router</TITLE></HEAD></HTML>";
            Assert.AreEqual(LoginResult.Failure, _adapter.Login(Host, "user", "pass", Authentication.BASIC, TimeSpan.FromSeconds(10)));
            Assert.AreEqual(1, _server.Requests, "a login to a server not yet detected detects it first");

            _server.Dispose();
            Assert.IsFalse(_adapter.Detect(Host, TimeSpan.FromSeconds(10)));
            Assert.IsNotEmpty(_adapter.GetErrorString());
        }

        [Test]
        public void DetectGivesUpOnASilentServerAfterItsTimeout()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var watch = Stopwatch.StartNew();
                Assert.IsFalse(_adapter.Detect("127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port, TimeSpan.FromSeconds(1)));
                Assert.Less(watch.Elapsed, TimeSpan.FromSeconds(10));
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
