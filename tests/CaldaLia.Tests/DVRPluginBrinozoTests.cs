using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CaldaLia;
using NUnit.Framework;
using SolneDor.DVRPluginAPI;
using SolneDor.DVRPluginBase;

namespace SolneDor.DVRBrinozo.Tests
{
    public class DVRPluginBrinozoTests
    {
        private static DVRPluginInfo _info;
        private GamsDevice _device;
        private DVRPlugin _plugin;
        private static readonly DateTime Ten = DateTime.Today.AddHours(10);

        /// <summary>
        /// Copies the built plug-in and the SDK into DVRPlugins\x86\Brinozo and has the loader find it from four
        /// folders below, where it looks.
        /// </summary>
        [OneTimeSetUp]
        public void LoadFromThePluginFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "brinozo-" + Guid.NewGuid().ToString("N"));
            var folder = Directory.CreateDirectory(Path.Combine(root, "DVRPlugins", "x86", "Brinozo")).FullName;
            foreach (var dll in new[] { "CaldaLia.dll", "CaldaLia.GamsSDK.dll" })
                File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, dll), Path.Combine(folder, dll));
            var startDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(root, "bin", "a", "b", "c")).FullName;
            try
            {
                _info = new DVRPluginLoader().LoadPlugins().Single(p => p.TypeOfPlugin.Name == "DVRPluginBrinozo");
            }
            finally
            {
                Environment.CurrentDirectory = startDirectory;
            }
            Assert.AreEqual(folder, _info.PluginPath);
        }

        [SetUp]
        public void PutTheDeviceOnTheNetwork()
        {
            _device = new GamsDevice { Host = "localhost", Port = 6783, Username = "Amministratore", Password = "12345" };
            _device.Cameras.Add(new Camera { id = 1, coder_name = "H264", camera_name = "Gate" });
            _device.Cameras.Add(new Camera { id = 2, coder_name = "MPEG4-IREF", camera_name = "Yard" });
            GamsDevice.Network.Add(_device);
            _plugin = _info.CreateNewInstance();
            _plugin.SetExternalServiceParameters("localhost", 6783);
            _plugin.SetCredentials("Amministratore", "12345");
        }

        [TearDown]
        public void TakeItOff()
        {
            _plugin.Shutdown();
            GamsDevice.Network.Remove(_device);
        }

        private static T Next<T>(BlockingCollection<T> received)
        {
            T item;
            Assert.IsTrue(received.TryTake(out item, 5000), "nothing came");
            return item;
        }

        private static long Ms(DateTime time)
        {
            return TimeConverter.DateTimeToLong(time);
        }

        [Test]
        public void TheLoadedPlugin_LogsInListsCamerasDeliversLiveFramesAndRecordedRanges()
        {
            var live = new BlockingCollection<Tuple<int, DVRCodec, byte[]>>();
            _plugin.OnLiveFrameEvent += (channel, codec, type, width, height, data, time) => { live.Add(Tuple.Create(channel, codec, data)); return DVRError.OK; };
            _device.Capture(1, Ten, new byte[] { 1 }, 640, 480);
            _device.Capture(1, Ten.AddSeconds(90), new byte[] { 2 }, 640, 480);

            Assert.AreEqual(DVRError.OK, _plugin.Init());
            Assert.AreEqual(2, _plugin.GetNumberOfChannels());

            Assert.AreEqual(DVRError.OK, _plugin.StartLiveStreaming(1));
            _device.Capture(2, DateTime.Now, new byte[] { 7, 7 }, 640, 480);
            var frame = Next(live);
            Assert.AreEqual(Tuple.Create(1, DVRCodec.MPEG4_IREF), Tuple.Create(frame.Item1, frame.Item2));
            CollectionAssert.AreEqual(new byte[] { 7, 7 }, frame.Item3);

            List<DVRRange> ranges;
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, -1, -1, out ranges));
            Assert.AreEqual(1, ranges.Count);
            Assert.AreEqual(Ms(Ten), ranges[0].Start);
            Assert.AreEqual(Ms(Ten.AddMinutes(2)) - 1, ranges[0].Stop);
        }

        [Test]
        public void Init_TellsWrongCredentialsFromAnUnreachableDevice_AndNothingStreamsWithoutIt()
        {
            _plugin.SetCredentials("Amministratore", "54321");
            Assert.AreEqual(DVRError.UsernameOrPasswordWrong, _plugin.Init());
            Assert.AreEqual(DVRError.UnknownError, _plugin.StartLiveStreaming(0));

            _plugin.SetCredentials("Amministratore", "12345");
            _plugin.SetExternalServiceParameters("localhost", 6784);
            Assert.AreEqual(DVRError.DeviceNotReachable, _plugin.Init());
        }

        [Test]
        public void GetRecordingInfo_AnswersTheSameMinutesFromTheCacheAndAsksTheDeviceForOthers()
        {
            _device.Capture(1, Ten, new byte[] { 1 }, 640, 480);
            Assert.AreEqual(DVRError.OK, _plugin.Init());
            long from = Ms(DateTime.Today), to = Ms(DateTime.Today.AddHours(23));
            List<DVRRange> first, cached, asked;
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, from, to, out first));

            _device.Capture(1, Ten.AddHours(2), new byte[] { 2 }, 640, 480);
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, from, to + 30000, out cached));
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, from, to + 60000, out asked));

            Assert.AreEqual(1, first.Count);
            Assert.AreEqual(1, cached.Count);
            Assert.AreEqual(new[] { Ms(Ten), Ms(Ten.AddHours(2)) }, asked.Select(r => r.Start).ToArray());
        }

        [Test]
        public void GetRecordingInfo_WithoutTheTimelineApi_ReadsHoursAndTenMinuteSlots()
        {
            _device.RecCapabilities = 0;
            _device.Capture(1, Ten, new byte[] { 1 }, 640, 480);
            _device.Capture(1, Ten.AddMinutes(15), new byte[] { 2 }, 640, 480);
            _device.Capture(1, Ten.AddMinutes(20), new byte[] { 3 }, 640, 480);
            Assert.AreEqual(DVRError.OK, _plugin.Init());

            List<DVRRange> ranges;
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, Ms(DateTime.Today), Ms(DateTime.Today.AddDays(1)) - 1, out ranges));

            Assert.AreEqual(new[] { Ms(Ten), Ms(Ten.AddMinutes(20)) }, ranges.Select(r => r.Start).ToArray());
            Assert.AreEqual(new[] { Ms(Ten.AddMinutes(10)) - 1, Ms(Ten.AddMinutes(30)) - 1 }, ranges.Select(r => r.Stop).ToArray());
        }

        [Test]
        public void GetRecordingInfo_WithoutTheTimelineApi_AskedFromLaterInTheDay_KeepsTheSlotTimes()
        {
            _device.RecCapabilities = 0;
            _device.Capture(1, Ten, new byte[] { 1 }, 640, 480);
            Assert.AreEqual(DVRError.OK, _plugin.Init());

            List<DVRRange> ranges;
            Assert.AreEqual(DVRError.OK, _plugin.GetRecordingInfo(0, Ms(Ten.AddMinutes(-30)), Ms(DateTime.Today.AddDays(1)) - 1, out ranges));

            Assert.AreEqual(Ms(Ten), ranges.Single().Start);
        }

        [Test]
        public void ArchiveStreaming_SendsFramesFromTheStartOn_AndARestartInsideThemNeedsNoNewConnection()
        {
            var start = Ten.AddMilliseconds(500);
            for (int i = 0; i < 4; i++)
                _device.Capture(1, Ten.AddMilliseconds(i * 250), new byte[] { (byte)i }, 640, 480);
            var sent = new BlockingCollection<Tuple<string, byte>>();
            _plugin.OnArchiveFrameEvent += (channel, session, codec, type, width, height, data, time) => { sent.Add(Tuple.Create(session, data[0])); return DVRError.OK; };
            Assert.AreEqual(DVRError.OK, _plugin.Init());

            Assert.AreEqual(DVRError.OK, _plugin.StartArchiveStreaming(0, "first", 1, Ms(start), null));
            var firstSession = new[] { Next(sent), Next(sent) };
            Assert.AreEqual(DVRError.OK, _plugin.StopArchiveStreaming(0, "first"));
            GamsDevice.Network.Remove(_device);
            Assert.AreEqual(DVRError.OK, _plugin.StartArchiveStreaming(0, "second", 1, Ms(start.AddMilliseconds(250)), null));
            var secondSession = Next(sent);

            Assert.AreEqual(new[] { Tuple.Create("first", (byte)2), Tuple.Create("first", (byte)3) }, firstSession);
            Assert.AreEqual(Tuple.Create("second", (byte)3), secondSession);
        }

        [Test]
        public void ADeviceLeavingTheNetwork_IsReportedWhileStreaming()
        {
            var errors = new BlockingCollection<DVRError>();
            _plugin.ErrorEvent += errors.Add;
            Assert.AreEqual(DVRError.OK, _plugin.Init());
            Assert.AreEqual(DVRError.OK, _plugin.StartLiveStreaming(0));

            GamsDevice.Network.Remove(_device);

            Assert.AreEqual(DVRError.ConnectionClosedByServer, Next(errors));
        }

        [Test]
        public void LiveStreamingRightAfterAnArchiveSession_StartsAndShowsEachLiveFrameOnce()
        {
            _device.Capture(1, Ten, new byte[] { 1 }, 640, 480);
            _device.Capture(1, Ten.AddMilliseconds(250), new byte[] { 2 }, 640, 480);
            var archived = new BlockingCollection<byte>();
            var live = new BlockingCollection<byte>();
            _plugin.OnArchiveFrameEvent += (channel, session, codec, type, width, height, data, time) => { archived.Add(data[0]); return DVRError.OK; };
            _plugin.OnLiveFrameEvent += (channel, codec, type, width, height, data, time) => { live.Add(data[0]); return DVRError.OK; };
            Assert.AreEqual(DVRError.OK, _plugin.Init());
            Assert.AreEqual(DVRError.OK, _plugin.StartArchiveStreaming(0, "review", 1, Ms(Ten), null));
            Assert.AreEqual(1, Next(archived));
            Assert.AreEqual(DVRError.OK, _plugin.StopArchiveStreaming(0, "review"));

            Assert.AreEqual(DVRError.OK, _plugin.StartLiveStreaming(0));
            _device.Capture(1, DateTime.Now, new byte[] { 9 }, 640, 480);

            Assert.AreEqual(9, Next(live));
            byte again;
            Assert.IsFalse(live.TryTake(out again, 1000), "the replay went on as live frames");
        }
    }
}
