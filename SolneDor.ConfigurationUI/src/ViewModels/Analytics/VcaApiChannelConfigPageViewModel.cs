/*
 * Edits one VCA API channel entity: its generic key/value parameters, whether it uses the module's
 * authentication or its own credentials, and an optional external service host and port. Init runs
 * the base initialisation, offers once to delete a channel flagged as externally deleted, builds
 * the commands and fills the parameter list. UpdateViewModel copies the entity into the bindable
 * properties, and UpdateEntity writes them back. Two commands copy credentials or a host name from
 * the video server that is the physical parent of the selected camera, and a third opens the
 * channel's configuration URL. IgnoreModified is set to true around each bulk assignment and set
 * back to false afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class VcaApiChannelConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VcaApiChannelConfigPageViewModel));

        /// <summary>
        /// The three command fields stay null until Init calls InitCommands, so bindings see no
        /// commands before then.
        /// </summary>
        private ICommand _useAuthenticationPropertiesFromCameraCommand;
        private ICommand _useExternalServicePropertiesFromCameraCommand;
        private ICommand _openConfigPageCommand;
        /// <summary>
        /// String fields start empty rather than null, so a new page shows blank text boxes until
        /// UpdateViewModel fills them.
        /// </summary>
        private string _hostNameOrIP = string.Empty;
        private bool _useExternalService;
        private int _port;
        /// <summary>
        /// Defaults to true, matching a channel that takes its credentials from the module until
        /// the entity says otherwise.
        /// </summary>
        private bool _useAuthenticationParametersFromModule = true;
        private bool _useAuthentication;
        private string _username = string.Empty;
        private string _password = string.Empty;

        public ICommand UseAuthenticationPropertiesFromCameraCommand
        {
            get { return _useAuthenticationPropertiesFromCameraCommand; }
            // The setter raises a change notification only when a different command instance is
            // assigned, which happens each time InitCommands runs.
            protected set
            {
                if (value != _useAuthenticationPropertiesFromCameraCommand)
                {
                    _useAuthenticationPropertiesFromCameraCommand = value;
                    OnPropertyChanged(false, nameof(UseAuthenticationPropertiesFromCameraCommand));
                }
            }
        }

        public ICommand UseExternalServicePropertiesFromCameraCommand
        {
            get { return _useExternalServicePropertiesFromCameraCommand; }
            protected set
            {
                if (value != _useExternalServicePropertiesFromCameraCommand)
                {
                    _useExternalServicePropertiesFromCameraCommand = value;
                    OnPropertyChanged(false, nameof(UseExternalServicePropertiesFromCameraCommand));
                }
            }
        }

        public ICommand OpenConfigPageCommand
        {
            get { return _openConfigPageCommand; }
            protected set
            {
                if (value != _openConfigPageCommand)
                {
                    _openConfigPageCommand = value;
                    OnPropertyChanged(false, nameof(OpenConfigPageCommand));
                }
            }
        }

        /// <summary>
        /// Each row is an Item1/Item2 pair. The list keeps a blank row at the end for new input,
        /// and only rows with both parts filled in are saved to the entity.
        /// </summary>
        public ObservableCollection<GenericParameterSet> GenericItemBinding { get; set; }

        public bool UseExternalService
        {
            get { return _useExternalService; }
            set
            {
                if (value != _useExternalService)
                {
                    _useExternalService = value;
                    OnPropertyChanged(false, nameof(UseExternalService));
                }
            }
        }

        public string HostnameOrIP
        {
            get { return _hostNameOrIP; }
            set
            {
                if (value != _hostNameOrIP)
                {
                    _hostNameOrIP = value;
                    OnPropertyChanged(false, nameof(HostnameOrIP));
                }
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                if (value != _port)
                {
                    _port = value;
                    OnPropertyChanged(false, nameof(Port));
                }
            }
        }

        public bool UseAuthenticationParametersFromModule
        {
            get { return _useAuthenticationParametersFromModule; }
            set
            {
                if (value != _useAuthenticationParametersFromModule)
                {
                    _useAuthenticationParametersFromModule = value;
                    OnPropertyChanged(false, nameof(UseAuthenticationParametersFromModule));
                    // Only switching on clears UseAuthentication. Switching off leaves it as it
                    // was. For example, changing from true to false keeps UseAuthentication false
                    // until the user or the camera command sets it.
                    if (value)
                    {
                        UseAuthentication = false;
                    }
                }
            }
        }

        public bool UseAuthentication
        {
            get { return _useAuthentication; }
            set
            {
                if (value != _useAuthentication)
                {
                    _useAuthentication = value;
                    OnPropertyChanged(false, nameof(UseAuthentication));
                }
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                if (value != _username)
                {
                    _username = value;
                    OnPropertyChanged(false, nameof(Username));
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (value != _password)
                {
                    _password = value;
                    OnPropertyChanged(false, nameof(Password));
                }
            }
        }

        public override EntityType RuntimeEntityType
        {
            get { return EntityType.VcaApiChannel; }
        }

        /// <summary>
        /// Device is cast with as, so for any entity that is not a VcaApiChannelEntity this is
        /// null, and every member that reads it needs a channel entity to be loaded.
        /// </summary>
        private VcaApiChannelEntity ApiChannel
        {
            get { return Device as VcaApiChannelEntity; }
        }

        public VcaApiChannelConfigPageViewModel()
        {
            IgnoreModified = true;
            // The collection is created here so that Init can append to it. It is never replaced
            // afterwards, so bindings keep the same instance.
            GenericItemBinding = new ObservableCollection<GenericParameterSet>();
            PageCaption = TextResources.Resource1.Common_General;
            IgnoreModified = false;
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // base.Init is started first and its task is returned unchanged. The rest of this
            // method runs synchronously right after the call returns and does not wait for that
            // task.
            var task = base.Init(entityAgent, out error);

            IgnoreModified = true;
            // The prompt appears at most once per entity object, because the flag is set after the
            // dialog whatever the answer. After a Yes, initialisation still continues on the same
            // entity.
            if(ApiChannel.ExternallyDeleted && !ApiChannel.AlreadyPromptedUserForDeletion)
            {
                var msg = TextResources.Resource1.Vca_Api_ChannelConfigPage_ExternallyDeletedMsg;
                var desc = TextResources.Resource1.Vca_Api_ChannelConfigPage_ExternallyDeletedDesc;
                var result = VmsDialogs.ShowQuestion(msg, desc, false);
                if(result == VmsDialogResult.Yes)
                {
                    EntityAgent.DeleteEntity(ApiChannel.ID);
                }

                ApiChannel.AlreadyPromptedUserForDeletion = true;
            }

            InitCommands();
            // The stored parameters are followed by one blank row, so the grid always offers an
            // empty line for a new pair.
            GenericItemBinding.AddRange(ApiChannel.GenericParameters);
            GenericItemBinding.Add(new GenericParameterSet(string.Empty, string.Empty));
            IgnoreModified = false;

            // The error passed out is Error.OK whatever base.Init reported.
            error = Error.OK;
            return task;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            // The entity's list is rebuilt from scratch. A row with either part blank or
            // whitespace is dropped. For example, ("mode","") is not saved but stays visible in
            // the grid.
            ApiChannel.GenericParameters.Clear();
            ApiChannel.GenericParameters.AddRange(GenericItemBinding.Where(gib => !string.IsNullOrWhiteSpace(gib.Item1) && !string.IsNullOrWhiteSpace(gib.Item2)));
            // Always add one empty at the end to allow the user to add more
            var lastOrDefault = GenericItemBinding.LastOrDefault();
            // When the grid is empty, LastOrDefault gives null, and the null-conditional makes the
            // first test see null, so no row is added. When the user has just filled the trailing
            // row, for example ("k","v"), a new blank row is appended.
            if (!string.IsNullOrWhiteSpace(lastOrDefault?.Item1) && !string.IsNullOrWhiteSpace(lastOrDefault.Item2))
            {
                GenericItemBinding.Add(new GenericParameterSet(string.Empty, string.Empty));
            }

            ApiChannel.UseAuthenticationParametersFromModule = UseAuthenticationParametersFromModule;
            ApiChannel.UseAuthentication = UseAuthentication;
            // Credentials are written only when the channel uses its own authentication. In every
            // other case the entity keeps the username and password it already had.
            if(!UseAuthenticationParametersFromModule && UseAuthentication)
            {
                ApiChannel.Username = Username;
                ApiChannel.Password = Password;
            }

            ApiChannel.UseExternalService = UseExternalService;
            // Host and port are written only while the external service is enabled, so turning it
            // off keeps the last saved address on the entity.
            if (UseExternalService)
            {
                ApiChannel.ExternalServiceHostnameOrIP = HostnameOrIP;
                ApiChannel.ExternalServicePort = Port;
            }
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            UseAuthenticationParametersFromModule = ApiChannel.UseAuthenticationParametersFromModule;
            // When the entity uses the module's parameters, UseAuthentication is not read from it.
            // It is cleared only through the setter above, and that happens only if
            // UseAuthenticationParametersFromModule actually changed to true.
            if (!ApiChannel.UseAuthenticationParametersFromModule)
            {
                UseAuthentication = ApiChannel.UseAuthentication;
            }
            // Unlike UpdateEntity, credentials and the host and port are always loaded, so their
            // last saved values show even while their switches are off.
            Username = ApiChannel.Username;
            Password = ApiChannel.Password;

            UseExternalService = ApiChannel.UseExternalService;
            HostnameOrIP = ApiChannel.ExternalServiceHostnameOrIP;
            Port = ApiChannel.ExternalServicePort;

            // The configuration page button is enabled exactly when the entity has a non-empty
            // ConfigurationUrl, which is the same test OpenConfigPageCommandHandler uses.
            if (!string.IsNullOrEmpty(ApiChannel.ConfigurationUrl))
            {
                EnableConfigPageButton = true;
            }
            else
            {
                EnableConfigPageButton = false;
            }


            IgnoreModified = false;
        }

        private void InitCommands()
        {
            // Each command ignores its parameter and is built with only an execute delegate.
            UseAuthenticationPropertiesFromCameraCommand = new RelayCommand(param => UseAuthenticationPropertiesFromCameraCommandHandler());
            UseExternalServicePropertiesFromCameraCommand = new RelayCommand(param => UseExternalServicePropertiesFromCameraCommandHandler());
            OpenConfigPageCommand = new RelayCommand(param => OpenConfigPageCommandHandler());
        }

        private void UseAuthenticationPropertiesFromCameraCommandHandler()
        {
            // The chain runs from the selected camera to its lightweight entity and then to its
            // physical parent. If any step is null, the command does nothing and logs nothing.
            if (SelectedCamera != null)
            {
                var lightweightEntity = EntityAgent.GetLightweightEntity(SelectedCamera.ID);
                if (lightweightEntity != null)
                {
                    var videoServerLightEntity = lightweightEntity.GetPhysicalParent();
                    if (videoServerLightEntity != null)
                    {
                        // The fetch and the property updates both run inside the delegate given to
                        // InvokeAsync. Any exception there is logged and not passed to the caller.
                        Application.Current.InvokeAsync(() =>
                        {
                            try
                            {
                                var result = GetUserNameAndPasswortFromCamera(videoServerLightEntity.ID);
                                GetUserNameAndPasswortFromCameraCallback(result);
                            }
                            catch(global::System.Exception e)
                            {
                                Log.Error("GetUserNameAndPasswortFromCameraCallback", "Thread failed with error: " + e);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the video server's user and password as Item1 and Item2, or null after logging a
        /// warning when the lookup does not return Error.OK.
        /// </summary>
        private Tuple<string, string> GetUserNameAndPasswortFromCamera(long id)
        {
            var heavyweightEntityResult = EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(id);

            Tuple<string, string> result = null;
            if (heavyweightEntityResult.Result == Error.OK)
            {
                var videoServerEntity = heavyweightEntityResult.ReturnValue;
                result = new Tuple<string, string>(videoServerEntity.User, videoServerEntity.Password);
            }
            else
            {
                Log.Warn("UseAuthenticationPropertiesFromCameraCommandHandler", "Failed to get video server entity from server with error: " + heavyweightEntityResult.Result);
            }

            return result;
        }

        private void GetUserNameAndPasswortFromCameraCallback(Tuple<string, string> result)
        {
            // A null result from a failed lookup leaves every property unchanged.
            if (result != null)
            {
                Username = result.Item1;
                Password = result.Item2;

                // Clearing the module flag and setting UseAuthentication makes the condition in
                // UpdateEntity true, so these copied credentials are saved with the entity.
                UseAuthenticationParametersFromModule = false;
                UseAuthentication = true;
            }
        }

        private void UseExternalServicePropertiesFromCameraCommandHandler()
        {
            if (SelectedCamera != null)
            {
                var lightweightEntity = EntityAgent.GetLightweightEntity(SelectedCamera.ID);
                if (lightweightEntity != null)
                {
                    var videoServerLightEntity = lightweightEntity.GetPhysicalParent();
                    if (videoServerLightEntity != null)
                    {
                        Application.Current.InvokeAsync(() =>
                        {
                            try
                            {
                                var result = GetHostnameFromCamera(videoServerLightEntity.ID);
                                GetHostnameFromCameraCallback(result);
                            }
                            catch (global::System.Exception e)
                            {
                                Log.Error("GetHostnameFromCameraCallback", "Thread failed with error: " + e);
                            }
                        });
                    }
                }
            }
        }

        private string GetHostnameFromCamera(long id)
        {
            // Returns the video server's HardwareHost, or an empty string when the lookup fails.
            string result = string.Empty;
            var heavyweightEntityResult = EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(id);
            if (heavyweightEntityResult.Result == Error.OK)
            {
                var videoServerEntity = heavyweightEntityResult.ReturnValue;
                result = videoServerEntity.HardwareHost;
            }
            else
            {
                Log.Warn("GetHostnameFromCamera", "Failed to get video server entity from server with error: " + heavyweightEntityResult.Result);
            }

            return result;
        }

        private void GetHostnameFromCameraCallback(string result)
        {
            // The result is applied even when it is empty, so a failed lookup still turns on the
            // external service and clears the host field. Port is never changed by this command.
            UseExternalService = true;
            HostnameOrIP = result;
        }

        private void OpenConfigPageCommandHandler()
        {
            // Nothing happens when the entity has no configuration URL. If the URL cannot be
            // started, only a warning is logged.
            if (!string.IsNullOrEmpty(ApiChannel.ConfigurationUrl))
            {
                var urlToOpen = ApiChannel.ConfigurationUrl;
                try
                {
                    Process.Start(urlToOpen);
                }
                catch (global::System.Exception e)
                {
                    Log.Warn("OpenConfigPageCommandHandler", "Failed to open config page with error: " + e);
                }
            }
        }
    }
}
