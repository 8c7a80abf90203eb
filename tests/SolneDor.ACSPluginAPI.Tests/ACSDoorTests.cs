using System;
using System.Collections.Generic;
using NUnit.Framework;

namespace SolneDor.ACSPluginAPI.Tests
{
    public class ACSDoorTests
    {
        [Test]
        public void AnnouncedDoorEventsReachRegisteredCallbacksUntilDeregistered()
        {
            var door = new ACSDoor(12, "Main entrance");
            door.AddDoorEvent(ACSDoorEvent.ACCESS_GRANTED);
            var seen = new List<string>();
            Action<long, ACSDoorEvent, string, string, long, long> callback = (id, e, text, person, token, time) => seen.Add($"{id} {e} {person} {token} {time}");

            Assert.AreEqual(ACSError.UNKNOWN, door.RegisterForDoorEvents(ACSDoorEvent.ACCESS_DENIED, callback));
            Assert.AreEqual(ACSError.OK, door.RegisterForDoorEvents(ACSDoorEvent.ACCESS_GRANTED, callback));
            door.NotifyDoorEvent(ACSDoorEvent.ACCESS_GRANTED, "granted", "Ann", 4711, 1000);
            Assert.AreEqual(ACSError.OK, door.DeregisterForDoorEvents(ACSDoorEvent.ACCESS_GRANTED, callback));
            door.NotifyDoorEvent(ACSDoorEvent.ACCESS_GRANTED, "granted", "Bob", 4712, 2000);

            Assert.AreEqual(new[] { "12 ACCESS_GRANTED Ann 4711 1000" }, seen);
            Assert.Throws<KeyNotFoundException>(() => door.NotifyDoorEvent(ACSDoorEvent.ACCESS_DENIED, "denied", null, 0, 0));
        }
    }
}
