/*
 * Represents one installation row in the multi-installation login list and drives its connection
 * and disconnection. Displayed values are copied from the row's InstallationSettings by UpdateAll
 * and are written back by SaveChanges. Connect pauses two license GUI notifiers and opens a splash
 * window around a single-entry login view model. ConnectFinished then closes the splash, reports
 * success to ConnectFinishedCallback or shows an error, and restores the notifiers' earlier pause
 * state. Disconnect runs synchronously through InstallationManager, and both directions first
 * leave configuration mode if this installation is the one in it. Edit and Remove delegate to the
 * owning list when one was given, and connection-state events for this installation trigger
 * UpdateAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI
{
    public class MultiInstallationLoginViewModel : InstallationChoiceViewModel
    {
		#region Attributes

        private static Logger log = LoggerFactory.GetLogger(typeof(MultiInstallationLoginViewModel));

        /// <summary>
        /// May be null, as for the temporary row the list creates when adding; Edit and Remove then
        /// do nothing.
        /// </summary>
        MultiInstallationLoginListViewModel list;
        #endregion
        #region Actions

        /// <summary>
        /// Receives the installation ID from the login result, and only after a successful connect.
        /// DisconnectFinishedCallback likewise fires only on a successful disconnect.
        /// </summary>
        public Action<Guid> ConnectFinishedCallback;

        public Action<Guid> DisconnectFinishedCallback;
        #endregion
        #region Dependency Properties

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnChange)));

        /// <summary>
        /// Host and Port keep Server in the form "host:port". For example, Host "alpha" and Port
        /// 60000 give "alpha:60000". The Port default here is 0, unlike the list form's 60000.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register("Host", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnHostPortChange)));

        public static readonly DependencyProperty PortProperty =
            DependencyProperty.Register("Port", typeof(int), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(0, new PropertyChangedCallback(OnHostPortChange)));

        public static readonly DependencyProperty AutoConnectProperty =
            DependencyProperty.Register("AutoConnect", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnAutoConnectChanged)));

        /// <summary>
        /// Server has no change callback; it is only derived from Host and Port.
        /// </summary>
        public static readonly DependencyProperty ServerProperty =
            DependencyProperty.Register("Server", typeof(string), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UseNatMappingProperty =
            DependencyProperty.Register("UseNatMapping", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnChange)));

        /// <summary>
        /// Connected has no change callback, so setting it does not refresh command states.
        /// </summary>
        public static readonly DependencyProperty ConnectedProperty =
            DependencyProperty.Register("Connected", typeof(bool), typeof(MultiInstallationLoginViewModel), new UIPropertyMetadata(false));

        public static void OnAutoConnectChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Only AutoConnect is written; other pending edits stay unsaved.
            if (source is MultiInstallationLoginViewModel)
                (source as MultiInstallationLoginViewModel).InstallationSettings.AutoConnectOnMIL = (bool)args.NewValue;
        }
        #endregion
        #region Properties

        private Window ownerProperty;
        /// <summary>
        /// The getter falls back to VmsDialogs.DefaultWindow when no window was set. The setter
        /// removes the Closed handler before adding it, so assigning the same window twice
        /// subscribes once. Setting null detaches from the current window.
        /// </summary>
        public Window Owner
        {
            get { return ownerProperty == null ? VmsDialogs.DefaultWindow : ownerProperty; }
            set
            {
                if (value != null)
                {
                    value.Closed -= Owner_Closed;
                    value.Closed += Owner_Closed;
                }
                else
                {
                    if(ownerProperty != null)
                        ownerProperty.Closed -= Owner_Closed;
                }

                ownerProperty = value;
            }
        }
        /// <summary>
        /// Once set by Owner_Closed it stays true; ConnectFinished then shows its error without a
        /// parent window.
        /// </summary>
        protected bool ownerIsAlreadyClosed = false;

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
        public string Host
        {
            get { return (string)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }
        public bool AutoConnect
        {
            get { return (bool)GetValue(AutoConnectProperty); }
            set { SetValue(AutoConnectProperty, value); }
        }
        /// <summary>
        /// First runs AbstractViewModel.OnChange for the usual change handling, then recomputes
        /// Server.
        /// </summary>
        private static void OnHostPortChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            AbstractViewModel.OnChange(source, e);

            var view = source as MultiInstallationLoginViewModel;
            if (view != null)
            {
                view.OnHostPortChange();
            }
        }
        private void OnHostPortChange()
        {
            Server = string.Format("{0}:{1}", Host, Port);
        }
        public string Server
        {
            get { return (string)GetValue(ServerProperty); }
            set { SetValue(ServerProperty, value); }
        }
        public bool UseNatMapping
        {
            get { return (bool)GetValue(UseNatMappingProperty); }
            set { SetValue(UseNatMappingProperty, value); }
        }
        /// <summary>
        /// Reads from another thread wait for the UI thread through Invoke. Writes are only posted
        /// with BeginInvoke, so an off-thread read right after an off-thread write can still return
        /// the old value.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (!CheckAccess())
                {
                    return (bool)this.Dispatcher.Invoke(new Func<bool>(() => { return Connected; }));
                }
                else
                {
                    return (bool)GetValue(ConnectedProperty);
                }
            }
            set
            {
                if (!this.CheckAccess())
                {
                    this.Dispatcher.BeginInvoke((Action)(() => { Connected = value; }));
                }
                else
                {
                    SetValue(ConnectedProperty, value);
                }
            }
        }
        #endregion
        #region Commands

        public RelayCommand ConnectDisconnectCommand { get; private set; }
        public RelayCommand ToggleAutoConnectCommand { get; set; }
        /// <summary>
        /// Chooses the direction from the current Connected value.
        /// </summary>
        private void ConnectDisconnectExecute()
        {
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
        /// <summary>
        /// GetInstallationIDs lists the installations that are connected, as UpdateConnected shows.
        /// With exactly one connected, the user must confirm before a second joins. With zero or
        /// more than one, no question is asked. The attempt ends in ConnectFinished, not here: that
        /// method closes the splash and restores the pause flags saved below.
        /// </summary>
        public void Connect()
        {
            if (InstallationManager.GetInstance().GetInstallationIDs().Count == 1)
            {
                if (VmsDialogs.ShowQuestion(Owner, Resource1.MultiInstallationLogin_Start_Message1, Resource1.MultiInstallationLogin_Start_Message2) != VmsDialogResult.Yes)
                {
                    return;
                }

				log.Info("AddInstallation", "**********************************");
				log.Info("AddInstallation", "* Start Multi Installation Login *");
				log.Info("AddInstallation", "**********************************");
            }

            // Part 1: Login
            #region Part 1: Login

            licenseCheckTimerGUIPause = LicenseCheckTimer.GetInstance().GUIPause;
            // The earlier pause values are kept in fields so ConnectFinished can put them back on
            // both success and failure.
            LicenseCheckTimer.GetInstance().GUIPause = true;

            licenseChangeNotificationGUIPause = LicenseChangeNotification.GetInstance().GUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = true;

            // create login window model
            LoginEntryViewModel loginEntryViewModel = LoginEntryViewModel.CreateFromConfiguration(InstallationSettings);
            // Entries and SelectedEntry are set between DeregisterPropertyChanged and
            // RegisterPropertyChanged, so the list is rebuilt to a single entry with change
            // handling switched off. The host field is disabled because the host comes from this
            // row's settings.
            LoginWindowViewmodel loginWindowViewmodel = new LoginWindowViewmodel();
            loginWindowViewmodel.DeregisterPropertyChanged();
            loginWindowViewmodel.Entries.Clear();
            loginWindowViewmodel.Entries.Add(loginEntryViewModel);
            loginWindowViewmodel.SelectedEntry = loginEntryViewModel;
            loginWindowViewmodel.RegisterPropertyChanged();
            loginWindowViewmodel.EnableHostInputElement = false;

            // set necessary callbacks
            loginWindowViewmodel.BeforeLogin = new Action(() => { BeforeConnectDisconnect(); });
            loginWindowViewmodel.LoginFinished = new Action<MethodResult<Guid>>(this.ConnectFinished);
            loginWindowViewmodel.GetProfile = new Func<List<Profile>, SolneDor.BusinessLogic.HeavyweightEntities.Profile>(MenuCommands.ShowProfileDialog);

            // create splash window
            this.splash = new SplashWindow();
            // The splash is parented to Owner, which may be the default window, and shows the
            // login view model as its data context.
            splash.Owner = Owner;
            splash.DataContext = loginWindowViewmodel;
            splash.Show();

            // start login process
            loginWindowViewmodel.CheckAutoLogin(loginEntryViewModel);
            #endregion
        }
        private bool licenseCheckTimerGUIPause;
        private bool licenseChangeNotificationGUIPause;
        private SplashWindow splash;
        /// <summary>
        /// The splash is closed on every outcome. On success Connected becomes true and the
        /// callback gets the new installation ID. On failure the error dialog is parented to Owner
        /// only if that window has not closed, and otherwise to null.
        /// </summary>
        private void ConnectFinished(MethodResult<Guid> result)
        {
            splash.Hide();
            splash.Close();
            splash = null;

            if (result.Result == Error.OK)
            {
                Connected = true;
                if (this.ConnectFinishedCallback != null)
                {
                    this.ConnectFinishedCallback.Invoke(result.ReturnValue);
                }
            }
            else
            {
                Window owner = null;
                if (!ownerIsAlreadyClosed)
                {
                    owner = Owner;
                }
                VmsDialogs.ShowError(owner, string.Format(Resource1.MultiInstallationLogin_FailedConnect, Name), string.Empty, result.Result);
            }

            LicenseCheckTimer.GetInstance().GUIPause = licenseCheckTimerGUIPause;
            LicenseChangeNotification.GetInstance().GUIPause = licenseChangeNotificationGUIPause;
        }
        /// <summary>
        /// If BeforeConnectDisconnect refuses, nothing happens. Otherwise the synchronous result is
        /// wrapped with this row's own InstallationID, so DisconnectFinished handles it like a
        /// login result.
        /// </summary>
        public void Disconnect()
        {
            if (BeforeConnectDisconnect())
            {
                Error error = InstallationManager.GetInstance().Disconnect(InstallationID);
                DisconnectFinished(new MethodResult<Guid>(error, InstallationID));
            }
        }
        private void DisconnectFinished(MethodResult<Guid> result)
        {
            if (result.Result == Error.OK)
            {
                Connected = false;
                if (this.DisconnectFinishedCallback != null)
                {
                    this.DisconnectFinishedCallback.Invoke(result.ReturnValue);
                }
            }
            else
            {
                VmsDialogs.ShowError(Owner, string.Format(Resource1.MultiInstallationLogin_FailedDisconnect, Name), string.Empty, result.Result);
            }
        }
        /// <summary>
        /// Only the installation currently in configuration mode is affected. For it, the app must
        /// switch to Main mode first, and a refused switch cancels the connect or disconnect. Any
        /// other installation passes.
        /// </summary>
        private bool BeforeConnectDisconnect()
        {
            if (ApplicationViewModel.ViewModel.ConfigModeInstallationID.Equals(InstallationID) && !ApplicationViewModel.ViewModel.TryChangeMode(DisplayMode.Main))
            {
                return false;
            }
            return true;
        }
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
            if (list != null)
            {
                list.Edit(this);
            }
        }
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
            if (list != null)
            {
                list.Remove(this);
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// The ConnectionStateChanged handler fires for every installation but reacts only to this
        /// row's ID. It may arrive off the UI thread, which UpdateAll handles by marshalling.
        /// ToggleAutoConnectCommand has no CanExecute.
        /// </summary>
        public MultiInstallationLoginViewModel(MultiInstallationLoginListViewModel list, InstallationSettings installationSettings, Action onChange)
            : base(installationSettings, onChange)
        {
            this.list = list;

            InstallationManager.GetInstance().ConnectionStateChanged += new Action<Guid, ConnectionState>((Guid installationID, ConnectionState state) => { if (installationID.Equals(InstallationID)) UpdateAll(); });
            this.ConnectDisconnectCommand = new RelayCommand(param => ConnectDisconnectExecute(), param => ConnectDisconnectCanExecute());
            this.EditCommand = new RelayCommand(param => EditExecute(), param => EditCanExecute());
            this.RemoveCommand = new RelayCommand(param => RemoveExecute(), param => RemoveCanExecute());

            this.ToggleAutoConnectCommand = new RelayCommand(param => ToggleAutoConnectCommandHandler());
        }
        /// <summary>
        /// Each command is checked for null because OnChange may run before the constructor has
        /// assigned it.
        /// </summary>
        protected override void OnChange()
        {
            base.OnChange();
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
        /// <summary>
        /// Copies the displayed values into InstallationSettings, then reloads everything from
        /// those settings, which also refreshes Connected. Writing the configuration to storage is
        /// left to the list's SaveChanges.
        /// </summary>
        public void SaveChanges()
        {
            this.InstallationSettings.Name = Name;
            this.InstallationSettings.EntityMgr.Host = Host;
            this.InstallationSettings.EntityMgr.Port = Port;
            this.InstallationSettings.UseNatMapping = UseNatMapping;
            this.InstallationSettings.AutoConnectOnMIL = AutoConnect;
            UpdateAll();
        }
        /// <summary>
        /// Overwrites the displayed values with those still held in InstallationSettings.
        /// </summary>
        public void DiscardChanges()
        {
            UpdateAll();
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Called off the UI thread, it re-runs itself there synchronously and returns. Setting
        /// AutoConnect last triggers OnAutoConnectChanged, which writes the same value back into
        /// the settings.
        /// </summary>
        protected override void UpdateAll()
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action)UpdateAll);
                return;
            }

            base.UpdateAll();
            UpdateName();
            UpdateHost();
            UpdatePort();
            UpdateUseNatMapping();
            UpdateConnected();
            AutoConnect = this.InstallationSettings.AutoConnectOnMIL;
        }
        private void UpdateName()
        {
            Name = this.InstallationSettings.Name;
        }
        private void UpdateHost()
        {
            Host = this.InstallationSettings.EntityMgr.Host;
        }
        private void UpdatePort()
        {
            Port = this.InstallationSettings.EntityMgr.Port;
        }
        private void UpdateUseNatMapping()
        {
            UseNatMapping = this.InstallationSettings.UseNatMapping;
        }
        private void UpdateConnected()
        {
            // An installation counts as connected exactly when InstallationManager lists its ID.
            Connected = InstallationManager.GetInstance().GetInstallationIDs().Contains(InstallationID);
        }
        /// <summary>
        /// Goes through the property, so OnAutoConnectChanged stores the new value in the settings
        /// at once.
        /// </summary>
        private void ToggleAutoConnectCommandHandler()
        {
            AutoConnect = !AutoConnect;
        }

        protected void Owner_Closed(object sender, EventArgs e)
        {
            this.ownerIsAlreadyClosed = true;
        }
        #endregion
    }
}
