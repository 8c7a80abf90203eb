/*
 * Drives the login window: builds one LoginEntryViewModel per configured installation, tracks the
 * selected entry and exposes a relay command whose availability follows offline mode and the
 * selected entry's host, user, password and authentication method. Property changes of registered
 * entries run through Entry_PropertyChanged, which keeps the save-username, save-password and
 * auto-logon options of SelectedEntry consistent and re-evaluates the command. A login builds a
 * ClientLoginInfo, either fixed offline credentials or the selected entry's fields, runs
 * InstallationManager.Init on a background task and handles the result back on the dispatcher
 * thread. On success the entry is written into ConfigurationManager.Conf as the auto-connect
 * installation, server time and version are checked, and the host's LoginFinished callback
 * receives the result. CheckCommandLineArgs and CheckAutoLogin act on SelectedEntry, so they
 * expect the configuration constructor to have run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Statistics;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using GalaSoft.MvvmLight;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// login window view model
    /// </summary>
    public class LoginWindowViewmodel : ObservableObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LoginWindowViewmodel));

        /// <summary>
        /// Backs ConnectToServerCommand; every input that CanExecuteLogin reads must call
        /// FireCanExecuteChanged on it, otherwise the bound button keeps a stale enabled state.
        /// </summary>
        private readonly RelayCommand _loginCommand;

        private bool _isOfflineMode;
        private LoginEntryViewModel _selectedEntry;
        private int _numberOfMultiInstallationLoginInstallations;
        private int _currentIndexOfMultiInstallationLoginInstallation;
        private bool _isMultiInstallationLogin;
        private bool _changeInstallationMode;
        private readonly History _autoCompleteHistory;
        /// <summary>
        /// Set on every SaveUsername notification from any registered entry, whatever caused it,
        /// and never cleared here; the flag is shared by all entries, not kept per entry.
        /// </summary>
        private bool _saveUserNameChanged;
        private bool _savePasswordChanged;
        private bool _isPreferredCoreIDEnabled;
        /// <summary>
        /// Starts true so the pair stays consistent with _isOfflineMode, which starts false.
        /// </summary>
        private bool _isOnlineMode = true;

        public ICommand ConnectToServerCommand
        {
            get { return this._loginCommand; }
        }

        /// <summary>
        /// IsOfflineMode and IsOnlineMode set each other; the recursion ends because Set returns
        /// false once the value is unchanged. Example: setting true changes it, sets IsOnlineMode
        /// false, which sets IsOfflineMode true again, and that Set returns false. Only this setter
        /// refreshes the login command, which also covers changes that start at IsOnlineMode.
        /// </summary>
        public bool IsOfflineMode
        {
            get { return _isOfflineMode; }
            set
            {
                if (Set(ref _isOfflineMode, value, nameof(IsOfflineMode)))
                {
                    IsOnlineMode = !value;
                    _loginCommand.FireCanExecuteChanged();
                }
            }
        }

        public bool IsOnlineMode
        {
            get { return _isOnlineMode; }
            set
            {
                if (Set(ref _isOnlineMode, value, nameof(IsOnlineMode)))
                {
                    IsOfflineMode = !value;
                }
            }
        }

        /// <summary>
        /// Reads and writes the global configuration directly and raises no change notification of
        /// its own.
        /// </summary>
        public bool UseSameCredentialsForAllInstallations
        {
            get => ConfigurationManager.Conf.UseSameCredentialsForAllInstallations;
            set => ConfigurationManager.Conf.UseSameCredentialsForAllInstallations = value;
        }

        public LoginEntryViewModel SelectedEntry
        {
            get { return _selectedEntry; }
            set
            {
                if (Set(ref _selectedEntry, value, nameof(SelectedEntry)))
                {
                    _loginCommand.FireCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Receives the installation ID, the password and the second password; CreateLoginInfo
        /// wraps it for ClientLoginInfo only when it is not null.
        /// </summary>
        public Func<Guid, string, string, bool> ChangePassword { get; set; }
        /// <summary>
        /// Chooses one profile from the list; when null, both login paths fall back to the first
        /// profile, which throws on an empty list.
        /// </summary>
        public Func<List<Profile>, Profile> GetProfile { get; set; }

        /// <summary>
        /// Invoked at the end of LoginCallback with the login result and whether the login ran in
        /// offline mode.
        /// </summary>
        public Action<MethodResult<Guid>, bool> LoginFinished { get; set; }
        /// <summary>
        /// Invoked by StartLogin before the wait cursor is set and the UI is disabled.
        /// </summary>
        public Action BeforeLogin { get; set; }

        /// <summary>
        /// Filled once from the comment history in the constructor; StartLogin records new comments
        /// in the history but does not add them to this collection.
        /// </summary>
        public ObservableCollection<string> AutoCompleteList { get; }

        private bool _enableUIElements = true;

        /// <summary>
        /// Set to false while the background login task runs and back to true in LoginCallback.
        /// </summary>
        public bool EnableUiElements
        {
            get => _enableUIElements;
            set => Set(ref _enableUIElements, value, nameof(EnableUiElements));
        }

        private bool _enableOfflineModeCheckbox = true;
        private bool _enableServerIP = true;
        private bool _enableHostInputElement = true;

        public bool EnableOfflineModeCheckbox
        {
            get => _enableOfflineModeCheckbox;
            set => Set(ref _enableOfflineModeCheckbox, value, nameof(EnableOfflineModeCheckbox));
        }

        public bool EnableServerIP
        {
            get => _enableServerIP;
            set => Set(ref _enableServerIP, value, nameof(EnableServerIP));
        }

        public bool EnableHostInputElement
        {
            get => _enableHostInputElement;
            set => Set(ref _enableHostInputElement, value, nameof(EnableHostInputElement));
        }

        /// <summary>
        /// Plain list with no change notifications; entries added through AddEntry also get the
        /// property-changed handler.
        /// </summary>
        public List<LoginEntryViewModel> Entries { get; }

        public int NumberOfMultiInstallationLoginInstallations
        {
            get => _numberOfMultiInstallationLoginInstallations;
            set => Set(ref _numberOfMultiInstallationLoginInstallations, value, nameof(NumberOfMultiInstallationLoginInstallations));
        }

        /// <summary>
        /// Only a change of the index re-raises MultiInstallationLoginProgressText; setting the
        /// count alone does not refresh the text.
        /// </summary>
        public int CurrentIndexOfMultiInstallationLoginInstallation
        {
            get => _currentIndexOfMultiInstallationLoginInstallation;
            set
            {
                if (Set(ref _currentIndexOfMultiInstallationLoginInstallation, value, nameof(CurrentIndexOfMultiInstallationLoginInstallation)))
                {
                    RaisePropertyChanged(nameof(MultiInstallationLoginProgressText));
                }
            }
        }

        public string MultiInstallationLoginProgressText => string.Format(Resource1.MultiInstallationLogin_SplashScreenText, CurrentIndexOfMultiInstallationLoginInstallation, NumberOfMultiInstallationLoginInstallations);

        public bool IsMultiInstallationLogin
        {
            get => _isMultiInstallationLogin;
            set => Set(ref _isMultiInstallationLogin, value, nameof(IsMultiInstallationLogin));
        }

        public bool ChangeInstallationMode
        {
            get => _changeInstallationMode;
            set => Set(ref _changeInstallationMode, value, nameof(ChangeInstallationMode));
        }

        public string VersionName => OemResources.VersionName;

        /// <summary>
        /// Hides the version name in OEM builds.
        /// </summary>
        public Visibility VersionNameVisibility => OemResources.IsOemVersion ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Set to true by CheckCommandLineArgs only when a host was passed; UpdateSelected then
        /// stores AutoLogin as false so a command-line auto logon is not saved for later starts.
        /// </summary>
        public bool CmdLineStartMode { get; set; }

        public bool IsPreferredCoreIDEnabled
        {
            get => _isPreferredCoreIDEnabled;
            set => Set(ref _isPreferredCoreIDEnabled, value, nameof(IsPreferredCoreIDEnabled));
        }

        /// <summary>
        /// inits the login view model
        /// </summary>
        public LoginWindowViewmodel()
        {
            Entries = new List<LoginEntryViewModel>();
            // The command parameter is ignored by the can-execute check; Login also ignores its
            // argument.
            this._loginCommand = new RelayCommand(Login, param => CanExecuteLogin());
            // The history reads and writes LoginCommentHistory in the global configuration, so
            // recorded comments live in the configuration object, capped at
            // LoginCommentHistoryMaxSize.
            this._autoCompleteHistory = new History(ConfigurationManager.Conf.LoginCommentHistoryMaxSize,
                () => ConfigurationManager.Conf.LoginCommentHistory,
                entries => ConfigurationManager.Conf.LoginCommentHistory = entries);

            AutoCompleteList = new ObservableCollection<string>(this._autoCompleteHistory.GetAllLastUsed());
            CmdLineStartMode = false;
        }

        /// <summary>
        /// inits the login view model
        /// </summary>
        /// <param name="configuration">the client configuration object</param>
        public LoginWindowViewmodel(Configuration configuration)
            : this()
        {
            // Each installation setting becomes an entry in configuration order.
            foreach (InstallationSettings setting in configuration.Installations)
            {
                LoginEntryViewModel entry = LoginEntryViewModel.CreateFromConfiguration(setting);
                this.Entries.Add(entry);

                // If several settings carry AutoConnectOnStart, each one overwrites SelectedEntry,
                // so the last flagged entry in the list ends up selected.
                if (setting.AutoConnectOnStart)
                {
                    //only register one profile with the autoconnect flag...
                    this.SelectedEntry = entry;
                }

                if (setting.AutoConnectOnMIL)
                {
                    entry.AutoConnectForMultiInstallation = true;
                }
            }

            if (this.Entries.Count == 0)
            {
                //no settings given, default setting...
                LoginEntryViewModel entry = LoginEntryViewModel.CreateDefault();
                this.Entries.Add(entry);
                this.SelectedEntry = entry;
            }

            // Entries is never empty here because of the default entry above, so index 0 exists;
            // with no flagged setting the first entry is selected.
            if (SelectedEntry == null)
                SelectedEntry = Entries[0];

            // Handlers are attached only after all entries exist and SelectedEntry is set, so
            // building the list does not trigger the save and auto-logon adjustments. The
            // parameterless constructor attaches none.
            this.RegisterPropertyChanged();
        }

        /// <summary>
        /// Used by CheckCommandLineArgs so a newly created entry reacts to edits like the
        /// configured ones.
        /// </summary>
        internal void AddEntry(LoginEntryViewModel entry)
        {
            this.Entries.Add(entry);
            RegisterPropertyChanged(entry);
        }

        internal void RegisterPropertyChanged(LoginEntryViewModel entry)
        {
            entry.PropertyChanged += Entry_PropertyChanged;
        }

        /// <summary>
        /// Routes an entry's property changes to the matching handler and then re-evaluates the
        /// login command for any property name. The handlers read and modify SelectedEntry, not the
        /// sender.
        /// </summary>
        private void Entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Only handle events from LoginEntryViewModel
            if (sender is LoginEntryViewModel)
            {
                switch (e.PropertyName)
                {
                    case nameof(LoginEntryViewModel.User):
                        OnUsernameChanged();
                        break;

                    case nameof(LoginEntryViewModel.Pass):
                        OnPasswordChanged();
                        break;

                    case nameof(LoginEntryViewModel.Pass2):
                        OnPassword2Changed();
                        break;

                    case nameof(LoginEntryViewModel.SavePassword):
                        OnSavePasswordChanged();
                        break;

                    case nameof(LoginEntryViewModel.SaveUsername):
                        OnSaveUsernameChanged();
                        break;
                }

                this._loginCommand.FireCanExecuteChanged();
            }
        }
        internal void DeregisterPropertyChanged(LoginEntryViewModel entry)
        {
            entry.PropertyChanged -= Entry_PropertyChanged;
        }

        /// <summary>
        /// Calling this twice subscribes each entry twice, so every change would be handled twice;
        /// pair it with DeregisterPropertyChanged.
        /// </summary>
        internal void RegisterPropertyChanged()
        {
            if (this.Entries != null)
            {
                foreach (LoginEntryViewModel entry in this.Entries)
                {
                    RegisterPropertyChanged(entry);
                }
            }
            else
            {
                Log.Info(nameof(RegisterPropertyChanged), "Method called in invalid state, this.Entries == null");
            }
        }

        /// <summary>
        /// Detaches the handler from every entry in Entries; entries removed from the list
        /// beforehand keep their subscription.
        /// </summary>
        internal void DeregisterPropertyChanged()
        {
            if (this.Entries != null)
            {
                foreach (var entry in this.Entries)
                {
                    DeregisterPropertyChanged(entry);
                }
            }
        }

        private void OnSaveUsernameChanged()
        {
            //If the User toggled the option, it should be kept, even if User gets emptied
            _saveUserNameChanged = true;
        }

        private void OnSavePasswordChanged()
        {
            //If the User toggled the option, it should be kept, even if Pass gets emptied
            _savePasswordChanged = true;
        }

        /// <summary>
        /// Until the save option has been toggled, any username edit turns off AutoLogon and
        /// SaveUsername. A blank name then disables the save option; a non-blank one enables it
        /// unless AutoLogon is still on. Example: typing a first character with the flag untouched
        /// sets AutoLogon false, SaveUsername false and then SaveUsernameEnabled true.
        /// </summary>
        private void OnUsernameChanged()
        {
            if (_saveUserNameChanged == false)
            {
                if (SelectedEntry.AutoLogon)
                {
                    SelectedEntry.AutoLogon = false;
                }

                SelectedEntry.SaveUsername = false;
            }

            if (string.IsNullOrWhiteSpace(this.SelectedEntry.User))
            {
                SelectedEntry.SaveUsernameEnabled = false;
                
                //only reset save-Options if User has not manually toggled them 
                if (!_saveUserNameChanged)
                {
                    SelectedEntry.SaveUsername = false;
                }
            }
            else
            {
                if (!SelectedEntry.AutoLogon)
                {
                    SelectedEntry.SaveUsernameEnabled = true ;
                }
            }
        }

        /// <summary>
        /// Mirrors OnUsernameChanged for the password: edits reset AutoLogon and SavePassword until
        /// the save option was toggled, and the save checkbox is enabled only for a non-blank
        /// password while AutoLogon is off.
        /// </summary>
        private void OnPasswordChanged()
        {
            if (_savePasswordChanged == false)
            {
                if (SelectedEntry.AutoLogon)
                {
                    SelectedEntry.AutoLogon = false;
                }

                SelectedEntry.SavePassword = false;
            }

            if (string.IsNullOrWhiteSpace(this.SelectedEntry.Pass))
            {
                SelectedEntry.SavePasswordEnabled = false;

                //only reset save-Options if User has not manually toggled them 
                if (!_savePasswordChanged)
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
        }

        /// <summary>
        /// A non-blank second password turns off and disables both AutoLogon and SavePassword.
        /// Clearing it enables both options again, even if Pass is blank, but does not switch them
        /// back on.
        /// </summary>
        private void OnPassword2Changed()
        {
            if (_savePasswordChanged == false)
            {
                SelectedEntry.SavePassword = false;
            }

            if (string.IsNullOrWhiteSpace(this.SelectedEntry.Pass2))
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
        }

        /// <summary>
        /// Offline mode needs nothing; online it needs a host, and with the UnknownOrAuto method
        /// the host alone is enough. Otherwise user and password must both be non-blank; Pass2 is
        /// not checked. Example: host set, method CT3, user set, password empty returns false.
        /// </summary>
        private bool CanExecuteLogin()
        {
            if (IsOfflineMode)
            {
                return true;
            }

            // Also returns false when SelectedEntry is null, so the later checks never run without
            // an entry.
            if (string.IsNullOrWhiteSpace(SelectedEntry?.Host))
            {
                return false;
            }

            if (SelectedEntry != null && SelectedEntry.SelectedAuthenticationMethod == AuthenticationMethod.AuthenticationMethodUnknownOrAuto)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(SelectedEntry?.User))
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(SelectedEntry?.Pass);
        }

        /// <summary>
        /// Marks the installation just logged into as the only auto-connect installation in the
        /// global configuration and copies the selected entry's connection and credential options
        /// into its settings. It changes ConfigurationManager.Conf in memory only.
        /// </summary>
        public void UpdateSelected(Guid installationID)
        {
            // Clears the flag on all settings first so exactly one setting carries
            // AutoConnectOnStart after this method.
            ConfigurationManager.Conf.Installations.ForEach(
                i => i.AutoConnectOnStart = false);

            InstallationSettings setting = ConfigurationManager.Conf.Installations.Find(
                (setting => setting.InstallationID.Equals(installationID)));

            if (setting == null)
            {
                setting = new InstallationSettings();
            }
            else
            {
                // The existing setting is removed and re-added at the end, so the updated
                // installation moves to the end of the list.
                ConfigurationManager.Conf.Installations.Remove(setting);
            }

            setting.InstallationID = installationID;

            // Assumes GetInstallation returns the installation for this ID; the call sits outside
            // the try block below.
            setting.DefaultName =
                InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetRootEntity().Name;

            setting.EntityMgr.Host = SelectedEntry.Host;
            setting.EntityMgr.Port = SelectedEntry.Port;
            // A failed license lookup is only logged; IsFrench then keeps its previous value, or
            // the default for a new setting.
            try
            {
                setting.IsFrench =
                            InstallationManager.GetInstance().GetInstallation(installationID).LicenseAgent.CurrentLicense.IsFrenchLicense;
            }
            catch (Exception exp)
            {
                Log.Error(nameof(UpdateSelected), "Can not estimate current country." + exp.Message);
            }

            // Username and both passwords are stored only when the matching save option is on,
            // otherwise as empty strings; SavePassword governs Pass and Pass2 alike.
            setting.Authentication.Username = SelectedEntry.SaveUsername ? SelectedEntry.User : string.Empty;
            setting.Authentication.TransientUsername = SelectedEntry.SaveUsername ? SelectedEntry.User : string.Empty;
            setting.Authentication.Pass = SelectedEntry.SavePassword ? SelectedEntry.Pass : string.Empty;
            setting.Authentication.TransientPass = SelectedEntry.SavePassword ? SelectedEntry.Pass : string.Empty;
            setting.Authentication.Pass2 = SelectedEntry.SavePassword ? SelectedEntry.Pass2 : string.Empty;
            setting.Authentication.TransientPass2 = SelectedEntry.SavePassword ? SelectedEntry.Pass2 : string.Empty;

            setting.Authentication.AutoLogin = !CmdLineStartMode && SelectedEntry.AutoLogon;
            setting.Authentication.UseAdLogin = SelectedEntry.UseActiveDirectory;
            setting.Authentication.ActiveDirectoryServer = SelectedEntry.ActiveDirectoryServer;
            setting.AutoConnectOnStart = true;

            setting.UseNatMapping = this.SelectedEntry.UseNat;

            ConfigurationManager.Conf.Installations.Add(setting);
        }

        /// <summary>
        /// checks if auto login of selected login entry is enabled, and starts corresponding login
        /// </summary>
        /// <param name="entryVm"></param>
        public void CheckAutoLogin(LoginEntryViewModel entryVm)
        {
            // Only the videowall branch uses entryVm for the credentials; Login and StartLogin
            // work from SelectedEntry.
            LoginEntryViewModel selectedEntry = entryVm;
            Configuration conf = ConfigurationManager.Conf;

            // The videowall display-agent user and password from the configuration replace the
            // entry's credentials, and login starts directly, bypassing Login and offline
            // handling.
            if (conf.VideowallDisplayAgentMode && conf.EnableDisplayAgentLogin)
            {
                //special client mode for videowall support
                ClientLoginInfo loginInfo = this.CreateLoginInfo(selectedEntry);
                loginInfo.User = conf.DisplayAgentUser;
                loginInfo.Password = conf.DisplayAgentPass;
                this.StartLogin(loginInfo);
            }
            else if (selectedEntry.AutoLogon || ConfigurationManager.Conf.UseSameCredentialsForAllInstallations && CurrentIndexOfMultiInstallationLoginInstallation > 1)
            {
                // Runs when the entry has AutoLogon, or when shared credentials are on and this is
                // not the first installation of a multi-installation login; && binds before ||.
                // Example: AutoLogon false, shared credentials on, index 2 logs in; index 1 does
                // not.
                this.Login(null);
            }
        }

        /// <summary>
        /// Switches to offline mode and logs in at once; CanExecuteLogin is not consulted.
        /// </summary>
        public void StartViewerMode()
        {
            this.IsOfflineMode = true;
            this.Login(null);
        }

        /// <summary>
        /// checks command line args, and if given, inits the login window
        /// </summary>
        public void CheckCommandLineArgs()
        {
            // Tracks whether any AD option was valid and which flag value applies; the plain AD
            // option is read after the auto AD option, so it wins when both are valid.
            bool adLoginFlag = false;
            bool adLoginValid = false;

            //hide / show server IP conditionally
            if (!CommandLineArguments.Current.ShowServerIP)
            {
                // Only ever disables the server IP field; a true argument leaves the current
                // setting unchanged.
                this.EnableServerIP = CommandLineArguments.Current.ShowServerIP;
            }

            if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Host))
            {
                //check, if we already have a profile with this host
                bool foundHostProfile = false;
                // Host matching uses string.Equals, so it is exact and case-sensitive; the first
                // matching entry is used.
                foreach (LoginEntryViewModel entry in this.Entries)
                {
                    if (entry.Host.Equals(CommandLineArguments.Current.Host))
                    {
                        // SelectedEntry is assigned before the fields are overwritten because the
                        // entry handlers act on SelectedEntry; these assignments therefore reset
                        // AutoLogon and the save options unless the user toggled them.
                        this.SelectedEntry = entry;
                        foundHostProfile = true;
                        break;
                    }
                }
                if (foundHostProfile)
                {
                    //update existing profile with command line eintries, if given...
                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.User))
                    {
                        this.SelectedEntry.User = CommandLineArguments.Current.User;
                    }
                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password))
                    {
                        this.SelectedEntry.Pass = CommandLineArguments.Current.Password;
                    }
                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password2))
                    {
                        this.SelectedEntry.Pass2 = CommandLineArguments.Current.Password2;
                    }
                }
                else
                {
                    // A new entry gets its fields before AddEntry attaches handlers, so setting
                    // them triggers no adjustments.
                    LoginEntryViewModel entry = new LoginEntryViewModel
                    {
                        Host = CommandLineArguments.Current.Host
                    };

                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.User))
                    {
                        entry.User = CommandLineArguments.Current.User;
                    }
                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password))
                    {
                        entry.Pass = CommandLineArguments.Current.Password;
                    }
                    if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password2))
                    {
                        entry.Pass2 = CommandLineArguments.Current.Password2;
                    }
                    this.AddEntry(entry);
                    this.SelectedEntry = entry;
                }

                if (CommandLineArguments.Current.IsAutoAdLoginValid)
                {
                    adLoginValid = true;
                    adLoginFlag = CommandLineArguments.Current.AutoActiveDirectoryLogin;
                }
                if (CommandLineArguments.Current.IsAdLoginValid)
                {
                    adLoginValid = true;
                    adLoginFlag = CommandLineArguments.Current.ActiveDirectoryLogin;
                }

                if (adLoginValid)
                {
                    if (adLoginFlag)
                    {
                        // An enabled AD flag selects UnknownOrAuto when no user is known and CT5
                        // otherwise; a disabled flag selects CT3. Example: host and AD flag given
                        // without a user gives UnknownOrAuto, then AutoLogon below, and
                        // CanExecuteLogin accepts the host alone.
                        this.SelectedEntry.SelectedAuthenticationMethod =
                            string.IsNullOrEmpty(this.SelectedEntry.User) ? AuthenticationMethod.AuthenticationMethodUnknownOrAuto : AuthenticationMethod.AuthenticationMethodCT5;
                    }
                    else
                    {
                        this.SelectedEntry.SelectedAuthenticationMethod = AuthenticationMethod.AuthenticationMethodCT3;
                    }
                }

                // Set after the credential assignments so the handler resets triggered above
                // cannot undo it.
                if (this.SelectedEntry.SelectedAuthenticationMethod == AuthenticationMethod.AuthenticationMethodUnknownOrAuto)
                {
                    this.SelectedEntry.AutoLogon = true;
                }

                // A user and password both given on the command line also force AutoLogon.
                if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password) && !string.IsNullOrWhiteSpace(CommandLineArguments.Current.User))
                {
                    this.SelectedEntry.AutoLogon = true;
                }

                // Only a host argument marks command-line start mode, which keeps AutoLogin out of
                // the saved configuration.
                this.CmdLineStartMode = true;
            }
            else
            {
                //update settings with command line arguments...
                if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.User))
                {
                    // Without a host the arguments refine the entry chosen from configuration;
                    // this branch never sets AutoLogon or CmdLineStartMode.
                    this.SelectedEntry.User = CommandLineArguments.Current.User;
                }
                if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password))
                {
                    this.SelectedEntry.Pass = CommandLineArguments.Current.Password;
                }
                if (!string.IsNullOrWhiteSpace(CommandLineArguments.Current.Password2))
                {
                    this.SelectedEntry.Pass2 = CommandLineArguments.Current.Password2;
                }

                if (CommandLineArguments.Current.IsAutoAdLoginValid)
                {
                    adLoginValid = true;
                    adLoginFlag = CommandLineArguments.Current.AutoActiveDirectoryLogin;
                }
                if (CommandLineArguments.Current.IsAdLoginValid)
                {
                    adLoginValid = true;
                    adLoginFlag = CommandLineArguments.Current.ActiveDirectoryLogin;
                }

                if (adLoginValid)
                {
                    if (adLoginFlag)
                    {
                        this.SelectedEntry.SelectedAuthenticationMethod =
                            string.IsNullOrEmpty(this.SelectedEntry.User) ? AuthenticationMethod.AuthenticationMethodUnknownOrAuto : AuthenticationMethod.AuthenticationMethodCT5;
                    }
                    else
                    {
                        this.SelectedEntry.SelectedAuthenticationMethod = AuthenticationMethod.AuthenticationMethodCT3;
                    }
                }
            }

            // NAT, port and viewer-mode options apply to whichever entry is selected after the
            // branches above.
            if (CommandLineArguments.Current.IsNatMappingValid)
            {
                this.SelectedEntry.UseNat = CommandLineArguments.Current.NatMapping;
            }

            if (CommandLineArguments.Current.IsPortValid)
            {
                this.SelectedEntry.Port = CommandLineArguments.Current.Port;
            }

            // Only switches to offline mode; the login itself is started elsewhere.
            if (CommandLineArguments.Current.StartInViewerMode)
            {
                this.IsOfflineMode = true;
            }
        }

        /// <summary>
        /// executes login
        /// </summary>
        private void Login(object state)
        {
            // Resumes the startup stopwatch so the login time is counted in the startup total.
            StaticStopwatch.Resume(StaticStopwatch.CategoryStartup, "Total");

            ClientLoginInfo loginInfo;


            // Offline login uses fixed credentials and no host, and wires neither password change
            // nor backup password handling.
            if (this.IsOfflineMode)
            {
                loginInfo = new ClientLoginInfo
                {
                    User = "offline",
                    Password = "pass",
                };

                if (this.GetProfile != null)
                {
                    loginInfo.GetProfile = GetProfile;
                }
                else
                {
                    loginInfo.GetProfile = profiles => profiles[0];
                }
            }
            else
            {
                loginInfo = CreateLoginInfo(this.SelectedEntry);
            }

            StartLogin(loginInfo);
        }

        private ClientLoginInfo CreateLoginInfo(LoginEntryViewModel selectedEntry)
        {

            // Preferred core ID and host are passed only when SpecifyPreferredCore is on,
            // otherwise null.
            ClientLoginInfo loginInfo = new ClientLoginInfo
            {
                Host = selectedEntry.Host,
                Port = selectedEntry.Port,
                User = selectedEntry.User,
                Password = selectedEntry.Pass,
                Password2 = selectedEntry.Pass2,
                Comment = selectedEntry.Comment,
                UseActiveDirectory = selectedEntry.UseActiveDirectory,
                UseNat = selectedEntry.UseNat,
                PreferredCoreID = selectedEntry.SpecifyPreferredCore ? selectedEntry.PreferredCoreID : default(long?),
                PreferredCoreHost = selectedEntry.SpecifyPreferredCore ? selectedEntry.PreferredCoreHost : null
            };

            //When logging into Active Directory, the installationID is needed to lookup the IP of the ActiveDirectoryServer
            loginInfo.TryParseActiveDirectoryServerFromUsername();

            if (ChangePassword != null)
            {
                // The lambda captures loginInfo, so InstallationID and the passwords are read when
                // the login process calls it, not when it is created.
                loginInfo.ChangePassword = () => ChangePassword(loginInfo.InstallationID, loginInfo.Password, loginInfo.Password2);
            }

            // Same capture as above; SetBackupPassword receives the installation ID current at
            // call time.
            loginInfo.SetBackupPassword = () => SetBackupPassword(loginInfo.InstallationID);
            loginInfo.HandleBackupFolderUnusable = HandleBackupFolderUnusable;

            if (this.GetProfile != null)
            {
                loginInfo.GetProfile = GetProfile;
            }
            else
            {
                loginInfo.GetProfile = profiles => profiles[0];
            }

            return loginInfo;
        }

        /// <summary>
        /// Shows the unusable-backup-folder warning and resets the wait cursor so the dialog is not
        /// left under a busy cursor.
        /// </summary>
        private void HandleBackupFolderUnusable(HeavyweightEvent obj)
        {
            VmsDialogs.ShowWarning(Resource1.Error_50332, Resource1.Error_50330);
            DelegateUtils.ResetWaitCursor();
        }

        private bool SetBackupPassword(Guid installationID)
        {
            // Called from the login task's thread; Dispatcher.Invoke runs the method on the UI
            // thread and blocks until it returns, passing its result back.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => SetBackupPassword(installationID));
            }

            // Turns off the wait cursor so the modal dialog can be used.
            DelegateUtils.WaitCursor = false;

            var viewModel = new SetBackupPasswordViewModel();
            var window = new SetBackupPasswordWindow(viewModel);
            // A cancelled or closed dialog returns false; so does a failed entity query or a
            // missing Backup entity.
            if (window.ShowDialog() ?? false)
            {
                var entityAgent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
                var result = entityAgent.GetHeavyweightEntitiesByType<Backup>(EntityType.Backup);

                if (result.Result != Error.OK)
                {
                    return false;
                }

                // Only the first Backup entity returned gets the new password.
                Backup backup = result.ReturnValue.FirstOrDefault();

                if (backup == null)
                {
                    return false;
                }

                backup.BackupPassword = viewModel.Password;

                // The result reports whether storing the backup with its new password succeeded.
                return entityAgent.SetEntity(backup).Code == ErrorCode.OK;
            }

            return false;
        }

        private void StartLogin(ClientLoginInfo loginInfo)
        {
            // The comment comes from SelectedEntry, not from loginInfo; only non-blank comments
            // enter the history.
            if (!string.IsNullOrWhiteSpace(this.SelectedEntry.Comment))
            {
                // save comment in history file
                this._autoCompleteHistory.SetLastUsed(this.SelectedEntry.Comment);
            }

            BeforeLogin?.Invoke();

            DelegateUtils.SetWaitCursor();
            this.EnableUiElements = false;

            // The task is created cold and the continuation attached before Start; IsOfflineMode
            // is read when the task body runs on the worker thread.
            Task<MethodResult<Guid>> loginTask = new Task<MethodResult<Guid>>(() => InstallationManager.GetInstance().Init(loginInfo, IsOfflineMode));
            // The continuation runs on a pool thread whatever the task's outcome, which is why
            // LoginCallback marshals to the dispatcher.
            loginTask.ContinueWith(this.LoginCallback);
            loginTask.Start();
        }

        private void LoginCallback(Task<MethodResult<Guid>> task)
        {
            // Ensure we are in the correct thread, otherwise the following code might fail (this methods needs the windows timer tick)
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Re-enters this method on the UI thread with the same task and returns, so the
                // rest runs only on the dispatcher thread.
                Application.Current.Dispatcher.Invoke(new Action<Task<MethodResult<Guid>>>(this.LoginCallback), task);
                return;
            }

            // The exception is checked first because reading Result on a faulted task throws.
            if (task.Exception == null)
            {
                if (task.Result.Result == Error.OK)
                {
                    // On success the configuration is updated before the time and version checks;
                    // their modal dialogs block until dismissed, so LoginFinished runs afterwards.
                    this.UpdateSelected(task.Result.ReturnValue);
                    this.CheckServerTime(task.Result.ReturnValue);
                    this.CheckServerVersion(task.Result.ReturnValue);
                }
                else
                {
                    this.EnableUiElements = true;
                }

                // The UI is re-enabled for success and for error results alike; LoginFinished
                // below still receives the error result.
                this.EnableUiElements = true;
            }

            else
            {
                // A thrown exception is reported to LoginFinished as a LoginWindow_LoginFailed
                // error instead of the task result.
                Log.Info("LoginCommandCallback", "Exception during login: " + task.Exception);
                DelegateUtils.ResetWaitCursor();
                this.EnableUiElements = true;
                this.LoginFinished(new MethodResult<Guid>(new Error(ErrorCode.LoginWindow_LoginFailed)), this.IsOfflineMode);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            this.LoginFinished?.Invoke(task.Result, this.IsOfflineMode);
        }

        protected void CheckServerTime(Guid installationID)
        {
            // Stays -1 when the installation or its entity agent is missing, which never triggers
            // the warning.
            long timeDiff = -1;
            IEntityAgent entityAgent = null;

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);

            if (installation != null)
            {
                entityAgent = installation.EntityAgent;
            }

            if (entityAgent != null)
            {
                timeDiff = entityAgent.ServerTimeDelta;
            }

            Log.Info("checkServerTime", " " + timeDiff + " ms");

            // Warns only when the server delta exceeds 10 seconds; negative deltas never warn.
            // Example: 15500 ms puts 15 into the caption through integer division.
            if (timeDiff > 10000)
            {
                if (ConfigurationManager.Conf.SuppressServerAsyncWarning)
                {
                    Log.Warn("checkServerTime", $"difference {timeDiff} ms, but configured to suppress warning");
                }
                else
                {
                    // Applies the configured culture to this thread so the resource strings below
                    // are formatted in that language.
                    if (ConfigurationManager.Conf.Culture != null)
                    {
                        Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.Culture;
                        Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.Culture;
                    }

                    string host = string.Empty;
                    if (entityAgent != null)
                    {
                        host = entityAgent.CoreServiceAddress.Host;
                    }
                    string message = string.Format(Resource1.WarnTimeNotSyncMessage, host);

                    // The suppress flag is passed by reference, so the dialog's checkbox writes
                    // the choice straight back into the configuration.
                    VmsDialogs.ShowWarning(
                        string.Format(Resource1.WarnTimeNotsyncCaption, (int)(timeDiff / 1000)), message, null, Resource1.ClientConfigSuppressServerAsyncWarning, ref ConfigurationManager.Conf.SuppressServerAsyncWarning);
                }
            }
        }

        /// <summary>
        /// Compares only major and minor parts of the client and server versions; the build part is
        /// ignored. An older server only sets a flag on the installation, while a newer server also
        /// shows a warning.
        /// </summary>
        protected void CheckServerVersion(Guid installationID)
        {
            string serverVersion = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.ServerVersionAsString;

            // An empty or blank server version skips the check.
            if (!string.IsNullOrWhiteSpace(serverVersion))
            {
                int[] clientVersionPart = ProductInfo.GetCurrentProductVersion();
                string[] serverVersionPart = serverVersion.Split('.');

                bool isServerVersionOlder = false;
                bool isServerVersionNewer = false;

                // Example: client 4.2 and server "4.2.7" return here; server "4.1.0" marks it
                // older; server "5.0" marks it newer.
                if (Convert.ToInt32(clientVersionPart[0]) == Convert.ToInt32(serverVersionPart[0]) && Convert.ToInt32(clientVersionPart[1]) == Convert.ToInt32(serverVersionPart[1]))
                {
                    //Version is the same
                    return;
                }
                else if (Convert.ToInt32(clientVersionPart[0]) > Convert.ToInt32(serverVersionPart[0]))
                {
                    //Server is older
                    isServerVersionOlder = true;
                }
                else if (Convert.ToInt32(clientVersionPart[0]) < Convert.ToInt32(serverVersionPart[0]))
                {
                    //Server is newer
                    isServerVersionNewer = true;
                    isServerVersionOlder = false;
                }
                else if (Convert.ToInt32(clientVersionPart[0]) == Convert.ToInt32(serverVersionPart[0]))
                {
                    //the major part is the same, so the minor part has to be mismatched. the build part is not compared.
                    if (Convert.ToInt32(clientVersionPart[1]) > Convert.ToInt32(serverVersionPart[1]))
                    {
                        isServerVersionOlder = true;
                        isServerVersionNewer = false;
                    }
                    else if (Convert.ToInt32(clientVersionPart[1]) < Convert.ToInt32(serverVersionPart[1]))
                    {
                        isServerVersionNewer = true;
                        isServerVersionOlder = false;
                    }

                }

                if (ConfigurationManager.Conf.Culture != null)
                {
                    Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.Culture;
                    Thread.CurrentThread.CurrentUICulture = ConfigurationManager.Conf.Culture;
                }

                // An older server is only flagged; a newer one is flagged and warned about.
                if (isServerVersionOlder)
                {
                    InstallationManager.GetInstance().GetInstallation(installationID).InstallationIsOlderThanClient = true;
                }
                else
                {
                    if (isServerVersionNewer)
                    {
                        InstallationManager.GetInstance().GetInstallation(installationID).InstallationIsNewerThanClient = true;
                        VmsDialogs.ShowWarning(Resource1.VersionMismatch_Caption, Resource1.VersionMismatch_Warning);
                    }
                }
            }
        }
    }
}
