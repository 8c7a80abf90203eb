/*
 * Backs a configuration page for an API channel entity, exposing its authentication,
 * external-service and generic key/value settings as bindable dependency properties and commands.
 * UpdateViewModel copies entity fields into these properties while IgnoreModified is raised, and
 * UpdateEntity writes them back. On the way back it filters the key/value rows and stores
 * credentials or host details only when the matching switch is on. Init has to run before the
 * commands are usable, because it creates them, and it also seeds GenericItemBinding from the
 * entity plus one blank row. Two commands read credentials or a hostname from the selected
 * camera's parent video server on a background task, then apply the result on the dispatcher
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.ConfigurationUI.ViewModels.Analytics;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel to handle all VcaApiChannelPages
    /// </summary>
    public class VcaApiChannelConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        #region Commands

        /// <summary>
        /// Backing field that stays null until InitCommands assigns it during Init, so bindings see
        /// no command before the page is initialized.
        /// </summary>
        private ICommand m_UseAuthenticationPropertiesFromCameraCommand;
        /// <summary>
        /// Command to take username and password from selected camera
        /// </summary>
        public ICommand UseAuthenticationPropertiesFromCameraCommand
        {
            get { return m_UseAuthenticationPropertiesFromCameraCommand; }
            // PropertyChanged is raised only when a different command instance is assigned, so
            // re-assigning the same object is silent.
            protected set
            {
                if (Equals(m_UseAuthenticationPropertiesFromCameraCommand, value))
                    return;

                m_UseAuthenticationPropertiesFromCameraCommand = value;
                RaisePropertyChanged("UseAuthenticationPropertiesFromCameraCommand");
            }
        }

        /// <summary>
        /// Filled by InitCommands; the handler it wraps copies only a hostname from the camera's
        /// video server and leaves Port untouched.
        /// </summary>
        private ICommand m_UseExternalServicePropertiesFromCameraCommand;
        /// <summary>
        /// Command to take hostname from selected camera
        /// </summary>
        public ICommand UseExternalServicePropertiesFromCameraCommand
        {
            get { return m_UseExternalServicePropertiesFromCameraCommand; }
            protected set
            {
                if (Equals(m_UseExternalServicePropertiesFromCameraCommand, value))
                    return;

                m_UseExternalServicePropertiesFromCameraCommand = value;
                RaisePropertyChanged("UseExternalServicePropertiesFromCameraCommand");
            }
        }

        /// <summary>
        /// Wraps OpenConfigPageCommandHandler, which does nothing when the entity's
        /// ConfigurationUrl is empty.
        /// </summary>
        private ICommand m_openConfigPageCommand;
        /// <summary>
        /// Command to open the configuration page of the supplied address
        /// </summary>
        public ICommand OpenConfigPageCommand
        {
            get { return m_openConfigPageCommand; }
            protected set
            {
                if (Equals(m_openConfigPageCommand, value))
                    return;

                m_openConfigPageCommand = value;
                RaisePropertyChanged("OpenConfigPageCommand");
            }
        }

        #endregion

        /// <summary>
        /// Editable key/value rows shown on the page; Init appends a blank row for new input, and
        /// UpdateEntity appends another whenever the last row has both key and value filled.
        /// </summary>
        private ObservableCollection<GenericParameterSet> m_GenericItemBinding;

        /// <summary>
        /// Init and UpdateEntity work on whatever collection is current, so replacing it through
        /// this setter changes what both of them read and write.
        /// </summary>
        public ObservableCollection<GenericParameterSet> GenericItemBinding
        {
            get { return m_GenericItemBinding; }
            set
            {
                if (Equals(m_GenericItemBinding, value))
                    return;

                m_GenericItemBinding = value;
                RaisePropertyChanged("GenericItemBinding");
            }
        }

        #region Dependency Properties

        #region UseAuthenticationParametersFromModule

        /// <summary>
        /// DependencyProperty UseAuthenticationParametersFromModule
        /// </summary>
        public static readonly DependencyProperty UseAuthenticationParametersFromModuleProperty =
            DependencyProperty.Register("UseAuthenticationParametersFromModule", typeof(bool),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata(true, OnUseAuthenticationParametersFromModuleChanged));

        /// <summary>
        /// Metadata callback that first runs the shared page handler and then, only when the new
        /// value is true, clears UseAuthentication, so turning on module credentials switches off
        /// explicit credentials; setting it to false changes nothing else.
        /// </summary>
        public static void OnUseAuthenticationParametersFromModuleChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            OnPagePropertyChanged(source, args);

            // Disable password auth if authentication from module is checked
            if ((bool)args.NewValue)
            {
                (source as VcaApiChannelConfigPageViewModel).UseAuthentication = false;
            }
        }

        /// <summary>
        /// Determines if credentials should be sent to the module 
        /// </summary>
        public bool UseAuthenticationParametersFromModule
        {
            // Registered default is true; a default does not run the change callback, but
            // UseAuthentication's own default is already false.
            get { return (bool)GetValue(UseAuthenticationParametersFromModuleProperty); }
            set
            {
                // The comparison skips SetValue and the extra PropertyChanged when nothing
                // changes; WPF itself runs the metadata callback only on a real change of the
                // effective value.
                if (UseAuthenticationParametersFromModule == value)
                    return;

                SetValue(UseAuthenticationParametersFromModuleProperty, value);
                // SetValue notifies dependency-property listeners, and this call also raises the
                // view model's own PropertyChanged notification.
                RaisePropertyChanged("UseAuthenticationParametersFromModule");
            }
        }

        #endregion

        #region UseAuthentication

        /// <summary>
        /// DependencyProperty UseAuthentication
        /// </summary>
        public static readonly DependencyProperty UseAuthenticationProperty =
            DependencyProperty.Register("UseAuthentication", typeof(bool),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata(false, ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Determines if credentials should be sent
        /// </summary>
        public bool UseAuthentication
        {
            // Default false; UpdateEntity stores Username and Password on the entity only while
            // this is true and UseAuthenticationParametersFromModule is false.
            get { return (bool)GetValue(UseAuthenticationProperty); }
            set
            {
                if (UseAuthentication == value)
                    return;

                SetValue(UseAuthenticationProperty, value);
                RaisePropertyChanged("UseAuthentication");
            }
        }

        #endregion

        #region Username

        /// <summary>
        /// DependencyProperty Username
        /// </summary>
        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata("", ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Username for auth header
        /// </summary>
        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set
            {
                // Ordinal comparison treats a case difference as a change, so changing "Admin" to
                // "admin" is written and notified.
                if (string.Equals(Username, value, StringComparison.Ordinal))
                    return;

                SetValue(UsernameProperty, value);
                RaisePropertyChanged("Username");
            }
        }

        #endregion

        #region Password

        /// <summary>
        /// DependencyProperty Password
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata("", ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Password for auth header
        /// </summary>
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set
            {
                // Guarded with the same ordinal comparison as Username, so a change in letter case
                // alone still counts as an edit.
                if (string.Equals(Password, value, StringComparison.Ordinal))
                    return;

                SetValue(PasswordProperty, value);
                RaisePropertyChanged("Password");
            }
        }

        #endregion

        #region UseExternalService

        /// <summary>
        /// DependencyProperty UseExternalService
        /// </summary>
        public static readonly DependencyProperty UseExternalServiceProperty =
            DependencyProperty.Register("UseExternalService", typeof(bool),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata(false, ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Determines if web socket connection should be established to an external service
        /// </summary>
        public bool UseExternalService
        {
            // When true, UpdateEntity also writes HostnameOrIP and Port to the entity; when false,
            // those entity fields keep their previous values.
            get { return (bool)GetValue(UseExternalServiceProperty); }
            set
            {
                if (UseExternalService == value)
                    return;

                SetValue(UseExternalServiceProperty, value);
                RaisePropertyChanged("UseExternalService");
            }
        }

        #endregion

        #region HostnameOrIP

        /// <summary>
        /// DependencyProperty HostnameOrIP
        /// </summary>
        public static readonly DependencyProperty HostnameOrIPProperty =
            DependencyProperty.Register("HostnameOrIP", typeof(string),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata("", ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Hostname or IP of the web socket service
        /// </summary>
        public string HostnameOrIP
        {
            get { return (string)GetValue(HostnameOrIPProperty); }
            set
            {
                // Set from the entity in UpdateViewModel, or from the camera's video server host
                // by the hostname command.
                if (string.Equals(HostnameOrIP, value, StringComparison.Ordinal))
                    return;

                SetValue(HostnameOrIPProperty, value);
                RaisePropertyChanged("HostnameOrIP");
            }
        }

        #endregion

        #region Port

        /// <summary>
        /// DependencyProperty Port
        /// </summary>
        public static readonly DependencyProperty PortProperty =
            DependencyProperty.Register("Port", typeof(int),
            typeof(VcaApiChannelConfigPageViewModel), new UIPropertyMetadata(0, ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Port of the web socket service
        /// </summary>
        public int Port
        {
            // Default 0; the camera hostname command never changes it, so a port that is already
            // entered stays as it is.
            get { return (int)GetValue(PortProperty); }
            set
            {
                if (Port == value)
                    return;

                SetValue(PortProperty, value);
                RaisePropertyChanged("Port");
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// A single logger shared by all instances, used for warnings from failed lookups and for
        /// errors from faulted background tasks.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(typeof(VcaApiChannelConfigPageViewModel));

        /// <summary>
        /// Constructor
        /// </summary>
        public VcaApiChannelConfigPageViewModel()
        {
            // The collection is created here, before Init, so Init and UpdateEntity can add rows
            // without checking for null.
            GenericItemBinding = new ObservableCollection<GenericParameterSet>();
            PageCaption = Resource1.Common_General;
        }

        /// <summary>
        /// Adds no cleanup of its own beyond the base class.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #region Overrides of ConfigPageViewModel

        public override EntityType RuntimeEntityType
        {
            get { return EntityType.VcaApiChannel; }
        }

        /// <summary>
        /// The api channel entity
        /// </summary>
        private VcaApiChannelEntity ApiChannel
        {
            // Casts the base Device and yields null when Device is not a VcaApiChannelEntity; the
            // methods below dereference it without a check, so they require the page to be bound
            // to such an entity.
            get { return Device as VcaApiChannelEntity; }
        }

        #region Public Functions
        public override Error Init()
        {
            base.Init();

            //don't mark config page as dirty
            IgnoreModified = true;

            // When the channel was deleted outside this client, the user is asked whether to
            // delete it here too; the flag below is set whatever the answer, so the question is
            // asked only once per entity.
            if (ApiChannel.ExternallyDeleted == true)
            {
                if (ApiChannel.AlreadyPromptedUserForDeletion == false)
                {
                    string strHeaderResult = Resource1.Vca_Api_ChannelConfigPage_ExternallyDeletedMsg;
                    string strTextResult = Resource1.Vca_Api_ChannelConfigPage_ExternallyDeletedDesc;
                    // Only a Yes answer deletes the entity through EntityAgent; any other result
                    // leaves it in place.
                    VmsDialogResult result = VmsDialogs.ShowQuestion(strHeaderResult, strTextResult);
                    if (result == VmsDialogResult.Yes)
                    {
                        //user has agreed to delete this channel
                        EntityAgent.DeleteEntity(ApiChannel.ID);
                    }

                    ApiChannel.AlreadyPromptedUserForDeletion = true;
                }

            }


            // Commands are created here rather than in the constructor, so they exist only once
            // the page has been initialized.
            InitCommands();

            //Fill up GenericItemBinding
            for (int i = 0; i < ApiChannel.GenericParameters.Count; i++)
            {
                // Entity parameters are appended in order, and the collection is not cleared
                // first, so any rows it already holds stay ahead of them.
                GenericItemBinding.Add(ApiChannel.GenericParameters[i]);
            }

            //Add a new GenericParameterSet at the end of GenericItemBinding for new user input
            GenericItemBinding.Add(new GenericParameterSet("", ""));

            // Modification tracking is switched back on so that later user edits mark the page as
            // changed.
            IgnoreModified = false;
            // Returns OK on every path that does not throw.
            return Error.OK;
        }

        /// <summary>
        /// Rebuilds the entity's parameter list from the rows and copies the switches, writing
        /// dependent values only when their switch is on.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            // Clearing first makes the entity list mirror the current rows, so rows the user
            // removed or blanked are dropped.
            ApiChannel.GenericParameters.Clear();
            for (int i = 0; i < GenericItemBinding.Count; i ++)
            {
                // A row is kept only when both key and value are non-blank after trimming; for
                // example ("ip", "  ") and ("", "x") are skipped, while (" ip ", "1") is kept with
                // its spaces intact.
                if (!GenericItemBinding[i].Item1.Trim().Equals(string.Empty) && !GenericItemBinding[i].Item2.Trim().Equals(string.Empty))
                    ApiChannel.GenericParameters.Add(GenericItemBinding[i]);
            }

            //if last entry isn't empty, add another empty entry
            if(GenericItemBinding.Count > 0)
            {
                // Once the user fills the blank entry row, a fresh blank row is appended; for
                // example, rows [("a","1"), ("b","2")] become three rows, the third one blank.
                if (!GenericItemBinding[GenericItemBinding.Count - 1].Item1.Trim().Equals(string.Empty)
                    && !GenericItemBinding[GenericItemBinding.Count - 1].Item2.Trim().Equals(string.Empty))
                    GenericItemBinding.Add(new GenericParameterSet("", ""));
            }

            // Both authentication switches are always stored, but credentials only in the
            // explicit-credentials case, so with module credentials on or authentication off the
            // entity keeps its earlier Username and Password.
            ApiChannel.UseAuthenticationParametersFromModule = UseAuthenticationParametersFromModule;

            ApiChannel.UseAuthentication = UseAuthentication;
            if (!UseAuthenticationParametersFromModule && UseAuthentication)
            {
                ApiChannel.Username = Username;
                ApiChannel.Password = Password;
            }

            ApiChannel.UseExternalService = UseExternalService;
            // Host and port are written only while the external service is enabled; turning it off
            // leaves the stored host and port unchanged.
            if (UseExternalService)
            {
                ApiChannel.ExternalServiceHostnameOrIP = HostnameOrIP;
                ApiChannel.ExternalServicePort = Port;
            }
        }

        /// <summary>
        /// Copies entity state into the properties while IgnoreModified is set, so loading does not
        /// mark the page as changed.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // This is set before UseAuthentication: when it is true, its callback forces
            // UseAuthentication to false and the next line skips copying. For example, an entity
            // with both flags true is shown as (true, false).
            UseAuthenticationParametersFromModule = ApiChannel.UseAuthenticationParametersFromModule;

            if (!ApiChannel.UseAuthenticationParametersFromModule)
                UseAuthentication = ApiChannel.UseAuthentication;

            // Credentials and external-service details are loaded regardless of their switches, so
            // the fields show stored values even while those switches are off.
            Username = ApiChannel.Username;
            Password = ApiChannel.Password;

            UseExternalService = ApiChannel.UseExternalService;

            HostnameOrIP = ApiChannel.ExternalServiceHostnameOrIP;
            Port = ApiChannel.ExternalServicePort;

            // Both comparisons test for the same empty string; the open-page button is enabled for
            // any other URL value.
            if (ApiChannel.ConfigurationUrl != string.Empty && ApiChannel.ConfigurationUrl != "")
                EnableConfigPageButton = true;
            else
                EnableConfigPageButton = false;

            // Tracking is switched back on regardless of the ignoreModified argument, which is
            // passed only to the base.
            IgnoreModified = false;
        }
        #endregion
        #endregion


        #region Command Handler
        /// <summary>
        /// Each RelayCommand ignores its parameter and is built here without a can-execute
        /// predicate.
        /// </summary>
        private void InitCommands()
        {
            UseAuthenticationPropertiesFromCameraCommand = new RelayCommand(param => UseAuthenticationPropertiesFromCameraCommandHandler());
            UseExternalServicePropertiesFromCameraCommand = new RelayCommand(param => UseExternalServicePropertiesFromCameraCommandHandler());
            OpenConfigPageCommand = new RelayCommand(param => OpenConfigPageCommandHandler());
        }

        private void UseAuthenticationPropertiesFromCameraCommandHandler()
        {
            // A missing link in the chain (no selected camera, no lightweight entity or no
            // physical parent) ends the command silently, with no message or log.
            if (SelectedCamera != null)
            {
                LightweightEntity camera = EntityAgent.GetLightweightEntity(SelectedCamera.ID);
                if (camera != null)
                {
                    // The camera's physical parent is the entity whose ID is looked up as a
                    // VideoServerEntity to read its stored user and password.
                    LightweightEntity videoPhysSystem = camera.GetPhysicalParent();
                    if (videoPhysSystem != null)
                    {
                        // The heavyweight lookup runs on a thread-pool task, so the UI thread does
                        // not wait for the server query; the continuation applies the result.
                        var t = new Task<Tuple<String, String>>(() => GetUserNameAndPasswortFromCamera(videoPhysSystem.ID));
                        t.ContinueWith(GetUserNameAndPasswortFromCameraCallback);
                        t.Start();
                    }
                }
            }
        }

        private Tuple<String, String> GetUserNameAndPasswortFromCamera(long ID)
        {
            // On any non-OK result the method logs a warning and returns null, which the callback
            // treats as nothing to apply.
            MethodResult<VideoServerEntity> result = EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(ID);
            Tuple<String, String> returnTuple = null;

            if (result.Result == Error.OK)
            {
                VideoServerEntity VideoServer = result.ReturnValue;
                returnTuple = new Tuple<String, String>(VideoServer.User, VideoServer.Password);
            }
            else
            {
                // Logged under the command handler's name even though this code runs inside the
                // background task.
                Log.Warn("UseAuthenticationPropertiesFromCameraCommandHandler",
                    "Failed to get video server entity from server with error: " + result.Result);
            }

            return returnTuple;
        }

        private void GetUserNameAndPasswortFromCameraCallback(Task<Tuple<String, String>> t)
        {
            // The continuation may run on a pool thread, and dependency properties can only be set
            // on their owner's thread, so the callback re-enters itself synchronously through the
            // Dispatcher and the first pass returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Tuple<String, String>>>(GetUserNameAndPasswortFromCameraCallback), t);
                return;
            }

            // A faulted task only logs its exception, and a null result from a failed lookup
            // changes nothing.
            if (t.IsFaulted == false)
            {
                if (t.Result != null)
                {
                    Username = t.Result.Item1;
                    Password = t.Result.Item2;
                    // The module flag is set to false before UseAuthentication is set to true;
                    // setting it to false does not trigger the reset in its callback, so
                    // UseAuthentication stays true.
                    UseAuthenticationParametersFromModule = false;
                    UseAuthentication = true;
                }
            }
            else
            {
                // t.Exception is the AggregateException wrapping whatever the lookup threw.
                Log.Error("GetUserNameAndPasswortFromCameraCallback", "Thread failed with error: " + t.Exception.ToString());
            }
        }
        
        /// <summary>
        /// Follows the same camera-to-parent chain as the credentials command, with silent exits at
        /// each null, but reads only the server's hardware host.
        /// </summary>
        private void UseExternalServicePropertiesFromCameraCommandHandler()
        {
            if (SelectedCamera != null)
            {
                LightweightEntity camera = EntityAgent.GetLightweightEntity(SelectedCamera.ID);
                if (camera != null)
                {
                    LightweightEntity videoPhysSystem = camera.GetPhysicalParent();
                    if (videoPhysSystem != null)
                    {
                        var t = new Task<string>(() => GetHostnameFromCamera(videoPhysSystem.ID));
                        t.ContinueWith(GetHostnameFromCameraCallback);
                        t.Start();
                    }
                }
            }
        }

        private string GetHostnameFromCamera(long ID)
        {
            // Starts as the empty string, which is what is returned when the lookup reports an
            // error.
            string hostname = string.Empty;

            MethodResult<VideoServerEntity> result = EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(ID);

            if (result.Result == Error.OK)
            {
                // The video server's HardwareHost becomes HostnameOrIP; the Port property is not
                // touched on this path.
                hostname = result.ReturnValue.HardwareHost;
            }
            else
            {
                Log.Warn("GetHostnameFromCamera",
                    "Failed to get video server entity from server with error: " + result.Result);
            }

            return hostname;
        }

        private void GetHostnameFromCameraCallback(Task<string> t)
        {
            // Uses the same dispatcher re-entry as the credentials callback, because dependency
            // properties are set below.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<string>>(GetHostnameFromCameraCallback), t);
                return;
            }

            if (t.IsFaulted == false)
            {
                // The external service is enabled together with the host, so a following
                // UpdateEntity stores the host taken here.
                UseExternalService = true;
                HostnameOrIP = t.Result;
            }
            else
            {
                Log.Error("GetHostnameFromCameraCallback", "Thread failed with error: " + t.Exception.ToString());
            }
        }

        /// <summary>
        /// Does nothing when ConfigurationUrl is empty; otherwise it passes the URL to
        /// Process.Start.
        /// </summary>
        private void OpenConfigPageCommandHandler()
        {
            if (ApiChannel.ConfigurationUrl != string.Empty && ApiChannel.ConfigurationUrl != "")
            {
                try
                {
                    Process.Start(ApiChannel.ConfigurationUrl);
                }
                catch(Exception e)
                {
                    // Exceptions from Process.Start, such as when no handler is available for the
                    // URL, are logged as warnings and not shown to the user.
                    Log.Warn("OpenConfigPageCommandHandler", "Failed to open config page with error: " + e.ToString());
                }
            }
        }

        #endregion
    }
}
