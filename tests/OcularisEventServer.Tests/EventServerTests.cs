using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;
using NUnit.Framework;
using OCAdapter;
using OcularisBase;

namespace OcularisEventServer.Tests
{
    /// <summary>
    /// One base stand-in on 127.0.0.1 for all tests: the proxy module and the adapter cache are
    /// process-wide singletons, as in the COM server, and share one adapter. The proxy module
    /// connects first, as a COM client would before using the cache.
    /// </summary>
    [SetUpFixture]
    public class Base
    {
        public const string Lobby = "cam-lobby", Gate = "cam-gate";
        public static OcularisBaseStandIn StandIn;
        public static int Basic = (int)Ocularis.Authentication.Basic;

        [OneTimeSetUp]
        public void Start()
        {
            StandIn = new OcularisBaseStandIn();
            BaseServer nvr = new BaseServer { ID = "nvr-1", Label = "Recorder 1", Driver = "ocularis" };
            nvr.Cameras.Add(new BaseCamera { ID = Lobby, Name = "Lobby", Presets = { "Door", "Desk" } });
            nvr.Cameras.Add(new BaseCamera { ID = Gate, Name = "Gate" });
            StandIn.Site.Servers.Add(nvr);
            StandIn.Site.Triggers.Add(new BaseTrigger { ID = "trg-siren", Name = "Siren" });
            StandIn.Site.Triggers.Add(new BaseTrigger { ID = "trg-light", Name = "Lights" });

            string host = StandIn.Host, user = "admin", password = "admin";
            OcuProxyModule.getInstance().ConnectBase(ref host, ref user, ref password, 1);
            Assert.That(Eventually(() => OcuProxyModule.getInstance().GetConnectionState() == 1), Is.True);
        }

        [OneTimeTearDown]
        public void Stop()
        {
            StandIn.Dispose();
        }

        public static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        public static bool WasFired(string triggerID)
        {
            return Eventually(() => { lock (StandIn.Fired) return StandIn.Fired.Contains(triggerID); });
        }
    }

    [TestFixture, NonParallelizable]
    public class OcEvtFifoTests
    {
        OcEvtFifo _fifo;

        [SetUp]
        public void Connect()
        {
            _fifo = new OcEvtFifo();
        }

        [TearDown]
        public void Disconnect()
        {
            _fifo.Disconnect();
        }

        // GetNextEvent returns the embedded COM interface IOcEvent, which only a COM client can name.
        OcEvent NextEvent()
        {
            return (OcEvent)typeof(OcEvtFifo).GetMethod("GetNextEvent").Invoke(_fifo, null);
        }

        OcEvent Next()
        {
            Base.Eventually(_fifo.HasEvent);
            return NextEvent();
        }

        [Test]
        public void TheBasesEventsFillTheFifo()
        {
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Assert.That(_fifo.IsConnected(), Is.True);
            DateTime now = DateTime.UtcNow;
            Base.StandIn.Send(new CameraEventMessage { CameraID = Base.Gate, Code = 101, Name = "Motion", Occurred = now });

            OcEvent ev = Next();
            Assert.That(new object[] { ev.DeviceId, ev.DeviceName, ev.EventCode, ev.EventName },
                Is.EqualTo(new object[] { Base.Gate, "Gate", 101, "Motion" }));
            Assert.That(DateTime.FromOADate(ev.EventTime), Is.EqualTo(now).Within(TimeSpan.FromSeconds(1)));
            Assert.That(_fifo.HasEvent(), Is.False);
            Assert.That(NextEvent(), Is.Null);
        }

        [Test]
        public void EventsFromBeforeTheLoginOrOfUnknownCamerasAreDropped()
        {
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Base.StandIn.Send(new CameraEventMessage { CameraID = Base.Lobby, Code = 101, Name = "Old", Occurred = DateTime.UtcNow.AddSeconds(-20) });
            Base.StandIn.Send(new CameraEventMessage { CameraID = "cam-unknown", Code = 101, Name = "Stray", Occurred = DateTime.UtcNow });
            Base.StandIn.Send(new CameraEventMessage { CameraID = Base.Lobby, Code = 104, Name = "Tamper", Occurred = DateTime.UtcNow });

            Assert.That(Next().EventName, Is.EqualTo("Tamper"));
            Assert.That(_fifo.HasEvent(), Is.False);
        }

