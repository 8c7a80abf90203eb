using System;
using System.Net;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// Jobs of 061 through its own code, logged in through the installation manager against the core server stand-in,
    /// at a site with its roots and the profile 30 "Operators" (every user's password: secret).
    /// </summary>
    public abstract class CoreStandInJobTests
    {
        [OneTimeSetUp]
        public void WithoutImageCache()
        {
            // WPF is not there under Mono: the product whose client keeps no media image cache, and the WPF types
            // that the jobs name on their way (see WpfUnderMono.cs).
            ProductInfo.SetCurrentProduct(Product.Axis);
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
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

        /// <summary>A site with its roots and the operators' profile; the caller adds its users and entities and starts it.</summary>
        protected static CoreServer NewSite()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            return server;
        }

        protected static Guid LogIn(CoreServer server, string user = "operator")
        {
            var login = InstallationManager.GetInstance().Init(new ClientLoginInfo
                { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = user, Password = "secret" });
            Assert.AreEqual(Error.OK, login.Result);
            return login.ReturnValue;
        }
    }
}
