using System.Linq;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// Configuration pages whose views were empty placeholders and now reach their view models' members: what a user
    /// enters there is stored as the layer's save stores it (config layers don't load under Mono, see
    /// SystemAndShellJobTests), through 060's own code against the core server stand-in.
    /// </summary>
    public class AlarmAndBackupPagesJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site whose branch "North" holds the profiles Guards (81) and Operators (82), the alarm 50 that notifies
        /// the guards with a sound on its activation, and the management database's backup 96, run on Tuesdays into
        /// D:\old with the password "first".
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddEntity(Below(new HeavyweightEntity(60, "North", EntityType.Branch, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new Profile { ID = 81, Name = "Guards", Type = EntityType.CameraGroup, Enabled = true }, 60));
            server.AddEntity(Below(new Profile { ID = 82, Name = "Operators", Type = EntityType.CameraGroup, Enabled = true }, 60));
            var alarm = new Alarm { ID = 50, Name = "Door forced", Type = EntityType.Alarm, Enabled = true, SoundOnActivate = true };
            alarm.ProfileIDs.Add(81);
            server.AddEntity(Below(alarm, 60));
            var backup = new Backup { ID = 96, Name = "Backup", Type = EntityType.Backup, Enabled = true, Frequency = 2, Location = @"D:\old", BackupPassword = "first" };
            server.AddEntity(Below(backup, 0));
            server.Start(0);
            return server;
        }

        /// <summary>
        /// The alarm's persons page shows the sound on activation and the guards ticked; sounding on each trigger
        /// instead, the operators ticked in place of the guards and a popup message are stored.
        /// </summary>
        [Test]
        public void ThePersonsPageStoresTheSoundOnEachTriggerTheProfilesTickedAndTheMessage()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var alarm = installation.EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                var page = new AlarmPersonsConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, alarm) };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.IsTrue(page.UseSound);
                Assert.AreEqual(1, page.SoundType);
                CollectionAssert.AreEquivalent(new[] { "Guards:True", "Operators:False" }, page.Profiles.Elements.Select(p => p.Text + ":" + p.IsSelected));

                page.SoundType = 2;
                page.Profiles.Elements.Single(p => p.ID == 81).IsSelected = false;
                page.Profiles.Elements.Single(p => p.ID == 82).IsSelected = true;
                page.PopupMessage = "Check the gate";

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(alarm));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                Assert.IsFalse(saved.SoundOnActivate);
                Assert.IsTrue(saved.SoundOnTrigger);
                CollectionAssert.AreEqual(new[] { 82L }, saved.ProfileIDs);
                Assert.AreEqual("Check the gate", saved.PopupMessage);
            }
        }

        /// <summary>
        /// The general page of an alarm whose schedule 98 was deleted selects no time range, and the alarm is saved
        /// without a schedule.
        /// </summary>
        [Test]
        public void TheGeneralPageSavesAnAlarmWhoseScheduleWasDeletedWithoutSchedule()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var alarm = installation.EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                alarm.TimeID = 98;
                var page = new AlarmGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, alarm) };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.IsNull(page.TimeRange);

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(-1, alarm.TimeID);
            }
        }

        /// <summary>
        /// Likewise the general page of a user group whose schedule 98 was deleted: the group is saved without a
        /// schedule.
        /// </summary>
        [Test]
        public void TheGroupPageSavesAGroupWhoseScheduleWasDeletedWithoutSchedule()
        {
            using (var server = Site())
            {
                server.AddEntity(Below(new BusinessLogic.HeavyweightEntities.Group { ID = 70, Name = "Night shift", Type = EntityType.Group, Enabled = true, TimeID = 98 }, 60));
                var installation = LogIn(server);
                var group = installation.EntityAgent.GetHeavyweightEntityByID<BusinessLogic.HeavyweightEntities.Group>(70).ReturnValue;
                var page = new ViewModels.Group.GroupGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, group) };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.IsNull(page.TimeRange);

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(-1, group.TimeID);
            }
        }

        /// <summary>
        /// The backup page refuses a new password whose repetition differs; typed twice alike, the password is stored
        /// with the new destination, and the automatic backup switched off is stored as no frequency.
        /// </summary>
        [Test]
        public void TheBackupPageRefusesADifferingRepetitionAndStoresThePasswordTypedTwiceWithTheDestination()
        {
            using (var server = Site())
            {
                var installation = LogIn(server);
                var backup = installation.EntityAgent.GetHeavyweightEntityByID<Backup>(96).ReturnValue;
                var page = new BackupGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, backup) };
                page.UpdateViewModel(installation.EntityAgent, true);
                Assert.IsTrue(page.UseAutomatedBackup);
                Assert.AreEqual(2, page.Frequency);
                Assert.AreEqual(@"D:\old", page.BackupDestinationFolder);

                page.BackupPassword = "second";
                page.BackupPasswordRepeat = "secnod";
                var refused = page.DataValid();
                Assert.IsFalse(refused.IsValid);
                Assert.AreEqual(Resource1.Common_PasswordsNotEqual, refused.Message);

                page.BackupPasswordRepeat = "second";
                Assert.IsTrue(page.DataValid().IsValid);
                page.BackupDestinationFolder = @"E:\backups";
                page.UseAutomatedBackup = false;

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(backup));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<Backup>(96).ReturnValue;
                Assert.AreEqual("second", saved.BackupPassword);
                Assert.AreEqual(@"E:\backups", saved.Location);
                Assert.AreEqual(-1, saved.Frequency);
            }
        }

        /// <summary>
        /// The mail page of an alarm that mails, on its start, the recipient 77 of the address book 1053, whose type is
        /// a subtype of the mail recipients' type, stores that start mail once when saved.
        /// </summary>
        [Test]
        public void TheMailPageStoresTheStartMailOfARecipientOfASubtypeOnce()
        {
            const EntityType recipientSubtype = (EntityType)99411L;
            EntityTypeHierarchy.Instance.Clear(); // the recipient's type is this core's
            try
            {
                using (var server = NewSite())
                {
                    server.SetParentType(recipientSubtype, EntityType.ActionSendEmail);
                    server.AddEntity(Below(new HeavyweightEntity(60, "North", EntityType.Branch, -1) { Enabled = true }, 0));
                    server.AddEntity(Below(new HeavyweightEntity(1053, "Address book", EntityType.ActionEmail, -1) { Enabled = true }, 0));
                    server.AddEntity(Below(new HeavyweightEntity(77, "Guards", recipientSubtype, -1) { Enabled = true }, 1053));
                    var alarm = new Alarm { ID = 50, Name = "Door forced", Type = EntityType.Alarm, Enabled = true };
                    alarm.StartServiceActions.Add(new ServiceAction(1053, 77));
                    server.AddEntity(Below(alarm, 60));
                    server.Start(0);
                    var installation = LogIn(server);
                    alarm = installation.EntityAgent.GetHeavyweightEntityByID<Alarm>(50).ReturnValue;
                    var page = new AlarmEMailFTPConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, alarm) };
                    page.UpdateViewModel(installation.EntityAgent, true);
                    Assert.IsTrue(page.AlarmStartEMails.Elements.Single(e => e.ID == 77).IsSelected);

                    page.UpdateEntity(installation.EntityAgent);
                    CollectionAssert.AreEqual(new[] { 77L }, alarm.StartServiceActions.Select(sa => sa.ActionID));
                }
            }
            finally
            {
                EntityTypeHierarchy.Instance.Clear();
            }
        }
    }
}
