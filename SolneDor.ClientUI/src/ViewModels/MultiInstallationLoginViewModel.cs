/*
 * Represents one installation in the multi-installation login list and mirrors its
 * InstallationSettings in dependency properties. UpdateAll loads those properties from the
 * settings, and it also runs whenever InstallationManager reports a connection state change for
 * this installation; SaveChanges copies them back. Connect pauses the license GUI notifications,
 * shows a login window for only this entry inside a SplashWindow, and ConnectFinished closes it,
 * restores both pause flags and, on success, marks the entry Connected and calls
 * ConnectFinishedCallback. Disconnect runs synchronously through InstallationManager. Edit and
 * Remove are passed to the owning list when there is one, and AutoConnect is written through to
 * the settings on every change.
 */
using GalaSoft.MvvmLight.Messaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;
using System;
using System.Windows;

namespace SolneDor.ClientUI.ViewModels
{
    public class MultiInstallationLoginViewModel : InstallationChoiceViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MultiInstallationLoginViewModel));

        // Is the Owner already closed?
        protected bool OwnerIsAlreadyClosed = false;

        // LicenseCheckTimer.GUIPause before Login process
        private bool _licenseCheckTimerGUIPause = false;

        // LicenseChangeNotification.GUIPause before Login process
        private bool _licenseChangeNotificationGUIPause = false;

        /// <summary>
        /// Null when the entry is created outside a list, as in the list's add flow; Edit and
        /// Remove then do nothing.
        /// </summary>
        private MultiInstallationLoginListViewModel _list;
        private Window _ownerProperty;
        /// <summary>
        /// Exists only between Connect and ConnectFinished.
        /// </summary>
        private SplashWindow _splash;

        protected void Owner_Closed(object sender, EventArgs e)
        {
            // Lets ConnectFinished avoid using an owner window that has already closed as the
            // parent of its error dialog.
            OwnerIsAlreadyClosed = true;
        }

        // Owner
        public Window Owner
        {
            get { return _ownerProperty ?? VmsDialogs.OwnerWindow; }
            set
            {
                // Assigning null detaches the handler from the previous owner.
                if (value == null)
                {
                    if (_ownerProperty != null)
                    {
                        _ownerProperty.Closed -= Owner_Closed;
                    }
                }
                else
                {
                    // Removing before adding keeps the handler from being attached twice when the
                    // same window is assigned again.
                    value.Closed -= Owner_Closed;
                    value.Closed += Owner_Closed;
                }
                _ownerProperty = value;
            }
        }

        // Name
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty, OnChange));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        // Host
        public static readonly DependencyProperty HostProperty = DependencyProperty.Register("Host", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty, OnHostPortChange));

        public string Host
        {
            get { return (string)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        // Port
        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(int), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(0, OnHostPortChange));

        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        // AutoConnect
        /// <summary>
        /// Saves changes in the InstallationSettings for one Installation
        /// </summary>
        public static void OnAutoConnectChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // AutoConnect changes are written to the settings right away, including changes made
            // by UpdateAll and by the toggle command. Only AutoConnect is copied; other pending
            // edits stay unsaved.
            if (source is MultiInstallationLoginViewModel)
            {
                // Changes to other properties are not written through, only this flag.
                MultiInstallationLoginViewModel vm = source as MultiInstallationLoginViewModel;
                vm.InstallationSettings.AutoConnectOnMIL = vm.AutoConnect;
            }
        }

        public static readonly DependencyProperty AutoConnectProperty = DependencyProperty.Register("AutoConnect", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false, OnAutoConnectChanged));

        public bool AutoConnect
        {
            get { return (bool)GetValue(AutoConnectProperty); }
            set
            {
                SetValue(AutoConnectProperty, value);
            }
        }

        private static void OnHostPortChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Host and Port also count as general changes, so command states are refreshed before
            // Server is rebuilt.
            OnChange(source, e);

            MultiInstallationLoginViewModel vm = source as MultiInstallationLoginViewModel;
            if (vm != null)
            {
                vm.OnHostPortChange();
            }
        }

        private void OnHostPortChange()
        {
            // Server is derived display text; for example, Host "srv" and Port 60000 give
            // "srv:60000". Server has no change callback of its own.
            Server = string.Format("{0}:{1}", Host, Port);
        }

        // Server
        public static readonly DependencyProperty ServerProperty = DependencyProperty.Register("Server", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty));

        public string Server
        {
            get { return (string)GetValue(ServerProperty); }
            set { SetValue(ServerProperty, value); }
        }

        // UseNatMapping
        public static readonly DependencyProperty UseNatMappingProperty = DependencyProperty.Register("UseNatMapping", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false, OnChange));

        public bool UseNatMapping
        {
            get { return (bool)GetValue(UseNatMappingProperty); }
            set { SetValue(UseNatMappingProperty, value); }
        }

        // Connected
        public static readonly DependencyProperty ConnectedProperty = DependencyProperty.Register("Connected", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false));

        public bool Connected
        {
            get
            {
                // Off the UI thread the getter blocks and reads the value on the dispatcher
                // thread.
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => { return this.Connected; });
                }
                return (bool)GetValue(ConnectedProperty);
            }
            set
            {
                // Off the UI thread the setter is only queued with BeginInvoke, so a read right
                // after it can still return the old value.
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => { this.Connected = value; }));
                }
                else
                {
                    SetValue(ConnectedProperty, value);
                }
            }
        }

        // ConnectDisconnectCommand
        public RelayCommand ConnectDisconnectCommand { get; private set; }

        // ToggleAutoConnectCommand
        public RelayCommand ToggleAutoConnectCommand { get; set; }

        private void ConnectDisconnectExecute()
        {
            // The same command connects or disconnects, depending on the current Connected value.
            if (!Connected)
            {
                Connect();
            }
            else
            {
                Disconnect();
            }
        }

        private bool ConnectDisconnectCanExecute()
        {
            return true;
        }

        public void Connect()
        {
            // When exactly one installation is connected, the user must confirm starting the
            // multi-installation login; declining returns before anything is paused, and with zero
            // or several connected installations no question is asked.
            if (InstallationManager.GetInstance().GetInstallationIDs().Count == 1)
            {
                if (VmsDialogs.ShowQuestion(Owner, Resource1.MultiInstallationLogin_Start_Message1, Resource1.MultiInstallationLogin_Start_Message2) != VmsDialogResult.Yes)
                {
                    return;
                }

                Log.Info("AddInstallation", "**********************************");
                Log.Info("AddInstallation", "* Start Multi Installation Login *");
                Log.Info("AddInstallation", "**********************************");
            }

            // Save LicenseCheckTimer.GUIPause state and pause.
            _licenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
            // The previous state is stored before pausing so that ConnectFinished can restore it,
            // not just switch the pause off.
            LicenseCheckTimer.GetInstance().GUIPause = true;

            // Save LicenseChangeNotification.GUIPause state and pause.
            _licenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = true;

            LoginEntryViewModel loginEntry = LoginEntryViewModel.CreateFromConfiguration(InstallationSettings);
            LoginWindowViewmodel loginWindow = new LoginWindowViewmodel();
            // The entry list is replaced while property-change handling is deregistered, so the
            // single entry and its selection are set before handling is turned back on.
            loginWindow.DeregisterPropertyChanged();
            loginWindow.Entries.Clear();
            loginWindow.Entries.Add(loginEntry);
            loginWindow.SelectedEntry = loginEntry;
            loginWindow.RegisterPropertyChanged();
            // The host field is locked, so the login cannot switch this entry to another host.
            loginWindow.EnableHostInputElement = false;
            // The login is stopped when this installation is in config mode and the switch to
            // operate mode fails.
            loginWindow.BeforeLogin = () => BeforeConnectDisconnect();
            loginWindow.LoginFinished = ConnectFinished;
            loginWindow.GetProfile = MenuCommands.ShowProfileDialog;

            // The splash window is shown non-modally over the owner; CheckAutoLogin starts the
            // login for the single entry.
            _splash = new SplashWindow() { Owner = Owner, DataContext = loginWindow };
            _splash.Show();
            loginWindow.CheckAutoLogin(loginEntry);
        }

        private void ConnectFinished(MethodResult<Guid> result, bool offlineMode)
        {
            // The splash window is closed first in both outcomes.
            _splash.Hide();
            _splash.Close();
            _splash = null;

            if (result.Result == Error.OK)
            {
                Connected = true;
                // The callback receives the installation ID that the login returned.
                ConnectFinishedCallback?.Invoke(result.ReturnValue);
            }
            else
            {
                Window owner = null;
                // After the owner has closed, the error dialog is shown with a null owner.
                if (!OwnerIsAlreadyClosed)
                {
                    owner = Owner;
                }
                VmsDialogs.ShowError(owner, string.Format(Resource1.MultiInstallationLogin_FailedConnect, Name), string.Empty, result.Result);
            }

            // Restore LicenseCheckTimer.GUIPause state.
            LicenseCheckTimer.GetInstance().GUIPause = _licenseCheckTimerGUIPause;
            // Restore LicenseChangeNotification.GUIPause state.
            LicenseChangeNotification.GetInstance().GUIPause = _licenseChangeNotificationGUIPause;
        }

        public void Disconnect()
        {
            if (BeforeConnectDisconnect())
            {
                // Synchronous; the result is wrapped with this entry's own InstallationID so it
                // can go through the same path as a login result.
                Error result = InstallationManager.GetInstance().Disconnect(InstallationID);
                DisconnectFinished(new MethodResult<Guid>(result, InstallationID));
            }
        }

        private void DisconnectFinished(MethodResult<Guid> result)
        {
            if (result.Result == Error.OK)
            {
                Connected = false;
                DisconnectFinishedCallback?.Invoke(result.ReturnValue);
            }
            else
            {
                VmsDialogs.ShowError(Owner, string.Format(Resource1.MultiInstallationLogin_FailedDisconnect, Name), string.Empty, result.Result);
            }
        }

        private bool BeforeConnectDisconnect()
        {
            // Returns false only when this installation is the one in config mode and
            // TryChangeMode to Operate fails; for any other installation TryChangeMode is not
            // called at all.
            return !(ApplicationViewModel.ViewModel.ConfigModeInstallationID.Equals(InstallationID) && !ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Operate));
        }

        // EditCommand
        public RelayCommand EditCommand { get; private set; }

        private void EditExecute()
        {
            Edit();
        }

        private bool EditCanExecute()
        {
            return true;
        }

        public void Edit()
        {
            if (_list != null)
            {
                // The list loads this entry's current values into its edit form.
                _list.Edit(this);
            }
        }

        // RemoveCommand
        public RelayCommand RemoveCommand { get; private set; }

        private void RemoveExecute()
        {
            Remove();
        }

        private bool RemoveCanExecute()
        {
            return true;
        }

        public void Remove()
        {
            if (_list != null)
            {
                // The list asks for confirmation before removing the entry.
                _list.Remove(this);
            }
        }

        // constructor
        public MultiInstallationLoginViewModel(MultiInstallationLoginListViewModel list, InstallationSettings installationSettings, Action onChange) : base(installationSettings, onChange)
        {
            _list = list;

            // The handler stays attached to the InstallationManager singleton and reacts only to
            // events for this installation; UpdateAll moves itself onto the UI thread.
            InstallationManager.GetInstance().ConnectionStateChanged += (installationID, state) =>
            {
                // This is also true when state is ConnectionState.Connecting
                if (installationID.Equals(InstallationID))
                {
                    UpdateAll();
                }
            };

            // ConnectDisconnectCommand
            ConnectDisconnectCommand = new RelayCommand(param => ConnectDisconnectExecute(), param => ConnectDisconnectCanExecute());

            // EditCommand
            EditCommand = new RelayCommand(param => EditExecute(), param => EditCanExecute());

            // RemoveCommand
            RemoveCommand = new RelayCommand(param => RemoveExecute(), param => RemoveCanExecute());

            // ToggleAutoConnectCommand
            ToggleAutoConnectCommand = new RelayCommand(param => ToggleAutoConnectCommandHandler());
        }

        protected override void OnChange()
        {
            base.OnChange();

            // Refreshes CanExecute for the three commands; the null checks let this run before the
            // constructor has created them.
            if (ConnectDisconnectCommand != null)
            {
                ConnectDisconnectCommand.FireCanExecuteChanged();
            }
            if (EditCommand != null)
            {
                EditCommand.FireCanExecuteChanged();
            }
            if (RemoveCommand != null)
            {
                RemoveCommand.FireCanExecuteChanged();
            }
        }

        // SaveChanges, DiscardChanges
        public void SaveChanges()
        {
            // Copies the properties into the settings object in memory and then reloads from it;
            // the configuration file is written only by the list's SaveChanges.
            InstallationSettings.Name = Name;
            InstallationSettings.EntityMgr.Host = Host;
            InstallationSettings.EntityMgr.Port = Port;
            InstallationSettings.UseNatMapping = UseNatMapping;
            InstallationSettings.AutoConnectOnMIL = AutoConnect;
            UpdateAll();
        }

        public void DiscardChanges()
        {
            // Reloading from the settings overwrites any pending edits in the properties.
            UpdateAll();
        }

        protected override void UpdateAll()
        {
            // From another thread the whole refresh is run synchronously on the dispatcher; a null
            // Dispatcher skips the check.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(UpdateAll);
                return;
            }
            base.UpdateAll();
            UpdateName();
            UpdateHost();
            UpdatePort();
            UpdateUseNatMapping();
            UpdateConnected();
            // Set last, and its change handler writes AutoConnect back to the settings.
            this.AutoConnect = this.InstallationSettings.AutoConnectOnMIL;
        }

        private void UpdateName()
        {
            Name = InstallationSettings.Name;
        }

        private void UpdateHost()
        {
            Host = InstallationSettings.EntityMgr.Host;
        }

        private void UpdatePort()
        {
            Port = InstallationSettings.EntityMgr.Port;
        }

        private void UpdateUseNatMapping()
        {
            UseNatMapping = InstallationSettings.UseNatMapping;
        }

        private void UpdateConnected()
        {
            // Connected is true while InstallationManager lists this installation ID among its
            // installations.
            Connected = InstallationManager.GetInstance().GetInstallationIDs().Contains(InstallationID);
        }

        private void ToggleAutoConnectCommandHandler()
        {
            // The change callback writes the new value to the settings immediately.
            AutoConnect = !AutoConnect;
        }

        // Callbacks

        public Action<Guid> ConnectFinishedCallback;
        /// <summary>
        /// Called with this entry's own InstallationID after a successful disconnect, and only when
        /// one has been assigned.
        /// </summary>
        public Action<Guid> DisconnectFinishedCallback;
    }
}
