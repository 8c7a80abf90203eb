/*
 * Edits a VCA API module entity: read-only plugin details plus authentication, XML export and
 * external-service settings. UpdateViewModel copies values from the runtime module into the
 * properties while IgnoreModified is set, and UpdateEntity copies them back. The editable
 * dependency properties register OnPagePropertyChanged, while Manufacturer, Type and Version
 * register no callback. Credentials and host/port are only loaded and written while their switch
 * is on. Turning a switch off therefore leaves the values stored on the entity unchanged.
 * ApiModule casts the layer's heavyweight entity with as, so it is null for any other type.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;
using System.Threading.Tasks;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class VcaApiModuleConfigPageViewModel : VcaModuleConfigPageViewModel
    {
        public static readonly DependencyProperty ManufacturerProperty = DependencyProperty.Register("Manufacturer", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        public string Manufacturer
        {
            get { return (string)GetValue(ManufacturerProperty); }
            set { SetValue(ManufacturerProperty, value); }
        }

        public static readonly DependencyProperty TypeProperty =DependencyProperty.Register("Type", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(""));
        public string Version
        {
            get { return (string)GetValue(VersionProperty); }
            set { SetValue(VersionProperty, value); }
        }

        public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register("Username", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public string Username
        {
            get => (string) GetValue(UsernameProperty);
            set => SetValue(UsernameProperty, value);
        }

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly DependencyProperty UseAuthenticationProperty = DependencyProperty.Register("UseAuthentication", typeof(bool), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public bool UseAuthentication
        {
            get { return (bool)GetValue(UseAuthenticationProperty); }
            set { SetValue(UseAuthenticationProperty, value); }
        }

        public static readonly DependencyProperty UseExternalServiceProperty = DependencyProperty.Register("UseExternalService", typeof(bool), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public bool UseExternalService
        {
            get { return (bool)GetValue(UseExternalServiceProperty); }
            set { SetValue(UseExternalServiceProperty, value); }
        }

        public static readonly DependencyProperty HostnameOrIPProperty = DependencyProperty.Register("HostnameOrIP", typeof(string), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));
        public string HostnameOrIP
        {
            get { return (string) GetValue(HostnameOrIPProperty); }
            set { SetValue(HostnameOrIPProperty, value); }
        }

        /// <summary>
        /// Stays 0 until a module with the external service enabled has been loaded.
        /// </summary>
        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port", typeof(int), typeof(VcaApiModuleConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        public int Port
        {
            get { return (int) GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        /// <summary>
        /// Computed from ApiModule on every read rather than stored.
        /// </summary>
        public bool MarkVisible => ApiModule.CanLPR;

        private string _xmlExportPathProperty;
        /// <summary>
        /// Plain property, not a dependency property; OnPropertyChanged is raised only when the
        /// value differs, so assigning the same path again does nothing.
        /// </summary>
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

        private bool _xmlExportWithImagesProperty;
        public bool XmlExportWithImages
        {
            get => _xmlExportWithImagesProperty;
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
        /// Re-evaluated on each access, so it always reflects the layer's current heavyweight
        /// entity.
        /// </summary>
        private RuntimeVcaApi ApiModule => LayerHeavyweightEntity as RuntimeVcaApi;

        /// <summary>
        /// Init calls InitCommands again, so commands are set up both at construction and at
        /// initialization.
        /// </summary>
        public VcaApiModuleConfigPageViewModel()
        {
            PageCaption = Resource1.Common;
            InitCommands();
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Setup runs with IgnoreModified set so that it does not mark the page as edited. The
            // method completes synchronously and always reports OK.
            IgnoreModified = true;
            InitCommands();

            InitFailover(EntityType.VcaApiPlugin);

            IgnoreModified = false;
            error = Error.OK;
            return Task.CompletedTask;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base update runs first and manages its own state; this class then sets
            // IgnoreModified so that loading the fields below is not counted as an edit.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            Manufacturer = ApiModule.PluginManufacturer;
            Type = ApiModule.PluginType;
            // Version is read through the HeavyweightEntity type, so the base-class member is the
            // one used.
            Version = ((HeavyweightEntity)ApiModule).Version;

            UseAuthentication = ApiModule.UseAuthentication;
            // When authentication is off, Username and Password keep whatever they held before,
            // which is an empty string on a first load.
            if (ApiModule.UseAuthentication)
            {
                Username = ApiModule.Username;
                Password = ApiModule.Password;
            }

            XmlExportPath = ApiModule.XmlExportPath;
            XmlExportWithImages = ApiModule.XmlExportWithImages;

            UseExternalService = ApiModule.UseExternalService;
            // As with credentials, host and port are left untouched when the external service is
            // off.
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
            // Credentials are only written while authentication is on, so switching it off keeps
            // the stored username and password.
            if (UseAuthentication)
            {
                ApiModule.Password = Password;
                ApiModule.Username = Username;
            }

            ApiModule.UseAuthentication = UseAuthentication;
            // Leading and trailing whitespace is removed, so " exports " is saved as "exports".
            ApiModule.XmlExportPath = XmlExportPath.Trim();
            ApiModule.XmlExportWithImages = XmlExportWithImages;

            if (UseExternalService)
            {
                ApiModule.ExternalServiceHostnameOrIP = HostnameOrIP;
                ApiModule.ExternalServicePort = Port;
            }

            // The flag is written even when off, while the host and port above are skipped in that
            // case.
            ApiModule.UseExternalService = UseExternalService;
        }

        public override DataValidResult DataValid()
        {
            // No checks of its own are added; validity is whatever the base class reports.
            return base.DataValid();
        }
    }
}
