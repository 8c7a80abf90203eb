/*
 * Edits a VCA API runtime module: the plugin's manufacturer, type and version for display,
 * authentication credentials, an external service host and port, and XML export settings. Most
 * values are WPF dependency properties, and every editable one calls OnPagePropertyChanged when it
 * changes. The two XML export values are plain fields that raise OnPropertyChanged instead.
 * UpdateViewModel reads the RuntimeVcaApi entity into these properties, and UpdateEntity writes
 * them back, moving credentials and the host and port only while their switches are on.
 */
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.Threading.Tasks;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// VcaApiModule Configuration
    /// </summary>
    public class VcaApiModuleConfigPageViewModel : VcaModuleConfigPageViewModel
    {
        /// <summary>
        /// These fields back XmlExportPath and XmlExportWithImages, the only editable values here
        /// that are not dependency properties.
        /// </summary>
        private string _xmlExportPathProperty;
        private bool _xmlExportWithImagesProperty;

        /// <summary>
        /// Manufacturer, Type and Version register no change callback, because they only display
        /// plugin data read from the entity.
        /// </summary>
        public static readonly DependencyProperty ManufacturerProperty =
            DependencyProperty.Register("Manufacturer", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        /// <summary>
        /// Every editable property registers OnPagePropertyChanged. The defaults are "", false and
        /// 0 until UpdateViewModel assigns values from the entity.
        /// </summary>
        public static readonly DependencyProperty UsernameProperty =
           DependencyProperty.Register("Username", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public static readonly DependencyProperty UseAuthenticationProperty =
            DependencyProperty.Register("UseAuthentication", typeof(bool), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty UseExternalServiceProperty =
            DependencyProperty.Register("UseExternalService", typeof(bool), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty HostnameOrIPProperty =
            DependencyProperty.Register("HostnameOrIP", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public static readonly DependencyProperty PortProperty =
            DependencyProperty.Register("Port", typeof(int), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));

        public string Manufacturer
        {
            get { return (string)GetValue(ManufacturerProperty); }
            set { SetValue(ManufacturerProperty, value); }
        }

        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public bool UseAuthentication
        {
            get { return (bool)GetValue(UseAuthenticationProperty); }
            set { SetValue(UseAuthenticationProperty, value); }
        }

        public bool UseExternalService
        {
            get { return (bool)GetValue(UseExternalServiceProperty); }
            set { SetValue(UseExternalServiceProperty, value); }
        }

        public string HostnameOrIP
        {
            get { return (string)GetValue(HostnameOrIPProperty); }
            set { SetValue(HostnameOrIPProperty, value); }
        }

        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        /// <summary>
        /// Shows the mark controls only when the module reports CanLPR. This reads ApiModule, so it
        /// needs a RuntimeVcaApi layer entity.
        /// </summary>
        public bool MarkVisible
        {
            get { return ApiModule.CanLPR; }
        }

        public string XmlExportPath
        {
            get { return _xmlExportPathProperty; }
            set
            {
                if (value != _xmlExportPathProperty)
                {
                    _xmlExportPathProperty = value;
                    OnPropertyChanged(false, nameof(XmlExportPath));
                }
            }
        }

        public bool XmlExportWithImages
        {
            get { return _xmlExportWithImagesProperty; }
            set
            {
                if (value != _xmlExportWithImagesProperty)
                {
                    _xmlExportWithImagesProperty = value;
                    OnPropertyChanged(false, nameof(XmlExportWithImages));
                }
            }
        }

        /// <summary>
        /// LayerHeavyweightEntity is cast with as, so this is null when the layer holds any other
        /// entity type.
        /// </summary>
        private RuntimeVcaApi ApiModule
        {
            get { return LayerHeavyweightEntity as RuntimeVcaApi; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VcaApiModuleConfigPageViewModel" /> class.
        /// </summary>
        public VcaApiModuleConfigPageViewModel()
        {
            PageCaption = Resource1.Common;
            // Commands are built here and built again in Init, so the page has them both before
            // and after initialisation.
            InitCommands();
        }

        /// <summary>
        /// Initialize the viewModel and fill the needed collections with objects from given LightweightEntities
        /// </summary>
        /// <param name="entityAgent"> </param>
        /// <param name="error">Error</param>
        /// <returns></returns>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Init does not call base.Init. It returns an already completed task and always
            // reports Error.OK.
            IgnoreModified = true;

            InitCommands();

            // Failover is set up for the VcaApiChannel entity type.
            InitFailover(EntityType.VcaApiChannel);

            IgnoreModified = false;

            error = Error.OK;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Refreshs the ViewModel with values from an entity
        /// </summary>
        /// <param name="entityAgent"> </param>
        /// <param name="ignoreModified">set this to true and the ViewModel wont get marked as modified</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            Manufacturer = ApiModule.PluginManufacturer;
            Type = ApiModule.PluginType;
            Version = ApiModule.PluginVersion;

            UseAuthentication = ApiModule.UseAuthentication;
            // Credentials are loaded only while authentication is on. Otherwise Username and
            // Password keep their previous values, which are empty strings on the first load.
            if (ApiModule.UseAuthentication)
            {
                Username = ApiModule.Username;
                Password = ApiModule.Password;
            }

            XmlExportPath = ApiModule.XmlExportPath;
            XmlExportWithImages = ApiModule.XmlExportWithImages;

            UseExternalService = ApiModule.UseExternalService;
            // Host and port follow the same rule as the credentials, keeping "" and 0 when the
            // entity has never enabled the external service.
            if (ApiModule.UseExternalService)
            {
                HostnameOrIP = ApiModule.ExternalServiceHostnameOrIP;
                Port = ApiModule.ExternalServicePort;
            }

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            // The password and username are written only while authentication is on, so switching
            // it off keeps the stored credentials on the entity.
            if (UseAuthentication)
            {
                ApiModule.Password = Password;
                ApiModule.Username = Username;
            }
            ApiModule.UseAuthentication = UseAuthentication;

            // A null XmlExportPath, for example when the entity had none, is written back as null.
            ApiModule.XmlExportPath = XmlExportPath?.Trim();
            ApiModule.XmlExportWithImages = XmlExportWithImages;

            // When the external service is off, the entity keeps its stored host and port, and
            // only the switch is written.
            if(UseExternalService)
            {
                ApiModule.ExternalServiceHostnameOrIP = HostnameOrIP;
                ApiModule.ExternalServicePort = Port;
            }
            ApiModule.UseExternalService = UseExternalService;
        }
    }
}
