using System;
using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;
using SolneDor.EventInterface;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Configuration.Tests;

namespace SolneDor.SEIFramework.SEIPlugin.Items.Tests
{
    public class ItemManagerTests
    {
        private class DoorItems : ItemManager<BaseSeiItem>
        {
            public readonly List<bool> Refreshes = new List<bool>();
            public bool FailNextRefresh;

            public DoorItems() : base(new SeiConfigurationManagerTests.DoorConfigurationManager(SeiConfigurationManagerTests.DoorSystem()), e => { }) { }

            protected override void RefreshItemStates(bool raiseEvent)
            {
                lock (Refreshes)
                {
                    Refreshes.Add(raiseEvent);
                    if (FailNextRefresh)
                    {
                        FailNextRefresh = false;
                        throw new SeiException("The door system did not answer.");
                    }
                }
            }
        }

        [Test]
        public void ItemsAreFoundByThirdPartyIdAndTakeTheirHighestPriorityState()
        {
            var items = new DoorItems();
            items.AddItem(new BaseSeiItem(1, "Main entrance", 10, "reader-7", null));

            Assert.AreEqual("Main entrance", items.FindByThirdPartyId("reader-7").Name);
            Assert.IsNull(items.FindByThirdPartyId("reader-8"));

            Assert.AreEqual(2, items.GetHighestPriorityStateId(new List<string> { "open", "door_forced" }, "Lnl_Reader"));
            Assert.AreEqual(1, items.GetHighestPriorityStateId(new List<string> { "OPEN", "unlisted" }, "Lnl_Reader"));
            Assert.AreEqual(int.MaxValue, items.GetHighestPriorityStateId(new List<string> { "unlisted" }, "Lnl_Reader"));
            Assert.AreEqual(int.MaxValue, items.GetHighestPriorityStateId(new List<string> { "OPEN" }, "Lnl_Camera"));
        }

        [Test]
        public void StatesAreLoadedSilentlyOnceThenRefreshedWithEventsAgainAndAgain()
        {
            var items = new DoorItems();
            items.InitItemStates();
            items.StartPeriodicStateRefresh(10);
            for (int i = 0; i < 200 && items.Refreshes.Count < 3; i++)
                Thread.Sleep(10);
            items.Dispose();

            lock (items.Refreshes)
                Assert.AreEqual(new[] { false, true, true }, items.Refreshes.GetRange(0, 3));
        }

        [Test]
        public void ARefreshThatFailsDoesNotEndThePeriodicRefresh()
        {
            var items = new DoorItems { FailNextRefresh = true };
            items.StartPeriodicStateRefresh(10);
            for (int i = 0; i < 200 && items.Refreshes.Count < 2; i++)
                Thread.Sleep(10);
            items.Dispose();

            lock (items.Refreshes)
                Assert.GreaterOrEqual(items.Refreshes.Count, 2, "refreshed again after the failure");
        }
    }
}
