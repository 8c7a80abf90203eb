using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.DataAccess;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The jobs of the entity trees through 061's own code, logged in through the installation manager against the
    /// core server stand-in.
    /// </summary>
    public class TreesJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site with the folder "Building A" holding the cameras 41 "Yard" and 42 "Gate" of the encoder 40 and an
        /// alarm, and the folder "Empty" holding only an alarm.
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(60, "Building A", EntityType.Folder, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(70, "Empty", EntityType.Folder, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(40, "Encoder", EntityType.VideoServer, -1) { Enabled = true }, 0, 1));
            server.AddEntity(Below(new HeavyweightEntity(41, "Yard", EntityType.VideoInput, -1) { Enabled = true }, 60, 40));
            server.AddEntity(Below(new HeavyweightEntity(42, "Gate", EntityType.VideoInput, -1) { Enabled = true }, 60, 40));
            server.AddEntity(Below(new Alarm { ID = 50, Name = "Gate forced", Type = EntityType.Alarm, Enabled = true }, 60));
            server.AddEntity(Below(new Alarm { ID = 51, Name = "Fire", Type = EntityType.Alarm, Enabled = true }, 70));
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoSource, EntityType.Camera);
            server.Start(0);
            return server;
        }

        [Test]
        public void TheCameraTreeShowsTheCamerasOfTheSiteByNameAndOpensTheOneCheckedBefore()
        {
            using (var server = Site())
            {
                var installationID = LogIn(server);
                var agent = InstallationManager.GetInstance().GetInstallationFacade(installationID).EntityAgent;
                var gate = agent.GetLightweightEntity(42);

                var tree = new FilterableEntityTreeViewModel(new List<ILightweightEntity> { agent.GetLightweightEntity(0) }, true, false,
                    new AllIsCheckableProvider(), new[] { gate }, new EntityTypeFilterProvider(EntityType.Camera));

                var site = tree.RootNodes.Single();
                Assert.AreEqual("Site", site.Name);
                var building = site.Children.Single();
                Assert.AreEqual("Building A", building.Name);
                CollectionAssert.AreEqual(new[] { "Gate", "Yard" }, building.Children.Select(node => node.Name));
                Assert.IsTrue(building.IsExpanded);
                Assert.IsTrue(building.Children.All(node => node.IsCheckable));
                Assert.AreSame(gate, tree.GetCheckedEntities().Single().Item1);

                building.Children[1].IsChecked = true;
                building.Children[0].IsChecked = false;
                Assert.AreEqual(41, tree.GetCheckedEntities().Single().Item1.ID);
                tree.Dispose();
            }
        }

        /// <summary>
        /// An installation whose branches "North" (60) and "South" (70) each hold a sub-core service, and North, in a bad
        /// configuration, a second one.
        /// </summary>
        private static CoreServer Branches(bool secondCoreInNorth)
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(60, "North", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(70, "South", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(61, "North core", EntityType.SubCoreService, -1) { Enabled = true }, 60));
            server.AddEntity(Below(new HeavyweightEntity(71, "South core", EntityType.SubCoreService, -1) { Enabled = true }, 70));
            if (secondCoreInNorth)
            {
                server.AddEntity(Below(new HeavyweightEntity(62, "North spare core", EntityType.SubCoreService, -1) { Enabled = true }, 60));
            }
            server.Start(0);
            return server;
        }

        [TestCase(false, new long[0])]
        [TestCase(true, new long[] { 61, 62 })]
        public void TheIntegrityCheckReportsTwoSubCoreServicesInOneBranchOnly(bool secondCoreInNorth, long[] reported)
        {
            using (var server = Branches(secondCoreInNorth))
            {
                var installationID = LogIn(server);

                var results = new ConfigModeIntegrityCheck().Check(InstallationManager.GetInstance().GetInstallationFacade(installationID).EntityAgent);

                CollectionAssert.AreEqual(reported, results.SelectMany(result => new[] { result.EntityA.ID, result.EntityB.ID }).OrderBy(id => id));
                Assert.IsTrue(results.All(result => result.ResultType == ConfigModeIntegrityCheckResultType.TwoSubCoreServices));
            }
        }
    }
}
