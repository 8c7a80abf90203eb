/*
 * Drives the dialog that creates a new hardware device in the installation and branch currently
 * open in configuration mode. The constructor narrows all device definitions to one hardware
 * category and fills the manufacturer list. Picking a manufacturer fills the model list, and
 * picking a model sets default credentials, visible fields and the RE choices through
 * UpdateFields. AddHardware, or StartWizard, which first shows a wait view and sets
 * _wizardStarted, runs device creation on a task. CreateDeviceCallback then optionally checks the
 * device settings and starts a store task, and StoreDeviceCallback polls until the new entity can
 * be loaded, optionally runs the setup wizard, opens a config layer and sets DialogResult to true.
 * Input field callbacks keep both commands' enabled state current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using DevExpress.Xpf.Core;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Hardware
{
    /// <summary>
    /// View model to create new device
    /// </summary>
    public class AddHardwareViewModel : WindowPositioningViewModel
    {
        #region LOG
        //logger
        private static readonly ILogger Log = LoggerFactory.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region DEPENDENCY PROPERTIES


        /// <summary>
        /// The callback fires only when the whole list view model instance is replaced, not when
        /// its selection changes; selection changes arrive through the SelectionChanged
        /// subscription made in the constructor.
        /// </summary>
        static readonly DependencyProperty AvailableHardwareManufacturersProperty = DependencyProperty.Register("AvailableHardwareManufacturers",
            typeof(GenericListViewModel<string>), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnManufacturerPropertyChanged));

        static readonly DependencyProperty AvailableHardwareManufacturersDefinitionsProperty = DependencyProperty.Register("AvailableHardwareManufacturersDefinitions",
            typeof(GenericListViewModel<DeviceDefinition>), typeof(AddHardwareViewModel), null);

        /// <summary>
        /// Name, Username, Password, Host, the two display texts and Port share
        /// OnInputFieldsPropertyChanged, so editing any of them re-queries both commands'
        /// CanExecute.
        /// </summary>
        static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        /// <summary>
        /// The Use* flags have no change callback, so CanExecuteAddHardware's dependency on
        /// UseHostAddress is refreshed only by the explicit CanExecuteChanged calls at the end of
        /// UpdateFields.
        /// </summary>
        static readonly DependencyProperty UseAuthenticationProperty = DependencyProperty.Register("UseAuthentication", typeof(bool), typeof(AddHardwareViewModel), null);

        static readonly DependencyProperty UseHostAddressProperty = DependencyProperty.Register("UseHostAddress", typeof(bool), typeof(AddHardwareViewModel), null);

        static readonly DependencyProperty UseHostPortProperty = DependencyProperty.Register("UseHostPort", typeof(bool), typeof(AddHardwareViewModel), null);

        static readonly DependencyProperty UseREProperty = DependencyProperty.Register("UseRE", typeof(bool), typeof(AddHardwareViewModel), null);

        static readonly DependencyProperty HostProperty = DependencyProperty.Register("Host", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        static readonly DependencyProperty HostDisplayTextProperty = DependencyProperty.Register("HostDisplayText", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        static readonly DependencyProperty REDisplayTextProperty = DependencyProperty.Register("REDisplayText", typeof(string), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        static readonly DependencyProperty PortProperty =
            DependencyProperty.Register("Port", typeof(int), typeof(AddHardwareViewModel), new UIPropertyMetadata(OnInputFieldsPropertyChanged));

        private static readonly DependencyProperty ShowPortSelectorProperty =
            DependencyProperty.Register("ShowPortSelector", typeof(bool), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty ShowNumberOfChannelsSelectorProperty =
            DependencyProperty.Register("ShowNumberOfChannelsSelector", typeof(bool), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty NumberOfChannelsProperty =
            DependencyProperty.Register("NumberOfChannels", typeof(int), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty EnableTypeComboBoxProperty = DependencyProperty.Register("EnableTypeComboBox", typeof(bool), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty SupportsAuthenticationProperty = DependencyProperty.Register("SupportsAuthentication",
            typeof(bool), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty SupportsIPInstallerProperty = DependencyProperty.Register("SupportsIPInstaller", typeof(bool), typeof(AddHardwareViewModel), null);

        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(string), typeof(AddHardwareViewModel), null);

        /// <summary>
        /// Starts false and is recomputed by UpdateFields; the settings check in
        /// IsDeviceSettingsValid runs only when this is true and the user's checkbox is also
        /// ticked.
        /// </summary>
        private static readonly DependencyProperty CheckDeviceSettingsEnabledProperty =
            DependencyProperty.Register("CheckDeviceSettingsEnabled", typeof(bool), typeof(AddHardwareViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Seeded from the saved configuration in the constructor and written back to it each time
        /// IsDeviceSettingsValid runs, so the user's choice persists to the next dialog.
        /// </summary>
        private static readonly DependencyProperty CheckDeviceSettingsCheckedProperty =
            DependencyProperty.Register("CheckDeviceSettingsChecked", typeof(bool), typeof(AddHardwareViewModel), new UIPropertyMetadata(false));

        private static readonly DependencyProperty ShowRuntimeAnalyticsServerSelectorProperty =
            DependencyProperty.Register("ShowRuntimeAnalyticsServerSelector", typeof(bool), typeof(AddHardwareViewModel));

        /// <summary>
        /// When a module is selected, its ModuleID is copied into the create request; otherwise
        /// AddHardware sends -1.
        /// </summary>
        private static readonly DependencyProperty SelectedRuntimeAnalyticsServerModuleProperty =
            DependencyProperty.Register("SelectedRuntimeAnalyticsServerModule", typeof(GenericModuleData), typeof(AddHardwareViewModel));

        //hide warning since DialogResult is from System.Windows.Window
        // ReSharper disable once HiddenFieldWarning
        /// <summary>
        /// Retrieves and sets the dialog result
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(AddHardwareViewModel));

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Built once in the constructor from a filtered, sorted copy of the available IP
        /// utilities; it is empty for the event-interface category.
        /// </summary>
        public GenericListViewModel<IPUtilityInfo> IPInstaller { get; private set; }

        /// <summary>
        /// The command parameter is ignored; it always acts on IPInstaller.SelectedItem.
        /// </summary>
        public RelayCommand IPInstallerCommand { get; private set; }

        /// <summary>
        /// The fields are typed RelayCommand rather than ICommand so that FireCanExecuteChanged can
        /// be called on them; the public properties expose only ICommand.
        /// </summary>
        private RelayCommand _addHardwareCommandProperty;
        private RelayCommand _startWizardCommandProperty;

        /// <summary>
        /// The command element to create a new hardware
        /// </summary>
        public ICommand AddHardwareCommand => _addHardwareCommandProperty;

        /// <summary>
        /// The command element to create a new hardware and start the wizard for it
        /// </summary>
        public ICommand StartWizardCommand => _startWizardCommandProperty;

        /// <summary>
        /// Get or set the Dialog result
        /// </summary>
        public bool? DialogResult
        {
            //just cast here
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        public bool CheckDeviceSettingsEnabled
        {
            get { return (bool)GetValue(CheckDeviceSettingsEnabledProperty); }
            set { SetValue(CheckDeviceSettingsEnabledProperty, value); }
        }

        public bool CheckDeviceSettingsChecked
        {
            get { return (bool)GetValue(CheckDeviceSettingsCheckedProperty); }
            set { SetValue(CheckDeviceSettingsCheckedProperty, value); }
        }

        /// <summary>
        /// Number of Channels
        /// </summary>
        public int NumberOfChannels
        {
            get { return (int)GetValue(NumberOfChannelsProperty); }
            set { SetValue(NumberOfChannelsProperty, value); }
        }

        public bool ShowNumberOfChannelsSelector
        {
            get { return (bool)GetValue(ShowNumberOfChannelsSelectorProperty); }
            set { SetValue(ShowNumberOfChannelsSelectorProperty, value); }
        }

        /// <summary>
        /// Is the port selector shown
        /// </summary>
        public bool ShowPortSelector
        {
            get { return (bool)GetValue(ShowPortSelectorProperty); }
            set { SetValue(ShowPortSelectorProperty, value); }
        }

        /// <summary>
        /// Supports authentication
        /// </summary>
        public bool SupportsAuthentication
        {
            get { return (bool)GetValue(SupportsAuthenticationProperty); }
            set { SetValue(SupportsAuthenticationProperty, value); }
        }

        public bool SupportsIPInstaller
        {
            get { return (bool)GetValue(SupportsIPInstallerProperty); }
            set { SetValue(SupportsIPInstallerProperty, value); }
        }

        public bool EnableTypeComboBox
        {
            get { return (bool)GetValue(EnableTypeComboBoxProperty); }
            set { SetValue(EnableTypeComboBoxProperty, value); }
        }
        /// <summary>
        /// Gets the hardware manufacturers.
        /// </summary>
        /// <value>
        /// The hardware manufacturers.
        /// </value>
        public GenericListViewModel<string> AvailableHardwareManufacturers
        {
            get
            {
                return (GenericListViewModel<string>)GetValue(AvailableHardwareManufacturersProperty);
            }
            set
            {
                SetValue(AvailableHardwareManufacturersProperty, value);
            }
        }

        /// <summary>
        /// Gets the hardware device definitions for a specific manufacturer.
        /// </summary>
        /// <value>
        /// The hardware device definitions.
        /// </value>
        public GenericListViewModel<DeviceDefinition> AvailableHardwareManufacturersDefinitions
        {
            get
            {
                return (GenericListViewModel<DeviceDefinition>)GetValue(AvailableHardwareManufacturersDefinitionsProperty);
            }
            set
            {
                SetValue(AvailableHardwareManufacturersDefinitionsProperty, value);
            }
        }

        /// <summary>
        /// Holds the selectable RE entities of the configured branch; the constructor seeds it with
        /// a category-dependent type filter, and UpdateFields later replaces its elements to fit
        /// the chosen model.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements { get; private set; }

        /// <summary>
        /// Gets the name of the new hardware.
        /// </summary>
        /// <value>
        /// The name of the hardware.
        /// </value>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets the username for authentification for the hardware.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username
        {
            get
            {
                return (string)GetValue(UsernameProperty);
            }
            set
            {
                SetValue(UsernameProperty, value);
            }
        }

        /// <summary>
        /// Gets the password for authentification for the hardware.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        /// <summary>
        /// Gets the ipaddress for the hardware.
        /// </summary>
        /// <value>
        /// The ipaddress.
        /// </value>
        public string Host
        {
            get
            {
                return (string)GetValue(HostProperty);
            }
            set
            {
                SetValue(HostProperty, value);
            }
        }

        /// <summary>
        /// Gets the port for the hardware.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int Port
        {
            get
            {
                return (int)GetValue(PortProperty);
            }
            set
            {
                SetValue(PortProperty, value);
            }
        }

        /// <summary>
        /// The text displayed for the Host edit.
        /// </summary>
        public string HostDisplayText
        {
            get
            {
                return (string)GetValue(HostDisplayTextProperty);
            }
            set
            {
                SetValue(HostDisplayTextProperty, value);
            }
        }

        /// <summary>
        /// The text displayed for the RE combo box.
        /// </summary>
        public string REDisplayText
        {
            get
            {
                return (string)GetValue(REDisplayTextProperty);
            }
            set
            {
                SetValue(REDisplayTextProperty, value);
            }
        }

        /// <summary>
        /// When true, use authentication for the hardware
        /// </summary>
        public bool UseAuthentication
        {
            get
            {
                return (bool)GetValue(UseAuthenticationProperty);
            }
            set
            {
                SetValue(UseAuthenticationProperty, value);
            }
        }

        /// <summary>
        /// When true, use host adress for the hardware
        /// </summary>
        public bool UseHostAddress
        {
            get
            {
                return (bool)GetValue(UseHostAddressProperty);
            }
            set
            {
                SetValue(UseHostAddressProperty, value);
            }
        }

        /// <summary>
        /// When true, use host port for the hardware
        /// </summary>
        public bool UseHostPort
        {
            get
            {
                return (bool)GetValue(UseHostPortProperty);
            }
            set
            {
                SetValue(UseHostPortProperty, value);
            }
        }

        /// <summary>
        /// When true, use RE for the hardware
        /// </summary>
        public bool UseRE
        {
            get
            {
                return (bool)GetValue(UseREProperty);
            }
            set
            {
                SetValue(UseREProperty, value);
            }
        }
        
        /// <summary>
        /// When true, show combobox to select a runtime analytics server to use
        /// </summary>
        public bool ShowRuntimeAnalyticsServerSelector
        {
            get
            {
                return (bool)GetValue(ShowRuntimeAnalyticsServerSelectorProperty);
            }
            set
            {
                SetValue(ShowRuntimeAnalyticsServerSelectorProperty, value);
            }
        }

        /// <summary>
        /// Holds currently selected analytics module of type or subtype <see cref="EntityType.RuntimeVcaApi"/>
        /// </summary>
        public GenericModuleData SelectedRuntimeAnalyticsServerModule
        {
            get
            {
                return (GenericModuleData)GetValue(SelectedRuntimeAnalyticsServerModuleProperty);
            }
            set
            {
                SetValue(SelectedRuntimeAnalyticsServerModuleProperty, value);
            }
        }

        /// <summary>
        /// Holds all supported analytics modules of type or subtype <see cref="EntityType.RuntimeVcaApi"/>
        /// </summary>
        public ObservableCollection<GenericModuleData> SupportedRuntimeAnalyticsServerModules
        {
            // Starts as an empty, non-null collection, which satisfies the non-null check in
            // AddHardware even when nothing has been added.
            get;
            private set;
        } = new ObservableCollection<GenericModuleData>();
        
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="AddHardwareViewModel"/> class.
        /// </summary>
        public AddHardwareViewModel(HardwareCategory category)
        {
            // Must be assigned first, because IsCategoryEventInterface and the other category
            // properties used below read _category.
            _category = category;
            // Event interfaces never get the IP installer; when OemResources.IsOnSSIVersion is
            // set, the installer is turned off for every category.
            if (!IsCategoryEventInterface)
                SupportsIPInstaller = true;
            if (OemResources.IsOnSSIVersion)
                SupportsIPInstaller = false;
            // The installation and branch IDs are captured once here; every later entity-agent
            // lookup in this class uses these stored values.
            _installationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            _branchID = ApplicationViewModel.ViewModel.ConfigModeBranchID;
            // This must precede the next line: assigning AvailableHardwareManufacturers invokes
            // OnManufacturerPropertyChanged through the property callback, and that handler writes
            // into AvailableHardwareManufacturersDefinitions.Elements.
            AvailableHardwareManufacturersDefinitions = new GenericListViewModel<DeviceDefinition>();
            AvailableHardwareManufacturers = new GenericListViewModel<string>();

            // A non-empty default name lets the name test in CanExecuteAddHardware pass before the
            // user types anything.
            Name = Resource1.ConfigurationNewDevice;

            UseAuthentication = false;

            UseHostAddress = true;

            UseHostPort = true;

            NumberOfChannels = 1;
            ShowNumberOfChannelsSelector = false;

            CheckDeviceSettingsChecked = ConfigurationManager.Conf.CheckDeviceSettingsAddHardware;

            // Each command is paired with a CanExecute predicate; OnInputFieldsPropertyChanged and
            // UpdateFields raise CanExecuteChanged so the view re-evaluates it.
            _addHardwareCommandProperty = new RelayCommand(AddHardware, CanExecuteAddHardware);
            _startWizardCommandProperty = new RelayCommand(StartWizard, CanExecuteStartWizard);

            // Full definition list that the category branches below filter; each branch keeps only
            // its own subset.
            List<DeviceDefinition> deviceDefinitions = Definitions.GetAllDeviceDefinitions();

            // Default RE type filter for the initial DeviceManagements list; the event-interface
            // branch replaces it with the two module types.
            List<EntityType> filteredREType = new List<EntityType>();
            filteredREType.Add(EntityType.RuntimeDataHandlerDataArchiver);
            // AllowedManufacturers is a static list on IPUtilityInfo, so it is cleared here to
            // keep entries from an earlier dialog instance out of this one.
            IPUtilityInfo.AllowedManufacturers.Clear();
            List<IPUtilityInfo> listIPInstaller = null;
            // Keeps only definitions whose type equals, or is a subtype of, the video camera or
            // video server type, as judged by the installation's entity repository.
            if (IsCategoryVideo)
            {
                //new List for storing filtered video devices
                List<DeviceDefinition> video = deviceDefinitions.FindAll(p => ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoCamera, (EntityType)p.EntityType) || ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, (EntityType)p.EntityType));
                
                //filter the devices that provide audio channel(s)
                video.RemoveAll(p => p.EntityType == (long)EntityType.DeviceVideoServerCore2Audio);
                // Removes both audio video-server variants, so audio-capable servers do not
                // contribute manufacturers to the video category.
                video.RemoveAll(p => p.EntityType == (long)EntityType.DeviceVideoServerSolution1Core2Audio);
                
                //fill manufacturer combo with filtered list
                foreach (string item in MANUFACTURERS.GetList().FindAll(item => item.Equals("-------------------------- ") || video.Find(p => p.Manufacturer.Equals(item)) != null))
                {
                    AvailableHardwareManufacturers.Elements.Add(item);
                }

                // The IP utilities are limited to the same manufacturers that the combo box
                // offers.
                IPUtilityInfo.AllowedManufacturers.AddRange(AvailableHardwareManufacturers.Elements);

                // The list constructor copies IPUtilityInfo.All, so the RemoveAll and Sort further
                // down leave the shared collection untouched.
                listIPInstaller = new List<IPUtilityInfo>(IPUtilityInfo.All);

                Title = Resource1.ConfigurationWizardCameraNew;
            }
            // The three category checks are independent ifs, but _category holds one value, so at
            // most one branch runs.
            if (IsCategoryOther)
            {
                // Three successive filters drop camera subtypes, then video server subtypes, then
                // access-control and IO device subtypes, leaving everything else for this
                // category.
                List<DeviceDefinition> otherHardwareList = deviceDefinitions.FindAll(p => !((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoCamera, (EntityType)p.EntityType));
                otherHardwareList = otherHardwareList.FindAll(p => !((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, (EntityType)p.EntityType));
                otherHardwareList = otherHardwareList.FindAll(p => !IsEventInterfaceType((EntityType)p.EntityType));

                // Same manufacturer selection as the video branch, applied to the remaining
                // definitions.
                foreach (string item in MANUFACTURERS.GetList().FindAll(item => item.Equals("-------------------------- ") || otherHardwareList.Find(p => p.Manufacturer.Equals(item)) != null))
                {
                    AvailableHardwareManufacturers.Elements.Add(item);
                }

                IPUtilityInfo.AllowedManufacturers.AddRange(AvailableHardwareManufacturers.Elements);

                listIPInstaller = new List<IPUtilityInfo>(IPUtilityInfo.All);

                Title = Resource1.ConfigWindow_CreateNewHardware;
            }
            // Event interfaces list no dash entry and leave listIPInstaller null, so they end up
            // with an empty installer list.
            if (IsCategoryEventInterface)
            {
                List<DeviceDefinition> filteredDeviceDefinitions = deviceDefinitions.FindAll(entry => IsEventInterfaceType((EntityType)entry.EntityType));
                foreach (string item in MANUFACTURERS.GetList().FindAll(item => filteredDeviceDefinitions.Find(p => p.Manufacturer.Equals(item)) != null))
                {
                    AvailableHardwareManufacturers.Elements.Add(item);
                }

                // The default data-archiver filter is replaced by the two module types that event
                // interfaces attach to.
                filteredREType.Clear();
                filteredREType.Add(EntityType.RuntimeDataHandlerDataArchiverModule);
                filteredREType.Add(EntityType.RuntimeAccessControlModule);

                Title = Resource1.ConfigWindow_CreateNewEventInterface;

                SupportsIPInstaller = false;
            }

            // Guarantees IPInstaller always receives a list; when a category did build one,
            // unavailable utilities are dropped before sorting.
            if (listIPInstaller == null)
                listIPInstaller = new List<IPUtilityInfo>();
            else
            {
                listIPInstaller.RemoveAll(info => !info.Available);
                listIPInstaller.Sort();
            }

            IPInstaller = new GenericListViewModel<IPUtilityInfo>(listIPInstaller);
            // The command runs the currently selected installer through IPInstallerExecute.
            IPInstallerCommand = new RelayCommand(param => IPInstallerExecute());

            // Selection changes inside the list view models are watched through their
            // SelectionChanged events, because those properties belong to the child objects and
            // their changes do not reach this view model's own callbacks.
            AvailableHardwareManufacturers.SelectionChanged += item => OnManufacturerPropertyChanged(AvailableHardwareManufacturers, EventArgs.Empty);

            // Each selection change in the model list reapplies the model's network defaults and
            // field layout.
            AvailableHardwareManufacturersDefinitions.SelectionChanged += item => OnDeviceDefinitionPropertyChanged(AvailableHardwareManufacturersDefinitions, EventArgs.Empty);

            // Initial RE choices are entities of the filteredREType types in the configured
            // branch; UpdateFields replaces them once a model is chosen.
            DeviceManagements = new EntitySelectionListViewModel(
                           InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent,
                           _branchID, EntitySelectionBranches.SelectedBranch, filteredREType,
                           re => false, re => true);
            // The dialog position is restored from the saved configuration and written back by the
            // two StoreNewWindowPosition overrides.
            WindowPositionLeft = ConfigurationManager.Conf.AddHardwareViewLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.AddHardwareViewLocation.Top;
            // With exactly one manufacturer, it is preselected and the handler is called directly
            // so the model list fills without user action. In the video and other categories, the
            // dash entry counts toward this total whenever it is present.
            if (AvailableHardwareManufacturers.Elements.Count == 1)
            {
                AvailableHardwareManufacturers.SelectedItem = AvailableHardwareManufacturers.Elements[0];
                OnManufacturerPropertyChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region DISPLAY VALUES

        /// <summary>
        /// Category tests used by the constructor, OnManufacturerPropertyChanged and UpdateFields
        /// to choose filters and texts.
        /// </summary>
        private bool IsCategoryVideo
        {
            get
            {
                return _category == HardwareCategory.VideoSources;
            }
        }

        private bool IsCategoryOther
        {
            get
            {
                return _category == HardwareCategory.Other;
            }
        }

        private bool IsCategoryEventInterface
        {
            get
            {
                return _category == HardwareCategory.EventInterfaces;
            }
        }

        #endregion

        #region PRIVATE FIELDS

        /// <summary>
        /// Read-only after construction; every entity-agent lookup keyed by installation uses
        /// _installationID.
        /// </summary>
        private readonly Guid _installationID;
        private readonly long _branchID;
        private readonly HardwareCategory _category;

        /// <summary>
        /// Holds the error that was thrown during the create hardware process
        /// </summary>
        private Error _errorDuringAddHardware = Error.Unknown;

        /// <summary>
        /// Does nothing when no installer is selected; otherwise it refreshes the installer's
        /// availability before launching its executable.
        /// </summary>
        private void IPInstallerExecute()
        {
                var installer = IPInstaller.SelectedItem;
                if (installer != null)
                {
                    installer.CheckAvailable();

                    if (!EnvironmentUtils.ExecuteCommand(installer.FullFileName))
                        return;
                }
        }

        /// <summary>
        /// Commands the to add a new hardware.
        /// </summary>
        private void AddHardware(Object state)
        {
            //check if a device with the name already exists. 
            //we don't need to make a serialized check here because all other devices in different branch branches will be checked by the core server
            if (!IsNameValid())
            {
                // IsNameValid has already shown the error dialog, so the command simply stops and
                // leaves the dialog open for a new name.
                return;
            }

            // Collects the form values into one request for AddHardwareHelper.CreateDevice.
            AddHardwareHelper helper = new AddHardwareHelper();
            CreateDeviceInfo deviceInfo = new CreateDeviceInfo();
            deviceInfo.Host = Host;
            deviceInfo.Name = Name;
            deviceInfo.Password = Password;
            deviceInfo.User = Username;
            deviceInfo.Port = Port;
            deviceInfo.UsePassword = UseAuthentication;
            // SelectedItem is non-null here because both commands are gated by
            // CanExecuteAddHardware, which rejects a missing model, including the null separator
            // row.
            deviceInfo.Type = AvailableHardwareManufacturersDefinitions.SelectedItem.Type;
            if (DeviceManagements.SelectedEntry != null)
            {
                deviceInfo.ReID = DeviceManagements.SelectedEntry.ID;
            }
            else
            {
                // -1 is passed when no RE entry is selected.
                deviceInfo.ReID = -1;
            }

            // The channel count is sent only for models that show the selector, for example
            // GenericIP-group devices; with the default of 1 the request carries 1, otherwise -1.
            if (ShowNumberOfChannelsSelector)
            {
                deviceInfo.Channels = NumberOfChannels;
            }
            else
            {
                deviceInfo.Channels = -1;
            }

            // Stays -1 unless a runtime analytics module is selected, in which case its ModuleID
            // is sent.
            long selectedRuntimeAnalyticsServerModuleIndex = -1;
            if (SelectedRuntimeAnalyticsServerModule != null && SupportedRuntimeAnalyticsServerModules != null)
            {
                selectedRuntimeAnalyticsServerModuleIndex = SelectedRuntimeAnalyticsServerModule.ModuleID;
            }
            deviceInfo.SelectedRuntimeAnalyticsServerModuleIndex = selectedRuntimeAnalyticsServerModuleIndex;
            
            // The wait cursor set here is reset in CreateDeviceCallback on failure or in
            // StoreDeviceCallback after storing.
            DelegateUtils.SetWaitCursor();
            // The continuation is attached before Start, so it cannot miss completion.
            // CreateDevice fills _deviceEntitiy and _treeLocations through out parameters on the
            // worker thread, and the callbacks read them only after the task has finished.
            Task<Error> task = new Task<Error>(() => helper.CreateDevice(deviceInfo, out _deviceEntitiy, out _treeLocations));
            task.ContinueWith(CreateDeviceCallback);
            task.Start();
        }

        /// <summary>
        /// This method is called when the async. task to create the new device has been finished.
        /// It call another async.
        /// </summary>
        /// <param name="task">Async. operation</param>
        private void CreateDeviceCallback(Task<Error> task)
        {
            //if method is called by a continuation task the function is called from the thread of this task,
            //so here we switch back to the main thread
            if (!Dispatcher.CheckAccess())
            {
                // Invoke re-enters this method synchronously on the dispatcher thread; the return
                // keeps the worker-thread call from processing the result a second time.
                Dispatcher.Invoke(new Action<Task<Error>>(CreateDeviceCallback), task);
                return;
            }

            // The settings check runs only when creation succeeded, thanks to short-circuit
            // evaluation, and may show a question dialog, which is why the dispatcher switch above
            // is needed.
            if (task.Result == Error.OK && IsDeviceSettingsValid())
            {
                //Start async. task to store the device
                Task<Error> storeDeviceInCSTask = new Task<Error>(() => new AddHardwareHelper().StoreDevice(_deviceEntitiy, _treeLocations));
                storeDeviceInCSTask.ContinueWith(StoreDeviceCallback);
                storeDeviceInCSTask.Start();
            }
            else
            {
                //Cancel wait for wizard
                if (_wizardStarted)
                {
                    // The wait view shown by StartWizard is closed and dropped, so the next
                    // StartWizard creates a fresh one.
                    _viewWaitForWizard.Close();
                    _viewWaitForWizard = null;
                }
                _wizardStarted = false;
                //If device creation has failed, the wait cursor has to be restored
                DelegateUtils.ResetWaitCursor();
                // When creation succeeded but the user declined in the settings check, the result
                // is OK, so no error dialog appears and the add dialog simply stays open.
                if (task.Result != Error.OK) 
                {
                    VmsDialogs.ShowError(Resource1.AddHardwareError, String.Empty, task.Result);
                }
            }
        }

        /// <summary>
        /// Callback for async. operation to store a newly created device
        /// </summary>
        /// <param name="task">Async. operation</param>
        private void StoreDeviceCallback(Task<Error> task)
        {
            //if method is called by a continuation task the function is called from the thread of this task,
            //so here we switch back to the main thread
            if (!Dispatcher.CheckAccess())
            {
                // Same marshalling as in CreateDeviceCallback: Invoke reruns this method on the
                // dispatcher thread, and the return ends the worker-thread call.
                Dispatcher.Invoke(new Action<Task<Error>>(StoreDeviceCallback), task);
                return;
            }

            // The wait view is closed before any error or wizard dialog is shown.
            if(_wizardStarted)
            {
                _viewWaitForWizard.Close();
                _viewWaitForWizard = null;
            }

            //Done creating the new device, restore cursor
            DelegateUtils.ResetWaitCursor();

            // Reading Result on a faulted task throws an AggregateException, which the catch below
            // turns into a general error dialog.
            try
            {
                // On a store error the method returns before DialogResult is set, so the add
                // dialog stays open and the user can try again.
                if (task.Result != Error.OK && task.Result != null)
                {
                    VmsDialogs.ShowError(Resource1.AddHardwareError, String.Empty, task.Result);
                    _wizardStarted = false;
                    return;
                }
            }
            catch (Exception e)
            {
                Log.Error("StoreDeviceCallback", "Exception in AddHardwareViewModel: " + e);
                VmsDialogs.ShowError(Resource1.AddHardwareError, String.Empty, new Error(ErrorCode.GeneralUnspecifiedError));
                _wizardStarted = false;
                return;
            }


            //Let the CS slave to synchronize for max. 30 sec at least.
            //New invested core server hardware platform will synchronize multiple entities in 10-15ms
            ThreadUtils.SleepAfterCreateNewEntity();

            // Loads the new device by ID from its own installation; ReturnValue stays null until
            // the entity is visible there.
            var response = InstallationManager.GetInstance().GetInstallation(_deviceEntitiy.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(_deviceEntitiy.ID);

            int countTimeOut = 0;

            bool loadFailed = false;

            // Worked count: one fetch after the first sleep, then up to 8 more, each after a
            // further sleep. If the eighth retry still returns null, countTimeOut reaches 8 and
            // loadFailed is set. This loop runs on the dispatcher thread.
            while (response.ReturnValue == null)
            {
                ThreadUtils.SleepAfterCreateNewEntity();
                response = InstallationManager.GetInstance().GetInstallation(_deviceEntitiy.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(_deviceEntitiy.ID);
                countTimeOut++;
                if (countTimeOut >= 8)
                {
                    //Give up here, some error occured
                    Log.Error("StoreDeviceCallback", "Could not load HeavyweightEntity after it was created, maybe Core Slave was synchronized to late");
                    loadFailed = true;
                    break;
                }
            }

            //moved her from DoModal() to abbreviate missing access rights for the new device

            _errorDuringAddHardware = task.Result;
            // The wizard runs only for StartWizard requests whose store succeeded; the
            // loaded-entity check is not part of this condition.
            if (_wizardStarted && _errorDuringAddHardware == Error.OK)
            {
                NewHardwareWizardView view = new NewHardwareWizardView();
                NewHardwareWizardViewModel viewModel = new NewHardwareWizardViewModel(_deviceEntitiy);
                // The view's page collection is handed to the view model before Init, and the
                // dialog is shown only if Init returns OK.
                viewModel.WizardPages = view.WizardPages;

                if (viewModel.Init() == Error.OK)
                {
                    view.DataContext = viewModel;
                    var result = VmsDialogs.ShowDialog(view);
                    // A closed or cancelled wizard, meaning a null or false result, deletes the
                    // device that was just created; a true result writes the wizard's edits
                    // through UpdateEntity.
                    if (result == null ||
                        (result != null && result.Value == false))
                    {
                        // change window to X
                        InstallationManager.GetInstance().GetInstallation(_deviceEntitiy.InstallationID).EntityAgent.DeleteEntity(_deviceEntitiy.ID);
                    }
                    else
                    {
                        viewModel.UpdateEntity();
                    }
                }
            }

            _wizardStarted = false;

            // The config layer is opened only when the entity could be loaded and the store
            // succeeded. For an AudioServerEntity the layer is opened for its first child, so such
            // an entity needs at least one child here.
            if (!loadFailed && _errorDuringAddHardware == Error.OK)
            {
                LightweightEntity lightweightEntity;
                if(_deviceEntitiy is AudioServerEntity)
                {
                    lightweightEntity = InstallationManager.GetLightweightEntity(_deviceEntitiy.Children[0].InstallationID, _deviceEntitiy.Children[0].ID);
                }
                else
                {
                    lightweightEntity = InstallationManager.GetLightweightEntity(_deviceEntitiy.InstallationID, _deviceEntitiy.ID);
                }
                
                if (lightweightEntity != null)
                {
                    // A layer is added only when one exists for the entity and its Init returns
                    // OK; otherwise the step is skipped silently.
                    ConfigLayerViewModel configLayerViewModel = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(lightweightEntity);
                    if (configLayerViewModel != null && configLayerViewModel.Init(lightweightEntity) == Error.OK)
                    {
                        ApplicationViewModel.ViewModel.AddConfigLayerViewModel(configLayerViewModel);
                    }
                }
            }
            // Reached on every path past the store-error checks, including when loading failed, so
            // the dialog is reported as successful in those cases too.
            DialogResult = true;
        }

        /// <summary>
        /// Determines whether [can execute add hardware].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [can execute add hardware]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteAddHardware(Object state)
        {
            //if Name isn't set, return false
            if (String.IsNullOrEmpty(Name))
            {
                return false;
            }
            //if Manufacturer isn't set, return false
            if (String.IsNullOrEmpty(AvailableHardwareManufacturers.SelectedItem))
            {
                return false;
            }
            //if Device Model isn't set, return false
            if (AvailableHardwareManufacturersDefinitions.SelectedItem == null)
            {
                return false;
            }

            if (UseHostAddress && String.IsNullOrEmpty(Host))
            {
                return false;
            }
            //else return true as final statement
            return true;
        }


        /// <summary>
        /// Set by StartWizard and cleared on every callback exit path; it tells the callbacks to
        /// close the wait view and open the wizard.
        /// </summary>
        private bool _wizardStarted = false;
        private NewHardwareWizardWaitView _viewWaitForWizard;
        /// <summary>
        /// Filled by CreateDevice through out parameters and used by the settings check, the store
        /// task, the wizard and the config-layer lookup.
        /// </summary>
        private DeviceEntity _deviceEntitiy;
        private IEnumerable<TreeLocation> _treeLocations;

        /// <summary>
        /// Without a loaded installation, the method falls back to exact equality. For example,
        /// asking whether a camera subtype is a DeviceVideoCamera then returns false.
        /// </summary>
        private bool IsEqualOrSubtypeOf(EntityType superTyper, EntityType subType)
        {
            var installationFacade = InstallationManager.GetInstance().GetInstallation(_installationID);

            if (null == installationFacade)
                return superTyper == subType;

            return installationFacade.EntityAgent.IsEqualOrSubtypeOf(superTyper, subType);
        }

        /// <summary>
        /// An event interface is any type that equals, or is a subtype of, the access-control or IO
        /// device type.
        /// </summary>
        private bool IsEventInterfaceType(EntityType entityType)
        {
            return IsEqualOrSubtypeOf(EntityType.DeviceAccessControl, entityType) || IsEqualOrSubtypeOf(EntityType.DeviceIODevice, entityType);
        }


        /// <summary>
        /// Checks the parameters of the new device, if the check is enabled.
        /// </summary>
        /// <returns>bool, false if the creation was canceled by the user</returns>
        public bool IsDeviceSettingsValid()
        {
            // The checkbox value is saved on every call, even when the check itself is skipped.
            ConfigurationManager.Conf.CheckDeviceSettingsAddHardware = CheckDeviceSettingsChecked;

            AddHardwareHelper helper = new AddHardwareHelper();

            // The check runs only for models in the DeviceConfig device group (see UpdateFields)
            // and only when the user left the checkbox ticked.
            if (CheckDeviceSettingsEnabled &&
                CheckDeviceSettingsChecked)
            {
                Log.Info("CreateDeviceCallback", "Executing CheckDeviceInfos for " + _deviceEntitiy);

                // Result reports whether the check call itself succeeded, and ReturnValue reports
                // the outcome of a check that did run; each failure leads to its own question
                // dialog.
                MethodResult<Error> methodResult = helper.CheckDeviceInfos(_deviceEntitiy);
                if (methodResult.Result != Error.OK)
                {
                    // The ref argument is required by ShowQuestion; its value is never read
                    // afterwards.
                    bool dummy = false;

                    var result = VmsDialogs.ShowQuestion(null, string.Format(Resource1.AddHardwareCheckDeviceParamsFailed, _deviceEntitiy.Name), string.Format(Resource1.AddHardwareCheckDeviceParamsErrorQuestion, Resource1.AddHardwareErrorDmNotReachable), false, VmsDialogImage.Warning, "", ref dummy);
                    // Answering No cancels creation by returning false; any other answer logs a
                    // warning and goes on to return true.
                    if (result.Equals(VmsDialogResult.No))
                    {
                        Log.Warn("CreateDeviceCallback", "DM for consistency check not reachable. Ceation canceled by user! Error: " + methodResult.Result);
                        return false;
                    }
                    else
                    {
                        Log.Warn("CreateDeviceCallback", "DM for consistency check not reachable. Device " + _deviceEntitiy + " created although parameter check has been skipped! Error: " + methodResult.Result);

                    }

                }
                else
                {
                    // The check ran but reported a problem; the question shows that error, and the
                    // user can still continue.
                    if (methodResult.ReturnValue != Error.OK)
                    {
                        bool dummy = false;

                        var result = VmsDialogs.ShowQuestion(null, string.Format(Resource1.AddHardwareCheckDeviceParamsFailed, _deviceEntitiy.Name), string.Format(Resource1.AddHardwareCheckDeviceParamsErrorQuestion, methodResult.ReturnValue), false, VmsDialogImage.Warning, "", ref dummy);
                        if (result.Equals(VmsDialogResult.No))
                        {
                            Log.Warn("CreateDeviceCallback", "Device parameter check failed. Ceation canceled by user! Error: " + methodResult.ReturnValue);
                            return false;
                        }
                        else
                        {
                            Log.Warn("CreateDeviceCallback", "New device " + _deviceEntitiy + " created although parameter check has been failed! Error: " + methodResult.ReturnValue);

                        }

                    }
                    else
                    {
                        Log.Info("CreateDeviceCallback", "Parameters for new device " + _deviceEntitiy + " sucessfully checked!");
                    }
                }
            }
            else
            {
                Log.Warn("CreateDeviceCallback", "Parameters for new device " + _deviceEntitiy + " not checked!");
            }
            // True for every path except an explicit No, including when the check is disabled.
            return true;
        }


        public bool IsNameValid()
        {
            // IsNameUnique supplies the description and solution text that are shown when the name
            // is taken.
            AddHardwareHelper helper = new AddHardwareHelper();
            string problemDescription;
            string problemSolution;
            bool retVal = helper.IsNameUnique(Name, out problemDescription, out problemSolution);

            if (!retVal)
            {
                VmsDialogs.ShowError(problemDescription, problemSolution);
            }

            return retVal;
        }

        /// <summary>
        /// Determines whether [can execute start view wizard].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if [can execute start wizard]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteStartWizard(Object state)
        {
            DeviceDefinition selectedDevice = AvailableHardwareManufacturersDefinitions.SelectedItem;
            if (selectedDevice != null)
            {
                if (IsEqualOrSubtypeOf(EntityType.DeviceExternal, selectedDevice.Type))
                {
                    return false;
                }

                if (selectedDevice.Type == EntityType.DeviceExternalIntegration ||
                    selectedDevice.Type == EntityType.DeviceGenericWebcam ||
                    selectedDevice.Type == EntityType.DeviceSmartvision ||
                    selectedDevice.Type == EntityType.DeviceSmartvisionLite ||
                    selectedDevice.IsMemberOfDeviceGroup(DeviceGroups.MonitoringService))
                {
                    return false;
                }

                if (IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, selectedDevice.Type) ||
                    IsEqualOrSubtypeOf(EntityType.DeviceVideoCamera, selectedDevice.Type))
                {
                    if (CanExecuteAddHardware(null))
                        return true;
                }
            }
            return false;
        }
        #endregion
        #region RELAY-COMMANDS

        /// <summary>
        /// Start wizard to create new device
        /// </summary>
        private void StartWizard(Object state)
        {
            //check if a device with the name already exists.
            //we don't need to make a serialized check here because all other devices in different branch branches will be checked by the core server
            if (!IsNameValid())
            {
                return;
            }

            // Show wait for wizard

            if(_viewWaitForWizard == null)
            {
                _viewWaitForWizard = new NewHardwareWizardWaitView();
            }
            VmsDialogs.Show(_viewWaitForWizard);

            //Set wizard started to true so that it will be opened after creation
            _wizardStarted = true;

            //Execute add device command because for device info is shown in wait view or not
            AddHardware(null);
        }

        /// <summary>
        /// Called when [manufacturer property changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The e.</param>
        public static void OnManufacturerPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on this type, so the source is always an
            // AddHardwareViewModel; the call is forwarded to the instance handler.
            var viewModel = (AddHardwareViewModel)source;
            viewModel.OnManufacturerPropertyChanged(viewModel, new EventArgs());
        }

        /// <summary>
        /// Called when [manufacturer property changed].
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="args">The e.</param>
        protected void OnManufacturerPropertyChanged(object sender, EventArgs args)
        {
            //filling value with deviceDefinitions from definitions.cs

            List<DeviceDefinition> availableHardwareManufacturersDefinitions = Definitions.GetDevicesByManufacturer(AvailableHardwareManufacturers.SelectedItem);

            #region filter based on licensing options
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableVcaChannels; }))
            {
                // Each Remove(Find(...)) drops the first definition whose type equals the given
                // type exactly; when none matches, Find returns null and Remove returns false
                // without changing the list.
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaChannelGeneric)));
            }
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableIntrusionDetectionSystems; }))
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeIntrusion)));
            }
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableSiemensSistoreCX; }))
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceStorageDeviceSistoreCx)));
            }
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableAccessControl; }))
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceAccessControlTdsi)));
            }
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableIntercom; }))
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceIntercom)));
            }
            // ReSharper disable once SimplifyLinqExpression
            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => { return l.EnableAnalyticsServer3DDevices; }))
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApi3DServer)));
            }
            #endregion

            #region filter based on customization
            // When OemResources.IsOnSSIVersion is set, the generic web viewers and the listed
            // analytics API types are taken off the list.
            if (OemResources.IsOnSSIVersion)
            {
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceGenericDvrWebviewer)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceGenericNvrWebviewer)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApiServer)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApiGeneric)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApiCamera)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApiEdge)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.RuntimeVcaApiCloud)));
            }
            #endregion
            
            // The list is ordered by name with NatCompare before the category steps, so the
            // category filters keep this order.
            availableHardwareManufacturersDefinitions.Sort((entryA, entryB) => NatCompare.Compare(entryA.Name, entryB.Name));
            
            if (IsCategoryVideo)
            {
                availableHardwareManufacturersDefinitions = availableHardwareManufacturersDefinitions.FindAll(p => ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoCamera, (EntityType)p.EntityType) || ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, (EntityType)p.EntityType));
                // Worked example: from the sorted list [A, X, Y] where only Y is in the
                // ArchiveClient group, Y is moved to the front, giving [Y, A, X]. A null is then
                // inserted at index 1, giving [Y, null, A, X].
                List<DeviceDefinition> preselectedList = availableHardwareManufacturersDefinitions.FindAll(p => p.IsMemberOfDeviceGroup(DeviceGroups.ArchiveClient));
                if (preselectedList.Count > 0)
                {
                    foreach (DeviceDefinition pre in preselectedList)
                    {
                        availableHardwareManufacturersDefinitions.Remove(pre);
                        availableHardwareManufacturersDefinitions.Insert(0, pre);
                    }
                    availableHardwareManufacturersDefinitions.Insert(1, null);
                }
            }
            if (IsCategoryOther)
            {
                availableHardwareManufacturersDefinitions = availableHardwareManufacturersDefinitions.FindAll(p => !((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoCamera, (EntityType)p.EntityType));
                availableHardwareManufacturersDefinitions = availableHardwareManufacturersDefinitions.FindAll(p => !((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, (EntityType)p.EntityType));

                // For other hardware, the first plain access-control definition and the first
                // event-interface definition are removed, after camera and video server subtypes
                // have been filtered out.
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => d.Type.Equals(EntityType.DeviceAccessControl)));
                availableHardwareManufacturersDefinitions.Remove(availableHardwareManufacturersDefinitions.Find(d => IsEventInterfaceType(d.Type)));


                // The display names of audio, VCA, LPR and access-control definitions are replaced
                // with localized resource texts in place on the definition objects.
                foreach (var def in availableHardwareManufacturersDefinitions)
                {
                    if (def.Type == EntityType.DeviceAudioCore2Audio || def.Type == EntityType.DeviceAudioSolution1Core2Audio)
                    {
                        def.Name = Resource1.LocalizedAudioServer;
                    }
                    if (def.Type == EntityType.RuntimeVcaChannelGeneric)
                        def.Name = Resource1.EntityNameGenericVCA;
                    if (def.Type == EntityType.RuntimeLprGeneric)
                        def.Name = Resource1.EntityNameLPR;
                    if (def.Type == EntityType.RuntimeLprSai)
                        def.Name = Resource1.EntityNameLPR_SAI;
                    if (def.Type == EntityType.DeviceAccessControlTdsi)
                        def.Name = Resource1.EntityNameTDSI;
                }
            }
            if (IsCategoryEventInterface)
            {
                // result refers to the same list, not a copy, so the RemoveAll calls below shrink
                // the list that is loaded into the combo box.
                List<DeviceDefinition> result = availableHardwareManufacturersDefinitions;

                result.RemoveAll(entry => !IsEventInterfaceType((EntityType)entry.EntityType));

                if (OemResources.IsOnSSIVersion)
                    result.RemoveAll(entry => entry.EntityType == (long)EntityType.DeviceAccessControl);

                foreach (DeviceDefinition res in result)
                {
                    if(res.EntityType == (long)EntityType.DeviceAccessControl)
                        res.Name = Resource1.EntityNameAccessControl;
                }

                SupportsIPInstaller = false;
            }

            // The existing list view model is refilled rather than replaced, so the
            // SelectionChanged subscription made in the constructor stays attached.
            AvailableHardwareManufacturersDefinitions.Elements.ClearAndAddRange(availableHardwareManufacturersDefinitions);
            if (availableHardwareManufacturersDefinitions.Count > 0)
            {
                // This is the only assignment of EnableTypeComboBox, so an empty result leaves its
                // previous value in place.
                EnableTypeComboBox = true;
            }

            //fill default value to first entry in list
            if (AvailableHardwareManufacturersDefinitions.Elements.Count > 0)
            {
                // The first entry is preselected; in the video case with archive clients, that is
                // the first archive client.
                AvailableHardwareManufacturersDefinitions.SelectedItem = AvailableHardwareManufacturersDefinitions.Elements[0];

            }

            // Called directly so that fields and RE choices always match the new selection.
            UpdateFields();

        }

        protected void OnDeviceDefinitionPropertyChanged(object sender, EventArgs args)
        {
            if (AvailableHardwareManufacturersDefinitions.SelectedItem != null)
            {
                // The model's network defaults are applied first; UpdateFields may override them,
                // for example clearing authentication for types without a network connection.
                UseAuthentication = AvailableHardwareManufacturersDefinitions.SelectedItem.DeviceNetworkDefinition.UseAuthentication;
                Username = AvailableHardwareManufacturersDefinitions.SelectedItem.DeviceNetworkDefinition.DefaultUserName;
                Password = AvailableHardwareManufacturersDefinitions.SelectedItem.DeviceNetworkDefinition.DefaultPassword;
                Port = AvailableHardwareManufacturersDefinitions.SelectedItem.DeviceNetworkDefinition.DefaultHttpPort;
            }

            UpdateFields();
        }

        /// <summary>
        /// Called when [input fields property changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The e.</param>
        public static void OnInputFieldsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AddHardwareViewModel)source;
            // The null checks are needed because Name and other fields are set in the constructor
            // before the commands are created, and those assignments already run this callback.
            if (viewModel._addHardwareCommandProperty != null)
            {
                viewModel._addHardwareCommandProperty.FireCanExecuteChanged();
            }
            if (viewModel._startWizardCommandProperty != null)
            {
                viewModel._startWizardCommandProperty.FireCanExecuteChanged();
            }
        }


        #endregion

        protected override void StoreNewWindowPositionLeft()
        {
            base.StoreNewWindowPositionLeft();

            // The position is stored as whole pixels in the configuration, which the constructor
            // reads on the next opening.
            ConfigurationManager.Conf.AddHardwareViewLocation.Left = (int)WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            base.StoreNewWindowPositionTop();

            ConfigurationManager.Conf.AddHardwareViewLocation.Top = (int)WindowPositionTop;
        }

        /// <summary>
        /// Derives field visibility, defaults and RE choices from the selected model, then
        /// re-queries both commands. It runs after each manufacturer or model change.
        /// </summary>
        private void UpdateFields()
        {
            DeviceDefinition selectedDevice = AvailableHardwareManufacturersDefinitions.SelectedItem;

            // Settings checking is offered only for models in the DeviceConfig device group.
            CheckDeviceSettingsEnabled = (selectedDevice != null) && selectedDevice.IsMemberOfDeviceGroup(DeviceGroups.DeviceConfig);

            if (selectedDevice != null)
            {
                // The optional selectors and authentication support start from false for every
                // model, and the switch below turns on only what the type needs.
                ShowNumberOfChannelsSelector = ShowPortSelector = SupportsAuthentication = false;


                if (!IsCategoryEventInterface)
                    SupportsIPInstaller = true;
                if (OemResources.IsOnSSIVersion)
                    SupportsIPInstaller = false;

                switch (selectedDevice.Type)
                {
                    // These types are created without a network address, so the host and port
                    // fields are hidden and cleared and authentication is turned off.
                    case EntityType.RuntimeTelephonyService:
                    case EntityType.DeviceAccessControlTdsi:
                    case EntityType.DeviceIntercom:
                    case EntityType.RuntimeIntrusion:
                    case EntityType.DeviceVideoSmartView:
                    case EntityType.RuntimeLpr:
                    case EntityType.RuntimeVcaApiDevice:
                    case EntityType.RuntimeLprSai:
                    case EntityType.DeviceExternal:
                    case EntityType.RuntimeLprGeneric:
                    case EntityType.RuntimeLprSaiDevice:
                    case EntityType.RuntimeVcaApiGeneric:
                    case EntityType.RuntimeVcaApiCamera:
                    case EntityType.RuntimeVcaApiServer:
                    case EntityType.RuntimeVcaApiEdge:
                    case EntityType.RuntimeVcaApiCloud:
                    case EntityType.RuntimeVcaApi3DServer:
                    case EntityType.RuntimeVcaChannelGeneric:
                        {
                            UseHostAddress = false;
                            UseHostPort = false;
                            Host = String.Empty;
                            UseAuthentication = false;
                        }
                        break;
                    // This type has no host field but always requires credentials, which are
                    // seeded from the model's defaults.
                    case EntityType.DeviceExternalMultiChannelDapApi:
                        HostDisplayText = Resource1.AddHardwareNotAvailable;
                        UseHostAddress = false;
                        UseHostPort = false;
                        Host = String.Empty;
                        SupportsAuthentication = true;
                        UseAuthentication = true;
                        Username = selectedDevice.DeviceNetworkDefinition.DefaultUserName;
                        Password = selectedDevice.DeviceNetworkDefinition.DefaultPassword;
                        break;
                    // The audio types use the host field with their own label, and have no port
                    // and no authentication.
                    case EntityType.DeviceAudioCore2Audio:
                    case EntityType.DeviceAudioSolution1Core2Audio:
                        HostDisplayText = Resource1.AddHardwareIpSip;
                        UseHostAddress = true;
                        UseHostPort = false;
                        UseAuthentication = false;
                        break;
                    case EntityType.DeviceSmartvision:
                        UseAuthentication = false;
                        UseHostAddress = false;
                        UseHostPort = false;
                        break;
                    default:
                        // Default path: network defaults first, then port and authentication
                        // support for video server or dual-stream subtypes. Note that Host is
                        // cleared at the end, so changing the model discards a typed address.
                        UseAuthentication = selectedDevice.DeviceNetworkDefinition.UseAuthentication;
                        Username = selectedDevice.DeviceNetworkDefinition.DefaultUserName;
                        Password = selectedDevice.DeviceNetworkDefinition.DefaultPassword;

                        if (IsEqualOrSubtypeOf(EntityType.DeviceVideoServer, AvailableHardwareManufacturersDefinitions.SelectedItem.Type))
                        {
                            SupportsAuthentication = true;
                            UseAuthentication = selectedDevice.DeviceNetworkDefinition.UseAuthentication;
                            Username = selectedDevice.DeviceNetworkDefinition.DefaultUserName;
                            Password = selectedDevice.DeviceNetworkDefinition.DefaultPassword;
                            UseHostPort = true;
                        }
                        else if (IsEqualOrSubtypeOf(EntityType.DeviceVideoServerDualStream, AvailableHardwareManufacturersDefinitions.SelectedItem.Type))
                        {
                            SupportsAuthentication = true;
                            UseAuthentication = selectedDevice.DeviceNetworkDefinition.UseAuthentication;
                            Username = selectedDevice.DeviceNetworkDefinition.DefaultUserName;
                            Password = selectedDevice.DeviceNetworkDefinition.DefaultPassword;
                            UseHostPort = true;
                        }
                        else
                        {
                            UseHostPort = false;
                        }
                        // GenericIP-group devices let the user enter a channel count, which
                        // AddHardware then sends instead of -1.
                        if (selectedDevice.IsMemberOfDeviceGroup(DeviceGroups.GenericIP))
                        {
                            ShowNumberOfChannelsSelector = true;
                        }
                        if (selectedDevice.IsMemberOfDeviceGroup(DeviceGroups.SiemensInternalArchive))
                        {
                            SupportsAuthentication = false;
                        }
                        HostDisplayText = Resource1.AddHardwareIpDefault;
                        if (selectedDevice.IsMemberOfDeviceGroup(DeviceGroups.SdbArchive))
                        {
                            //we only have one text for capturing devices and archives
                            HostDisplayText = Resource1.Configuration_Archive_Path;
                            UseHostPort = false;
                            // default port for archives. Otherwise in case this is a device with DeviceGroups.GenericArchivePlayer a wrong default port would be used
                            Port = 80;
                        }
                        UseHostAddress = true;
                        Host = String.Empty;
                        break;
                }

                // The checks run in order and the first match wins, so a type matching both
                // RuntimeLprSai and RuntimeLpr uses RuntimeVcaApi as its RE type.
                EntityType reType;
                if (IsEqualOrSubtypeOf(EntityType.RuntimeLprSai, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareRELprModul;
                    reType = EntityType.RuntimeVcaApi;
                }
                else if (IsEqualOrSubtypeOf(EntityType.RuntimeLpr, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareRELprModul;
                    reType = EntityType.RuntimeProcessingUnit;
                }
                else if (IsEqualOrSubtypeOf(EntityType.RuntimeVcaApi3DServer, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareREAnalyticsServer3DModul;
                    reType = EntityType.RuntimeVcaApi3D;
                }
                else if (IsEqualOrSubtypeOf(EntityType.RuntimeVcaApiDevice, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareREAnalyticsModul;
                    reType = EntityType.RuntimeVcaChannelModule;
                }
                else if (IsEqualOrSubtypeOf(EntityType.RuntimeVcaChannel, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareREAnalyticsModul;
                    reType = EntityType.RuntimeVcaApi;
                }
                else if (IsEqualOrSubtypeOf(EntityType.DeviceAccessControl, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareREAccessControlModul;
                    reType = EntityType.RuntimeAccessControlModule;
                }
                else if (IsEqualOrSubtypeOf(EntityType.DeviceIODevice, (EntityType)selectedDevice.EntityType))
                {
                    REDisplayText = Resource1.AddHardwareREEventInterfaceModul;
                    reType = EntityType.RuntimeDataHandlerDataArchiverModule;
                    // IO devices also hide host and port, overriding what the switch above set.
                    UseHostAddress = false;
                    UseHostPort = false;
                }
                else
                {
                    REDisplayText = Resource1.AddHardwareREDefault;
                    reType = EntityType.RuntimeDataHandlerDataArchiver;
                }

                // A temporary list of RE entities of the single chosen type in the configured
                // branch; it may be trimmed before being copied into DeviceManagements.
                EntitySelectionListViewModel entitylist = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent,
                _branchID, EntitySelectionBranches.SelectedBranch, new List<EntityType>() { reType },
                re => false, re => true);

                if (IsEqualOrSubtypeOf(EntityType.RuntimeLprSai, (EntityType)selectedDevice.EntityType))
                {
                    // LPR candidates are loaded as heavyweight entities, and each RuntimeVcaApi
                    // module that cannot do LPR is removed from the temporary list.
                    List<long> processNames = entitylist.Elements.Select(module => module.ID).ToList();
                    // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                    InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent.GetHeavyweightEntitiesByID(processNames).ReturnValue.ForEach(delegate (HeavyweightEntity module)
                    {
                        if (!((RuntimeVcaApi)module).CanLPR)
                        {
                            var moduleEntity = entitylist.Elements.First(m => m.ID == module.ID);
                            entitylist.Elements.Remove(moduleEntity);
                        }
                    });
                }
                else if (IsEqualOrSubtypeOf(EntityType.RuntimeVcaChannel, (EntityType)selectedDevice.EntityType))
                {
                    // For VCA channels, modules without object tracking are removed in the same
                    // way.
                    List<long> processNames = entitylist.Elements.Select(module => module.ID).ToList();
                    // ReSharper disable once ReturnValueOfPureMethodIsNotUsed
                    InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent.GetHeavyweightEntitiesByID(processNames).ReturnValue.ForEach(delegate (HeavyweightEntity module)
                    {
                        if (!((RuntimeVcaApi)module).CanObjectTracking)
                        {
                            var moduleEntity = entitylist.Elements.First(m => m.ID == module.ID);
                            entitylist.Elements.Remove(moduleEntity);
                        }
                    });
                }

                // The existing DeviceManagements instance is refilled so the view keeps its
                // binding.
                DeviceManagements.Elements.ClearAndAddRange(entitylist.Elements);
                UseRE = true;

                // The first entry in the configured branch is preferred; if none matches and
                // nothing is selected, the first entry is used.
                if (DeviceManagements.Elements.Count > 0)
                {
                    foreach (var e in DeviceManagements.Elements)
                    {
                        if (e.Entity != null)
                        {
                            if (e.Entity.GetBranchID() == _branchID)
                            {
                                DeviceManagements.SelectedEntry = e;
                                break;
                            }
                        }
                    }
                    if (DeviceManagements.SelectedEntry == null)
                    {
                        DeviceManagements.SelectedEntry = DeviceManagements.Elements[0];
                    }
                }

                //hardware without core server does not need role- and event-processing (CS-190)
                if (IsEqualOrSubtypeOf(EntityType.DeviceGenericWebviewer, AvailableHardwareManufacturersDefinitions.SelectedItem.Type))
                {
                    UseRE = false;
                }
            }
            else
            {
                // With no model selected, the host and RE fields are hidden and the labels return
                // to their defaults.
                UseHostAddress = false;
                UseHostPort = false;
                HostDisplayText = Resource1.AddHardwareIpDefault;
                UseRE = false;
                REDisplayText = Resource1.AddHardwareREDefault;
            }

            // Raised explicitly because the Use* flags changed above have no property callback
            // that would refresh the commands.
            if (_addHardwareCommandProperty != null)
            {
                _addHardwareCommandProperty.FireCanExecuteChanged();
            }

            if (_startWizardCommandProperty != null)
            {
                _startWizardCommandProperty.FireCanExecuteChanged();
            }
        }
    }
}