        [Test]
        public void ACameraStatusIsQueuedOnlyWhenItsCodeChanges()
        {
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Base.StandIn.Send(new MessageTypes.StatusEvent(Base.Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera));
            Base.StandIn.Send(new MessageTypes.StatusEvent(Base.Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera));
            Base.StandIn.Send(new MessageTypes.StatusEvent("nvr-1", MessageTypes.StatusType.Offline, MessageTypes.SystemType.Recorder));
            Base.StandIn.Send(new MessageTypes.StatusEvent(Base.Gate, MessageTypes.StatusType.Offline, MessageTypes.SystemType.Camera));

            OcEvent online = Next();
            Assert.That(new object[] { online.DeviceId, online.DeviceName, online.EventCode }, Is.EqualTo(new object[] { Base.Gate, "Gate", -1 }));
            Assert.That(Next().EventCode, Is.EqualTo(-2));
            Assert.That(_fifo.HasEvent(), Is.False);
        }

        [Test]
        public void ConnectingAgainQueuesEachEventOnce()
        {
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Base.StandIn.Send(new CameraEventMessage { CameraID = Base.Gate, Code = 101, Name = "Motion", Occurred = DateTime.UtcNow });

            Assert.That(Next().EventName, Is.EqualTo("Motion"));
            Thread.Sleep(500);
            Assert.That(_fifo.HasEvent(), Is.False);
        }

