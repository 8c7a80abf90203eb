using System.Linq;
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
    /// <summary>
    /// The triggers of an alarm (set B of 060: alarms, analytics, access control, LPR, devices) through 060's own
    /// code, logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class AlarmsJobTests
    {
        [OneTimeSetUp]
        public void WithoutImageCache()
        {
            // WPF is not there under Mono: the product whose client keeps no media image cache, and the WPF types
            // that the job names on its way (see WpfUnderMono.cs).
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
        /// A site whose branch "North" holds the alarm 50, started in complex mode when the door contact 46 (an
        /// external binary input) and the door sensor 47 (a DAL input) are in their valid state and the trigger 45
        /// fires within 5 s; the states stored for the two inputs are unset (-1).
        /// </summary>
        private static CoreServer Site()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Administrators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "admin", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(60, "North", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new TriggerEntity(45, "Gate opened", EntityType.TriggerCountingMachineStart, 3004) { Enabled = true }, 60));
            server.AddEntity(Below(new HeavyweightEntity(46, "Door contact", EntityType.InputBinaryExtern, -1) { Enabled = true }, 60));
            server.AddEntity(Below(new HeavyweightEntity(47, "Door sensor", EntityType.DALInputExtern, -1) { Enabled = true }, 60));
            var alarm = new Alarm { ID = 50, Name = "Door forced", Type = EntityType.Alarm, Enabled = true, UseComplexTriggers = true };
            alarm.ComplexTriggerInfo.PreConditions.Add(new StatusPreCondition(46, -1));
            alarm.ComplexTriggerInfo.PreConditions.Add(new StatusPreCondition(47, -1));
            alarm.ComplexTriggerInfo.TriggerGroups.Add(new TriggerGroup { Triggers = { 45 } });
            alarm.ComplexTriggerInfo.Delta = 5000;
            server.AddEntity(Below(alarm, 60));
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
        /// The alarm wizard and the alarm's config layer don't load under Mono: the wizard's trigger tree and every
        /// layer go through 058's dispatcher wrapper, which names WindowsBase's DispatcherOperation&lt;T&gt;, which Mono
        /// lacks. So the alarm's start page is joined to a layer that holds the alarm as AlarmConfigLayerViewModel
        /// does, and the alarm is stored as the layer's save stores it.
        /// </summary>
        [Test]
        public void TheStartPageSavesTheComplexTriggersWithTheStateEachInputCountsAsValid()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var alarm = installation.EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                var layer = new Mock<IConfigLayerViewModel>();
                layer.Setup(l => l.InstallationID).Returns(installation.InstallationID);
                layer.Setup(l => l.LightweightEntity).Returns(installation.EntityAgent.GetLightweightEntity(50));
                layer.Setup(l => l.HeavyweightEntity).Returns(alarm);
                var page = new AlarmStartConfigPageViewModel { ConfigLayerViewModel = layer.Object };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.IsTrue(page.UseComplexMode);
                CollectionAssert.AreEqual(new[] { 46L, 47L }, page.ComplexModeInitTriggers.Select(t => t.Item1.ID));

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(alarm));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                Assert.IsTrue(saved.UseComplexTriggers);
                CollectionAssert.AreEqual(new[] { "46:1", "47:0" }, saved.ComplexTriggerInfo.PreConditions.Select(pc => pc.EntityID + ":" + pc.Status));
                CollectionAssert.AreEqual(new[] { 45L }, saved.ComplexTriggerInfo.TriggerGroups.Single().Triggers);
                Assert.AreEqual(5000, saved.ComplexTriggerInfo.Delta);
            }
        }
    }
}
