using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using Moq;
using Range = SolneDor.Base.Range;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base.Configuration;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.DataAccess;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// What the alarm and system-event lists of 061 rest on, logged in through the installation manager against the core
    /// server stand-in: the alarm manager's events and the operator's actions on alarms, and the system events the
    /// event manager shows the operator's profile.
    /// </summary>
    public class AlarmsJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// The user "operator" in profile 30, the alarm scenarios 50 and 51, and an event manager that shows system
        /// events of type 701 to profile 30 and those of type 702 to another profile.
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new Alarm { ID = 50, Name = "Gate forced", Type = EntityType.Alarm, Enabled = true }, 0));
            server.AddEntity(Below(new Alarm { ID = 51, Name = "Fire", Type = EntityType.Alarm, Enabled = true }, 0));
            var eventManager = new EventManager { ID = 4, Name = "Events", Type = EntityType.EventManager, Enabled = true };
            eventManager.EventNotification.EventNotifications.Add(new EventNotificationDetail { EventType = 701, UserIDsForClientNotificationPanel = { 30 } });
            eventManager.EventNotification.EventNotifications.Add(new EventNotificationDetail { EventType = 702, UserIDsForClientNotificationPanel = { 31 } });
            server.AddEntity(Below(eventManager, 0));
            // The type tree a client keeps from its first login of a server version, as the other sites here give it.
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoSource, EntityType.Camera);
            server.Start(0);
            return server;
        }

        private static T Next<T>(BlockingCollection<T> items)
        {
            Assert.IsTrue(items.TryTake(out var item, TimeSpan.FromSeconds(10)), "nothing came");
            return item;
        }

        /// <summary>
        /// An alarm triggered on the server reaches the alarm manager's listeners as the created alarm the alarm list
        /// adds; confirming all alarms announces each open one as confirmed, and the alarm then counts as processed,
        /// which lets the list drop it.
        /// </summary>
        [Test]
        public void TriggeredAlarmsReachTheAlarmListAsCreatedAndConfirmingAllConfirmsEachOpenOne()
        {
            using (var server = Site())
            {
                var installationID = LogIn(server);
                var alarmManager = InstallationManager.GetInstance().AlarmManager;
                var alarmEvents = new BlockingCollection<HeavyweightEvent>();
                alarmManager.AlarmEvent += alarmEvents.Add;
                try
                {
                    server.Raise(new VMSEvent { Type = EventType.ALARM_TRIGGERED, SourceID = 50 });
                    server.Raise(new VMSEvent { Type = EventType.ALARM_TRIGGERED, SourceID = 51 });
                    var created = new[] { Next(alarmEvents), Next(alarmEvents) };
                    Assert.That(created.Select(e => e.Type), Is.All.EqualTo(EventType.AlarmCreated));
                    var alarms = created.Select(e => alarmManager.GetTriggeredAlarm(installationID, e.EventID)).ToList();
                    Assert.That(alarms.Select(a => a.AlarmID), Is.EquivalentTo(new[] { 50L, 51L }));

                    alarmManager.AllAlarmsConfirmed();

                    Assert.That(new[] { Next(alarmEvents), Next(alarmEvents) }.Select(e => e.Type), Is.All.EqualTo(EventType.AlarmConfirmed));
                    Assert.That(alarms.Select(a => a.Processed), Is.All.True);
                    Assert.That(server.Events.Where(e => e.Type == EventType.ALARM_CONFIRMED).Select(e => e.SourceID), Is.EquivalentTo(new[] { 50L, 51L }));
                }
                finally
                {
                    alarmManager.AlarmEvent -= alarmEvents.Add;
                }
            }
        }

        /// <summary>
        /// A system event reaches the notification list only when the event manager shows its type to the operator's
        /// profile, with that notification's settings; the events read for a time span are filtered the same way.
        /// </summary>
        [Test]
        public void OnlySystemEventsTheEventManagerShowsTheProfileReachTheList()
        {
            using (var server = Site())
            {
                var installationID = LogIn(server);
                using (var handler = new SystemEventHandler(new SystemEventHandlerInformationProviderImpl()))
                {
                    var shown = new BlockingCollection<Tuple<Logging, EventNotificationDetail>>();
                    handler.SystemEvent += (evt, detail) => shown.Add(Tuple.Create(evt, detail));
                    var from = DateTime.Now.AddMinutes(-1);

                    server.Raise(new VMSEvent { Type = EventType.Logging, SourceID = 40, CauseID = 702, TimeAsLong = TimeConversion.DateTimeToLong(DateTime.Now) });
                    server.Raise(new VMSEvent { Type = EventType.Logging, SourceID = 40, CauseID = 701, TimeAsLong = TimeConversion.DateTimeToLong(DateTime.Now) });

                    var first = Next(shown);
                    Assert.AreEqual(701, first.Item1.CauseEventType);
                    Assert.AreEqual(701, first.Item2.EventType);
                    Assert.IsFalse(shown.TryTake(out _, TimeSpan.FromSeconds(1)));

                    var read = handler.GetEventsForInstallation(installationID, from, DateTime.Now.AddMinutes(1));
                    Assert.AreEqual(Error.OK, read.Result);
                    Assert.That(read.ReturnValue.Select(e => e.CauseEventType), Is.EqualTo(new[] { 701L }));
                }
            }
        }

        /// <summary>
        /// Archive mode's controller on a camera recorded from 500 to 900 and from 5000 to 9000: a new archive time
        /// sends the camera there, play starts it at that time at the chosen speed, pause stops it, and outside the
        /// recordings jumping the gap goes to the start of the next recorded range and plays from there.
        /// </summary>
        [Test]
        public void TheArchiveControllerGoesToATimePlaysPausesAndJumpsToTheNextRecordedRange()
        {
            var camera = new Mock<IArchiveGridObject>();
            camera.SetupProperty(c => c.Speed);
            camera.SetupProperty(c => c.IsSelected);
            camera.Setup(c => c.TargetTime).Returns(1000);
            camera.Setup(c => c.CummulatedRanges).Returns(new List<Range> { new Range(Guid.Empty, 41, true, 500, 900), new Range(Guid.Empty, 41, true, 5000, 9000) });
            var sentTo = new BlockingCollection<long>();
            camera.Setup(c => c.Goto(It.IsAny<GotoMode>(), It.IsAny<long>(), It.IsAny<long>())).Callback<GotoMode, long, long>((mode, time, precision) => sentTo.Add(time));
            var manager = new Mock<IGridObjectManager>();
            manager.Setup(m => m.HandledGridObjects()).Returns(() => new List<IArchiveGridObject> { camera.Object });
            var controller = new ArchiveControllerEx(manager.Object) { Speed = 1 };
            var reported = new List<string>();
            controller.OnPlayForward += () => reported.Add("play");
            controller.OnPause += () => reported.Add("pause");

            controller.CurrentArchiveTime = 2000;
            Assert.AreEqual(2000, Next(sentTo));

            controller.StartPlayForward();
            camera.Verify(c => c.Play(2000));
            Assert.AreEqual(1, camera.Object.Speed);

            controller.Pause();
            Assert.AreEqual(0, camera.Object.Speed);

            controller.JumpGapForward(camera.Object);
            Assert.AreEqual(5000, Next(sentTo));
            camera.Verify(c => c.Play(5000));
            Assert.AreEqual(new[] { "play", "pause" }, reported);
        }

        /// <summary>
        /// The export view's time check, on the export view model as the program opens it for the site: an empty or
        /// reversed range is refused, a range in the past is taken, and one that starts after now is refused unless
        /// the export is scheduled to start later.
        /// </summary>
        [Test]
        public void TheExportTimeCheckRefusesAnEmptyOrReversedRangeAndTakesAGoodOne()
        {
            using (var server = Site())
            {
                var installationID = LogIn(server);
                var root = InstallationManager.GetInstance().GetInstallationFacade(installationID).EntityAgent.GetLightweightEntity(0);
                var export = new ExportMainViewModel(InstallationManager.GetInstance(), root, new LightweightEntity[0], new SolneDorExportSettings());
                var now = new DateTime(2024, 5, 1, 12, 0, 0);
                var validator = new ExportMainViewModelValidator(Mock.Of<ITimeService>(t => t.Now == now));
                string Check(DateTime from, DateTime till)
                {
                    export.ExportMediaTime.From.Value = from;
                    export.ExportMediaTime.Till.Value = till;
                    return validator.ValidateTime(export);
                }

                Assert.AreEqual(Resource1.Export_Validation_StartEndInvalid, Check(now.AddHours(-1), now.AddHours(-1)));
                Assert.AreEqual(Resource1.Export_Validation_StartEndInvalid, Check(now.AddHours(-1), now.AddHours(-2)));
                Assert.AreEqual("", Check(now.AddHours(-2), now.AddHours(-1)));
                Assert.AreEqual(Resource1.Export_Validation_StartInFuture, Check(now.AddHours(1), now.AddHours(2)));

                export.Schedule = true;
                export.ExportStartTime = new ViewModels.DateAndTimeOfDayViewModel { Value = now.AddHours(3) };
                Assert.AreEqual("", Check(now.AddHours(1), now.AddHours(2)));
            }
        }
    }
}
