/*
 * Builds the menu-button commands once in a static constructor and binds each to a private handler
 * here. Many handlers follow one pattern: InstallationChoice offers installations filtered by a
 * per-command predicate, and the chosen one gets a dialog or window bound to a new view model. The
 * change-user, change-installation and disconnect flows share the static Splash window and the two
 * saved license pause flags. Each pauses the license timer and notification, shows a modal login
 * splash, and a LoginFinished callback restores the flags and restarts the flow on failure. Mode
 * switches run TryChangeMode on a background task, and the continuation returns to the UI thread
 * through DelegateUtils before touching windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.InstanceMaintainers;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Management;
using System.Windows;
using System.IO;
using SolneDor.BusinessLogic.HeavyweightEntities.Configuration;
using SolneDor.Base.Configuration;
using System.Threading.Tasks;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.ClientUI.ManualReferenceComparison;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.AccessControl;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// contains all commands from the menu buttons
    /// </summary>
    public static class MenuCommands
    {
        /// <summary>
        /// Shared logger. The change-installation paths log caught exceptions at Info with only the
        /// message, and the license upload path logs unzip and cleanup failures at Error.
        /// </summary>
        private static Logger log = LoggerFactory.GetLogger(typeof(MenuCommands));

        /// <summary>
        /// The owner window for new modal windows.
        /// </summary>
        public static Window Owner;

        /// <summary>The log in splash screen.</summary>
        internal static SplashWindow Splash;

        /// <summary>Used to backup the LicenseCheckTimer GUI pause state while long-running/important operations to prevent interruptions.</summary>
        internal static bool LicenseCheckTimerGUIPause;
        /// <summary>Used to backup the LicenseChangeNotification GUI pause state while long-running/important operations to prevent interruptions.</summary>
        internal static bool LicenseChangeNotificationGUIPause;

        /// <summary>Gets the open counting window command.</summary>
        public static RelayCommand OpenCountingWindowCommand { get; private set; }
        /// <summary>Gets the open LPR master data editing mode window command.</summary>
        public static RelayCommand OpenLPRMasterDataEditingModeWindowCommand { get; private set; }
        /// <summary>Gets the show icpa window command.</summary>
        public static RelayCommand OpenIcpaWindowCommand { get; private set; }
        /// <summary>Gets the change password command.</summary>
        public static RelayCommand ChangePasswordCommand { get; private set; }
        /// <summary>Gets the change profile command.</summary>
        public static RelayCommand ChangeProfileCommand { get; private set; }
        /// <summary>Gets the change user command.</summary>
        public static RelayCommand ChangeUserCommand { get; private set; }
        /// <summary>Gets the change installation command.</summary>
        public static RelayCommand ChangeInstallationCommand { get; private set; }
        /// <summary>Gets the multi installation login command.</summary>
        public static RelayCommand MultiInstallationLoginCommand { get; private set; }
        /// <summary>Gets the disconnect command.</summary>
        public static RelayCommand DisconnectCommand { get; private set; }
        /// <summary>Gets the client configuration command.</summary>
        public static RelayCommand ClientConfigurationCommand { get; private set; }
        /// <summary>Gets the change language command.</summary>
        public static RelayCommand ChangeLanguageCommand { get; private set; }
        /// <summary>Gets the multi export command.</summary>
        public static RelayCommand MultiExportCommand { get; private set; }
        /// <summary>Gets the show write protection command.</summary>
        public static RelayCommand ShowWriteProtectionCommand { get; private set; }
        /// <summary>Gets the get product ID command.</summary>
        public static RelayCommand GetProductIDCommand { get; private set; }
        /// <summary>Gets the activate license command.</summary>
        public static RelayCommand ActivateLicenseCommand { get; private set; }
        /// <summary>Gets the show license command.</summary>
        public static RelayCommand ShowLicenseCommand { get; private set; }
        /// <summary>Gets the show program command.</summary>
        public static RelayCommand ShowProgramCommand { get; private set; }
        /// <summary>Gets the show system command.</summary>
        public static RelayCommand ShowSystemCommand { get; private set; }
        /// <summary>Gets the show help command.</summary>
        public static RelayCommand ShowHelpCommand { get; private set; }
        /// <summary>Gets the show configure logo command.</summary>
        public static RelayCommand ShowConfigureLogoCommand { get; private set; }
        /// <summary>Gets the problem steps reporter command.</summary>
        public static RelayCommand ProblemStepsReporterCommand { get; private set; }
        /// <summary>Gets the quit client command.</summary>
        public static RelayCommand QuitClientCommand { get; private set; }
        /// <summary>Gets the add window command.</summary>
        public static RelayCommand AddWindowCommand { get; private set; }
        /// <summary>Gets the add alarm window command.</summary>
        public static RelayCommand AddAlarmWindowCommand { get; private set; }
        /// <summary>Gets the show export report command.</summary>
        public static RelayCommand ShowExportReportCommand { get; private set; }
        /// <summary>
        /// Opens the access-control master-data editor. Like the logo, profile and add-window
        /// commands, it is created only when OemResources.IsOnSSIVersion is false, so on that build
        /// the property stays null.
        /// </summary>
        public static RelayCommand ShowAccessControlDataEditorCommand { get; private set; }

        /// <summary>
        /// Runs once before the class is first used. It creates each command with its handler and
        /// hooks the connection-state event. ChangeInstallationCommand is the only one given a
        /// CanExecute predicate here.
        /// </summary>
        static MenuCommands()
        {
            //create commands
            OpenCountingWindowCommand = new RelayCommand(ShowCountingWindow);
            OpenLPRMasterDataEditingModeWindowCommand = new RelayCommand(ShowLPRMasterDataEditingModeWindow);
            OpenIcpaWindowCommand = new RelayCommand(ShowIcpaWindow);
            ChangePasswordCommand = new RelayCommand(ChangePassword);
            ChangeUserCommand = new RelayCommand(ChangeUser);
            ChangeInstallationCommand = new RelayCommand(ChangeInstallation, CanExecuteChangeInstallation);
            // Uses a dedicated RelayCommand subclass rather than a handler in this class, so its
            // behaviour is defined there.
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

            // On the IsOnSSIVersion build these four commands are never created, and their
            // properties remain null for whatever binds to them.
            if (!OemResources.IsOnSSIVersion)
            {
                ShowConfigureLogoCommand = new RelayCommand(ShowConfigureLogo);
                ChangeProfileCommand = new RelayCommand(ChangeProfile);
                ShowAccessControlDataEditorCommand = new RelayCommand(ShowAccessControlDataEditor);
                AddWindowCommand = new RelayCommand(AddWindow);
            }

            ProblemStepsReporterCommand = new RelayCommand(ProblemStepsReporter);
            QuitClientCommand = new RelayCommand(QuitClient);
            AddAlarmWindowCommand = new RelayCommand(AddAlarmWindow);
            ShowExportReportCommand = new RelayCommand(ShowExportReport);

            // if connection lost, update ui element state of change installation relay command 
            // for showing normal or inactive state, e.g.
            InstallationManager.GetInstance().ConnectionStateChanged += MenuCommands_ConnectionStateChanged;
        }

        #region ConnectionState listener for commands

        /// <summary>
        /// Reacts to any installation's connection change without looking at which installation or
        /// state changed. It only asks WPF to query CanExecuteChangeInstallation again, so the menu
        /// item's enabled state follows the current installation count.
        /// </summary>
        private static void MenuCommands_ConnectionStateChanged(Guid instID, ConnectionState state)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                // Re-enters this same method on the UI thread with the same arguments. The return
                // stops the raising thread from touching the command itself.
                DelegateUtils.Invoke(new Action<Guid, ConnectionState>(MenuCommands_ConnectionStateChanged), instID, state);
                return;
            }

            ChangeInstallationCommand.FireCanExecuteChanged();

        }

        #endregion



        #region Quit

        /// <summary>
        /// Call main view model (GUI asynchron) which has to decide
        /// over the state of the Client.
        /// Different to standard Task handling: we trigger main viewmodel outside
        /// our current Ui thread.
        /// </summary>
        /// <param name="state"></param>
        private static void QuitClient(object state)
        {
            // Suppress the "Do you want to delete the results?"-Question
            if (ApplicationViewModel.ViewModel.MainWindow.ArchiveModeGridLayers.SelectedGridLayerViewModel != null
                && ApplicationViewModel.ViewModel.MainWindow.ArchiveModeGridLayers.SelectedGridLayerViewModel.SelectedGridObject is CameraGridObjectViewModel)
            {
                // The is-check above guarantees this cast is non-null.
                var camera = ApplicationViewModel.ViewModel.MainWindow.ArchiveModeGridLayers.SelectedGridLayerViewModel.SelectedGridObject as CameraGridObjectViewModel;
                if (camera.ISearch.IsISearchEnabled)
                {
                    // Set only when the selected camera's ISearch is enabled, so that one deletion
                    // question is skipped during the mode switch below.
                    camera.ISearch.Results.SuppressAskForDeletionOnce = true;
                }
            }

            // TryChangeMode runs on a thread-pool task, not on the UI thread. QuitClientCallback
            // closes the window only when it returns true.
            var task = new Task<bool>(()=>ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Login));
            // The continuation runs whether the task succeeds or faults, which is why
            // QuitClientCallback checks Exception before Result.
            task.ContinueWith(QuitClientCallback);
            task.Start();
        }

        /// <summary>
        /// Continuation of the quit task. A faulted task is returned from silently, which also
        /// keeps Result from rethrowing the task's AggregateException.
        /// </summary>
        private static void QuitClientCallback(Task<bool> task)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(QuitClientCallback), task);
                return;
            }

            if (task.Exception != null)
            {
                return;
            }

            if (task.Result)
            {
                // Closing VmsDialogs.DefaultWindow is the only quit action this method takes.
                VmsDialogs.DefaultWindow.Close();
            }
        }

        /// <summary>
        /// Delegates to the application view model. The command for it exists only when not on the
        /// IsOnSSIVersion build.
        /// </summary>
        private static void AddWindow(object state)
        {
            ApplicationViewModel.ViewModel.AddWindow();
        }

        /// <summary>
        /// Delegates to the application view model. Unlike AddWindow, this command is created on
        /// every build.
        /// </summary>
        static void AddAlarmWindow(object state)
        {
            ApplicationViewModel.ViewModel.AddAlarmWindow();
        }
        #endregion



        #region Change profile

        /// <summary>
        /// Lets the user pick one of validProfiles in a modal ProfileWindow owned by
        /// VmsDialogs.DefaultWindow, and returns the chosen profile. It returns null when the
        /// dialog result is false or null. When called from a worker thread it re-invokes itself on
        /// the UI thread and casts the returned object. Because of that, Installation.ChangeProfile
        /// and the login view models can use it as a callback from any thread.
        /// </summary>
        public static Profile ShowProfileDialog(List<Profile> validProfiles)
        {
            //make GUI call in main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                return (Profile)DelegateUtils.Invoke(new Func<List<Profile>, Profile>(ShowProfileDialog), validProfiles);
            }

            ProfileWindowViewModel vm = new ProfileWindowViewModel(validProfiles);

            ProfileWindow dialog = new ProfileWindow();
            dialog.DataContext = vm;
            dialog.Owner = VmsDialogs.DefaultWindow;

            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value)
            {
                // SelectedEntry is read without a null check, so a true dialog result assumes an
                // entry was selected.
                return vm.SelectedEntry.Profile;
            }

            return null;
        }

        /// <summary>
        /// The predicate accepts any installation ID. On a choice, that installation runs its own
        /// profile change with ShowProfileDialog as the picker. The confirmation message appears
        /// only when ChangeProfile returns Error.OK; other results show nothing here.
        /// </summary>
        private static void ChangeProfile(object state)
        {
            Predicate<Guid> condition = (Guid installationID1) => { return true; };
            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            // Guid.Empty is treated as "nothing chosen". The same test guards each chooser-based
            // handler in this class.
            if (!installationID.Equals(Guid.Empty))
            {
                if (InstallationManager.GetInstance().GetInstallation(installationID).ChangeProfile(ShowProfileDialog) == Error.OK)
                    VmsDialogs.ShowInfo(TextResources.Resource1.ProfileChange_ProfileChanged, string.Empty);
            }
        }

        #endregion


        #region Change user

        /// <summary>
        /// Change User (Settings)
        /// </summary>
        /// <param name="state"></param>
        private static void ChangeUser(object state)
        {
            //call main view model (GUI asynchron) which has to decide
            //over the state of the Client
            Task<bool> task = new Task<bool>(() => { return ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Login); });
            // ChangeUserCallback1 opens the login splash only when the background mode switch
            // returned true.
            task.ContinueWith(ChangeUserCallback1);
            task.Start();
        }

        /// <summary>
        /// Second step of change user, run on the UI thread. If the switch to login mode returned
        /// true, it pauses the license GUI and shows a modal login splash with the host input
        /// element disabled. A faulted or false task ends the flow with nothing shown.
        /// </summary>
        private static void ChangeUserCallback1(Task<bool> task)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ChangeUserCallback1), task);
                return;
            }

            if (task.Exception != null)
            {
                return;
            }

            if (task.Result)
            {
                // The current pause flags are copied into the shared static fields before both are
                // forced to true. Every LoginFinished callback restores from these fields, so they
                // must not be overwritten while a splash is open.
                LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
                LicenseCheckTimer.GetInstance().GUIPause = true;
                LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = true;

                //do login
                LoginWindowViewmodel vm = LoginWindowViewmodel.CreateFromConfiguration();

                // Host input is disabled here but enabled in the change-installation and
                // disconnect flows.
                vm.EnableHostInputElement = false;

                // Both hooks point at this class's public dialogs, so the login view model can ask
                // for a password change or a profile choice during the login.
                vm.ChangePassword = ShowChangePasswordDialog;
                vm.GetProfile = ShowProfileDialog;

                // Stored in the static Splash field so ChangeUserCallback can close it. This flow
                // binds through DataContext, while change installation sets Splash.Viewmodel.
                Splash = new SplashWindow();
                Splash.DataContext = vm;

                // Before the login attempt, the main view model is put into login display mode
                // with a null second argument.
                vm.BeforeLogin = () =>
                {
                    ApplicationViewModel.ViewModel.SetDisplayMode(DisplayMode.Login, null);
                };

                vm.LoginFinished = ChangeUserCallback;
                // WPF ShowDialog blocks here until the splash is closed, normally by
                // ChangeUserCallback.
                Splash.ShowDialog();
            }
        }

        /// <summary>
        /// LoginFinished handler for change user. It clears the LPR result and closes the splash.
        /// On Error.OK it restores the saved pause flags and stops. Wrong credentials show a fixed
        /// text. A logout failure runs the quit command if no installation IDs remain. Other errors
        /// show the error itself. Every non-OK result then restores the flags and calls ChangeUser
        /// again, which starts a new mode switch and a new splash.
        /// </summary>
        private static void ChangeUserCallback(MethodResult<Guid> result)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>>(ChangeUserCallback), result);
                return;
            }

            ApplicationViewModel.ViewModel.DeleteLprResult();

            // Splash may already be null, so the close is guarded. Clearing the field lets the
            // next flow create its own splash.
            if (Splash != null)
            {
                Splash.Close();
                Splash = null;
            }
            if (result.Result == Error.OK)
            {
                LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                return;
            }
            else
            {
                // These three authentication codes all show the same Auth_Wrong_Description text,
                // owned by the main window, instead of the error's own message.
                if (result.Result.Code == ErrorCode.AUTH_CANTLOGIN
                    || result.Result.Code == ErrorCode.AUTH_WRONGPASSWORD
                    || result.Result.Code == ErrorCode.AUTH_USERNAMENOTEXISTS)
                {
                    //default error messages are prohibited 
                    VmsDialogs.ShowError(ApplicationViewModel.ViewModel.MainWindow.Window, TextResources.Resource1.Auth_Wrong_Description, "", null);
                }
                else if (result.Result.Code == ErrorCode.INSTALLATION_LOGOUTFAILED)
                {
                    // With no installation IDs left after a failed logout, the quit command runs.
                    // Execution still continues to the flag restore and the ChangeUser retry
                    // below.
                    if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                        QuitClientCommand.Execute(null);
                    else
                    {
                        LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                        LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                    }
                }
                else
                    VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);
            }
            // Reached for every failed result. The flags are restored here, and ChangeUser pauses
            // them again once its task succeeds.
            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
            ChangeUser(null);
        }

        #endregion


        #region Change Installation

        /// <summary>
        /// Change Installation
        /// </summary>
        /// <param name="state"></param>
        internal static void ChangeInstallation(object state)
        {
            //call main view model (GUI asynchron) which has to decide
            //over the state of the Client
            Task<bool> task = new Task<bool>(()=> { return ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Login); });
            // Internal, unlike the other handlers. It uses the same background mode switch as
            // change user, continued by ChangeInstallationCallback1.
            task.ContinueWith(ChangeInstallationCallback1);
            task.Start();
        }

        /// <summary>
        /// Second step of change installation. It mirrors ChangeUserCallback1 with three
        /// differences: host input is enabled, ChangeInstallationMode is on, and
        /// BeforeChangeInstallation disconnects the current installations just before login. Any
        /// exception while building or showing the splash is caught and logged at Info with its
        /// message only.
        /// </summary>
        private static void ChangeInstallationCallback1(Task<bool> task)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ChangeInstallationCallback1), task);
                return;
            }

            if (task.Exception != null)
            {
                return;
            }

            //do login
            if (task.Result)
            {
                try
                {
                    LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
                    LicenseCheckTimer.GetInstance().GUIPause = true;
                    LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = true;
                    LoginWindowViewmodel vm = LoginWindowViewmodel.CreateFromConfiguration();

                    // The editable host lets the user log in to a different installation than the
                    // current one.
                    vm.EnableHostInputElement = true;
                    vm.ChangeInstallationMode = true;

                    vm.ChangePassword = ShowChangePasswordDialog;
                    vm.GetProfile = ShowProfileDialog;

                    Splash = new SplashWindow();
                    // Bound through the Viewmodel property rather than DataContext as in the other
                    // two login flows.
                    Splash.Viewmodel = vm;

                    // The login view model calls this before logging in, so the old installations
                    // are disconnected first.
                    vm.BeforeLogin = BeforeChangeInstallation;
                    vm.LoginFinished = ChangeInstallationCallback;
                    Splash.ShowDialog();
                }
                catch (Exception e)
                {
                    log.Info("ChangeInstallationCallback1(Taks)", e.Message);
                }
            }
        }

        /// <summary>
        /// Log out all installations
        /// </summary>
        internal static void BeforeChangeInstallation()
        {
            // Takes the manager once and disconnects each ID in the list it returns. An empty list
            // disconnects nothing.
            InstallationManager im = InstallationManager.GetInstance();

            im.GetInstallationIDs().ForEach(id =>
            {
                im.Disconnect(id);
            });
        }

        /// <summary>
        /// LoginFinished handler for change installation. Unlike ChangeUserCallback, it does not
        /// clear the LPR result, and it sets DialogResult on success. On a logout failure with
        /// installations still present, it restores the flags and returns without retrying. Wrong
        /// credentials, other errors and a logout failure with no IDs left all restore the flags
        /// and start ChangeInstallation again. The whole body is wrapped in a catch that logs at
        /// Info.
        /// </summary>
        internal static void ChangeInstallationCallback(MethodResult<Guid> result)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>>(ChangeInstallationCallback), result);
                return;
            }

            try
            {
                if (Splash != null)
                {
                    if (result.Result == Error.OK)
                    {
                        // The splash is marked as accepted only when login succeeded. The
                        // ShowDialog call in ChangeInstallationCallback1 does not use its return
                        // value.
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
                    if (result.Result.Code == ErrorCode.AUTH_CANTLOGIN
                        || result.Result.Code == ErrorCode.AUTH_WRONGPASSWORD
                        || result.Result.Code == ErrorCode.AUTH_USERNAMENOTEXISTS)
                    {
                        //default error messages are prohibited 
                        VmsDialogs.ShowError(ApplicationViewModel.ViewModel.MainWindow.Window, TextResources.Resource1.Auth_Wrong_Description, "", null);
                    }
                    else if (result.Result.Code == ErrorCode.INSTALLATION_LOGOUTFAILED)
                    {
                        if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                            QuitClientCommand.Execute(null);
                        else
                        {
                            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                            // This is the only failed path in this method that ends without
                            // reopening the login splash.
                            return;
                        }
                    }
                    else
                        VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);

                    LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                    LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                    // Restarts the whole flow, including a new background mode switch and a fresh
                    // splash.
                    ChangeInstallation(null);
                }
            }
            catch (Exception e)
            {
                log.Info("ChangeInstallationCallback(MethodResult<Guid>)", e.Message);
            }
        }

        /// <summary>
        /// Check, if one installation is connected.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        static bool CanExecuteChangeInstallation(object state)
        {
            // The command is enabled with zero or one installation ID and disabled from two
            // upward. For example, a count of 1 leaves canExecute true, and a count of 2 sets it
            // false. Only the count is tested, not the connection state.
            bool canExecute = true;

            if (InstallationManager.GetInstance().GetInstallationIDs().Count > 1)
                canExecute = false;

            return canExecute;
        }

        #endregion



        #region Disconnect

        /// <summary>
        /// Disconnect all, if there is only one installation, there's no confirmation
        /// </summary>
        /// <param name="state"></param>
        private static void Disconnect(object state)
        {
            // Here the mode switch runs synchronously on the calling thread, unlike the task-based
            // flows. A false result leaves every installation connected.
            if (!ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Login))
            {
                return;
            }

            // The loop checks each installation's current user profile. passwordConfirmation and
            // instID end up pointing at the last installation whose profile needs a password for
            // logoff. askWhenClose becomes true if any profile asks on close.
            bool passwordConfirmation = false;
            Guid instID = Guid.Empty;

            bool askWhenClose = false;

            foreach (Guid id in InstallationManager.GetInstance().GetInstallationIDs())
            {
                Profile profile = InstallationManager.GetInstance().GetInstallation(id).EventAgent.GetCurrentUserProfile();

                if (profile.NeedPasswordForLogoff)
                {
                    passwordConfirmation = true;
                    instID = id;
                }

                if (profile.AskWhenClose)
                    askWhenClose = true;
            }

            // The password requirement takes priority. When both flags are set, only the password
            // window appears, for instID.
            if (passwordConfirmation)
            {
                bool? passwordWindowResult = VmsDialogs.ShowDialog(new EnterPasswordForConfirmationWindow(instID));
                // Only an explicit false cancels. A null result from the password window lets the
                // disconnect go ahead.
                if (passwordWindowResult.HasValue && !passwordWindowResult.Value)
                {
                    return;
                }
            }
            else if (askWhenClose && VmsDialogs.ShowQuestion(
                    TextResources.Resource1.ClientConfirmClose, string.Empty, false) != VmsDialogResult.Yes)
            {
                // Any answer other than Yes cancels before anything is disconnected.
                return;
            }

            // Disconnects each installation ID before the license GUI is paused and a fresh login
            // splash is shown.
            foreach (Guid id in InstallationManager.GetInstance().GetInstallationIDs())
            {
                InstallationManager.GetInstance().Disconnect(id);
            }

            LicenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
            LicenseCheckTimer.GetInstance().GUIPause = true;
            LicenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = true;

            //do login
            LoginWindowViewmodel vm = LoginWindowViewmodel.CreateFromConfiguration();

            // The host is editable, as in change installation, but no ChangePassword hook is set
            // in this flow.
            vm.EnableHostInputElement = true;
            vm.ChangeInstallationMode = true;
            vm.GetProfile = ShowProfileDialog;

            Splash = new SplashWindow();
            Splash.DataContext = vm;

            vm.BeforeLogin = () =>
            {
                ApplicationViewModel.ViewModel.SetDisplayMode(DisplayMode.Login, null);
            };

            // DisconnectCallback restores the pause flags. On failure it calls Disconnect again,
            // which repeats the mode switch and the profile checks against whatever installations
            // remain.
            vm.LoginFinished = DisconnectCallback;
            Splash.ShowDialog();
        }

        /// <summary>
        /// Same handling as ChangeUserCallback, including clearing the LPR result and running the
        /// quit command when no IDs remain after a logout failure. The difference is that every
        /// failed result restarts Disconnect instead of ChangeUser.
        /// </summary>
        private static void DisconnectCallback(MethodResult<Guid> result)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<MethodResult<Guid>>(DisconnectCallback), result);
                return;
            }

            ApplicationViewModel.ViewModel.DeleteLprResult();

            if (Splash != null)
            {
                Splash.Close();
                Splash = null;
            }
            if (result.Result == Error.OK)
            {
                LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                return;
            }
            else
            {
                if (result.Result.Code == ErrorCode.AUTH_CANTLOGIN
                    || result.Result.Code == ErrorCode.AUTH_WRONGPASSWORD
                    || result.Result.Code == ErrorCode.AUTH_USERNAMENOTEXISTS)
                {
                    //default error messages are prohibited 
                    VmsDialogs.ShowError(ApplicationViewModel.ViewModel.MainWindow.Window, TextResources.Resource1.Auth_Wrong_Description, "", null);
                }
                else if (result.Result.Code == ErrorCode.INSTALLATION_LOGOUTFAILED)
                {
                    if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
                        QuitClientCommand.Execute(null);
                    else
                    {
                        LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
                        LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
                    }
                }
                else
                    VmsDialogs.ShowError(string.Empty, string.Empty, result.Result);
            }
            LicenseCheckTimer.GetInstance().GUIPause = LicenseCheckTimerGUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = LicenseChangeNotificationGUIPause;
            Disconnect(null);
        }

        #endregion


        #region Client Configuration

        private static void ClientConfiguration(object state)
        {
            // A new ClientConfigViewModel is built for each opening. No installation is chosen, so
            // the dialog works on client-side settings only.
            VmsDialogs.ShowDialog(new ClientConfigView() { DataContext = new ClientConfigViewModel() });
        }

        #endregion


        #region Change Language

        private static void ChangeLanguage(object state)
        {
            // Fresh view model for each opening, shown modally. No installation is involved.
            LanguagesViewModel vm = new LanguagesViewModel();

            VmsDialogs.ShowDialog(new LanguageView { DataContext = vm });
        }

        #endregion



        #region Change passwords

        /// <summary>
        /// Two-step password change for one installation. A PasswordCheckView collects the current
        /// passwords. Only when it returns true are its Password and Password2 passed to
        /// ShowChangePasswordDialog. The method returns true only if that second dialog also
        /// returned true. Calls from another thread are marshalled to the UI thread and the boxed
        /// bool is unboxed.
        /// </summary>
        public static bool ShowCheckPasswordAndChangePasswordDialog(Guid installationID)
        {
            //make GUI call in main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                return (bool)DelegateUtils.Invoke(new Func<Guid, bool>(ShowCheckPasswordAndChangePasswordDialog), installationID);
            }

            bool changed = false;
            // The wait cursor is switched off while the modal dialogs wait for input, then put
            // back to the value saved here.
            bool oldCursor = DelegateUtils.WaitCursor;

            DelegateUtils.WaitCursor = false;

            PasswordCheckView pwView = new PasswordCheckView(installationID);
            // Owned by the static Owner field rather than VmsDialogs.DefaultWindow, and centred on
            // it.
            pwView.Owner = Owner;
            pwView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (pwView.ShowDialog() == true)
            {
                string passwordOld = pwView.Password;
                string password2Old = pwView.Password2;

                changed = ShowChangePasswordDialog(installationID, passwordOld, password2Old);
            }
            DelegateUtils.WaitCursor = oldCursor;
            return changed;
        }

        /// <summary>
        /// Shows PasswordChangeView prefilled with the two old passwords. It returns true only for
        /// a true dialog result; false and null both give false. It serves as the last step of the
        /// check dialog and as the login view model's ChangePassword hook, so it marshals itself to
        /// the UI thread when needed.
        /// </summary>
        public static bool ShowChangePasswordDialog(Guid installationID, string passwordOld, string password2Old)
        {
            //make GUI call in main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                return (bool)DelegateUtils.Invoke(new Func<Guid, string, string, bool>(ShowChangePasswordDialog), installationID, passwordOld, password2Old);
            }

            bool oldCursor = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;

            Window passwordChangeView = new PasswordChangeView(installationID, passwordOld, password2Old);
            passwordChangeView.Owner = Owner;
            passwordChangeView.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool changed = passwordChangeView.ShowDialog() == true;
            DelegateUtils.WaitCursor = oldCursor;
            return changed;

        }

        private static void ChangePassword(object state)
        {
            // An installation qualifies when its current user is an admin or has
            // AllowPasswordChange, and is not an Active Directory user. For example, an admin with
            // a non-blank Active Directory name is rejected, because the directory test applies to
            // both branches of the or.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                InstallationFacade insta = InstallationManager.GetInstance().GetInstallation(installationID1);
                // A null, empty or whitespace-only directory name counts as a local user.
                bool isActiveDirectoryUser = !string.IsNullOrWhiteSpace(insta.AuthAgent.CurrentUserActiveDirectoryName);
                return (insta.AuthAgent.CurrentUserIsAdmin || insta.AuthAgent.GetUser(insta.AuthAgent.CurrentUserID).AllowPasswordChange) && !isActiveDirectoryUser;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
                ShowCheckPasswordAndChangePasswordDialog(installationID);
        }

        #endregion



        private static void MultiExport(object state)
        {
            // An installation qualifies when its current user is an admin or holds a valid right
            // of type RightType.MULTI_EXPORT.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                InstallationFacade insta = InstallationManager.GetInstance().GetInstallation(installationID1);
                bool currentUserIsAdmin = insta.AuthAgent.CurrentUserIsAdmin;
                List<Right> validRightsForCurrentUser = insta.AuthAgent.GetAllValidRightsForCurrentUser();
                bool currentUserHasRight = validRightsForCurrentUser.Exists
                    (r => r.Type.Equals(RightType.MULTI_EXPORT));
                return currentUserIsAdmin || currentUserHasRight;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                InstallationFacade insta = InstallationManager.GetInstance().GetInstallation(installationID);
                // The branch comes from the current user's lightweight entity. The same lookup
                // appears in several handlers below.
                long branchID = insta.EntityAgent.GetLightweightEntity(insta.AuthAgent.CurrentUserID).GetBranchID();
                SolneDorExportMultiView secxortView = new SolneDorExportMultiView();

                // DateTime.Today already has a zero time, so the default range is exactly one day.
                // For example, with today at midnight as T, StartMediaTime is T minus 24 hours,
                // while EndMediaTime and ExportDate are both T.
                DateTime now = DateTime.Today;
                // The nested initializers assign Value on the StartMediaTime and EndMediaTime
                // objects the view model already holds, rather than replacing those objects.
                SolneDorExportViewModel viewModel = new SolneDorExportViewModel(installationID, branchID) { StartMediaTime = { Value = now.AddDays(-1).Date }, EndMediaTime = { Value = now }, ExportDate = now };
                secxortView.DataContext = viewModel;
                secxortView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                VmsDialogs.ShowDialog(secxortView);
            }
        }

        private static void ShowWriteProtection(object state)
        {
            // The same check as multi export, but with RightType.UPLOADDELETE as the qualifying
            // right.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                // Check if the current user allows write protection at all
                var insta = InstallationManager.GetInstance().GetInstallation(installationID1);
                var isAdmin = insta.AuthAgent.CurrentUserIsAdmin;
                var rights = insta.AuthAgent.GetAllValidRightsForCurrentUser();
                var hasRight = rights.Exists(
                    r => r.Type.Equals(RightType.UPLOADDELETE));
                return isAdmin || hasRight;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                InstallationFacade insta = InstallationManager.GetInstance().GetInstallation(installationID);
                long branchID = insta.EntityAgent.GetLightweightEntity(insta.AuthAgent.CurrentUserID).GetBranchID();
                // The window receives the chosen installation and the current user's branch, and
                // opens modally, centred on its owner.
                WriteProtectionWindow window = new WriteProtectionWindow(installationID, branchID);
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                VmsDialogs.ShowDialog(window);
            }
        }

        private static void GetProductID(object state)
        {
            // Admins only. The chosen installation gets the offline activation view, and an
            // optional key file is uploaded after it closes.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                return InstallationManager.GetInstance().GetInstallation(installationID1).AuthAgent.CurrentUserIsAdmin;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                ActivateProductOfflineView window = new ActivateProductOfflineView();
                ProductIDViewModel viewModel = new ProductIDViewModel(installationID);
                window.DataContext = viewModel;
                // Called before the modal dialog opens, so the machine ID request is already under
                // way while the user looks at the view.
                viewModel.BeginGetMachineID();
                bool? dialogResult = VmsDialogs.ShowDialog(window);
                // The key path is read straight from the window's fileTextBox after it closes. A
                // blank path or a non-true result uploads nothing.
                if (dialogResult == true && !string.IsNullOrWhiteSpace(window.fileTextBox.Text))
                {
                    string keyFile = window.fileTextBox.Text;
                    // The suffix test is case-sensitive, so a path ending in ".ZIP" is read as a
                    // key file itself.
                    if (keyFile.EndsWith(".zip"))
                    {
                        // The zip library has to be set up first. Any non-OK result is shown and
                        // the upload is abandoned.
                        Error result = ZipUtils.SetupZiplib();
                        if (result == Error.OK)
                        {
                            try
                            {
                                // The archive is unpacked into a keytemp folder under the default
                                // configuration folder. CreateDirectory also succeeds when that
                                // folder already exists.
                                DirectoryInfo tempDirectoryZip = Directory.CreateDirectory(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"));
                                ArchiveExtractorFactory.CreateDefaultExtractor().ExtractArchive(keyFile, tempDirectoryZip.FullName);
                                // "SolneDor.key" takes priority; "license.key" is only used when
                                // it is missing.
                                if (File.Exists(FileUtils.CombinePath(tempDirectoryZip.FullName,
                                    "SolneDor.key")))
                                {
                                    keyFile = FileUtils.CombinePath(tempDirectoryZip.FullName, "SolneDor.key");
                                }
                                else if (File.Exists(FileUtils.CombinePath(tempDirectoryZip.FullName,
                                    "license.key")))
                                {
                                    keyFile = FileUtils.CombinePath(tempDirectoryZip.FullName, "license.key");
                                }
                                else
                                {
                                    // Neither key name exists in the archive, so a missing-key
                                    // error is shown and nothing is uploaded.
                                    VmsDialogs.ShowError(string.Empty, null, new Error(ErrorCode.LICENCE_KEYNOTFOUND));
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                                // Any extraction or file-check exception is logged with its
                                // message and shown to the user as the same missing-key error.
                                log.Error("UploadLicense", "Exception occured during unzip the license. Please check the zip file." + e.Message);
                                VmsDialogs.ShowError(string.Empty, null, new Error(ErrorCode.LICENCE_KEYNOTFOUND));
                                return;
                            }
                        }
                        else
                        {
                            VmsDialogs.ShowError(string.Empty, null, result);
                            return;
                        }
                    }

                    // The whole key file, either the chosen one or the one taken from the archive,
                    // is read as raw bytes for the upload.
                    byte[] encodedLicense = File.ReadAllBytes(keyFile);

                    //Upload License
                    LicenseService ls = new LicenseService();
                    // The service is created for this single upload and disposed right after it.
                    Error uploadResult = ls.UploadLicense(installationID, encodedLicense);
                    ls.Dispose();

                    // An upload error is shown, but the cleanup below still runs.
                    if (uploadResult != Error.OK)
                    {
                        VmsDialogs.ShowError(string.Empty, null, uploadResult);
                    }

                    try
                    {
                        // Cleanup runs for plain key files too, and removes keytemp recursively
                        // only if it exists. A failure here is only logged.
                        if (Directory.Exists(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp")))
                        {
                            Directory.Delete(FileUtils.CombinePath(ConfigurationManager.GetDefaultFolderName(), "keytemp"), true);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("UploadLicense", "Exception occured during temp directory deletion" + e.Message);
                    }

                }
            }
        }

        private static void ActivateLicense(object state)
        {
            // For an admin, the installation qualifies when the current license is a null license,
            // has an ExpirationDate above zero, has a trial period enabled, or is in emergency
            // mode. A non-admin never qualifies, and on the IsOnSSIVersion build every admin does.
            // For example, an admin with a non-null license, ExpirationDate 0, no trial and no
            // emergency mode is rejected on a normal build but accepted on that build.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID1);
                License license = installation.LicenseAgent.CurrentLicense;
                bool isAdmin = installation.AuthAgent.CurrentUserIsAdmin;
                // CurrentLicense is dereferenced directly, so a "null license" here is a license
                // object flagged by IsNullLicense, not a null reference.
                bool li = license.IsNullLicense;
                li = li || license.ExpirationDate > 0L;
                li = li || license.IsTrialPeriodEnabled;
                li = li || license.IsEmergencyMode;
                // The admin tests come after the license tests and override them in both
                // directions.
                if (!isAdmin)
                    li = false;
                if (isAdmin && OemResources.IsOnSSIVersion)
                    li = true;
                return li;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                // The activation dialog gets only the installation ID and opens modally, centred
                // on its owner.
                LicenseActivateViewModel viewModel = new LicenseActivateViewModel(installationID);
                VmsDialogs.ShowDialog(new LicenseActivateDialog { DataContext = viewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner });
            }
        }

        private static void ShowLicense(object sender)
        {
            // Any installation can be chosen. Its license information opens in a modal window.
            Predicate<Guid> condition = (Guid installationID1) => { return true; };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                LicenseInformationViewmodel viewModel = new LicenseInformationViewmodel(installationID);
                VmsDialogs.ShowDialog(new LicenseInformationWindow { DataContext = viewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner });
            }
        }

        private static void ShowProgram(object sender)
        {
            // Any installation can be chosen. Its program view opens in a modal window.
            Predicate<Guid> condition = (Guid installationID1) => { return true; };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                ProgramViewModel viewModel = new ProgramViewModel(installationID);
                VmsDialogs.ShowDialog(new ProgramWindow { DataContext = viewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner });
            }
        }
        private static void ShowSystem(object sender)
        {
            // Any installation can be chosen. Its system view opens in a modal window.
            Predicate<Guid> condition = (Guid installationID1) => { return true; };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                SystemViewModel viewModel = new SystemViewModel(installationID);
                VmsDialogs.ShowDialog(new SystemWindow { DataContext = viewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner });
            }
        }
        private static void ShowHelp(object parameter)
        {
            // Forwards the menu parameter unchanged to the application view model's own help
            // command.
            ApplicationViewModel.ViewModel.ShowHelpCommand.Execute(parameter);
        }

        #region ShowCountingWindow

        private static void ShowCountingWindow(object sender)
        {
            // An installation qualifies when the current user holds RightType.VIEWCOUNTERCONFIG
            // for their own branch.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                InstallationFacade server;
                server = InstallationManager.GetInstance().GetInstallation(installationID1);
                long currentBranchID = server.EntityAgent.GetLightweightEntity(server.AuthAgent.CurrentUserID).GetBranchID();
                return RightsCheck.CurrentUserHasRight(installationID1, currentBranchID, RightType.VIEWCOUNTERCONFIG);
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                MainCountingViewModel viewModel = new MainCountingViewModel(installationID);
                var countingWindow = new CountingTabWindow { DataContext = viewModel, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                // Shown non-modally with DefaultWindow as owner. Nothing here prevents several
                // counting windows from being open at once.
                VmsDialogs.Show(VmsDialogs.DefaultWindow, countingWindow);
            }
        }
        #endregion ShowCountingWindow

        #region ShowLPRMasterDataEditingModeWindow

        private static void ShowLPRMasterDataEditingModeWindow(object sender)
        {
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                // Only installations whose license has EnableLPRMode qualify; user rights are not
                // checked here.
                return LicenseCheck.IsLicensed(installationID1, l => l.EnableLPRMode);
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                LPRMasterDataEditPanelViewModel viewModel = new LPRMasterDataEditPanelViewModel(installationID);
                // The editor opens only when IsInitialized is true. A false or null value shows
                // the retry-later server message instead.
                if (viewModel.IsInitialized == true)
                {
                    LPRMasterDataEditPanel dataEditorWindow = new LPRMasterDataEditPanel();
                    dataEditorWindow.SetViewModel(viewModel);
                    // Placement is manual, so the window uses its own saved or default position
                    // instead of centring on an owner.
                    dataEditorWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                    VmsDialogs.Show(dataEditorWindow);
                }
                else
                {
                    VmsDialogs.ShowError(Resource1.General_ServerProblem_PleaseRetry_Msg, Resource1.General_ServerProblem_PleaseRetry_Desc, null);
                }
            }
        }

        #endregion ShowLPRMasterDataEditingModeWindow

        #region ShowAccessControlDataEditor

        /// <summary>
        /// Limits the client to one master-data editor at a time. It is set when an editor is shown
        /// and cleared by that editor's Closed handler.
        /// </summary>
        private static bool accessControlEditorAlreadyOpened = false;

        /// <summary>
        /// Returns at once while an editor is open. Otherwise an installation qualifies only when
        /// both the access-control license is enabled and the user holds AC_CONFIG_MASTER_DATA for
        /// their branch.
        /// </summary>
        private static void ShowAccessControlDataEditor(object sender)
        {
            //cancel if already opened
            if (accessControlEditorAlreadyOpened)
            {
                return;
            }

            Predicate<Guid> condition = (installationID1) =>
            {
                bool hasLicense = LicenseCheck.IsLicensed(installationID1, l => l.EnableAccessControl);
                var server = InstallationManager.GetInstance().GetInstallation(installationID1);
                long currentBranchID = server.EntityAgent.GetLightweightEntity(server.AuthAgent.CurrentUserID).GetBranchID();
                bool hasRights = RightsCheck.CurrentUserHasRight(installationID1, currentBranchID, RightType.AC_CONFIG_MASTER_DATA);
                return hasLicense && hasRights;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                //by now only support for 1 installation!
                AccessControlMasterDataEditor masterDataEditor = new AccessControlMasterDataEditor();
                // The editor opens for the installation chosen above.
                AccessControlMasterDataEditorViewModel viewModel = new AccessControlMasterDataEditorViewModel(installationID);

                masterDataEditor.DataContext = viewModel;

                //handle close to set field false
                masterDataEditor.Closed += AccessControlEditor_Closed;
                // Set after the Closed handler is attached and before the non-modal Show, so the
                // next call is blocked until this editor closes.
                accessControlEditorAlreadyOpened = true;

                VmsDialogs.Show(masterDataEditor);
            }
        }

        /// <summary>
        /// Closed handler of the single editor. Clearing the flag lets the command open a new
        /// editor again.
        /// </summary>
        private static void AccessControlEditor_Closed(object sender, EventArgs e)
        {
            accessControlEditorAlreadyOpened = false;
        }
        #endregion ShowAccessControlDataEditor

        #region ShowIcpaWindow

        private static void ShowIcpaWindow(object sender)
        {
            // Any installation qualifies for the manual reference view.
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                return true;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (!installationID.Equals(Guid.Empty))
            {
                ManualReferenceView view = new ManualReferenceView();
                ManualReferenceViewModel viewModel = new ManualReferenceViewModel(installationID);

                view.DataContext = viewModel;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Non-modal, with no open-once guard, so repeated clicks open more views.
                VmsDialogs.Show(view);

            }
        }

        #endregion ShowIcpaWindow

        #region ShowConfigureLogo

        /// <summary>
        /// Behaves differently depending on the parameter. With the string "logo", a stored
        /// preferred layer is shown after a background switch to login mode; without one, the layer
        /// dialog opens and a confirmed layer is stored and shown at once. Any other parameter
        /// opens the dialog preselected on the stored layer, and a confirmed choice only updates
        /// the stored preference. A stored layer needs a positive EntityID and a non-empty
        /// InstallationID.
        /// </summary>
        private static void ShowConfigureLogo(object sender)
        {
            Predicate<Guid> condition = (Guid installationID1) =>
            {
                return true;
            };

            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.DefaultWindow, condition);

            if (installationID.Equals(Guid.Empty))
                return;

            // The layer view model needs the chosen installation and the current user's branch, so
            // this lookup runs before the parameter is inspected.
            InstallationFacade server = InstallationManager.GetInstance().GetInstallation(installationID);
            long currentBranchID = server.EntityAgent.GetLightweightEntity(server.AuthAgent.CurrentUserID).GetBranchID();

            LayerSelectionView window = new LayerSelectionView();
            window.DataContext = new LayerSelectionViewModel(installationID, currentBranchID);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Only the exact string "logo" takes this branch. Null, any other string, and any
            // other type go to the else branch.
            if (sender != null && sender as string == "logo")
            {
                if (ConfigurationManager.Conf.PreferredLayer.EntityID > 0 &&
                    !ConfigurationManager.Conf.PreferredLayer.InstallationID.Equals(Guid.Empty))
                {
                    // Update UI first
                    Task<bool> task = new Task<bool>(() => { return ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Login); });
                    // This path shows the stored installation's layer through ShowLogoCallback,
                    // not a layer of the installation chosen above.
                    task.ContinueWith(ShowLogoCallback);
                    task.Start();
                }
                else if (VmsDialogs.ShowDialog(window) == true)
                {
                    // SelectedEntry is read without a null check, so a true dialog result assumes
                    // a layer was selected. It is stored together with the installation chosen at
                    // the start.
                    long selctedLayerID = ((LayerSelectionViewModel)window.DataContext).AvailableGridLayers.SelectedEntry.Entity.ID;
                    ConfigurationManager.Conf.PreferredLayer.EntityID = selctedLayerID;
                    ConfigurationManager.Conf.PreferredLayer.InstallationID = installationID;

                    // Shown at once in login display mode with a final argument of 0, the same
                    // call ShowLogoCallback makes.
                    ApplicationViewModel.ViewModel.ShowGridLayer(
                        ConfigurationManager.Conf.PreferredLayer.InstallationID,
                        ConfigurationManager.Conf.PreferredLayer.EntityID,
                        DisplayMode.Login,
                        0
                    );
                }
            }
            else
            {
                // Preselects the stored layer. SelectLayer receives the stored installation ID,
                // which can differ from the one just chosen.
                if (ConfigurationManager.Conf.PreferredLayer.EntityID > 0 &&
                    !ConfigurationManager.Conf.PreferredLayer.InstallationID.Equals(Guid.Empty))
                {
                    ((LayerSelectionViewModel)window.DataContext).SelectLayer(
                        ConfigurationManager.Conf.PreferredLayer.EntityID,
                        ConfigurationManager.Conf.PreferredLayer.InstallationID
                    );
                }

                // A confirmed choice overwrites both stored values with the selected layer and the
                // chosen installation. Nothing is displayed here.
                if (VmsDialogs.ShowDialog(window) == true)
                {
                    long selctedLayerID = ((LayerSelectionViewModel)window.DataContext).AvailableGridLayers.SelectedEntry.Entity.ID;
                    ConfigurationManager.Conf.PreferredLayer.EntityID = selctedLayerID;
                    ConfigurationManager.Conf.PreferredLayer.InstallationID = installationID;
                }
            }
        }

        /// <summary>
        /// On the UI thread, shows the preferred layer in login mode if the mode switch returned
        /// true. The configuration is read at that moment, not when the task started. A faulted
        /// task is ignored.
        /// </summary>
        private static void ShowLogoCallback(Task<bool> task)
        {
            //this event is called in different thread context
            //call back to main ui thread
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>>(ShowLogoCallback), task);
                return;
            }

            if (task.Exception != null)
            {
                return;
            }

            if (task.Result)
            {
                ApplicationViewModel.ViewModel.ShowGridLayer(ConfigurationManager.Conf.PreferredLayer.InstallationID, ConfigurationManager.Conf.PreferredLayer.EntityID, DisplayMode.Login, 0); 
            }
        }

        #endregion ShowConfigureLogo
        /// <summary>
        /// Open the c:\windows\system32\PSR.exe
        /// </summary>
        /// <param name="sender"></param>
        private static void ProblemStepsReporter(object sender)
        {
            // Passes only the executable name, with no path or arguments, to EnvironmentUtils.
            EnvironmentUtils.ExecuteCommand("psr.exe");
        }

        /// <summary>
        /// Opens the automatic-export error window modally, owned by and centred on the main
        /// window. No installation is chosen.
        /// </summary>
        private static void ShowExportReport(object sender)
        {
            AutomaticExportErrorWindow win = new AutomaticExportErrorWindow();
            win.Owner = ApplicationViewModel.ViewModel.MainWindow.Window;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            VmsDialogs.ShowDialog(win);
        }
    }
}
