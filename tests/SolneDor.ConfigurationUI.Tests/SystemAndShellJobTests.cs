using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.Tests
{
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;

    /// <summary>
    /// The configuration of groups, maps, video walls, servers and system settings (set C of 060) through 060's own code,
    /// logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class SystemAndShellJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site whose branch "Headquarters" holds the SNMP settings 90, sending traps to 10.0.0.5 and 10.0.0.6; and the administrator.
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new SNMPServerInfo { ID = 90, Name = "SNMP", Type = EntityType.SNMPServerSettings, Enabled = true,
                ManagementHost = "10.0.0.5", AdditionalManagementHost = "10.0.0.6", ApplicationTrapOID = "1.3.6.1.4.1.23151.1" }, 10));
            server.Start(0);
            return server;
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
                var page = new SNMPGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, settings) };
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

        /// <summary>The preset administrator's options page keeps his right to record manually when it is saved.</summary>
        [Test]
        public void TheAdministratorKeepsManualRecordingWhenHisOptionsAreSaved()
        {
            using (var server = NewSite())
            {
                server.AddUser(Below(new User { ID = 1001, Name = "Administrator", Type = EntityType.User, Enabled = true, CanManuallyRecord = true }, 0), "secret");
                server.Start(0);
                var installation = LogIn(server);
                var user = installation.EntityAgent.GetHeavyweightEntityByID<User>(1001).ReturnValue;
                var page = new ViewModels.User.UserRightOptionsConfigPageViewModel(user) { ConfigLayerViewModel = LayerOf(installation, user) };
                page.UpdateViewModel(installation.EntityAgent, true);

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(user));
                LogOut();
                Assert.IsTrue(LogIn(server).EntityAgent.GetHeavyweightEntityByID<User>(1001).ReturnValue.CanManuallyRecord);
            }
        }

        /// <summary>
        /// A transcoding engine's page offers the branch's other transcoding engines as failover, after the choice of
        /// none, and neither itself nor another kind of engine; the engine's stored failover is selected among them.
        /// </summary>
        [Test]
        public void ATranscodingEnginesFailoverChoicesAreTheBranchsOtherTranscodingEngines()
        {
            using (var server = NewSite())
            {
                server.AddEntity(Below(new HeavyweightEntity(10, "Headquarters", EntityType.Branch, -1) { Enabled = true }, 0));
                server.AddEntity(Below(new RuntimeTranscondingGateway { ID = 50, Name = "Transcoder A", Type = EntityType.TranscodingEngine, Enabled = true, FailoverID = 51 }, 10));
                server.AddEntity(Below(new RuntimeTranscondingGateway { ID = 51, Name = "Transcoder B", Type = EntityType.TranscodingEngine, Enabled = true }, 10));
                server.AddEntity(Below(new HeavyweightEntity(52, "Replicator", EntityType.CS_RUNTIME_LPR_REPLICATION_ENGINE, -1) { Enabled = true }, 10));
                server.Start(0);
                var installation = LogIn(server);
                var engine = installation.EntityAgent.GetHeavyweightEntityByID<RuntimeTranscondingGateway>(50).ReturnValue;
                var page = new ViewModels.Server.TranscodingEngineConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, engine) };
                page.Init(installation.EntityAgent, out var error);
                Assert.AreEqual(Error.OK, error);

                CollectionAssert.AreEqual(new[] { -1L, 51L }, page.AvailableFailoverREs.Elements.Select(e => e.ID));
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.AreEqual("Transcoder B", page.AvailableFailoverREs.SelectedItem?.Name);
            }
        }
    }
}
