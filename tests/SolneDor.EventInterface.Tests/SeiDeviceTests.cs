using System;
using System.Collections.Generic;
using NUnit.Framework;

namespace SolneDor.EventInterface.Tests
{
    public class SeiDeviceTests
    {
        private class DoorDevice : SeiDevice
        {
            public void Report(int itemId, int stateId, int eventId)
            {
                RaiseStateChanged(new StateChangedEventArgs { ItemId = itemId, NewStateId = stateId });
                RaiseEventOccured(new EventOccuredEventArgs { ItemId = itemId, EventId = eventId });
            }
        }

        [Test]
        public void StateChangesAndEventsReachTheHostCallbacks()
        {
            var device = new DoorDevice();
            device.Report(1, 2, 3); // no host yet: dropped
            var seen = new List<string>();
            device.StateChangedCallback = (sender, e) => seen.Add($"{(sender == device ? "device" : "?")} item {e.ItemId} state {e.NewStateId}");
            device.EventOccuredCallback = (sender, e) => seen.Add($"item {e.ItemId} event {e.EventId}");

            device.Init(new[] { new SeiParameter("Host", "127.0.0.1") }, null);
            device.Report(7, 2, 30);

            Assert.AreEqual(new[] { "device item 7 state 2", "item 7 event 30" }, seen);
        }

        [Test]
        public void Init_RefusesEmptyRequiredParameters()
        {
            var device = new DoorDevice();
            var e = Assert.Throws<ArgumentException>(() => device.Init(new[] { new SeiParameter("user"), new SeiParameter("port", "80"), new SeiParameter("host", " ") }, null));
            Assert.AreEqual("Required parameters are empty: user,host", e.Message);
            Assert.Throws<ArgumentNullException>(() => device.Init(null, null));
        }
    }
}