        [Test]
        public void AMissingOrWrongLoginDoesNotConnect()
        {
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "", Base.Basic, 50000000), Is.False);
            Assert.That(_fifo.ConnectToOcularisBaseForEvents(Base.StandIn.Host, "admin", "wrong", Base.Basic, 50000000), Is.False);
            Assert.That(_fifo.IsConnected(), Is.False);
        }
    }

    [TestFixture, NonParallelizable]
    public class OcuProxyModuleTests
    {
        OcuProxyModule _proxy = OcuProxyModule.getInstance();

        [Test]
        public void GoingToAPresetReachesTheBase()
        {
            string preset = " 1 ";
            Assert.That(_proxy.ProxyGoToPreset(Base.Lobby, ref preset), Is.EqualTo(1));
            Assert.That(Base.Eventually(() => { lock (Base.StandIn.Commands) return Base.StandIn.Commands.Any(c =>
                c.CameraID == Base.Lobby && c.Command == "preset" && c.Value == 1); }), Is.True);
        }

        [Test]
        public void StartingATriggerReachesTheBase()
        {
            string trigger = " trg-light ";
            Assert.That(_proxy.ProxyStartTrigger(ref trigger), Is.EqualTo(1));
            Assert.That(Base.WasFired("trg-light"), Is.True);
        }

        [Test]
        public void TriggersAndPresetsAreListed()
        {
            Assert.That(_proxy.ProxyGetTotalTrigger(), Is.EqualTo(2));
            _proxy.ProxyGetTrigger(out string name, out string id, 1);
            Assert.That(new[] { name, id }, Is.EqualTo(new[] { "Lights", "trg-light" }));
            Assert.That(_proxy.ProxyGetPresetCount(Base.Lobby), Is.EqualTo(2));
            Assert.That(_proxy.ProxyGetPresetName(Base.Lobby, 1, out string presetGuid), Is.EqualTo("Desk"));
            Assert.That(presetGuid, Is.EqualTo("1"));
        }

        [Test]
        public void UnknownCamerasTriggersAndOffsetsGiveNothing()
        {
            string preset = "0", trigger = "TRG-SIREN", unknownPreset = "Roof";
            Assert.That(_proxy.ProxyGoToPreset("cam-unknown", ref preset), Is.EqualTo(0));
            Assert.That(_proxy.ProxyGoToPreset(Base.Lobby, ref unknownPreset), Is.EqualTo(0));
            Assert.That(_proxy.ProxyStartTrigger(ref trigger), Is.EqualTo(0), "trigger IDs match case-sensitively");
            Assert.That(_proxy.ProxyGetPresetName("cam-unknown", 0, out string presetGuid), Is.EqualTo("Error"));
            Assert.That(presetGuid, Is.EqualTo("Invalid"));
            _proxy.ProxyGetTrigger(out string name, out string id, 2);
            Assert.That(new[] { name, id }, Is.EqualTo(new[] { "", "" }));
        }
    }

    [TestFixture, NonParallelizable]
    public class NVRAdapterCacheTests
    {
        [Test]
        public void TheCacheLogsInAndListsTheCameras()
        {
            NVRAdapterCache cache = NVRAdapterCache.getInstance();
            Assert.That(cache.Login(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Assert.That(cache.Connected, Is.True);
            Assert.That(cache.GetCameraCount(), Is.EqualTo(2));
            Assert.That(cache.GetCamera(out object camera, 1), Is.True);
            Assert.That(((Ocularis.ICamera)camera).GetDisplayName(), Is.EqualTo("Gate"));
            Assert.That(cache.GetCamera(out camera, 2), Is.False);
        }

        [Test]
        public void FiringATriggerReachesTheBase()
        {
            NVRAdapterCache cache = new NVRAdapterCache();
            Assert.That(cache.Login(Base.StandIn.Host, "admin", "admin", Base.Basic, 50000000), Is.True);
            Assert.That(cache.GetTriggerCount(), Is.EqualTo(2));
            cache.FireTrigger(0);
            Assert.That(Base.WasFired("trg-siren"), Is.True);
            Assert.That(cache.FireTriggerById("trg-unknown"), Is.False);
        }

        [Test]
        public void AWrongLoginLeavesTheCacheWithoutAnAdapter()
        {
            NVRAdapterCache cache = new NVRAdapterCache();
            Assert.That(cache.Login(Base.StandIn.Host, "admin", "wrong", Base.Basic, 50000000), Is.False);
            Assert.That(cache.Connected, Is.False);
            Assert.That(cache.GetCameraCount(), Is.EqualTo(-1));
            Assert.That(cache.GetTrigger(out object trigger, 0), Is.False);
        }

        [Test]
        public void AnAdapterCachedForAnotherTokenIsDropped()
        {
            NVRAdapterCache cache = new NVRAdapterCache();
            OCAdapter.OCAdapter adapter = new OCAdapter.OCAdapter();
            cache.AddNVR(adapter, 7);
            cache.GetNVR(7, out object mine);
            Assert.That(mine, Is.SameAs(adapter));
            cache.GetNVR(9, out object other);
            Assert.That(other, Is.Null);
            cache.GetNVR(7, out mine);
            Assert.That(mine, Is.Null);
        }
    }

    [TestFixture, NonParallelizable]
    public class EventIdentifierProviderTests
    {
        [Test]
        public void TheIdentifiersAreReadFromTheNamedPipe()
        {
            string pipe = "ocevt-ids-" + Guid.NewGuid().ToString("N");
            using (Server<string> server = new Server<string>((ILog)(object)new OcEvtFifo(), pipe))
            using (EventIdentifierProvider provider = new EventIdentifierProvider((ILog)(object)new OcEvtFifo()))
            {
                server.PipeConnected += (s, e) => server.Write(e.Stream, "101\n104");
                server.Start();
                Assert.That(provider.Connect(".", pipe, 1000, 50), Is.True);
                Task<string> identifiers = Task.Run(() => provider.EventIdentifiers);
                Assert.That(identifiers.Wait(10000), Is.True);
                Assert.That(identifiers.Result, Is.EqualTo("101\n104"));

                provider.Disconnect();
                Assert.That(provider.EventIdentifiers, Is.EqualTo("101\n104"), "kept after the pipe is let go");
            }
        }
    }

    /// <summary>
    /// Registering the class factories with COM (CoRegisterClassObject) exists only on Windows, where
    /// Main then serves COM clients until WM_QUIT; elsewhere the call fails and Main reports it.
    /// </summary>
    [TestFixture, NonParallelizable, Platform(Exclude = "Win")]
    public class ProgramTests
    {
        [Test]
        public void MainReportsThatCOMCannotRegisterItsClassesHere()
        {
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                typeof(OcEvtFifo).Assembly.EntryPoint.Invoke(null, null);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.That(trace.ToString(), Does.Contain("Run COM threads").And.Contain("Exception in Main(): "));
        }
    }
}
