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
    /// The configuration of groups, maps, video walls, servers and system settings (set C of 060) through 060's own code,
    /// logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class SystemAndShellJobTests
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

        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent, long physicalParent = -1)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = physicalParent;
            return vmsEntity;
        }

        /// <summary>
        /// A site whose branch "Headquarters" holds the SNMP settings 90, sending traps to 10.0.0.5 and 10.0.0.6; and the administrator.
        /// </summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Administrators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "admin", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new SNMPServerInfo { ID = 90, Name = "SNMP", Type = EntityType.SNMPServerSettings, Enabled = true,
                ManagementHost = "10.0.0.5", AdditionalManagementHost = "10.0.0.6", ApplicationTrapOID = "1.3.6.1.4.1.23151.1" }, 10));
            server.Start(0);
            return server;
        }

        private static IInstallationFacade LogIn(CoreServer server)
        {
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo
                { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "admin", Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            return InstallationManager.GetInstance().GetInstallationFacade(login.ReturnValue);
        }

        /// <summary>
        /// Config layers don't load under Mono (058's dispatcher wrapper, which every layer creates and the entity trees
        /// ask, names WindowsBase's DispatcherOperation&lt;T&gt;, which Mono lacks), so neither do the layer factory
        /// and the rights trees: the SNMP settings page is joined to a layer that holds the settings as
        /// SNMPConfigLayerViewModel does, and they are stored as the layer's save stores them. (Mono's DependencyObject
        /// calls no property changed callback, so the page's marking of the layer as modified isn't seen here.)
        /// </summary>
        [Test]
        public void TheSnmpPagesChangedApplicationTrapOidIsSavedWithTheSettings()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var settings = installation.EntityAgent.GetHeavyweightEntityByID<SNMPServerInfo>(90).ReturnValue;
                var layer = new Mock<IConfigLayerViewModel>();
                layer.Setup(l => l.InstallationID).Returns(installation.InstallationID);
                layer.Setup(l => l.LightweightEntity).Returns(installation.EntityAgent.GetLightweightEntity(90));
                layer.Setup(l => l.HeavyweightEntity).Returns(settings);
                var page = new SNMPGeneralConfigPageViewModel { ConfigLayerViewModel = layer.Object };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.AreEqual("1.3.6.1.4.1.23151.1", page.ApplicationTrapOID);

                page.ApplicationTrapOID = "1.3.6.1.4.1.23151.7";

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(settings));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<SNMPServerInfo>(90).ReturnValue;
                Assert.AreEqual("1.3.6.1.4.1.23151.7", saved.ApplicationTrapOID);
                Assert.AreEqual("10.0.0.5", saved.ManagementHost);
            }
        }
    }
}
