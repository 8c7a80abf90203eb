using System.Linq;
using System.Net;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ClientUI.TreeHelper;
using SolneDor.DataAccess;
using CoreServerStandIn;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// The manual reference image comparison (the menu's ICPA command): the tree of the cameras the user may compare,
    /// with the marks and open folders of the last comparison.
    /// </summary>
    public class ComparisonJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = -1;
            return vmsEntity;
        }

        /// <summary>
        /// The folder "Hall" holds the cameras 41 "Entrance", 42 "Backdoor" (disabled) and 44 "Roof"; the camera 43
        /// "Yard" stands at the top. The user may compare Entrance, Backdoor and Yard.
        /// </summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            var user = new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 };
            user.Rights.Add(new Right(RightType.ManualRead, 41));
            user.Rights.Add(new Right(RightType.ManualReference, 42));
            user.Rights.Add(new Right(RightType.ManualRead, 43));
            server.AddUser(Below(user, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(60, "Hall", EntityType.Directory, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new VideoSourceEntity { ID = 41, Name = "Entrance", Type = EntityType.VideoInput, Enabled = true }, 60));
            server.AddEntity(Below(new VideoSourceEntity { ID = 42, Name = "Backdoor", Type = EntityType.VideoInput, Enabled = false }, 60));
            server.AddEntity(Below(new VideoSourceEntity { ID = 44, Name = "Roof", Type = EntityType.VideoInput, Enabled = true }, 60));
            server.AddEntity(Below(new VideoSourceEntity { ID = 43, Name = "Yard", Type = EntityType.VideoInput, Enabled = true }, 0));
            server.SetParentType(EntityType.VideoInput, EntityType.CameraEntity);
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The tree holds the active cameras the user may compare, folders before cameras, with the cameras marked and
        /// the folders open that the last comparison left so; what is marked now is kept for the next one.
        /// </summary>
        [Test]
        public void TheTreeShowsTheCamerasToCompareWithTheLastMarksAndKeepsTheNewOnes()
        {
            using (var server = Site())
            {
                var login = InstallationManager.GetInstance().Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "operator", Password = "secret" });
                Assert.AreEqual(Error.OK, login.Result);
                ConfigurationManager.Conf = new Configuration();
                ConfigurationManager.Conf.ManualReferenceImageComparisonLastCheckedCameras.Add(41);
                ConfigurationManager.Conf.ManualReferenceImageComparisonLastExpandedTree.Add("Hall");

                var tree = new ManualReferenceTreeViewModel(login.ReturnValue);

                var site = (PathNodeViewModel)tree.Roots.Single();
                CollectionAssert.AreEqual(new[] { "Hall", "Yard" }, site.Children.Select(node => node.Name));
                var hall = (PathNodeViewModel)site.Children[0];
                CollectionAssert.AreEqual(new[] { "Entrance" }, hall.Children.Select(node => node.Name));
                Assert.IsTrue(hall.IsExpanded);
                CollectionAssert.AreEqual(new[] { "Entrance" }, tree.MarkedCameras.Select(camera => camera.Name));
                Assert.AreEqual(1, tree.NumberOfMarkedCameras);

                tree.CameraList.Single(camera => camera.Name == "Yard").IsMarkedToCompare = true;
                Assert.AreEqual(2, tree.NumberOfMarkedCameras);
                tree.Save();
                CollectionAssert.AreEquivalent(new long[] { 41, 43 }, ConfigurationManager.Conf.ManualReferenceImageComparisonLastCheckedCameras);
            }
        }
    }
}
