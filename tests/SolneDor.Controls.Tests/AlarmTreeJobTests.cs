using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The alarm tree and the moves of the configuration tree at a site whose cameras hold alarms.
    /// </summary>
    public class AlarmTreeJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// "Building A" (60) holds the cameras "Yard" and "Gate" of the encoder "Encoder", the only camera "Aardvark"
        /// of the encoder "Box", each camera with an alarm, and the alarm "Fire"; "Annex" (70) holds the camera "Loose",
        /// of no device, with an alarm. The branch "North" (80) holds the branch "North yard" (81).
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(60, "Building A", EntityType.Folder, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(70, "Annex", EntityType.Folder, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(40, "Encoder", EntityType.VideoServer, -1) { Enabled = true }, 0, 1));
            server.AddEntity(Below(new HeavyweightEntity(45, "Box", EntityType.VideoServer, -1) { Enabled = true }, 0, 1));
            server.AddEntity(Below(new HeavyweightEntity(41, "Yard", EntityType.VideoInput, -1) { Enabled = true }, 60, 40));
            server.AddEntity(Below(new HeavyweightEntity(42, "Gate", EntityType.VideoInput, -1) { Enabled = true }, 60, 40));
            server.AddEntity(Below(new HeavyweightEntity(43, "Aardvark", EntityType.VideoInput, -1) { Enabled = true }, 60, 45));
            server.AddEntity(Below(new HeavyweightEntity(44, "Loose", EntityType.VideoInput, -1) { Enabled = true }, 70));
            server.AddEntity(Below(new Alarm { ID = 51, Name = "Yard motion", Type = EntityType.Alarm, Enabled = true }, 41));
            server.AddEntity(Below(new Alarm { ID = 52, Name = "Gate forced", Type = EntityType.Alarm, Enabled = true }, 42));
            server.AddEntity(Below(new Alarm { ID = 53, Name = "Aardvark motion", Type = EntityType.Alarm, Enabled = true }, 43));
            server.AddEntity(Below(new Alarm { ID = 54, Name = "Loose motion", Type = EntityType.Alarm, Enabled = true }, 44));
            server.AddEntity(Below(new Alarm { ID = 50, Name = "Fire", Type = EntityType.Alarm, Enabled = true }, 60));
            server.AddEntity(Below(new HeavyweightEntity(80, "North", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(81, "North yard", EntityType.Branch, -1) { Enabled = true }, 80));
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoSource, EntityType.Camera);
            server.Start(0);
            return server;
        }

        private static FilterableEntityTreeViewModel AlarmTree(IEntityAgent agent, long folder)
        {
            return new FilterableEntityTreeViewModel(new List<ILightweightEntity> { agent.GetLightweightEntity(folder) }, true, false,
                new AllIsCheckableProvider(), null, new EntityTypeFilterProvider(EntityType.Alarm));
        }

        [Test]
        public void TheAlarmTreeGroupsTheCamerasOfAnEncoderFirstAndKeepsTheFolderAlarm()
        {
            using (var server = Site())
            {
                var agent = InstallationManager.GetInstance().GetInstallationFacade(LogIn(server)).EntityAgent;

                var tree = AlarmTree(agent, 60);

                var building = tree.RootNodes.Single();
                CollectionAssert.AreEqual(new[] { "Encoder", "Aardvark", "Fire" }, building.Children.Select(node => node.Name));
                CollectionAssert.AreEqual(new[] { "Gate", "Yard" }, building.Children[0].Children.Select(node => node.Name));
                tree.Dispose();
            }
        }

        [Test]
        public void TheAlarmTreeShowsACameraOfNoDevice()
        {
            using (var server = Site())
            {
                var agent = InstallationManager.GetInstance().GetInstallationFacade(LogIn(server)).EntityAgent;

                var tree = AlarmTree(agent, 70);

                var loose = tree.RootNodes.Single().Children.Single();
                Assert.AreEqual("Loose", loose.Name);
                Assert.AreEqual("Loose motion", loose.Children.Single().Name);
                tree.Dispose();
            }
        }

        [Test]
        public void ABranchCannotBeMovedIntoItsOwnSubBranch()
        {
            using (var server = Site())
            {
                var agent = InstallationManager.GetInstance().GetInstallationFacade(LogIn(server)).EntityAgent;
                var north = agent.GetLightweightEntity(80);
                var northYard = agent.GetLightweightEntity(81);

                var dropTarget = new TreeViewDropTargetImpl();

                Assert.IsFalse(dropTarget.IsDroppable(north, northYard));
                Assert.IsTrue(dropTarget.IsDroppable(northYard, north));
            }
        }
    }
}
