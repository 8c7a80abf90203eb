using System.Net;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI.Tests
{
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;

    /// <summary>
    /// Jobs of 060 through its own code, logged in through the installation manager against the core server stand-in,
    /// at a site with its roots and the administrator admin (password secret).
    /// </summary>
    public abstract class CoreStandInJobTests
    {
        [OneTimeSetUp]
        public void WithoutImageCache()
        {
            // WPF is not there under Mono: the product whose client keeps no media image cache, and the WPF types
            // that the jobs name on their way (see WpfUnderMono.cs).
            ProductInfo.SetCurrentProduct(Product.Axis);
            WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        protected static VMSEntity Below(HeavyweightEntity entity, long logicalParent, long physicalParent = -1)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = physicalParent;
            return vmsEntity;
        }

        /// <summary>A site with its roots and the administrator; the caller adds its entities and starts it.</summary>
        protected static CoreServer NewSite()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Administrators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "admin", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            return server;
        }

        protected static IInstallationFacade LogIn(CoreServer server)
        {
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo
                { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "admin", Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            return InstallationManager.GetInstance().GetInstallationFacade(login.ReturnValue);
        }

        /// <summary>A config layer holding the entity as the program's layer of its kind does (layers don't load under Mono).</summary>
        protected static IConfigLayerViewModel LayerOf(IInstallationFacade installation, HeavyweightEntity entity)
        {
            var layer = new Mock<IConfigLayerViewModel>();
            layer.Setup(l => l.InstallationID).Returns(installation.InstallationID);
            layer.Setup(l => l.LightweightEntity).Returns(installation.EntityAgent.GetLightweightEntity(entity.ID));
            layer.Setup(l => l.HeavyweightEntity).Returns(entity);
            return layer.Object;
        }
    }
}
