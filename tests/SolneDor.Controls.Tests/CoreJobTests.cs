using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading;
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
    /// layer with a camera) runs through WPF windows, brushes and controls, which Mono has not (its default dispatcher
    /// wrapper names DispatcherOperation&lt;TResult&gt;, and the layer factories create their views), so it is followed
    /// through the code. Tested here are the rules its mode change
    /// rests on that load under Mono: which modes the main window offers the logged-in user, whether the change asks
    /// for a comment, the mode buttons' change leaving the UI thread free, and the licence notification it listens to, logged in through the installation manager against the
    /// core server stand-in.
    /// </summary>
    public class CoreJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// A site with the user "auditor", whose access to the archive must be commented, and the user "operator".
        /// </summary>
        private static CoreServer Site()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "auditor", Type = EntityType.User, Enabled = true, ProfileID = 30, CommentNecessaryForArchiveMode = true }, 0), "secret");
            server.AddUser(Below(new User { ID = 21, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            var viewer = new User { ID = 22, Name = "viewer", Type = EntityType.User, Enabled = true, ProfileID = 30 };
            viewer.Rights.Add(new Right(RightType.Live, 41));
            viewer.Rights.Add(new Right(RightType.Read, 41));
            server.AddUser(Below(viewer, 0), "secret");
            server.AddEntity(Below(new VideoServerEntity { ID = 40, Name = "Encoder", Type = EntityType.VideoServer, Enabled = true }, 0, 1));
            server.AddEntity(Below(new VideoSourceEntity { ID = 41, Name = "Gate", Type = EntityType.VideoInput, Enabled = true }, 0, 40));
            server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
            server.SetParentType(EntityType.VideoSource, EntityType.Camera);
            server.Start(0);
            return server;
        }

        /// <summary>The main window's mode and menu flags, which the properties updater sets.</summary>
        private class MainWindowProperties : IVmsMainWindowViewModelProperties
        {
            public DisplayMode CurrentDisplayMode { get; set; }
            public bool IsOfflineMode { get; set; }
            public string DisplayUserName { get; set; }
            public string DisplayServerIP { get; set; }
            public bool SurveillanceModeAvailable { get; set; }
            public string SurveillanceModeToolTip { get; set; }
            public bool ArchiveModeAvailable { get; set; }
            public string ArchiveModeToolTip { get; set; }
            public bool ReportModeAvailable { get; set; }
            public string ReportModeToolTip { get; set; }
            public bool ConfigModeAvailable { get; set; }
            public string ConfigModeToolTip { get; set; }
            public bool LPRModeAvailable { get; set; }
            public string LPRModeToolTip { get; set; }
            public bool MultiInstallationLoginAvailable { get; set; }
            public bool ClientConfigurationAvailable { get; set; }
            public bool GetProductIDAvailable { get; set; }
            public bool UploadLicenseAvailable { get; set; }
            public bool ActivateLicenseAvailable { get; set; }
            public bool ChangePasswordAvailable { get; set; }
            public bool CameraSharingAvailable { get; set; }
            public bool LPRMasterDataEditingModeAvailable { get; set; }
            public bool CustomFontColorsAvailable { get; set; }
            public bool SequentialAlarmWindowAvailable { get; set; }
            public bool ShowWriteProtectionAvailable { get; set; }
            public bool MultiExportAvailable { get; set; }
            public bool AccessControlDataEditorAvailable { get; set; }
        }

        /// <summary>
        /// The modes the main window offers, as its properties update handler works them out after a login: from each
        /// logged-in installation's licence and the user's rights (InstallationInfoAdapter), joined by the updater.
        /// </summary>
        private static MainWindowProperties ModesAfterLogIn(CoreServer server, string user)
        {
            LogIn(server, user);
            var properties = new MainWindowProperties();
            var installation = new InstallationInfoAdapter(InstallationManager.GetInstance().GetInstallationFacade(InstallationManager.GetInstance().GetInstallationIDs()[0]));
            installation.Update();
            var updater = new VmsMainWindowViewModelPropertiesUpdater(properties);
            updater.UpdateUserNameAndServerIP(new List<IInstallationFacade> { InstallationManager.GetInstance().GetInstallationFacade(installation.InstallationId) });
            updater.UpdateAvailabilityAndToolTips(new List<IInstallationInfo> { installation });
            return properties;
        }

        [Test]
        public void TheMainWindowNamesTheCoreAndOffersTheArchiveOnlyToAUserWhoMayReadTheRecordings()
        {
            using (var server = Site())
            {
                var viewer = ModesAfterLogIn(server, "viewer");
                Assert.AreEqual("viewer", viewer.DisplayUserName);
                Assert.AreEqual(IPAddress.Loopback.ToString(), viewer.DisplayServerIP);
                Assert.IsTrue(viewer.SurveillanceModeAvailable);
                Assert.IsTrue(viewer.ArchiveModeAvailable);
                // No configuration right.
                Assert.IsFalse(viewer.ConfigModeAvailable);
                LogOut();

                var operatorWithoutRights = ModesAfterLogIn(server, "operator");
                Assert.IsTrue(operatorWithoutRights.SurveillanceModeAvailable);
                Assert.IsFalse(operatorWithoutRights.ArchiveModeAvailable);
                Assert.AreEqual(SolneDor.TextResources.Resource1.TooltipNotAuthorized, operatorWithoutRights.ArchiveModeToolTip);
            }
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

        /// <summary>
        /// A mode button's change, as the main window joins it to the application view model's TryChangeMode, returns to
        /// the UI thread while the change waits for that thread to be free (as leaving configuration mode waits for a
        /// layer's save, which goes through the dispatcher), and the change then goes on to the button's mode.
        /// </summary>
        [Test, Timeout(20000)]
        public void AModeButtonsChangeLeavesTheUiThreadFreeForTheSaveItWaitsOn()
        {
            var uiThreadFree = new ManualResetEventSlim();
            var changedTo = new BlockingCollection<DisplayMode>();
            var buttons = new ModeButtonsProperties(new DisplayModeManagerAdapter(() => DisplayMode.Configuration,
                mode => { uiThreadFree.Wait(); changedTo.Add(mode); return true; }));

            buttons.ChangeModeCommand.Execute(DisplayMode.Live);
            uiThreadFree.Set();

            Assert.IsTrue(changedTo.TryTake(out var mode, 10000));
            Assert.AreEqual(DisplayMode.Live, mode);
        }

        /// <summary>
        /// A licence change on a core logged in after the licence notification started reaches the notification's
        /// listeners (the main window's properties among them), with the core's installation.
        /// </summary>
        [Test]
        public void ALicenceChangeOnACoreLoggedInLaterReachesTheLicenceNotificationsListeners()
        {
            var notification = LicenseChangeNotification.GetInstance();
            var changed = new BlockingCollection<Guid>();
            notification.LicenseChanged += changed.Add;
            try
            {
                using (var server = Site())
                {
                    var installationID = LogIn(server, "operator");
                    server.Raise(new VMSEvent { Type = EventType.LicenseChangeSuccess });

                    Assert.IsTrue(changed.TryTake(out var installation, 10000));
                    Assert.AreEqual(installationID, installation);
                }
            }
            finally
            {
                notification.LicenseChanged -= changed.Add;
            }
        }
    }
}
