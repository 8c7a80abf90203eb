using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The NAT list page, which loaded and stored nothing and whose buttons nothing reached before its view was written,
    /// through 060's own code, logged in through the installation manager against the core server stand-in (config
    /// layers don't load under Mono, see SystemAndShellJobTests).
    /// </summary>
    public class NatListPageJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site whose branch "Headquarters" holds the NAT list, translating core.internal:60000.
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
            var natList = new NatList { Enabled = true };
            natList.Entries.Add(new NatListEntry(new ServerAddress("core.internal", 60000), new ServerAddress("core.example.org", 16000)));
            server.AddEntity(Below(natList, 10));
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The NAT list page lists the stored entries; an entry added and filled in is stored with the list, and the one
        /// ticked and deleted leaves it.
        /// </summary>
        [Test]
        public void TheNatListPageStoresTheEntryAddedWithoutTheOneDeleted()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var natList = installation.EntityAgent.GetHeavyweightEntityByID<NatList>(new NatList().ID).ReturnValue;
                var page = new NATListGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, natList) };
                page.UpdateViewModel(installation.EntityAgent, true);
                CollectionAssert.AreEqual(new[] { "core.internal:60000" }, page.Entries.Select(e => e.OriginalHost + ":" + e.OriginalPort));

                page.Add.Execute(null);
                var added = page.Entries[1];
                added.OriginalHost = "recorder.internal";
                added.OriginalPort = 60001;
                added.TranslatedHost = "recorder.example.org";
                added.TranslatedPort = 16001;
                page.Entries[0].Delete = true;
                page.Delete.Execute(null);

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(natList));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<NatList>(new NatList().ID).ReturnValue;
                CollectionAssert.AreEqual(new[] { "recorder.internal:60001 recorder.example.org:16001" },
                    saved.Entries.Select(e => e.OriginalAddress.Host + ":" + e.OriginalAddress.Port + " " + e.TranslatedAddress.Host + ":" + e.TranslatedAddress.Port));
            }
        }
    }
}
