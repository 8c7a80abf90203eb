using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Video;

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

        /// <summary>
        /// The video classifications' general page: its delete (the view's button, which nothing reached before)
        /// removes the classifications marked for deletion but keeps a predefined one marked too, and the page stores
        /// the others with the default second stream as the layer's save stores them.
        /// </summary>
        [Test]
        public void TheClassificationsPageDeletesTheMarkedOnesButThePredefinedAndStoresTheOthers()
        {
            var server = NewSite();
            var classifications = new VideoClassifications { ID = 96, Name = "Classifications", Type = EntityType.VideoClassifications, Enabled = true };
            // (Class 5 first: the entity adds class 5 to a list read without it, as Mono's serializer reads it while filling it.)
            classifications.Classifications.Add(new VideoClassification { ID = 5, Name = "[Default_Classification_5]", DefaultValue = true });
            classifications.Classifications.Add(new VideoClassification { ID = 1, Name = "[Default_Classification_1]", DefaultValue = true });
            classifications.Classifications.Add(new VideoClassification { ID = 6, Name = "Lobby" });
            server.AddEntity(Below(classifications, 0));
            server.Start(0);
            var configuration = ConfigurationManager.Conf;
            ConfigurationManager.Conf = new SolneDor.Base.Configuration.Configuration();
            try
            {
                using (server)
                {
                    var installation = LogIn(server);
                    var entity = installation.EntityAgent.GetHeavyweightEntityByID<VideoClassifications>(96).ReturnValue;
                    var page = new VideoClassificationsGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, entity) };
                    page.UpdateViewModel(installation.EntityAgent, true);

                    page.Entries[0].Delete = false;
                    page.Entries[1].Delete = true;
                    page.Entries[2].Delete = true;
                    page.Delete.Execute(null);
                    page.DefaultSecondStream = true;

                    page.UpdateEntity(installation.EntityAgent);
                    Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(entity));
                    LogOut();
                    var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<VideoClassifications>(96).ReturnValue;
                    CollectionAssert.AreEqual(new[] { 5, 1 }, saved.Classifications.Select(c => c.ID));
                    Assert.IsTrue(saved.DefaultSecondStream);
                }
            }
            finally
            {
                ConfigurationManager.Conf = configuration;
            }
        }

        /// <summary>
        /// The record-on-motion page writes back the times it read; cameras with different times read as undefined and
        /// keep their own.
        /// </summary>
        [Test]
        public void CamerasWithDifferentRecordOnMotionTimesKeepThemWhenThePageWritesThemBack()
        {
            var configuration = new MultiVideoSourceConfigurationImpl();
            foreach (var time in new[] { 2000, 7000 })
            {
                var source = new VideoSourceEntity();
                source.RecordOnMotionProperty.RecordOnMotionPreAlarm = time;
                source.RecordOnMotionProperty.RecordOnMotionPostAlarm = time;
                configuration.VideoSources.Add(source);
                configuration.VideoServers.Add(new VideoServerEntity());
            }
            configuration.RecordOnMotionPreAlert = configuration.RecordOnMotionPreAlert;
            configuration.RecordOnMotionPostAlert = configuration.RecordOnMotionPostAlert;
            CollectionAssert.AreEqual(new[] { 2000, 7000 }, configuration.VideoSources.Select(s => s.RecordOnMotionProperty.RecordOnMotionPreAlarm));
            CollectionAssert.AreEqual(new[] { 2000, 7000 }, configuration.VideoSources.Select(s => s.RecordOnMotionProperty.RecordOnMotionPostAlarm));
        }

        /// <summary>
        /// The generic event triggers page switches record-on-motion on for a trigger that is enabled on one camera and
        /// disabled on the other: both end enabled.
        /// </summary>
        [Test]
        public void RecordOnMotionSwitchedOnForAGenericTriggerEnablesItOnEveryCamera()
        {
            var enabled = new GenericEventTriggerInput { Enabled = true };
            var disabled = new GenericEventTriggerInput { Enabled = false };
            var item = new MultiGenericEventTriggerItem { Enabled = false, RecordOnMotion = true, DeadTime = 15, GenericEventTriggerEntity = new List<GenericEventTriggerInput> { enabled, disabled } };
            new MultiVideoSourceConfigurationImpl().MultiGenericTriggerItems = new List<MultiConfigEx<MultiGenericEventTriggerItem>> { new MultiConfigEx<MultiGenericEventTriggerItem>(false, true, item) };
            Assert.IsTrue(enabled.Enabled && disabled.Enabled);
        }
    }
}
