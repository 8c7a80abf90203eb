/*
 * Exposes the client's main menu actions as static RelayCommand properties, built once in the
 * static constructor and bound by the menu views. Most handlers first ask InstallationChoice for
 * an installation that passes a per-command filter of rights or licence, then open a dialog or
 * window for it, treating Guid.Empty as "nothing chosen". User change, installation change,
 * disconnect and quit first switch to Design mode on a background Task and continue in a callback,
 * which DelegateUtils marshals back before any window is touched. The login flows share the Splash
 * field and the two saved GUIPause flags: the flag values are stored and both pauses forced on
 * before the splash opens, and every callback writes them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls;
using SolneDor.Controls.ISearch;
using SolneDor.Controls.LPR;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.Media;
using SolneDor.ClientUI.ViewModels.ManualReferenceComparison;
using SolneDor.ClientUI.ManualReferenceComparison;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.AccessControl;
using SolneDor.ImageResources;
using OemResources = SolneDor.TextResources.OemResources;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Holds only static state, so every command, the splash reference and the saved pause flags
    /// are shared by the whole client process.
    /// </summary>
    public static class MenuCommands
    {
        /// <summary>
        /// Only used to record exceptions caught while changing installations or handling licence
        /// files; those failures are logged and not rethrown.
        /// </summary>
        private static readonly SolneDor.Base.ILogger Log = LoggerFactory.GetLogger(typeof(MenuCommands));

        /// <summary>
        /// The counting window command
        /// </summary>
        public static RelayCommand OpenCountingWindowCommand { get; private set; }

        /// <summary>
        /// The LPR masterdate editing command
        /// </summary>
        public static RelayCommand OpenLPRMasterDataEditingModeWindowCommand { get; private set; }

        /// <summary>
        /// The ICPA window command
        /// </summary>
        public static RelayCommand OpenIcpaWindowCommand { get; private set; }

        /// <summary>
        /// The change password command
        /// </summary>
        public static RelayCommand ChangePasswordCommand { get; private set; }

        /// <summary>
        /// The change profile command
        /// </summary>
        public static RelayCommand ChangeProfileCommand { get; private set; }

        /// <summary>
        /// The change user command
        /// </summary>
        public static RelayCommand ChangeUserCommand { get; private set; }

        /// <summary>
        /// The change installation command
        /// </summary>
        public static RelayCommand ChangeInstallationCommand { get; private set; }

        /// <summary>
        /// The multi installation login command
        /// </summary>
        public static RelayCommand MultiInstallationLoginCommand { get; private set; }

        /// <summary>
        /// The disconnect command
        /// </summary>
        public static RelayCommand DisconnectCommand { get; private set; }

        /// <summary>
        /// The client configuration command
        /// </summary>
        public static RelayCommand ClientConfigurationCommand { get; private set; }

        /// <summary>
        /// The change language command
        /// </summary>
        public static RelayCommand ChangeLanguageCommand { get; private set; }

        /// <summary>
        /// The multi export command
        /// </summary>
        public static RelayCommand MultiExportCommand { get; private set; }

        /// <summary>
        /// The show write protection command
        /// </summary>
        public static RelayCommand ShowWriteProtectionCommand { get; private set; }

        /// <summary>
        /// The get product identifier command
        /// </summary>
        public static RelayCommand GetProductIDCommand { get; private set; }

        /// <summary>
        /// The activate license command
        /// </summary>
        public static RelayCommand ActivateLicenseCommand { get; private set; }

        /// <summary>
        /// The show license command
        /// </summary>
        public static RelayCommand ShowLicenseCommand { get; private set; }

        /// <summary>
        /// The show program command
        /// </summary>
        public static RelayCommand ShowProgramCommand { get; private set; }

        /// <summary>
        /// The show system command
        /// </summary>
        public static RelayCommand ShowSystemCommand { get; private set; }

        /// <summary>
        /// The show help command
        /// </summary>
        public static RelayCommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// The show configure logo command
        /// </summary>
        public static RelayCommand ShowConfigureLogoCommand { get; private set; }

        /// <summary>
        /// The problem steps reporter command
        /// </summary>
        public static RelayCommand ProblemStepsReporterCommand { get; private set; }

        /// <summary>
        /// The quit client command
        /// </summary>
        public static RelayCommand QuitClientCommand { get; private set; }

        /// <summary>
        /// The add window command
        /// </summary>
        public static RelayCommand AddWindowCommand { get; private set; }

        /// <summary>
        /// The add alarm window command
        /// </summary>
        public static RelayCommand AddAlarmWindowCommand { get; private set; }

        /// <summary>
        /// The show export report command
        /// </summary>
        public static RelayCommand ShowExportReportCommand { get; private set; }

        /// <summary>
        /// The show access control date editor command
        /// </summary>
        public static RelayCommand ShowAccessControlDataEditorCommand { get; private set; }

        /// <summary>
        /// The owner window.
        /// </summary>
        public static Window Owner;

        /// <summary>
        /// The splash
        /// </summary>
        internal static SplashWindow Splash;

        /// <summary>
        /// The gui pause of license check timer
        /// </summary>
        internal static bool LicenseCheckTimerGUIPause;

        /// <summary>
        /// The gui pause of license change notification
        /// </summary>
        internal static bool LicenseChangeNotificationGUIPause;

        /// <summary>
        /// Set when the access control editor is shown and cleared by its Closed handler, so at
        /// most one editor is open at a time.
        /// </summary>
        private static bool AccessControlEditorAlreadyOpened = false;

        /// <summary>
        /// Initializes the <see cref="MenuCommands" /> class.
        /// </summary>
        static MenuCommands()
        {
            // The static constructor runs once, before the first use of any member, so every
            // command instance below is created a single time and shared by all menus that bind to
            // it.
            OpenCountingWindowCommand = new RelayCommand(ShowCountingWindow);
            OpenLPRMasterDataEditingModeWindowCommand = new RelayCommand(ShowLPRMasterDataEditingModeWindow);
            OpenIcpaWindowCommand = new RelayCommand(ShowIcpaWindow);

            ChangePasswordCommand = new RelayCommand(ChangePassword);
            ChangeUserCommand = new RelayCommand(ChangeUser);
            // Change installation is the only command here with a can-execute predicate;
            // MenuCommands_ConnectionStateChanged asks it to re-evaluate whenever an installation
            // connects or disconnects.
            ChangeInstallationCommand = new RelayCommand(ChangeInstallation, CanExecuteChangeInstallation);
            // Multi-installation login uses its own RelayCommand subclass rather than a delegate
            // from this class.
            MultiInstallationLoginCommand = new MultiInstallationLoginRelayCommand();
            DisconnectCommand = new RelayCommand(Disconnect);
            ClientConfigurationCommand = new RelayCommand(ClientConfiguration);
            ChangeLanguageCommand = new RelayCommand(ChangeLanguage);
            MultiExportCommand = new RelayCommand(MultiExport);
            ShowWriteProtectionCommand = new RelayCommand(ShowWriteProtection);
            GetProductIDCommand = new RelayCommand(GetProductID);
            ActivateLicenseCommand = new RelayCommand(ActivateLicense);
            ShowLicenseCommand = new RelayCommand(ShowLicense);
            ShowProgramCommand = new RelayCommand(ShowProgram);
            ShowSystemCommand = new RelayCommand(ShowSystem);
            ShowHelpCommand = new RelayCommand(ShowHelp);
            // When OemResources.IsOnSSIVersion is true, these four commands are never assigned and
            // stay null, so anything that binds or executes them must cope with a null command on
            // that version.
            if (!OemResources.IsOnSSIVersion)
            {
                ShowConfigureLogoCommand = new RelayCommand(ShowConfigureLogo);
                ChangeProfileCommand = new RelayCommand(ChangeProfile);
                ShowAccessControlDataEditorCommand = new RelayCommand(ShowAccessControlDataEditor);
                AddWindowCommand = new RelayCommand(AddWindow);
            }
            // The commands below are created on every version, like the ones above the branch.
            ProblemStepsReporterCommand = new RelayCommand(ProblemStepsReporter);
            QuitClientCommand = new RelayCommand(QuitClient);
            AddAlarmWindowCommand = new RelayCommand(AddAlarmWindow);
            ShowExportReportCommand = new RelayCommand(ShowExportReport);
            // The handler is attached from the static constructor and never detached, so it stays
            // subscribed for the lifetime of the process.
            InstallationManager.GetInstance().ConnectionStateChanged += MenuCommands_ConnectionStateChanged;
        }

        /// <summary>
        /// Handles the ConnectionStateChanged event of the MenuCommands control.
        /// </summary>
        /// <param name="instID">The installation identifier.</param>
        /// <param name="state">The state.</param>
        private static void MenuCommands_ConnectionStateChanged(Guid instID, ConnectionState state)
        {
            // The event can be raised on any thread; when DelegateUtils.CheckAccess fails, the
            // handler re-dispatches itself with the same arguments and this call returns, so the
            // command update below only runs where access holds.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, ConnectionState>(MenuCommands_ConnectionStateChanged), instID, state);
                return;
            }

            // Makes bound menu items query CanExecuteChangeInstallation again, enabling or
            // disabling the item for the new installation count.
            ChangeInstallationCommand.FireCanExecuteChanged();
        }

        /// <summary>
        /// Quits the client.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void QuitClient(object state)
        {
            // The main window view model is cast with "as" and then dereferenced on each line, so
            // this code needs MainWindow to be a VmsWindowViewModel that has
            // ArchiveModeGridLayers.
            if ((ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).ArchiveModeGridLayers.SelectedGridLayerViewModel != null)
            {
                // Only a camera tile in the selected archive-mode layer is considered; any other
                // selected grid object leaves the ISearch results alone.
                if ((ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).ArchiveModeGridLayers.SelectedGridLayerViewModel.SelectedGridObject is CameraGridObjectViewModel)
                {
                    var selectedCamera = (ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).ArchiveModeGridLayers.SelectedGridLayerViewModel.SelectedGridObject as CameraGridObjectViewModel;
                    if (selectedCamera.ISearch.IsISearchEnabled)
                    {
                        // Sets the one-shot SuppressAskForDeletionOnce flag on the results of that
                        // camera's ISearch before the mode change, and only when ISearch is
                        // enabled for it.
                        selectedCamera.ISearch.Results.SuppressAskForDeletionOnce = true;
                    }
                }
            }

            // TryChangeMode runs on a thread-pool task, and its boolean result decides in
            // QuitClientCallback whether the client closes.
            var changeModeTask = new Task<bool>(() =>
                ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Design));

            // The continuation is registered before Start, and QuitClientCallback marshals itself
            // back through DelegateUtils before touching the window.
            changeModeTask.ContinueWith(QuitClientCallback);
            changeModeTask.Start();
        }

        private static void QuitClientCallback(Task<bool> task)
        {
            // Continuations run on a pool thread, so the callback re-invokes itself through
            // DelegateUtils and returns; the real work happens only in the marshalled call.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(QuitClientCallback), task);
                return;
            }

            // A faulted mode change ends the quit silently; the exception stays on the task and no
            // window is closed.
            if (task.Exception != null)
            {
                return;
            }

            // A false result means the mode change did not happen, and the client stays open
            // without a message from here.
            if (task.Result)
            {
                // Closing the dialog owner window is how quitting takes effect; no other shutdown
                // call is made here.
                VmsDialogs.OwnerWindow.Close();
            }
        }

        /// <summary>
        /// Adds the a new Window
        /// </summary>
        /// <param name="state">The state.</param>
        private static void AddWindow(object state)
        {
            // Delegates entirely to the application view model; the command parameter is ignored.
            ApplicationViewModel.ViewModel.AddWindow();
        }

        /// <summary>
        /// add a new Alarm window.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void AddAlarmWindow(object state)
        {
            // Like AddWindow, forwards to the application view model and ignores the parameter.
            ApplicationViewModel.ViewModel.AddAlarmWindow();
        }

        /// <summary>
        /// Shows the profile dialog.
        /// </summary>
        /// <param name="validProfiles">The valid profiles.</param>
        /// <returns></returns>
        public static Profile ShowProfileDialog(List<Profile> validProfiles)
        {
            // Used as the GetProfile delegate of the login view models and by ChangeProfile, so it
            // may be called off-thread; it then runs itself through DelegateUtils.Invoke and casts
            // the boxed return value back to Profile.
            if (!DelegateUtils.CheckAccess())
            {
                return (Profile)DelegateUtils.Invoke(new Func<List<Profile>, Profile>(ShowProfileDialog), validProfiles);
            }

            var vm = new ProfileWindowViewModel(validProfiles);
            var dlg = new ProfileWindow { DataContext = vm, Owner = VmsDialogs.OwnerWindow };
            // ShowDialog returns a nullable bool; only an explicit true counts as a selection,
            // while false or null (window closed) leads to the null return below.
            var result = dlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // Returns the Profile of the entry the user selected in the view model; it relies
                // on SelectedEntry being set whenever the dialog reports true.
                return vm.SelectedEntry.Profile;
            }
            return null;
        }

        /// <summary>
        /// Changes the profile.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ChangeProfile(object state)
        {
            // This filter accepts every installation, so the chooser offers all installations.
            Predicate<Guid> filter = installationID1 => true;
            // InstallationChoice returns Guid.Empty when no installation is chosen, which the next
            // line treats as a cancel.
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            // The && short-circuits, so with Guid.Empty neither GetInstallation nor ChangeProfile
            // is called; ChangeProfile gets ShowProfileDialog as its callback for asking the user
            // for a profile.
            if (!instID.Equals(Guid.Empty) && InstallationManager.GetInstance().GetInstallation(instID).ChangeProfile(ShowProfileDialog) == Error.OK)
            {
                // Confirmation is shown only when ChangeProfile returns Error.OK; any other result
                // passes without a message from here.
                VmsDialogs.ShowInfo(Resource1.ProfileChange_ProfileChanged, string.Empty);
            }
        }

        /// <summary>
        /// Changes the user.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ChangeUser(object state)
        {
            // Like QuitClient, switches to Design mode on a pool task and continues in
            // ChangeUserCallback1, which runs only the part that shows the login window once
            // access holds.
            var changeModeTask = new Task<bool>(() =>
                ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Design));

            changeModeTask.ContinueWith(ChangeUserCallback1);
            changeModeTask.Start();
        }

        /// <summary>
        /// Step two of the change-user flow: after the mode change it stores the licence pause
        /// flags, pauses both, and shows the login splash modally.
        /// </summary>
        private static void ChangeUserCallback1(Task<bool> task)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ChangeUserCallback1), task);
                return;
            }

            if (task.Exception != null)
            {
                // The exception can be obtained by Task.Exception, do nothing here.
                return;
            }

            // A false result means Design mode could not be entered, and no login window is shown.
            if (task.Result)
            {
                // The current GUIPause values are stored in the static fields before being forced
                // on, so ChangeUserCallback can put back exactly what was there; a second
                // overlapping login would overwrite these saved values.
                LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
                LicenseCheckTimer.GetInstance().GUIPause = true;
                LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = true;

                // Host input is disabled because changing the user keeps the current server
                // connection; the offline-mode checkbox is disabled too, and password change and
                // profile selection are routed to this class's dialogs.
                var splashVM = new LoginWindowViewmodel(ConfigurationManager.Conf)
                                {
                                    EnableHostInputElement = false,
                                    EnableOfflineModeCheckbox = false,
                                    ChangePassword = ShowChangePasswordDialog,
                                    GetProfile = ShowProfileDialog
                                };
                // Splash is kept in the shared static field so ChangeUserCallback can close it
                // from the login-finished callback.
                Splash = new SplashWindow { DataContext = splashVM };
                // BeforeLogin runs before the login attempt and forces Design mode again with a
                // null second argument.
                splashVM.BeforeLogin = () => ApplicationViewModel.ViewModel.SetDisplayMode(DisplayMode.Design, null);
                splashVM.LoginFinished = ChangeUserCallback;

                // ShowDialog blocks here until the splash is closed, which the LoginFinished
                // callback does.
                Splash.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the end of a change-user login; on success it restores the pauses and stops, and
        /// every non-OK outcome restores them and then restarts the whole flow through ChangeUser.
        /// </summary>
        private static void ChangeUserCallback(MethodResult<Guid> result, bool offlineMode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>, bool>(ChangeUserCallback), result, offlineMode);
                return;
            }

            // The LPR result is deleted and the splash closed for every outcome, before the result
            // is examined.
            ApplicationViewModel.ViewModel.DeleteLprResult();
            if (Splash != null)
            {
                Splash.Close();
                Splash = null;
            }

            // Error.OK ends the flow with the licence timer and notification pauses put back to
            // their saved values.
            if (result.Result == Error.OK)
            {
                LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                return;
            }
            else if (result.Result.Code == ErrorCode.CoreUserNotAutheticated || result.Result.Code == ErrorCode.CorePasswordWrong
                                                          || result.Result.Code == ErrorCode.CoreUserDeactivated)
            {
                VmsDialogs.ShowError((ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).Window,
                    Resource1.Auth_Wrong_Description);
            }
            else if (result.Result.Code == ErrorCode.Canceled)
            {
                // When the login is cancelled and no installations remain, the client quits;
                // otherwise the pauses are restored, and either way execution continues to the
                // retry below.
                if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                {
                    // close the application
                    QuitClientCommand.Execute(null);
                }
                else
                {
                    LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                }
            }
            else
            {
                // Any other error code is shown through the generic error dialog that takes the
                // Error object.
                VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);
            }

            // Reached for every non-OK outcome, including cancel, so the saved pauses are always
            // restored before the restart.
            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;

            // Restarts the change-user flow, which again tries Design mode and shows a new login
            // splash, so the user stays in the login loop until it succeeds.
            ChangeUser(null);
        }

        /// <summary>
        /// Changes the installation.
        /// </summary>
        /// <param name="state">The state.</param>
        internal static void ChangeInstallation(object state)
        {
            // Entry point of the change-installation flow; also internal, so code outside this
            // class can start it.
            var changeModeTask = new Task<bool>(() =>
                ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Design));

            changeModeTask.ContinueWith(ChangeInstallationCallback1);
            changeModeTask.Start();
        }

        /// <summary>
        /// Step two of the change-installation flow; unlike the change-user step, the pause and
        /// splash setup sits inside a try, and exceptions are only logged.
        /// </summary>
        private static void ChangeInstallationCallback1(Task<bool> task)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ChangeInstallationCallback1), task);
                return;
            }

            if (task.Exception != null)
            {
                // The exception can be obtained by Task.Exception, do nothing here.
                return;
            }

            if (task.Result)
            {
                try
                {
                    LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
                    LicenseCheckTimer.GetInstance().GUIPause = true;
                    LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = true;

                    // Unlike change user, host input is enabled and ChangeInstallationMode is set,
                    // so the login can target a different server.
                    var splashVM = new LoginWindowViewmodel(ConfigurationManager.Conf)
                                    {
                                        EnableHostInputElement = true,
                                        EnableOfflineModeCheckbox = false,
                                        ChangeInstallationMode = true,
                                        ChangePassword = ShowChangePasswordDialog,
                                        GetProfile = ShowProfileDialog
                                    };
                    // This splash gets its view model through the Viewmodel property rather than
                    // DataContext.
                    Splash = new SplashWindow { Viewmodel = splashVM };
                    // BeforeChangeInstallation disconnects every current installation right before
                    // the new login is attempted.
                    splashVM.BeforeLogin = BeforeChangeInstallation;
                    splashVM.LoginFinished = ChangeInstallationCallback;

                    Splash.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Exceptions from building or showing the splash are logged at Info level with
                    // only their message, and the flow ends with the pauses possibly still forced
                    // on.
                    Log.Info("ChangeInstallationCallback1(Taks)", ex.Message);
                }
            }
        }

        /// <summary>
        /// Used as the BeforeLogin hook of the change-installation splash, so all existing
        /// connections are closed before the new one is made.
        /// </summary>
        internal static void BeforeChangeInstallation()
        {
            var instManager = InstallationManager.GetInstance();
            // Disconnects each installation ID returned by the manager in turn; with no
            // installations the loop does nothing.
            instManager.GetInstallationIDs().ForEach(id =>
            {
                instManager.Disconnect(id);
            });
        }

        /// <summary>
        /// Handles the end of a change-installation login; success restores the pauses, cancel with
        /// installations still present restores them and stops, and any other failure restarts
        /// ChangeInstallation.
        /// </summary>
        internal static void ChangeInstallationCallback(MethodResult<Guid> result, bool offlineMode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>, bool>(ChangeInstallationCallback), result, offlineMode);
                return;
            }

            try
            {
                if (Splash != null)
                {
                    if (result.Result == Error.OK)
                    {
                        // DialogResult is set to true only on success, so the modal ShowDialog
                        // call in ChangeInstallationCallback1 returns true in that case before the
                        // window is closed.
                        Splash.DialogResult = true;
                    }
                    Splash.Close();
                    Splash = null;
                }

                if (result.Result == Error.OK)
                {
                    LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                }
                else
                {
                    // Authentication failures show the wrong-credentials message and then fall
                    // through to restore the pauses and retry below.
                    if (result.Result.Code == ErrorCode.CoreUserNotAutheticated || result.Result.Code == ErrorCode.CorePasswordWrong
                                                        || result.Result.Code == ErrorCode.CoreUserDeactivated)
                    {
                        VmsDialogs.ShowError((ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).Window,
                            Resource1.Auth_Wrong_Description);
                    }
                    else if (result.Result.Code == ErrorCode.Canceled)
                    {
                        // A cancel with no installations left quits the client; with connections
                        // remaining, the pauses are restored and the method returns, so there is
                        // no retry on this path.
                        if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                        {
                            // close the application
                            QuitClientCommand.Execute(null);
                        }
                        else
                        {
                            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                            return;
                        }
                    }
                    else
                    {
                        VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);
                    }

                    // Reached for authentication failures, other errors and a cancel that quit the
                    // client; it restores the pauses and reopens the installation login.
                    LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                    ChangeInstallation(null);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the handling above is logged at Info level with its message
                // only and not shown to the user.
                Log.Info("ChangeInstallationCallback(MethodResult<Guid>)", ex.Message);
            }
        }

        /// <summary>
        /// Called, when [can execute change installation].
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        private static bool CanExecuteChangeInstallation(object state)
        {
            // Enabled only when at most one installation is connected: with 0 or 1 the item is
            // enabled, and with 2 or more it is disabled.
            return InstallationManager.GetInstance().GetInstallationIDs().Count <= 1;
        }

        /// <summary>
        /// Disconnects the client and removes the connection from the list of connections.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void Disconnect(object state)
        {
            // Here TryChangeMode runs synchronously on the calling thread, unlike the Task-based
            // flows; if it fails, nothing is disconnected.
            if (!ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Design))
            {
                return;
            }

            bool needPasswordForLogoff = false;
            Guid instIDOfCurUser = Guid.Empty;
            bool askWhenCloseAtLeastOnce = false;
            // Reads the current user's profile for each connected installation to decide which
            // confirmation, if any, to ask for before disconnecting.
            foreach (var instID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var profile = InstallationManager.GetInstance().GetInstallation(instID).EventAgent.GetCurrentUserProfile();
                if (profile.NeedPasswordForLogoff)
                {
                    needPasswordForLogoff = true;
                    // If several installations need a password, the last one found wins; with
                    // installations A and B both flagged, B's ID is used for the password check.
                    instIDOfCurUser = instID;
                }
                if (profile.AskWhenClose)
                {
                    askWhenCloseAtLeastOnce = true;
                }
            }

            // The password check takes precedence: when any profile needs a password, the
            // ask-when-close question is skipped even if some profile requests it.
            if (needPasswordForLogoff)
            {
                var result = VmsDialogs.ShowDialog(new PasswordCheckView(instIDOfCurUser));
                // Only an explicit false aborts; a null result from the password dialog lets the
                // disconnect go ahead.
                if (result.HasValue && result.Value == false)
                {
                    return;
                }
            }
            else if (askWhenCloseAtLeastOnce)
            {
                // Anything other than Yes, including closing the question, cancels the disconnect.
                if (VmsDialogs.ShowQuestion(Resource1.ClientConfirmClose, string.Empty, false)
                            != VmsDialogResult.Yes)
                {
                    return;
                }
            }

            // Every installation is disconnected before the login splash opens, so the client has
            // no connections while it waits.
            foreach (var instID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                InstallationManager.GetInstance().Disconnect(instID);
            }

            // Same pause save-and-force pattern as the other login flows; DisconnectCallback
            // restores these saved values.
            LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
            LicenseCheckTimer.GetInstance().GUIPause = true;
            LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = true;

            // This login view model sets no ChangePassword delegate, unlike those used for
            // changing the user or the installation.
            var splashVM = new LoginWindowViewmodel(ConfigurationManager.Conf)
                            {
                                EnableHostInputElement = true,
                                EnableOfflineModeCheckbox = false,
                                ChangeInstallationMode = true,
                                GetProfile = ShowProfileDialog
                            };
            Splash = new SplashWindow { DataContext = splashVM };
            splashVM.BeforeLogin = () => ApplicationViewModel.ViewModel.SetDisplayMode(DisplayMode.Design, null);
            // DisconnectCallback repeats the Disconnect flow after any failed or cancelled login.
            splashVM.LoginFinished = DisconnectCallback;

            Splash.ShowDialog();
        }

        /// <summary>
        /// Mirrors ChangeUserCallback, but its retry calls Disconnect, which again enters Design
        /// mode, asks the profile questions and shows a new login splash.
        /// </summary>
        private static void DisconnectCallback(MethodResult<Guid> result, bool offlineMode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>, bool>(DisconnectCallback), result, offlineMode);
                return;
            }

            ApplicationViewModel.ViewModel.DeleteLprResult();
            if (Splash != null)
            {
                Splash.Close();
                Splash = null;
            }

            // A successful login after a disconnect restores the pauses and ends the flow.
            if (result.Result == Error.OK)
            {
                LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                return;
            }
            else if (result.Result.Code == ErrorCode.CoreUserNotAutheticated || result.Result.Code == ErrorCode.CorePasswordWrong
                                                          || result.Result.Code == ErrorCode.CoreUserDeactivated)
            {
                VmsDialogs.ShowError((ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).Window,
                    Resource1.Auth_Wrong_Description);
            }
            else if (result.Result.Code == ErrorCode.Canceled)
            {
                // With no installations connected after a cancel, the client quits; the code then
                // continues to the restore and retry below.
                if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                {
                    // close the application
                    QuitClientCommand.Execute(null);
                }
                else
                {
                    LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                }
            }
            else
            {
                VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);
            }

            // Runs for every non-OK outcome before the retry, so the pauses saved at disconnect
            // time are put back.
            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;

            // Reopens the disconnect flow; at this point the earlier connections are already
            // closed, so the profile loop finds only installations connected since then.
            Disconnect(null);
        }

        /// <summary>
        /// Client configurations this instance.
        /// </summary>
        private static void ClientConfiguration(object state)
        {
            // Opens the client configuration dialog modally with a new view model each time; the
            // command parameter is ignored.
            VmsDialogs.ShowDialog(new ClientConfigView { DataContext = new ClientConfigViewModel() });
        }

        /// <summary>
        /// Changes the language.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ChangeLanguage(object state)
        {
            // A fresh LanguagesViewModel is created per call, so no language dialog state survives
            // between openings.
            var vm = new LanguagesViewModel();
            VmsDialogs.ShowDialog(new LanguageView { DataContext = vm });
        }

        /// <summary>
        /// Shows the check password and change password dialog.
        /// </summary>
        /// <param name="installationID">The installation identifier.</param>
        /// <returns></returns>
        public static bool ShowCheckPasswordAndChangePasswordDialog(Guid installationID)
        {
            // Can be called from any thread; off-thread calls are marshalled and the boxed bool
            // result is unboxed.
            if (!DelegateUtils.CheckAccess())
            {
                return (bool)DelegateUtils.Invoke(new Func<Guid, bool>(ShowCheckPasswordAndChangePasswordDialog), installationID);
            }

            bool success = false;
            // The wait cursor is switched off while the modal dialogs are open and put back to its
            // previous value at the end, whatever the outcome.
            bool waitCursor = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;
            PasswordCheckView passwordCheckView = new PasswordCheckView(installationID)
            {
                Owner = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The password change dialog is only reached when the password check dialog returns
            // true; a false or null result leaves success false.
            if (passwordCheckView.ShowDialog().GetValueOrDefault(false))
            {
                string passwordOld = passwordCheckView.Password;
                string password2Old = passwordCheckView.Password2;
                // The password and second password read from the check dialog are passed on;
                // success is true only when both dialogs return true.
                success = ShowChangePasswordDialog(installationID, passwordOld, password2Old);
            }

            DelegateUtils.WaitCursor = waitCursor;
            return success;
        }

        /// <summary>
        /// Shows the change password dialog.
        /// </summary>
        /// <param name="installationID">The installation identifier.</param>
        /// <param name="passwordOld">The password old.</param>
        /// <param name="password2Old">The password2 old.</param>
        /// <returns></returns>
        public static bool ShowChangePasswordDialog(Guid installationID, string passwordOld, string password2Old)
        {
            // Also used as the ChangePassword delegate of the login view models, so it marshals
            // itself when called off-thread.
            if (!DelegateUtils.CheckAccess())
            {
                return (bool)DelegateUtils.Invoke(new Func<Guid, string, string, bool>(ShowChangePasswordDialog), installationID, passwordOld, password2Old);
            }

            bool waitCursor = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;
            // The second constructor argument is true when a second old password was supplied;
            // with password2Old null or empty it is false.
            var view = new PasswordChangeView(new PasswordChangeViewModel(
                InstallationManager.GetInstance().GetInstallationFacade(installationID),
                !string.IsNullOrEmpty(password2Old)))
            {
                Owner = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // A null dialog result counts as false through GetValueOrDefault.
            bool success = view.ShowDialog().GetValueOrDefault(false);
            DelegateUtils.WaitCursor = waitCursor;
            return success;
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ChangePassword(object state)
        {
            // Only installations where the current user is an admin or is allowed to change their
            // password, and has no Active Directory name, are offered.
            Predicate<Guid> filter = installationID1 =>
            {
                var inst = InstallationManager.GetInstance().GetInstallation(installationID1);
                var hasActiveDirectoryName = !string.IsNullOrWhiteSpace(inst.AuthAgent.CurrentUserActiveDirectoryName);
                // GetUser is called only for non-admins because || short-circuits; for admins the
                // AllowPasswordChange lookup is skipped.
                return (inst.AuthAgent.CurrentUserIsAdmin || inst.AuthAgent.GetUser(inst.AuthAgent.CurrentUserID).AllowPasswordChange)
                    && !hasActiveDirectoryName;
            };
            // When the chooser returns Guid.Empty, nothing more happens.
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                ShowCheckPasswordAndChangePasswordDialog(instID);
            }
        }

        /// <summary>
        /// Exports this instance.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void MultiExport(object state)
        {
            // Offers installations where the current user is an admin or holds the ExportMedia
            // right among their valid rights.
            Predicate<Guid> filter = installationID1 =>
                {
                    var installation = InstallationManager.GetInstance().GetInstallation(installationID1);
                    var isAdmin = installation.AuthAgent.CurrentUserIsAdmin;
                    var rightsList = installation.AuthAgent.GetAllValidRightsForCurrentUser();
                    return isAdmin || rightsList.Exists(r => r.Type.Equals(RightType.ExportMedia));
                };
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var instFacade = InstallationManager.GetInstance().GetInstallation(instID);
                // The branch ID comes from the current user's own lightweight entity and scopes
                // the export view model.
                long branchID = instFacade.EntityAgent.GetLightweightEntity(instFacade.AuthAgent.CurrentUserID).GetBranchID();

                var exportView = new SolneDorExportMultiView();
                var today = DateTime.Today;
                // Default range: DateTime.Today is midnight, so with today at D 00:00 the start is
                // D−1 00:00 and the end D 00:00, covering the whole previous day; ExportDate is
                // set to today.
                var viewModel = new SolneDorExportViewModel(instID, branchID)
                {
                    StartMediaTime = { Value = today.AddDays(-1).Date },
                    EndMediaTime = { Value = today },
                    ExportDate = today
                };
                exportView.DataContext = viewModel;
                exportView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                VmsDialogs.ShowDialog(exportView);
            }
        }

        /// <summary>
        /// Shows the write protection configuration dialog.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ShowWriteProtection(object state)
        {
            // Same shape as the export filter, but the required right is WriteProtectionOperator.
            Predicate<Guid> filter = installationID1 =>
                {
                    var installationFacade = InstallationManager.GetInstance().GetInstallation(installationID1);
                    var isAdmin = installationFacade.AuthAgent.CurrentUserIsAdmin;
                    var rightsList = installationFacade.AuthAgent.GetAllValidRightsForCurrentUser();
                    return isAdmin || rightsList.Exists(r => r.Type.Equals(RightType.WriteProtectionOperator));
                };
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var instFacade = InstallationManager.GetInstance().GetInstallation(instID);
                // The write protection window gets the chosen installation and the current user's
                // branch ID.
                var branchID = instFacade.EntityAgent.GetLightweightEntity(instFacade.AuthAgent.CurrentUserID).GetBranchID();

                VmsDialogs.ShowDialog(new WriteProtectionWindow(instID, branchID)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        /// <summary>
        /// Gets the product identifier.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void GetProductID(object state)
        {
            // Only installations where the current user is an admin are offered.
            Predicate<Guid> filter = installationID1 => InstallationManager.GetInstance().GetInstallation(installationID1).AuthAgent.CurrentUserIsAdmin;
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var view = new ActivateProductOfflineView();
                var viewModel = new ProductIDViewModel(instID);
                view.DataContext = viewModel;
                // Starts fetching the machine ID before the modal dialog opens, so the view model
                // can fill it in while the dialog is shown.
                viewModel.BeginGetMachineID();
                bool? result = VmsDialogs.ShowDialog(view);
                // A licence file is processed only when the dialog returns true and the file box
                // holds a non-blank path.
                if (result == true && !string.IsNullOrWhiteSpace(view.FileTextBox.Text))
                {
                    var file = view.FileTextBox.Text;
                    if (!File.Exists(file))
                    {
                        // A missing file shows an error built from a fixed numeric ErrorCode and
                        // stops the upload.
                        VmsDialogs.ShowError(Resource1.CountingExport_FileNotFound, null, new Error((ErrorCode)(-33008)));
                        return;
                    }

                    // Only paths ending in ".zip" are unpacked; the check is case-sensitive, so
                    // ".ZIP" is read as a raw key file. On success, file is replaced by the path
                    // of the extracted key file.
                    if (file.EndsWith(".zip") && !TryExtractZipFile(file, out file))
                    {
                        return;
                    }

                    // The whole file is read into memory and sent as the licence bytes for the
                    // chosen installation.
                    byte[] license = File.ReadAllBytes(file);
                    var licenseService = new LicenseService();
                    var error = licenseService.UploadLicense(instID, license);
                    licenseService.Dispose();
                    // A failed upload is reported, but the temporary folder cleanup below still
                    // runs.
                    if (error != Error.OK)
                    {
                        VmsDialogs.ShowError(string.Empty, null, error);
                    }

                    // The keytemp folder is removed recursively after every upload attempt,
                    // whether or not a zip was extracted.
                    try
                    {
                        if (Directory.Exists(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp")))
                        {
                            Directory.Delete(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"), true);
                        }
                    }
                    catch (Exception e)
                    {
                        // Deletion failures are only logged so the user is not shown a second
                        // error.
                        Log.Error("UploadLicense", "Exception occured during temp directory deletion" + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts into keytemp under the default folder. SolneDor.key is preferred over
        /// license.key. Returns false, after showing an error, when the zip library cannot be set
        /// up, extraction throws, or neither key file exists.
        /// </summary>
        private static bool TryExtractZipFile(string zipFile, out string keyFile)
        {
            // keyFile is empty on every failure path; the caller stops when false is returned.
            keyFile = string.Empty;
            var error = ZipUtils.SetupZiplib();
            if (error == Error.OK)
            {
                try
                {
                    // Directory.CreateDirectory returns the existing folder when keytemp already
                    // exists, so extraction may land beside files left from earlier runs.
                    DirectoryInfo tempDir = Directory.CreateDirectory(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"));
                    ArchiveExtractorFactory.CreateDefaultExtractor().ExtractArchive(zipFile, tempDir.FullName);
                    // SolneDor.key is checked first, so when both key files are present
                    // license.key is ignored.
                    if (File.Exists(FileUtils.CombinePath(tempDir.FullName, "SolneDor.key")))
                    {
                        keyFile = FileUtils.CombinePath(tempDir.FullName, "SolneDor.key");
                    }
                    else if (File.Exists(FileUtils.CombinePath(tempDir.FullName, "license.key")))
                    {
                        keyFile = FileUtils.CombinePath(tempDir.FullName, "license.key");
                    }
                    else
                    {
                        // Reaching this branch means the archive held neither key file; the same
                        // fixed error code is used as for an extraction exception.
                        VmsDialogs.ShowError(string.Empty, null, new Error((ErrorCode)(-20900)));
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during folder creation or extraction is logged and shown to
                    // the user as that same error, and false is returned.
                    Log.Error("UploadLicense", "Exception occured during unzip the license. Please check the zip file." + ex.Message);
                    VmsDialogs.ShowError(string.Empty, null, new Error((ErrorCode)(-20900)));
                    return false;
                }
            }
            else
            {
                // If the zip library cannot be set up, its own Error is shown and nothing is
                // extracted.
                VmsDialogs.ShowError(string.Empty, null, error);
                return false;
            }

            // Reached only after one of the two key files was found.
            return true;
        }

        /// <summary>
        /// Activates the license.
        /// </summary>
        /// <param name="state">The state.</param>
        private static void ActivateLicense(object state)
        {
            Predicate<Guid> filter = installationID1 =>
                {
                    var installationFacade = InstallationManager.GetInstance().GetInstallation(installationID1);
                    var currentLicense = installationFacade.LicenseAgent.CurrentLicense;

                    // Trace: an admin qualifies if the licence is null, has ExpirationDate > 0, or
                    // is in trial or emergency mode; an admin whose licence has ExpirationDate 0
                    // and none of those flags is excluded.
                    var result = installationFacade.AuthAgent.CurrentUserIsAdmin;
                    result &= currentLicense.IsNullLicense || currentLicense.ExpirationDate > 0 ||
                              currentLicense.IsTrialPeriodEnabled || currentLicense.IsEmergencyMode;

                    // Non-admins are always excluded; the earlier &= already gives false for them.
                    if (!installationFacade.AuthAgent.CurrentUserIsAdmin)
                        result = false;

                    // On the SSI version an admin is offered every installation, whatever the
                    // licence state.
                    if (installationFacade.AuthAgent.CurrentUserIsAdmin && OemResources.IsOnSSIVersion)
                        result = true;

                    return result;
                };
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                // The activation dialog is modal and centred on its owner, and gets a new view
                // model for the chosen installation.
                var viewModel = new LicenseActivateViewModel(instID);
                VmsDialogs.ShowDialog(new LicenseActivateDialog
                {
                    DataContext = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        /// <summary>
        /// Shows the license.
        /// </summary>
        private static void ShowLicense(object sender)
        {
            // Every installation is offered; licence information is readable without any right
            // checked here.
            Predicate<Guid> filter = installationID1 => true;
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var viewModel = new LicenseInformationViewmodel(instID);
                VmsDialogs.ShowDialog(new LicenseInformationWindow
                {
                    DataContext = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        /// <summary>
        /// Shows the help information about the client application
        /// </summary>
        /// <param name="sender"></param>
        private static void ShowProgram(object sender)
        {
            // Like ShowLicense, all installations pass the filter and a modal window opens for the
            // chosen one.
            Predicate<Guid> filter = installationID1 => true;

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var viewModel = new ProgramViewModel(instID);
                VmsDialogs.ShowDialog(new ProgramWindow
                {
                    DataContext = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        /// <summary>
        /// Shows system information
        /// </summary>
        /// <param name="sender"></param>
        private static void ShowSystem(object sender)
        {
            // Same pattern for the system information window: any installation, modal, centred on
            // the owner.
            Predicate<Guid> filter = installationID1 => true;

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var viewModel = new SystemViewModel(instID);
                VmsDialogs.ShowDialog(new SystemWindow
                {
                    DataContext = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                });
            }
        }

        /// <summary>
        /// Shows the help.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private static void ShowHelp(object parameter)
        {
            // Forwards the command parameter unchanged to the application view model's own help
            // command.
            ApplicationViewModel.ViewModel.ShowHelpCommand.Execute(parameter);
        }

        /// <summary>
        /// Shows the counting window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private static void ShowCountingWindow(object sender)
        {
            // Offers installations where the current user has the DoCounting right for their own
            // branch, as checked by RightsCheck.
            Predicate<Guid> filter = installationID1 =>
                {
                    var facade = InstallationManager.GetInstance().GetInstallation(installationID1);
                    var branchID = facade.EntityAgent.GetLightweightEntity(facade.AuthAgent.CurrentUserID).GetBranchID();
                    return RightsCheck.CurrentUserHasRight(installationID1, branchID, RightType.DoCounting);
                };

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var viewModel = new MainCountingViewModel(instID);
                var countingWindow = new CountingTabWindow
                {
                    DataContext = viewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Shown non-modally with the dialog owner window as owner, so the counting window
                // can stay open beside the main client.
                VmsDialogs.Show(VmsDialogs.OwnerWindow, countingWindow);
            }
        }

        /// <summary>
        /// Show LPR editor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private static void ShowLPRMasterDataEditingModeWindow(object sender)
        {
            Predicate<Guid> filter = installationID1 =>
                {
                    // Only installations whose licence enables LPR mode are offered; no user right
                    // is checked.
                    return new LicenseCheck().IsLicensed(installationID1, l => l.EnableLPRMode);
                };

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var viewModel = new LPRMasterDataEditPanelViewModel(instID);
                // The view model reports during construction whether it could initialise; if not,
                // the server-problem message is shown and no editor opens.
                if (viewModel.IsInitialized)
                {
                    var view = new LPRMasterDataEditPanel();
                    view.SetViewModel(viewModel);
                    // Manual startup location leaves placement to the view or its saved settings
                    // instead of centring it.
                    view.WindowStartupLocation = WindowStartupLocation.Manual;
                    VmsDialogs.Show(view);
                }
                else
                {
                    VmsDialogs.ShowError(Resource1.General_ServerProblem_PleaseRetry_Msg,
                    Resource1.General_ServerProblem_PleaseRetry_Desc);
                }
            }
        }

        /// <summary>
        /// Shows the access control data editor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private static void ShowAccessControlDataEditor(object sender)
        {
            // A second request while the editor is open does nothing, not even bringing the open
            // editor to the front.
            if (AccessControlEditorAlreadyOpened)
            {
                return;
            }

            Predicate<Guid> filter = installationID1 =>
            {
                var accessControlLicenseEnabled = new SolneDor.BusinessLogic.LicenseCheck().IsLicensed(installationID1, l => l.EnableAccessControl);
                var installationFacade = InstallationManager.GetInstance().GetInstallation(installationID1);
                var branchID = installationFacade.EntityAgent.GetLightweightEntity(installationFacade.AuthAgent.CurrentUserID).GetBranchID();
                var accessControlRightEnabled = RightsCheck.CurrentUserHasRight(installationID1, branchID, RightType.AccessControl);
                // The non-short-circuit & means the right lookup runs even when the licence check
                // already failed; an installation needs both to be offered.
                return accessControlLicenseEnabled & accessControlRightEnabled;
            };

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var accessControlDataEditor = new AccessControlMasterDataEditor();
                // The view model takes no installation ID, so the chosen installation only gates
                // whether the editor opens.
                var viewModel = new AccessControlMasterDataEditorViewModel();
                accessControlDataEditor.DataContext = viewModel;
                // The Closed handler is attached before the flag is set and the window shown, so
                // closing always resets the flag.
                accessControlDataEditor.Closed += AccessControlEditor_Closed;
                AccessControlEditorAlreadyOpened = true;
                VmsDialogs.Show(accessControlDataEditor);
            }
        }

        /// <summary>
        /// Resets the single-instance flag so the editor can be opened again.
        /// </summary>
        private static void AccessControlEditor_Closed(object sender, EventArgs e)
        {
            AccessControlEditorAlreadyOpened = false;
        }

        /// <summary>
        /// Shows the ICPA window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private static void ShowIcpaWindow(object sender)
        {
            // All installations are offered for the manual reference comparison window.
            Predicate<Guid> filter = installationID1 => true;

            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (!instID.Equals(Guid.Empty))
            {
                var instIcpaWindow = new ManualReferenceView();
                // ShowPrintReport is handed to the view model as its callback for showing print
                // reports.
                var viewModel = new ManualReferenceViewModel(instID, ShowPrintReport);
                instIcpaWindow.DataContext = viewModel;
                instIcpaWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The comparison window is shown non-modally; only the print report it requests is
                // modal.
                VmsDialogs.Show(instIcpaWindow);
            }
        }

        /// <summary>
        /// Called back by ManualReferenceViewModel, possibly from another thread, so it re-invokes
        /// itself through DelegateUtils before creating the view.
        /// </summary>
        private static void ShowPrintReport(PrintReportViewModel viewModel)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<PrintReportViewModel>(ShowPrintReport), viewModel);
                return;
            }

            var view = new PrintReportView
            {
                DataContext = viewModel,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            VmsDialogs.ShowDialog(view);
        }

        /// <summary>
        /// Shows the configure logo.
        /// </summary>
        private static void ShowConfigureLogo(object sender)
        {
            Predicate<Guid> filter = installationID1 => true;

            // The installation chosen here becomes the preferred layer's installation whenever a
            // layer is confirmed below.
            var instID = SolneDor.Controls.InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, filter);
            if (instID.Equals(Guid.Empty))
            {
                return;
            }

            var installationFacade = InstallationManager.GetInstance().GetInstallation(instID);
            // The layer selection view model is scoped by the current user's branch on that
            // installation.
            long branchID = installationFacade.EntityAgent.GetLightweightEntity(installationFacade.AuthAgent.CurrentUserID).GetBranchID();

            var dlg = new LayerSelectionView
            {
                DataContext = new LayerSelectionViewModel(instID, branchID),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // The "logo" parameter selects the path that also displays the layer; any other
            // parameter only edits the stored preference.
            if (sender != null && sender as string == "logo")
            {
                // A preference counts as set when EntityID is positive and the installation is not
                // Guid.Empty; then no dialog opens, and the stored layer is shown after an
                // asynchronous switch to Design mode.
                if (ConfigurationManager.Conf.PreferredLayer.EntityID > 0 && !ConfigurationManager.Conf.PreferredLayer.InstallationID.Equals(Guid.Empty))
                {
                    var changeModeTask = new Task<bool>(() =>
                        ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Design));

                    changeModeTask.ContinueWith(ShowLogoCallback);
                    changeModeTask.Start();
                    return;
                }
                else
                {
                    // With no valid preference, the user picks a layer first; it is then stored
                    // and shown at once in Design mode.
                    var result1 = VmsDialogs.ShowDialog(dlg);
                    if (result1.HasValue)
                    {
                        var result2 = result1;
                        var result3 = true;
                        // This is a check that the dialog result is exactly true; false or null
                        // leaves the configuration unchanged.
                        if (result2.GetValueOrDefault() == result3 && result2.HasValue)
                        {
                            // The stored EntityID is the ID of the selected grid layer entry; this
                            // relies on an entry being selected when the dialog returns true.
                            var id = ((LayerSelectionViewModel)dlg.DataContext).AvailableGridLayers.SelectedEntry.Entity.ID;
                            ConfigurationManager.Conf.PreferredLayer.EntityID = id;
                            ConfigurationManager.Conf.PreferredLayer.InstallationID = instID;
                            ApplicationViewModel.ViewModel.ShowGridLayer(ConfigurationManager.Conf.PreferredLayer.InstallationID,
                                ConfigurationManager.Conf.PreferredLayer.EntityID, DisplayMode.Design);
                            return;
                        }
                    }
                }

            }
            else
            {
                // Outside the logo path, an existing valid preference is preselected in the dialog
                // before it opens.
                if (ConfigurationManager.Conf.PreferredLayer.EntityID > 0 && !ConfigurationManager.Conf.PreferredLayer.InstallationID.Equals(Guid.Empty))
                {
                    ((LayerSelectionViewModel)dlg.DataContext).SelectLayer(ConfigurationManager.Conf.PreferredLayer.EntityID, ConfigurationManager.Conf.PreferredLayer.InstallationID);
                }
                var result1 = VmsDialogs.ShowDialog(dlg);
                if (result1.HasValue)
                {
                    var result2 = result1;
                    var result3 = true;
                    if (result2.GetValueOrDefault() == result3 && result2.HasValue)
                    {
                        // Only the preference is updated here; the layer is not displayed.
                        var id = ((LayerSelectionViewModel)dlg.DataContext).AvailableGridLayers.SelectedEntry.Entity.ID;
                        ConfigurationManager.Conf.PreferredLayer.EntityID = id;
                        ConfigurationManager.Conf.PreferredLayer.InstallationID = instID;
                    }
                }
            }
        }

        /// <summary>
        /// Continuation of the logo path: after marshalling and a successful switch to Design mode,
        /// it shows the preferred layer saved in the configuration.
        /// </summary>
        private static void ShowLogoCallback(Task<bool> task)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ShowLogoCallback), task);
                return;
            }

            // A faulted mode-change task ends the callback without showing the layer.
            if (task.Exception != null)
            {
                // The exception can be obtained by Task.Exception, do nothing here.
                return;
            }

            if (task.Result)
            {
                ApplicationViewModel.ViewModel.ShowGridLayer(ConfigurationManager.Conf.PreferredLayer.InstallationID,
                    ConfigurationManager.Conf.PreferredLayer.EntityID, DisplayMode.Design);
            }
        }

        /// <summary>
        /// Problems the steps reporter.
        /// </summary>
        private static void ProblemStepsReporter(object sender)
        {
            // Starts the external psr.exe program through EnvironmentUtils; the parameter is
            // ignored and no result is checked here.
            EnvironmentUtils.ExecuteCommand("psr.exe");
        }

        /// <summary>
        /// Shows the export report.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private static void ShowExportReport(object sender)
        {
            // The automatic export error window is modal and owned by the main window, which must
            // be a VmsWindowViewModel for the cast to yield a window.
            VmsDialogs.ShowDialog(new AutomaticExportErrorWindow
            {
                Owner = (ApplicationViewModel.ViewModel.MainWindow as VmsWindowViewModel).Window,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            });
        }
    }
}
