using System.Collections.Generic;
using Moq;
using NUnit.Framework;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.SafeZone.MetaData;
using SolneDor.VersatileApplicationBase.DigitalBarriers;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The Digital Barriers module: the alerts in an analytics server's metadata announce the triggers of the
    /// channel's START-/END- rules, and a changed parameter set is told from an equal one.
    /// </summary>
    [TestFixture]
    public class DigitalBarriersTests
    {
        private readonly List<long> _announced = new List<long>();
        private int _scenarioChecks;
        private TriggerAnnouncer _announcer;
        private AlarmTriggerStrategyOnlyNew<SingleAlert> _strategy;

        [SetUp]
        public void SetUp()
        {
            _announced.Clear();
            _scenarioChecks = 0;
            var entityAgent = new Mock<IEntityAgent>();
            entityAgent.Setup(a => a.NextId).Returns(1000);
            var installation = new Mock<IInstallationFacade>();
            installation.Setup(i => i.EntityAgent).Returns(entityAgent.Object);
            installation.Setup(i => i.Announce(It.IsAny<HeavyweightEvent>()))
                .Callback((HeavyweightEvent e) => _announced.Add(((TriggerForClient)e).SourceID));
            var rules = new List<VideoAnalysisRule>
            {
                new VideoAnalysisRule { RuleName = "START-Fence", TriggerID = 11 },
                new VideoAnalysisRule { RuleName = "END-Fence", TriggerID = 12 }
            };
            _announcer = new TriggerAnnouncer(installation.Object, () => _scenarioChecks++, rules, "channel");
            _strategy = new AlarmTriggerStrategyOnlyNew<SingleAlert>();
        }

        /// <summary>What the device does with the alerts of each metadata message.</summary>
        private void Message(params SingleAlert[] alerts)
        {
            _strategy.SetCurrentAlarms(alerts);
            foreach (var alert in _strategy.GetAlarmsToTrigger())
            {
                _announcer.TriggerStartAlert(alert);
            }
            foreach (var alert in _strategy.GetEndedAlarmsToTrigger())
            {
                _announcer.TriggerEndAlert(alert);
            }
        }

        [Test]
        public void AnAlertAnnouncesItsScenariosStartTriggerOnceAndItsEndTriggerWhenItIsGone()
        {
            var alert = new SingleAlert { Id = 1, ScenarioName = "Fence", ActorId = 4 };

            Message(alert);
            Message(alert);
            Message();

            CollectionAssert.AreEqual(new[] { 11L, 12L }, _announced);
            Assert.AreEqual(0, _scenarioChecks);
        }

        [Test]
        public void AStartAlertOfAnUnknownScenarioAnnouncesNothingAndAsksForTheScenariosAgain()
        {
            Message(new SingleAlert { Id = 2, ScenarioName = "Gate" });
            Message();

            Assert.IsEmpty(_announced);
            Assert.AreEqual(1, _scenarioChecks, "only the start alert asks");
        }

        [Test]
        public void ParametersAreEqualInAnyOrderButNotWithAnotherValueOrAMissingOne()
        {
            var client = new DigitalBarriersRestClient("127.0.0.1", 5000, "channel");

            Assert.IsTrue(client.AreParametersEqual("sensitivity=3\nmode=day", "mode=day\nsensitivity=3"));
            Assert.IsFalse(client.AreParametersEqual("sensitivity=3\nmode=day", "sensitivity=4\nmode=day"));
            Assert.IsFalse(client.AreParametersEqual("sensitivity=3\nmode=day", "sensitivity=3"));
        }
    }
}
