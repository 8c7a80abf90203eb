using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Net;
using System.Reflection;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ClientUI.TreeHelper;
using SolneDor.ClientUI.ViewModels.ManualReferenceComparison;
using SolneDor.DataAccess;
using CoreServerStandIn;

namespace SolneDor.ClientUI.Tests
{
    /// <summary>
    /// The manual reference image comparison (the menu's ICPA command): the tree of the cameras the user may compare,
    /// with the marks and open folders of the last comparison, and the printed report of the cameras decided.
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

        private static Bitmap Filled(Color color)
        {
            var image = new Bitmap(160, 120);
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(color);
            }
            return image;
        }

        /// <summary>
        /// A camera rejected while its live image was missing keeps its place in the printed report, below an accepted
        /// one: its block shows the reference image (red here) beside the empty live column. The print dialog can't be
        /// shown here, so the page is printed onto a bitmap through the report's page handler.
        /// </summary>
        [Test]
        public void TheReportPrintsARejectedCameraWithoutLiveImage()
        {
            var accepted = new CameraPositionReportObject(new VideoSourceEntity { ID = 43, Name = "Yard", Type = EntityType.VideoInput, Enabled = true });
            accepted.ReferenceView = Filled(Color.Blue);
            accepted.ActualView = Filled(Color.Blue);
            accepted.Accept(DateTime.Now, DateTime.MinValue);
            var rejected = new CameraPositionReportObject(new VideoSourceEntity { ID = 41, Name = "Entrance", Type = EntityType.VideoInput, Enabled = true });
            rejected.ReferenceView = Filled(Color.Red);
            rejected.Reject(false, DateTime.Now, DateTime.MinValue);

            using (var report = new PrintReportViewModel(new List<CameraPositionReportObject> { accepted, rejected }))
            using (var page = new Bitmap(600, 800))
            using (var graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                var printPage = new PrintPageEventArgs(graphics, new Rectangle(0, 0, 600, 800), new Rectangle(0, 0, 600, 800), null);
                typeof(PrintReportViewModel).GetMethod("PrintDocumentReportPrintPage", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(report, new object[] { null, printPage });

                Assert.IsFalse(printPage.HasMorePages);
                var red = Enumerable.Range(0, page.Height).Count(y => Enumerable.Range(0, page.Width).Any(x => page.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()));
                Assert.That(red, Is.GreaterThan(50), "rows showing the rejected camera's reference image");
            }
        }
    }
}
