using System.Net;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.DataAccess;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The core job (ApplicationViewModel created as the program creates it, switching display modes, opening a grid
    /// layer with a camera) runs through WPF windows, brushes and controls, which Mono has not, so it is followed through
    /// the code. Tested here is the rule its mode change rests on that loads under Mono: whether the change asks the
    /// logged-in user for a comment, logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class CoreJobTests
    {
        [OneTimeSetUp]
        public void WithoutImageCache()
        {
            ProductInfo.SetCurrentProduct(Product.Axis);
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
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
        /// A site with the user "auditor", whose access to the archive must be commented, and the user "operator".
        /// </summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "auditor", Type = EntityType.User, Enabled = true, ProfileID = 30, CommentNecessaryForArchiveMode = true }, 0), "secret");
            server.AddUser(Below(new User { ID = 21, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.Start(0);
            return server;
        }

        private static void LogIn(CoreServer server, string user)
        {
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo
                { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = user, Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
        }

        [Test]
        public void ChangingToArchiveModeAsksForACommentOnlyWhereTheUserMustCommentTheArchive()
        {
            using (var server = Site())
            {
                var comments = new ChangeModeCommentProvider(InstallationManager.GetInstance(), null, null);

                LogIn(server, "auditor");
                Assert.IsTrue(comments.IsUserCommentRequired(DisplayMode.Archive));
                Assert.IsTrue(comments.IsUserCommentRequired(DisplayMode.exportMode));
                Assert.IsFalse(comments.IsUserCommentRequired(DisplayMode.Live));
                Assert.IsFalse(comments.IsUserCommentRequired(DisplayMode.Report));
                LogOut();

                LogIn(server, "operator");
                Assert.IsFalse(comments.IsUserCommentRequired(DisplayMode.Archive));
            }
        }
    }
}
