using System;
using System.IO;
using System.Linq;
using System.Threading;
using NUnit.Framework;
using OCAdapter;
using OcuEventMonitor;
using OcularisBase;

namespace OcuEventMonitor.Tests
{
    /// <summary>
    /// The COM host's jobs of OcuEvents, logged in through OCAdapter at the base stand-in on 127.0.0.1.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class OcuEventsTests
    {
        const string Lobby = "cam-lobby", Gate = "cam-gate";
        OcularisBaseStandIn _base;
        OcuEvents _events;
        string _logDirectory;

        [SetUp]
        public void Start()
        {
            _base = new OcularisBaseStandIn();
            BaseServer nvr = new BaseServer { ID = "nvr-1", Label = "Recorder 1", Driver = "ocularis" };
            nvr.Cameras.Add(new BaseCamera { ID = Lobby, Name = "Lobby", LiveUrl = "rtsp://nvr-1/lobby", Presets = { "Door", "Desk" } });
            nvr.Cameras.Add(new BaseCamera { ID = Gate, Name = "Gate", LiveUrl = "rtsp://nvr-1/gate" });
            _base.Site.Servers.Add(nvr);
            _logDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(_logDirectory);
            _events = new OcuEvents();
        }

        [TearDown]
        public void Stop()
        {
            _base.Dispose();
            Directory.Delete(_logDirectory, true);
        }

        OcuEvent NextEvent()
        {
            for (int i = 0; i < 50 && !_events.HasEvent(); i++)
                Thread.Sleep(100);
            return _events.GetNextEvent();
        }

        [Test]
        public void AWrongPasswordDoesNotConnect()
        {
            Assert.That(_events.Connect(_base.Host, "admin", "wrong", _logDirectory, false), Is.False);
            Assert.That(_events.isConnected(), Is.False);
            Assert.That(_events.isOnline(), Is.False);
        }

        [Test]
        public void OnlyRecentMotionEventsAreQueued()
        {
            Assert.That(_events.Connect(_base.Host, "admin", "admin", _logDirectory, false), Is.True);
            Assert.That(_events.isOnline(), Is.True);
            Assert.That(_events.GetOcuVersion(), Is.EqualTo("5.2.0.1"));

            _base.Send(new CameraEventMessage { CameraID = Lobby, Code = 101, Name = "Old motion", Occurred = DateTime.UtcNow.AddSeconds(-20) });
            _base.Send(new CameraEventMessage { CameraID = Lobby, Code = 7, Name = "Tamper", Occurred = DateTime.UtcNow });
            _base.Send(new CameraEventMessage { CameraID = Gate, Code = 101, Name = "Motion", Occurred = DateTime.UtcNow });

            OcuEvent ev = NextEvent();
            Assert.That(new[] { ev.deviceId, ev.alertId, ev.alertName }, Is.EqualTo(new[] { Gate, "_motion", "Motion" }));
            Assert.That(_events.HasEvent(), Is.False);
            Assert.That(_events.GetNextEvent().alertId, Is.Null);
        }

        [Test]
        public void ASecondConnectConnectsAgainAndQueuesEachEventOnce()
        {
            Assert.That(_events.Connect(_base.Host, "admin", "admin", _logDirectory, false), Is.True);
            Assert.That(_events.Connect(_base.Host, "admin", "admin", _logDirectory, false), Is.True);

            _base.Send(new CameraEventMessage { CameraID = Gate, Code = 101, Name = "Motion", Occurred = DateTime.UtcNow });
            _base.Send(new CameraEventMessage { CameraID = Lobby, Code = 101, Name = "Motion", Occurred = DateTime.UtcNow });

            Assert.That(new[] { NextEvent().deviceId, NextEvent().deviceId }, Is.EqualTo(new[] { Gate, Lobby }));
        }

        [Test]
        public void ACameraStatusIsQueuedOnlyWhenItChanges()
        {
            Assert.That(_events.Connect(_base.Host, "admin", "admin", _logDirectory, true), Is.True);
            Assert.That(_events.GetCameraStatus(Gate), Is.EqualTo(CameraStatus.NO_SUCH_CAMERA));

            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Offline, MessageTypes.SystemType.Camera));
            OcuEvent ev = NextEvent();
            Assert.That(new[] { ev.deviceId, ev.alertId, ev.alertName }, Is.EqualTo(new[] { Gate, "_disabled", "OFFLINE" }));
            Assert.That(_events.GetCameraStatus(Gate), Is.EqualTo(CameraStatus.OFFLINE));

            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Disabled, MessageTypes.SystemType.Camera));
            _base.Send(new MessageTypes.StatusEvent(Gate, MessageTypes.StatusType.Online, MessageTypes.SystemType.Camera));
            ev = NextEvent();
            Assert.That(new[] { ev.alertId, ev.alertName }, Is.EqualTo(new[] { "_enabled", "ONLINE" }));
            Assert.That(_events.HasEvent(), Is.False);
        }

        [Test]
        public void PresetsAreReadAndSelectedWithinTheirCount()
        {
            Assert.That(_events.Connect(_base.Host, "admin", "admin", _logDirectory, true), Is.True);
            Assert.That(_events.GetNumPresets(Lobby), Is.EqualTo(2));
            Assert.That(_events.GetPresetName(Lobby, 1), Is.EqualTo("Desk"));
            Assert.That(_events.GetPresetName(Lobby, 2), Is.EqualTo(""));
            Assert.That(_events.SelectPreset(Lobby, 2), Is.False);
            Assert.That(_events.SelectPreset("no such camera", 0), Is.False);
            Assert.That(_events.SelectPreset(Lobby, 1), Is.True);

            for (int i = 0; i < 50 && _base.Commands.Count == 0; i++)
                Thread.Sleep(100);
            CameraCommand command = _base.Commands.Single();
            Assert.That(new object[] { command.CameraID, command.Command, command.Value }, Is.EqualTo(new object[] { Lobby, "preset", 1 }));
        }
    }
}
