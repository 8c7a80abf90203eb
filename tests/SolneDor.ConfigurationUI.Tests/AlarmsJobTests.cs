using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The triggers of an alarm (set B of 060: alarms, analytics, access control, LPR, devices) through 060's own
    /// code, logged in through the installation manager against the core server stand-in.
    /// </summary>
    public class AlarmsJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site whose branch "North" holds the alarm 50, started in complex mode when the door contact 46 (an
        /// external binary input) and the door sensor 47 (a DAL input) are in their valid state and the trigger 45
        /// fires within 5 s; the states stored for the two inputs are unset (-1).
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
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
                var page = new AlarmStartConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, alarm) };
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
