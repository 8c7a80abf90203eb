using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The video configuration pages whose views now reach their view models' commands, through 060's own code,
    /// logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class VideoPagesJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// The video classifications' page of bandwidth optimizations: its delete (the view's button, which nothing
        /// reached before) removes the optimizations marked for deletion, and the page stores the others as the
        /// layer's save stores them.
        /// </summary>
        [Test]
        public void TheBandwidthOptimizationsPageDeletesTheMarkedOnesAndStoresTheOthers()
        {
            var server = NewSite();
            var classifications = new VideoClassifications { ID = 96, Name = "Classifications", Type = EntityType.VideoClassifications, Enabled = true };
            classifications.BandwidthOptimizations.Add(new VideoClassificationBandwidthOptimization { ID = 6, Name = "Day", ResolutionID = 1, FrameRate = 25, Quality = 80 });
            classifications.BandwidthOptimizations.Add(new VideoClassificationBandwidthOptimization { ID = 7, Name = "Night", ResolutionID = 3, FrameRate = 5, Quality = 60 });
            server.AddEntity(Below(classifications, 0));
            server.Start(0);
            using (server)
            {
                var installation = LogIn(server);
                var entity = installation.EntityAgent.GetHeavyweightEntityByID<VideoClassifications>(96).ReturnValue;
                var page = new VideoClassificationsBandwidthOptimizationConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, entity) };
                page.UpdateViewModel(installation.EntityAgent, true);
                CollectionAssert.AreEqual(new[] { "Day", "Night" }, page.Entries.Select(e => e.Name));

                page.Entries[0].Delete = true;
                // (Mono's DependencyObject gives a bool property that nothing set null, not false.)
                page.Entries[1].Delete = false;
                page.Delete.Execute(null);

                CollectionAssert.AreEqual(new[] { "Night" }, page.Entries.Select(e => e.Name));
                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(entity));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<VideoClassifications>(96).ReturnValue;
                Assert.AreEqual("7 Night 3 5 60", string.Join(";", saved.BandwidthOptimizations.Select(o => $"{o.ID} {o.Name} {o.ResolutionID} {o.FrameRate} {o.Quality}")));
            }
        }
    }
}
