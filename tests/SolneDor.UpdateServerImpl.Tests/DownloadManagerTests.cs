using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using NUnit.Framework;
using SolneDor.UpdateServer;
using SolneDor.UpdateServer.Enums;

namespace SolneDor.UpdateServerImpl.Tests
{
    public class DownloadManagerTests
    {
        private HttpListener _listener;
        private readonly Dictionary<string, string> _served = new Dictionary<string, string>();
        private string _dir;
        private int _port;

        [SetUp]
        public void StartUploadProxy()
        {
            _dir = Path.Combine(Path.GetTempPath(), "dl080_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            _port = InstallationTest.FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        [TearDown]
        public void StopUploadProxy()
        {
            _listener.Close();
            Directory.Delete(_dir, true);
        }

        // A local upload proxy: answers each path with what the test put there.
        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch (Exception) { return; }
                string body;
                context.Response.StatusCode = _served.TryGetValue(context.Request.Url.AbsolutePath, out body) ? 200 : 404;
                byte[] bytes = Encoding.ASCII.GetBytes(body ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Md5(string text)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", "").ToLower();
        }

        [Test]
        public void PatchesOfTheClientsFeaturesAreFetchedAndDamagedOnesNamed()
        {
            _served["/Patches/7.4.3/index.txt"] = Md5("core") + ";Core_7.4.3_06.zip\n" + Md5("bvi") + ";_BVIClient_7.4.3_02.zip\n"
                + Md5("opc") + ";_OPC_7.4.3_01.zip\n" + Md5("viewer") + ";_Viewer_x86_7.4.3_03.zip";
            _served["/Patches/7.4.3/Core_7.4.3_06.zip"] = "core";
            _served["/Patches/7.4.3/_BVIClient_7.4.3_02.zip"] = "bvi";
            _served["/Patches/7.4.3/_Viewer_x86_7.4.3_03.zip"] = "damaged";
            var factory = new DownloadManagerFactory(Oem.CAYUGA);
            DownloadManager manager = factory.CreateDownloadManager(_dir, false, "127.0.0.1", _port, new NetworkCredential());
            manager.AddVersion("7.4.3");
            var clients = new List<ClientInformation> { new ClientInformation { InstalledFeatures = new List<string> { "Core", "BVIClient", "OfflineViewer.x86" } } };

            Assert.That(manager.CheckForNewPatches(clients), Is.True);
            var finished = new ManualResetEventSlim();
            manager.StartPatchDownloadAsync();
            manager.StartPatchDownloadCallback = finished.Set;
            Assert.That(finished.Wait(TimeSpan.FromSeconds(20)), Is.True);

            Assert.That(Directory.GetFiles(_dir), Is.EquivalentTo(new[] { Path.Combine(_dir, "Core_7.4.3_06.zip"), Path.Combine(_dir, "_Viewer_x86_7.4.3_03.zip") }),
                "no patches of features no client has, and none of BVI until asked for");
            Assert.That(manager.ErrorList, Is.EqualTo(new[] { "_Viewer_x86_7.4.3_03.zip" }));
            File.Delete(Path.Combine(_dir, "_Viewer_x86_7.4.3_03.zip"));

            manager.EnableFetchingBVIPatches();
            Assert.That(manager.CheckForNewPatches(clients), Is.True);
            _served.Remove("/Patches/7.4.3/index.txt");
            Assert.That(manager.CheckForNewPatches(clients), Is.False);
            Assert.That(manager.ErrorOccur, Is.True, "an unreachable list is an error, so the server retries later");
        }
    }
}
