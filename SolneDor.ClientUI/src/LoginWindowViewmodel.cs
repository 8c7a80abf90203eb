/*
 * Drives a WPF login dialog: it holds one LoginEntryViewModel per configured installation, tracks
 * which one is selected, and turns the selected entry's fields into a ClientLoginInfo that
 * InstallationManager.Init consumes on a background task. CreateFromConfiguration builds the
 * entries from ConfigurationManager.Conf and then registers value-changed handlers, so edits to
 * host, user and password recompute IsLoginEnabled and keep the save and auto-logon checkboxes
 * consistent. Every login attempt, whether from the command or from CheckAutoLogin, passes through
 * StartLogin, which disables the UI and starts the task. LoginCallback returns to the dispatcher
 * thread. On success it writes the selected entry back into the configuration and checks server
 * clock and version. It then re-enables the UI and reports through LoginFinished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using System.Threading.Tasks;
using SolneDor.Base.Configuration;
using System.Threading;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Derives from DependencyObject so the bindable state can use dependency properties with
    /// change callbacks, and also implements INotifyPropertyChanged for the plain property
    /// IsPreferredCoreIDEnabled; as a DependencyObject it is tied to the thread that created it,
    /// which is why LoginCallback marshals back through Dispatcher.
    /// </summary>
    public class LoginWindowViewmodel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts false, so login stays disabled until a handler or the selection callback runs
        /// CanExecuteLogin.
        /// </summary>
        public static readonly DependencyProperty IsLoginEnabledProperty = DependencyProperty.Register("IsLoginEnabled", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(false));
        /// <summary>
        /// No default metadata, so AutoCompleteList is null until the constructor assigns a new
        /// collection.
        /// </summary>
        public static readonly DependencyProperty AutoCompleteListProperty = DependencyProperty.Register("AutoCompleteList", typeof(ObservableCollection<string>), typeof(LoginWindowViewmodel));
        /// <summary>
        /// OnSelectedEntryChanged runs on every change of the selected entry, including the
        /// assignments made inside CreateFromConfiguration.
        /// </summary>
        public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry", typeof(LoginEntryViewModel), typeof(LoginWindowViewmodel), new UIPropertyMetadata(null, OnSelectedEntryChanged));
        public static readonly DependencyProperty EnableUIElementsProperty = DependencyProperty.Register("EnableUIElements", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EnableServerIPProperty = DependencyProperty.Register("EnableServerIP", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EnableHostInputElementProperty = DependencyProperty.Register("EnableHostInputElement", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ChangeInstallationModeProperty = DependencyProperty.Register("ChangeInstallationMode", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty NumberOfMultiInstallationLoginInstallationsProperty = DependencyProperty.Register("NumberOfMultiInstallationLoginInstallations", typeof(int), typeof(LoginWindowViewmodel), new UIPropertyMetadata(0));
        /// <summary>
        /// Both counters default to 0; the CurrentIndexOfMultiInstallationLoginInstallation setter
        /// formats them into MultiInstallationLoginProgressText.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexOfMultiInstallationLoginInstallationProperty = DependencyProperty.Register("CurrentIndexOfMultiInstallationLoginInstallation", typeof(int), typeof(LoginWindowViewmodel), new UIPropertyMetadata(0));
        public static readonly DependencyProperty MultiInstallationLoginProgressTextProperty = DependencyProperty.Register("MultiInstallationLoginProgressText", typeof(string), typeof(LoginWindowViewmodel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsMultiInstallationLoginProperty = DependencyProperty.Register("IsMultiInstallationLogin", typeof(bool), typeof(LoginWindowViewmodel), new UIPropertyMetadata(false));

        private static Logger log = LoggerFactory.GetLogger(typeof(LoginWindowViewmodel));

        /// <summary>
        /// Created once in the constructor with Login as its execute action; OnSelectedEntryChanged
        /// uses it to signal a requery.
        /// </summary>
        private RelayCommand loginCommandProperty;
        /// <summary>
        /// Holds recent login comments, read from and written to the configuration's
        /// LoginCommentHistory through the delegates passed in the constructor.
        /// </summary>
        private History autoCompleteHistory;

        public ICommand ConnectToServerCommand => loginCommandProperty;

        /// <summary>
        /// Become true the first time SaveUsername or SavePassword changes on any registered entry;
        /// from then on, editing the user name or password no longer resets those checkboxes or
        /// AutoLogon. Nothing in this class sets them back to false.
        /// </summary>
        bool saveUserNameChanged;
        bool savePasswordChanged;

        #region Properties

        /// <summary>
        /// Reads and writes the configuration directly, with no change notification; CheckAutoLogin
        /// reads the same configuration value to log in the second and later installations
        /// automatically.
        /// </summary>
        public bool UseSameCredentialsForAllInstallations { get => ConfigurationManager.Conf.UseSameCredentialsForAllInstallations; set => ConfigurationManager.Conf.UseSameCredentialsForAllInstallations = value; }

        public bool IsLoginEnabled
        {
            get { return (bool)GetValue(IsLoginEnabledProperty); }
            set { SetValue(IsLoginEnabledProperty, value); }
        }

        public LoginEntryViewModel SelectedEntry
        {
            get { return (LoginEntryViewModel)GetValue(SelectedEntryProperty); }
            set { SetValue(SelectedEntryProperty, value); }
        }

        /// <summary>
        /// Called through the closure built in CreateLoginInfo with the installation ID, password
        /// and second password; when null, ClientLoginInfo.ChangePassword is left unset.
        /// </summary>
        public Func<Guid, string, string, bool> ChangePassword { get; set; }

        /// <summary>
        /// Chooses one profile out of several; when null, CreateLoginInfo substitutes a picker that
        /// takes the first element of the list.
        /// </summary>
        public Func<List<Profile>, Profile> GetProfile { get; set; }

        /// <summary>
        /// Receives the login outcome on the dispatcher thread, after a faulted task, a failed
        /// result or a success.
        /// </summary>
        public Action<MethodResult<Guid>> LoginFinished { get; set; }

        /// <summary>
        /// Runs synchronously on the caller's thread just before the wait cursor appears and the
        /// background login starts.
        /// </summary>
        public Action BeforeLogin { get; set; }

        public ObservableCollection<string> AutoCompleteList
        {
            get { return (ObservableCollection<string>)GetValue(AutoCompleteListProperty); }
            set { SetValue(AutoCompleteListProperty, value); }
        }

        public bool EnableUIElements
        {
            get { return (bool)GetValue(EnableUIElementsProperty); }
            set { SetValue(EnableUIElementsProperty, value); }
        }

        public bool EnableServerIP
        {
            get { return (bool)GetValue(EnableServerIPProperty); }
            set { SetValue(EnableServerIPProperty, value); }
        }

        public bool EnableHostInputElement
        {
            get { return (bool)GetValue(EnableHostInputElementProperty); }
            set { SetValue(EnableHostInputElementProperty, value); }
        }

        /// <summary>
        /// Filled by CreateFromConfiguration and AddEntry; only entries passed to
        /// RegisterPropertyChanged have their host, user and password edits observed.
        /// </summary>
        public List<LoginEntryViewModel> Entries { get; set; }

        public int NumberOfMultiInstallationLoginInstallations
        {
            get { return (int)GetValue(NumberOfMultiInstallationLoginInstallationsProperty); }
            set { SetValue(NumberOfMultiInstallationLoginInstallationsProperty, value); }
        }

        public int CurrentIndexOfMultiInstallationLoginInstallation
        {
            get { return (int)GetValue(CurrentIndexOfMultiInstallationLoginInstallationProperty); }
            set
            {
                SetValue(CurrentIndexOfMultiInstallationLoginInstallationProperty, value);
                // The progress text is rebuilt only here, from the new index and the current
                // total; e.g. index 2 with a total of 5 formats the resource with 2 and "5".
                // Setting the total later does not refresh it, and writes that reach the
                // dependency property without this CLR setter, such as through a binding, skip it
                // too.
                MultiInstallationLoginProgressText = string.Format(SolneDor.TextResources.Resource1.MultiInstallationLogin_SplashScreenText, value, NumberOfMultiInstallationLoginInstallations.ToString());
            }
        }

        public string MultiInstallationLoginProgressText
        {
            get { return (string)GetValue(MultiInstallationLoginProgressTextProperty); }
            set { SetValue(MultiInstallationLoginProgressTextProperty, value); }
        }

        public bool IsMultiInstallationLogin
        {
            get { return (bool)GetValue(IsMultiInstallationLoginProperty); }
            set { SetValue(IsMultiInstallationLoginProperty, value); }
        }

        public bool ChangeInstallationMode
        {
            get { return (bool)GetValue(ChangeInstallationModeProperty); }
            set { SetValue(ChangeInstallationModeProperty, value); }
        }

        /// <summary>
        /// VersionName and VersionNameVisibility are set once in the constructor and never change
        /// afterwards, so they need no change notification.
        /// </summary>
        public string VersionName { get; private set; }

        public Visibility VersionNameVisibility { get; private set; }

        /// <summary>
        /// Defines, if no installation is configured and the login view is called via the parameter startup mode
        /// In that case, the login window will be called again with adding the installation details as parameter.
        /// </summary>
        public bool CmdLineStartMode { get; set; }

        private bool isPreferredCoreIDEnabled;

        public bool IsPreferredCoreIDEnabled
        {
            get => isPreferredCoreIDEnabled;
            set
            {
                // Raises PropertyChanged only on a real change; CallerMemberName supplies
                // IsPreferredCoreIDEnabled as the property name.
                if (value != isPreferredCoreIDEnabled)
                {
                    isPreferredCoreIDEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Constructor

        public LoginWindowViewmodel()
        {
            // Entries must exist before CreateFromConfiguration adds to it and before
            // RegisterPropertyChanged iterates over it.
            Entries = new List<LoginEntryViewModel>();
            loginCommandProperty = new RelayCommand(Login);
            // The history keeps at most LoginCommentHistoryMaxSize comments and goes through these
            // two delegates for storage, so the comments live in the configuration's
            // LoginCommentHistory.
            autoCompleteHistory = new History(ConfigurationManager.Conf.LoginCommentHistoryMaxSize, () => { return ConfigurationManager.Conf.LoginCommentHistory; }, (entries) => { ConfigurationManager.Conf.LoginCommentHistory = entries; });
            AutoCompleteList = new ObservableCollection<string>();
            // Filled once here with whatever the history holds at construction time.
            AutoCompleteList.AddRange(autoCompleteHistory.GetAllLastUsed());
            CmdLineStartMode = false;

            VersionName = TextResources.OemResources.VersionName;

            //The version is only shown when it is not an OEM version
            if (TextResources.OemResources.IsOemVersion == false)
            {
                VersionNameVisibility = Visibility.Visible;
            }
            else
            {
                VersionNameVisibility = Visibility.Collapsed;
            }

        }


        #endregion
        /// <summary>
        /// Builds a viewmodel with one entry per configured installation and selects the
        /// installation marked AutoConnectOnStart, the last one if several are marked, or else the
        /// first entry; with no installations a single default entry is created and selected. For
        /// example, with three installations where only the second is marked, the second is
        /// selected. Handlers are registered last, after selection, and that call also computes
        /// IsLoginEnabled once.
        /// </summary>
        public static LoginWindowViewmodel CreateFromConfiguration()
        {
            LoginWindowViewmodel viewmodel = new LoginWindowViewmodel();

            LoginEntryViewModel entry;
            foreach (InstallationSettings setting in ConfigurationManager.Conf.Installations)
            {
                entry = LoginEntryViewModel.CreateFromConfiguration(setting);

                viewmodel.Entries.Add(entry);
                if (setting.AutoConnectOnStart)
                {
                    viewmodel.SelectedEntry = entry;
                }

                // Copied separately from selection, so several entries can be marked for
                // multi-installation auto-connect at the same time.
                if (setting.AutoConnectOnMIL)
                {
                    entry.AutoConnectForMultiInstallation = true;
                }
            }
            //There is no entry in the login dialog, create an empty one
            if (viewmodel.Entries.Count == 0)
            {
                entry = LoginEntryViewModel.CreateDefault();
                viewmodel.Entries.Add(entry);
                viewmodel.SelectedEntry = entry;
            }


            // Reached when installations exist but none has AutoConnectOnStart set.
            if (viewmodel.SelectedEntry == null)
            {
                viewmodel.SelectedEntry = viewmodel.Entries[0];
            }

            viewmodel.RegisterPropertyChanged();
            return viewmodel;
        }

        /// <summary>
        /// Adds an entry after construction and hooks its handlers so its edits affect
        /// IsLoginEnabled; SelectedEntry is left unchanged.
        /// </summary>
        internal void AddEntry(LoginEntryViewModel entry)
        {
            Entries.Add(entry);
            RegisterPropertyChanged(entry);
        }

        /// <summary>
        /// Recomputes IsLoginEnabled for the newly selected entry and tells the login command to
        /// requery, since both depend on which entry is selected; obj is ignored if it is not a
        /// LoginWindowViewmodel.
        /// </summary>
        private static void OnSelectedEntryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var self = obj as LoginWindowViewmodel;
            if (self != null)
            {
                self.OnPropertyChanged(self, EventArgs.Empty);
                self.loginCommandProperty.FireCanExecuteChanged();
            }
        }




        /// <summary>
        /// Subscribes to six dependency properties of the entry; host changes go straight to the
        /// recompute, while the other handlers first adjust checkbox state.
        /// DeregisterPropertyChanged has to remove exactly these property and handler pairs.
        /// </summary>
        internal void RegisterPropertyChanged(LoginEntryViewModel entry)
        {
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.HostProperty, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.UserProperty, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnUsernameChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.PassProperty, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnPasswordChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.Pass2Property, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnPassword2Changed);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.SavePasswordProperty, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnSavePasswordChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.SaveUsernameProperty, typeof(LoginEntryViewModel)).AddValueChanged(entry, OnSaveUsernameChanged);
        }

        /// <summary>
        /// Mirror of the registration; RemoveValueChanged matches by handler, so each property must
        /// use the same method in both methods.
        /// </summary>
        internal void DeregisterPropertyChanged(LoginEntryViewModel entry)
        {
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.HostProperty, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.UserProperty, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnUsernameChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.PassProperty, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnPasswordChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.Pass2Property, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnPassword2Changed);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.SavePasswordProperty, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnSavePasswordChanged);
            DependencyPropertyDescriptor.FromProperty(LoginEntryViewModel.SaveUsernameProperty, typeof(LoginEntryViewModel)).RemoveValueChanged(entry, OnSaveUsernameChanged);
        }

        /// <summary>
        /// Registers every entry, then calls the private handler with a null sender to compute
        /// IsLoginEnabled for the current selection.
        /// </summary>
        internal void RegisterPropertyChanged()
        {
            if (Entries != null)
            {
                foreach (LoginEntryViewModel entry in Entries)
                {
                    RegisterPropertyChanged(entry);
                }
                OnPropertyChanged(null, EventArgs.Empty);
            }
            else
            {
                log.Info("RegisterPropertyChanged", "Method called in invalid state, this.Entries == null");
            }
        }

        internal void DeregisterPropertyChanged()
        {
            if (Entries != null)
            {
                foreach (LoginEntryViewModel entry in Entries)
                {
                    DeregisterPropertyChanged(entry);
                }
            }
        }
        /// <summary>
        /// Shared end point of every change handler: recomputes IsLoginEnabled from the selected
        /// entry, whichever entry or property raised the change.
        /// </summary>
        private void OnPropertyChanged(object sender, EventArgs args)
        {
            bool canLogin = CanExecuteLogin();
            IsLoginEnabled = canLogin;
        }


        /// <summary>
        /// Records that SaveUsername was changed, so OnUsernameChanged stops resetting it and
        /// AutoLogon.
        /// </summary>
        private void OnSaveUsernameChanged(object sender, EventArgs args)
        {
            saveUserNameChanged = true;
            OnPropertyChanged(sender, args);
        }

        private void OnSavePasswordChanged(object sender, EventArgs args)
        {
            savePasswordChanged = true;
            OnPropertyChanged(sender, args);
        }

        /// <summary>
        /// Works on SelectedEntry rather than the sender. Before SaveUsername has changed, any user
        /// name edit clears AutoLogon and SaveUsername. A blank name disables the SaveUsername
        /// checkbox, and a non-blank one enables it unless AutoLogon is on. Example: with AutoLogon
        /// false, typing "a" enables the checkbox and clearing the name disables it again.
        /// </summary>
        private void OnUsernameChanged(object sender, EventArgs args)
        {
            if (!saveUserNameChanged)
            {

                if (SelectedEntry.AutoLogon == true)
                {
                    SelectedEntry.AutoLogon = false;
                }

                SelectedEntry.SaveUsername = false;
            }
            if (string.IsNullOrWhiteSpace(SelectedEntry.User))
            {
                SelectedEntry.SaveUsernameEnabled = false;

                if (!saveUserNameChanged)
                {
                    SelectedEntry.SaveUsername = false;
                }
            }
            else
            {
                if (!SelectedEntry.AutoLogon)
                {
                    SelectedEntry.SaveUsernameEnabled = true;
                }
            }
            OnPropertyChanged(sender, args);
        }

        /// <summary>
        /// Same pattern for the password: before SavePassword has changed, a password edit turns
        /// off AutoLogon and SavePassword, and the SavePassword checkbox is enabled only for a
        /// non-blank password while AutoLogon is off.
        /// </summary>
        private void OnPasswordChanged(object sender, EventArgs args)
        {
            if (!savePasswordChanged)
            {
                if (SelectedEntry.AutoLogon == true)
                {
                    SelectedEntry.AutoLogon = false;
                }
                SelectedEntry.SavePassword = false;
            }

            //Manage password box
            if (string.IsNullOrWhiteSpace(SelectedEntry.Pass))
            {
                SelectedEntry.SavePasswordEnabled = false;
                if (!savePasswordChanged)
                {
                    SelectedEntry.SavePassword = false;
                }
            }
            else
            {
                if (!SelectedEntry.AutoLogon)
                {
                    SelectedEntry.SavePasswordEnabled = true;
                }
            }
            OnPropertyChanged(sender, args);
        }

        /// <summary>
        /// A non-blank second password forces AutoLogon and SavePassword off and disables both
        /// checkboxes; clearing it enables both again. SavePassword is also reset here unless it
        /// has already been changed.
        /// </summary>
        private void OnPassword2Changed(object sender, EventArgs args)
        {
            if (!savePasswordChanged)
            {
                SelectedEntry.SavePassword = false;
            }

            if (string.IsNullOrWhiteSpace(SelectedEntry.Pass2))
            {
                SelectedEntry.AutoLogonEnabled = true;
                SelectedEntry.SavePasswordEnabled = true;
            }
            else
            {
                SelectedEntry.AutoLogon = false;
                SelectedEntry.AutoLogonEnabled = false;
                SelectedEntry.SavePassword = false;
                SelectedEntry.SavePasswordEnabled = false;
            }

            OnPropertyChanged(sender, args);
        }


        /// <summary>
        /// Login needs a selected entry with non-blank host, user and password; e.g. host "srv",
        /// user "admin" and password " " gives false, because whitespace counts as empty. Port,
        /// comment and second password are not checked.
        /// </summary>
        private bool CanExecuteLogin()
        {
            bool canLogin = true;
            if (SelectedEntry == null || string.IsNullOrWhiteSpace(SelectedEntry.Host))
            {
                canLogin = false;
            }

            if (SelectedEntry == null || string.IsNullOrWhiteSpace(SelectedEntry.User))
            {
                canLogin = false;
            }

            if (SelectedEntry == null || string.IsNullOrWhiteSpace(SelectedEntry.Pass))
            {
                canLogin = false;
            }

            return canLogin;
        }

        /// <summary>
        /// Persists the selected entry into the configuration after a successful login. Every
        /// installation first loses AutoConnectOnStart. The setting for installationID is then
        /// found or created and updated, and it is re-added at the end of the list with
        /// AutoConnectOnStart set, so CreateFromConfiguration selects it on the next start.
        /// </summary>
        public void UpdateSelected(Guid installationID)
        {
            ConfigurationManager.Conf.Installations.ForEach(i => i.AutoConnectOnStart = false);

            InstallationSettings installationSetting = ConfigurationManager.Conf.Installations.Find(setting => setting.InstallationID.Equals(installationID));
            if (installationSetting == null)
            {
                // New installations get fresh settings; a found setting is removed here and added
                // back at the end, so this method does not add the same ID twice.
                installationSetting = new InstallationSettings();
            }
            else
            {
                ConfigurationManager.Conf.Installations.Remove(installationSetting);
            }

            installationSetting.InstallationID = installationID;
            // Takes the name from the root entity of the installation that just logged in;
            // InstallationManager must already hold that installation.
            installationSetting.DefaultName = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetRootEntity().Name;
            installationSetting.EntityMgr.Host = SelectedEntry.Host;
            installationSetting.EntityMgr.Port = SelectedEntry.Port;

            // A failure while reading the license is only logged; IsFrench then keeps its previous
            // value, or the default for a new setting.
            try
            {
                if (InstallationManager.GetInstance().GetInstallation(installationID).LicenseAgent.CurrentLicense.IsFrenchLicense)
                {
                    installationSetting.IsFrench = true;
                }
                else
                {
                    installationSetting.IsFrench = false;
                }
            }
            catch(Exception e)
            {
                log.Error("UpdateSelected", "Can not estimate current country."+e.Message);
            }

            // User name and password fields are written only when the matching save flag is on and
            // are cleared to empty otherwise; the second password follows SavePassword.
            installationSetting.Authentication.Username = SelectedEntry.SaveUsername ? SelectedEntry.User : string.Empty;
            installationSetting.Authentication.TransientUsername = SelectedEntry.SaveUsername ? SelectedEntry.User : string.Empty;

            installationSetting.Authentication.Pass = SelectedEntry.SavePassword ? SelectedEntry.Pass : string.Empty;
            installationSetting.Authentication.TransientPass = SelectedEntry.SavePassword ? SelectedEntry.Pass : string.Empty;

            installationSetting.Authentication.Pass2 = SelectedEntry.SavePassword ? SelectedEntry.Pass2 : string.Empty;
            installationSetting.Authentication.TransientPass2 = SelectedEntry.SavePassword ? SelectedEntry.Pass2 : string.Empty;
            // In command-line start mode auto-login is always stored as false, whatever the entry
            // says.
            if (!CmdLineStartMode)
            {
                installationSetting.Authentication.AutoLogin = SelectedEntry.AutoLogon;
            }
            else
            {
                installationSetting.Authentication.AutoLogin = false;
            }
            installationSetting.Authentication.UseAdLogin = SelectedEntry.UseActiveDirectory;
            installationSetting.Authentication.ActiveDirectoryServer = SelectedEntry.ActiveDirectoryServer;
            installationSetting.AutoConnectOnStart = true;

            installationSetting.UseNatMapping = SelectedEntry.UseNat;


            ConfigurationManager.Conf.Installations.Add(installationSetting);
        }

        /// <summary>
        /// Starts a login without user action when possible. In display agent mode with display
        /// agent login enabled, the entry's connection data is used with the configured display
        /// agent user and password. Otherwise a login runs if the entry has AutoLogon set. It also
        /// runs when shared credentials are configured and the current multi-installation index is
        /// above 1, i.e. from the second installation on. Login builds its data from SelectedEntry,
        /// not from entryVm.
        /// </summary>
        public void CheckAutoLogin(LoginEntryViewModel entryVm)
        {
            var entry = entryVm;
            var conf = ConfigurationManager.Conf;
            if (conf.VideowallDisplayAgentMode && conf.EnableDisplayAgentLogin)
            {
                ClientLoginInfo info = CreateLoginInfo(entry);

                info.User = conf.DisplayAgentUser;
                info.Password = conf.DisplayAgentPass;

                StartLogin(info);
            }
            else if (entry.AutoLogon || (ConfigurationManager.Conf.UseSameCredentialsForAllInstallations && CurrentIndexOfMultiInstallationLoginInstallation > 1))
            {
                Login(null);
            }
        }

        /// <summary>
        /// Performs a login to the Installation specified in the Viewmodel
        /// </summary>
        /// <param name="state"></param>
        private void Login(object state)
        {
            // Resumes the startup stopwatch's "Total" measurement before the login begins.
            StaticStopwatch.Resume(StaticStopwatch.CategoryStartup, "Total");
            ClientLoginInfo loginInfo = CreateLoginInfo(SelectedEntry);

            StartLogin(loginInfo);
        }

        /// <summary>
        /// Copies the entry's fields into a new ClientLoginInfo; preferred core ID and host are
        /// passed only when SpecifyPreferredCore is set and are null otherwise.
        /// </summary>
        private ClientLoginInfo CreateLoginInfo(LoginEntryViewModel selectedEntry)
        {
            ClientLoginInfo loginInfo = new ClientLoginInfo()
            {
                Host = selectedEntry.Host,
                Port = selectedEntry.Port,
                User = selectedEntry.User,
                Password = selectedEntry.Pass,
                Password2 = selectedEntry.Pass2,
                Comment = selectedEntry.Comment,
                UseActiveDirectory = selectedEntry.UseActiveDirectory,
                ActiveDirectoryServer = selectedEntry.ActiveDirectoryServer,
                UseNat = selectedEntry.UseNat,
                PreferredCoreID = selectedEntry.SpecifyPreferredCore ? selectedEntry.PreferredCoreID : null,
                PreferredCoreHost = selectedEntry.SpecifyPreferredCore ? selectedEntry.PreferredCoreHost : null,
            };

            // The closure reads loginInfo's InstallationID and passwords when it is invoked, not
            // when it is built, so values assigned to loginInfo later are the ones passed on.
            if (ChangePassword != null)
            {
                loginInfo.ChangePassword = () => { return ChangePassword(loginInfo.InstallationID, loginInfo.Password, loginInfo.Password2); };
            }

            if (GetProfile != null)
            {
                loginInfo.GetProfile = GetProfile;
            }
            else
            {
                // Fallback picker: takes the first profile of the list.
                loginInfo.GetProfile = (profiles) => profiles[0];
            }

            return loginInfo;
        }

        /// <summary>
        /// Order matters: the comment is recorded, BeforeLogin runs, then the UI is disabled and
        /// the init task started; both the faulted and the completed path in LoginCallback set
        /// EnableUIElements back to true and reset the cursor.
        /// </summary>
        private void StartLogin(ClientLoginInfo loginInfo)
        {
            if (!string.IsNullOrWhiteSpace(SelectedEntry.Comment))
            {
                autoCompleteHistory.SetLastUsed(SelectedEntry.Comment, true);
            }

            if (BeforeLogin != null)
            {
                BeforeLogin.Invoke();
            }

            DelegateUtils.SetWaitCursor();
            EnableUIElements = false;
            // Init runs on a thread-pool task so the dialog stays responsive. The continuation is
            // attached before Start, so it cannot miss completion, and it may run off the
            // dispatcher thread.
            Task<MethodResult<Guid>> initTask = new Task<MethodResult<Guid>>(() =>
            {
                return InstallationManager.GetInstance().Init(loginInfo);
            });
            initTask.ContinueWith(LoginCallback);
            initTask.Start();
        }

        /// <summary>
        /// Handles the finished init task. It first re-enters itself on the dispatcher thread with
        /// a blocking Invoke, because it changes dependency properties and shows dialogs. A faulted
        /// task is handled before task.Result is read, since reading Result would rethrow, and it
        /// reports a LoginFailed error. An OK result persists the entry and runs the clock and
        /// version checks. Any completed result, OK or not, is then passed to LoginFinished.
        /// </summary>
        private void LoginCallback(Task<MethodResult<Guid>> task)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task<MethodResult<Guid>>>(LoginCallback), task);
                return;
            }
            if (task.Exception != null)
            {
                log.Info("LoginCommandCallback", "Exception during login: " + task.Exception);
                DelegateUtils.ResetWaitCursor();
                EnableUIElements = true;
                LoginFinished?.Invoke(new MethodResult<Guid>(new Error(ErrorCode.LoginFailed)));
                return;
            }
            // ReturnValue carries the installation ID used by the persistence and check steps.
            if (task.Result.Result == Error.OK)
            {
                UpdateSelected(task.Result.ReturnValue);
                CheckServerTime(task.Result.ReturnValue);
                CheckServerVersion(task.Result.ReturnValue);
            }
            else
            {
                EnableUIElements = true;
            }

            EnableUIElements = true;
            DelegateUtils.ResetWaitCursor();
            if (LoginFinished != null)
            {
                LoginFinished(task.Result);
            }
        }


        /// <summary>
        /// Checks if server- and client-time differ more than 10 seconds.<br/>
        /// Checks ConfigurationManager.Conf.SuppressServerAsyncWarning if a warning has to be shown. 
        /// </summary>
        /// <param name="installationID"></param>
        protected void CheckServerTime(Guid installationID)
        {
            // Stays -1 when no installation or entity agent is found; that is below the threshold,
            // so no warning appears.
            long delay = -1;
            InstallationFacade facade = null;
            IEntityAgent entityAgent = null;

            facade = InstallationManager.GetInstance().GetInstallation(installationID);
            if (facade != null)
            {
                entityAgent = facade.EntityAgent;
            }
            if (entityAgent != null)
            {
                delay = entityAgent.ServerTimeDelta;
            }

            log.Info("checkServerTime", " " + delay + " ms");
            // Threshold is 10000 ms. Example: a delta of 12500 ms passes, and the caption shows 12
            // because of the integer division by 1000.
            if (delay > 10000)
            {
                if (ConfigurationManager.Conf.SuppressServerAsyncWarning)
                {
                    log.Warn("checkServerTime", string.Format("difference {0} ms, but configured to suppress warning", delay));
                    return;
                }

                // Applies the configured culture to the current thread so the dialog's resource
                // strings come out in that language.
                if (ConfigurationManager.Conf.Culture != null)
                {
                    Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.Culture;
                    Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.Culture;
                }

                string machineName = string.Empty;
                if (entityAgent != null)
                {
                    machineName = entityAgent.CoreServiceAddress.Host;
                }
                var message = string.Format(SolneDor.TextResources.Resource1.WarnTimeNotSyncMessage, machineName);
                // The suppression flag is passed by reference, so the dialog can write the user's
                // choice straight into the configuration field.
                VmsDialogs.ShowWarning(string.Format(SolneDor.TextResources.Resource1.WarnTimeNotsyncCaption, (int)(delay / 1000)), message, null, SolneDor.TextResources.Resource1.ClientConfigSuppressServerAsyncWarning, ref ConfigurationManager.Conf.SuppressServerAsyncWarning);
            }
        }

        /// <summary>
        /// Checks if the client- and server-versions fit together.<br/>
        /// Shows a messagebox if client is outdated, otherwise sets flag in installationFacade 
        /// </summary>
        /// <param name="installationID"></param>
        protected void CheckServerVersion(Guid installationID)
        {
            // Requires the installation to exist in InstallationManager.
            String serverVersion = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.ServerVersion;

            //Display a warning if the version of client and server is not equal
            if (!string.IsNullOrWhiteSpace(serverVersion))
            {
                int[] clientVersion = ProductInfo.GetCurrentProductVersion();
                // Only the first two dot-separated parts of each version are compared.
                String[] serverVersions = serverVersion.Split('.');

                bool isSubpart = false;
                bool isMainpart = false;


                //Correct installation, the client and server version are the same
                if (Convert.ToInt32(clientVersion[0]) == Convert.ToInt32(serverVersions[0]) &&
                    Convert.ToInt32(clientVersion[1]) == Convert.ToInt32(serverVersions[1]))
                {
                    // Equal major and minor: nothing to flag, e.g. client 5.2.0 with server
                    // "5.2.7" returns here.
                    return;
                }
                //Main part of the client is newer, server is old
                if (Convert.ToInt32(clientVersion[0]) > Convert.ToInt32(serverVersions[0]))
                {
                    // Example: client 6.x with server "5.9" lands here and marks the server as
                    // older than the client.
                    isSubpart = true;
                    isMainpart = false;
                }
                //Main part of the server is newer, client is old
                else if (Convert.ToInt32(clientVersion[0]) < Convert.ToInt32(serverVersions[0]))
                {
                    isMainpart = true;
                    isSubpart = false;
                }
                else
                {
                    //Subpart of the client newer than server
                    if (Convert.ToInt32(clientVersion[1]) > Convert.ToInt32(serverVersions[1]))
                    {
                        isSubpart = true;
                        isMainpart = false;
                    }
                    //Client Subpart more minor than Server
                    else if (Convert.ToInt32(clientVersion[1]) < Convert.ToInt32(serverVersions[1]))
                    {
                        isMainpart = true;
                        isSubpart = false;
                    }
                }

                if (ConfigurationManager.Conf.Culture != null)
                {
                    Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.Culture;
                    Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.Culture;
                }

                String messageCool = string.Empty;
                // An older server only sets InstallationIsOlderThanClient, with no dialog; a newer
                // server sets InstallationIsNewerThanClient and shows a warning. Example: client
                // 5.2 with server "5.3.1" reaches the newer branch through the minor comparison.
                if (isSubpart)
                {
                    InstallationManager.GetInstance().GetInstallation(installationID).InstallationIsOlderThanClient = true;
                }
                else if (isMainpart)
                {
                    InstallationManager.GetInstance().GetInstallation(installationID).InstallationIsNewerThanClient = true;
                    messageCool = SolneDor.TextResources.Resource1.VersionMismatch_Warning;
                    VmsDialogs.ShowWarning(SolneDor.TextResources.Resource1.VersionMismatch_Caption, messageCool);
                }
            }
        }
        #region INOTIFYPROPERTYCHANGED INTERFACE

        /// <summary>
        /// In this class it is raised only for IsPreferredCoreIDEnabled; the dependency properties
        /// notify through the WPF property system instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


    }
}
