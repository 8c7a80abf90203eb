/*
 * Backs one row of a device finder list: it wraps a discovered Device, keeps the editable fields
 * as WPF dependency properties, and turns the row into a stored device entity on request. When
 * Manufacturer is set, the property callback narrows the known DeviceDefinitions to that
 * manufacturer, picks the Definition that best matches Type or ModelName, and fills default
 * credentials unless import already set them. Adding runs as a chain of steps. AddDevice checks
 * the name and starts AddHardwareHelper.CreateDevice on a task. CreateDeviceCallback returns to
 * the UI thread, may check camera settings, and starts StoreDevice on a second task.
 * StoreDeviceCallback polls for the new entity, may open its configuration view, and raises
 * DeviceSuccessfullyAdded or DeviceNotAdded; DeviceEntitiy and _treeLocations are written by the
 * first task and read by both later steps, so the callbacks rely on that order.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using SolneDor.TextResources;
using SolneDor.Base.Configuration;

namespace SolneDor.ConfigurationUI
{
    public class DeviceViewModel : QueryPanelItemViewModel
    {
        /// <summary>
        /// Filled through the out parameter of AddHardwareHelper.CreateDevice on the worker task;
        /// CreateDeviceCallback, IsDeviceSettingsValid and StoreDeviceCallback all read it
        /// afterwards, so it stays null until a create attempt has run.
        /// </summary>
        public DeviceEntity DeviceEntitiy = null;

        /// <summary>
        /// Raised from StoreDeviceCallback on the UI thread once the store result is OK, after
        /// EntityID has been set.
        /// </summary>
        public event EventHandler DeviceSuccessfullyAdded;

        /// <summary>
        /// Raised on every failed path: invalid name, failed create, settings check declined, an
        /// exception while reading the store result, or a non-OK store result. ErrorOnAddingText is
        /// already set when it fires, except after a declined settings check.
        /// </summary>
        public event EventHandler DeviceNotAdded;

        /// <summary>
        /// Raised from CreateDeviceCallback when the chosen Definition is not in the camera group,
        /// so no settings check is made; adding still continues afterwards.
        /// </summary>
        public event EventHandler DeviceSettingsNotChecked;

        /// <summary>
        /// Tree locations returned by CreateDevice and handed unchanged to StoreDevice.
        /// </summary>
        private IEnumerable<TreeLocation> _treeLocations;

        /// <summary>
        /// When true, OnManufacturerChanged and OnDefinitionChanged leave Username and Password as
        /// they are instead of replacing them with definition defaults or blanks.
        /// </summary>
        public bool AuthentificationFieldsSetByImport { get; set; }

        /// <summary>
        /// Written only by AddDevice(bool); calling the parameterless AddDevice directly reuses the
        /// last value, which starts as false, so configuration is opened by default.
        /// </summary>
        private bool _doNotOpenConfigAfterAdding;

        /// <summary>
        /// Candidate definitions for the current Manufacturer, rebuilt by OnManufacturerChanged;
        /// when SIP definitions are present it holds a null entry at index 1, so readers must skip
        /// nulls.
        /// </summary>
        public ObservableCollection<DeviceDefinition> DeviceDefinitions { get; private set; } = new ObservableCollection<DeviceDefinition>();

        /// <summary>
        /// Set once in the constructor; Address and ConfigPageUri read it.
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// Copied into the configuration by IsDeviceSettingsValid, where it also decides whether
        /// CheckDeviceInfos runs.
        /// </summary>
        public bool IsCheckDeviceSettingsChecked { get; set; }

        /// <summary>
        /// Stays -1 until StoreDeviceCallback finishes with an OK result and copies
        /// DeviceEntitiy.ID.
        /// </summary>
        public long EntityID = -1;

        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region DependencyProperties

        /// <summary>
        /// Set to true if device should be shown.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsVisibleProperty =
            System.Windows.DependencyProperty.Register(
            "IsVisible",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(true));
        /// <summary>
        /// Set to false if this device is not in the search result.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsSearchHitProperty =
            System.Windows.DependencyProperty.Register(
            "IsSearchHit",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(true));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsSearchHit
        {
            get { return (bool)GetValue(IsSearchHitProperty); }
            set { SetValue(IsSearchHitProperty, value); }
        }

        /// <summary>
        /// Specify the device address (dns or ip)
        /// </summary>
        public string Address
        {
            // Reads straight from Device, so Device must be set before anything reads Address; the
            // constructor assigns it first.
            get { return this.Device.IP; }
        }

        /// <summary>
        /// Specify the device address (dns or ip) which is suitable for sorting
        /// </summary>
        public string SortableAddress
        {
            get
            {
                // DNS names and IPv6 addresses fall through unchanged and therefore sort as text.
                string result = Address;

                IPAddress ip;
                if (IPAddress.TryParse(result, out ip) && ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    Byte[] bytes = ip.GetAddressBytes();
                    Array.Reverse(bytes);
                    result = BitConverter.ToUInt32(bytes, 0).ToString("D10");
                }

                return result;
            }
        }
        /// <summary>
        /// Specify the device model
        /// </summary>
        public string ModelName
        {
            get { return (string)GetValue(ModelNameProperty); }
            set { SetValue(ModelNameProperty, value); }
        }

        /// <summary>
        /// Specify the device manufacturer
        /// </summary>
        public string Manufacturer
        {
            get { return (string)GetValue(ManufacturerProperty); }
            set { SetValue(ManufacturerProperty, value); }
        }

        /// <summary>
        /// holds the type only for the viewmodel
        /// It is used at import to define which DeviceDefinition should be set at import
        /// Otherwise it can't be determined afterwards
        /// </summary>
        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Specify the device definition
        /// </summary>
        public DeviceDefinition Definition
        {
            // Setting this runs OnDefinitionChanged, which may overwrite Username and Password
            // with the definition defaults.
            get { return (DeviceDefinition)GetValue(DefinitionProperty); }
            set { SetValue(DefinitionProperty, value); }
        }

        /// <summary>
        /// Indicates if an error occured while try to save the device.
        /// </summary>
        public bool IsErrorOnAdding
        {
            get { return (bool)GetValue(IsErrorOnAddingProperty); }
            set { SetValue(IsErrorOnAddingProperty, value); }
        }

        /// <summary>
        /// Additional information about the error occured while trying to save the device.
        /// </summary>
        public string ErrorOnAddingText
        {
            get { return (string)GetValue(ErrorOnAddingTextProperty); }
            set { SetValue(ErrorOnAddingTextProperty, value); }
        }

        /// <summary>
        /// Command that adds the device.
        /// </summary>
        public ICommand AddCommand { get; private set; }

        /// <summary>
        /// Command that adds the device and opens its configuration afterwards.
        /// </summary>
        public ICommand AddAndConfigureCommand { get; private set; }

        /// <summary>
        /// This Property is needed to change the view behavior.
        /// If this device was found by its virtual host, this value is set to true.
        /// </summary>
        public bool IsKnownDevice { get; set; }

        /// <summary>
        /// Should a Consistency Check be made after a device is created?
        /// </summary>
        public bool DoConsistencyCheck { get; set; }

        /// <summary>
        /// The serial number or macaddress of the device.
        /// </summary>
        public string SerialOrMac
        {
            get { return (string)GetValue(SerialOrMacProperty); }
            set { SetValue(SerialOrMacProperty, value); }
        }

        /// <summary>
        /// The configuration page uri of the device.
        /// </summary>
        public String ConfigPageUri
        {
            // Always plain HTTP on the default port, built from Address.
            get { return "http://" + Address; }
        }

        /// <summary>
        /// Username to create a new device.
        /// </summary>
        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        /// <summary>
        /// Password to create a new device.
        /// </summary>
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// Flag to indicate if motion detection should be activated after creation of a new device.
        /// </summary>
        public bool RecordOnMotion
        {
            get { return (bool)GetValue(RecordOnMotionProperty); }
            set { SetValue(RecordOnMotionProperty, value); }
        }


        /// <summary>
        /// Specifies where the new device should be added to. If null, it will be stored under the "This device management entitiy", else it will be stored under the parent.
        /// </summary>
        public LightweightEntity SelectedDeviceManagement
        {
            get { return (LightweightEntity)GetValue(SelectedDeviceManagementProperty); }
            set { SetValue(SelectedDeviceManagementProperty, value); }
        }


        /// <summary>
        /// Indicates wether or not the given name is valid
        /// </summary>
        public bool NameIsInvalid
        {
            get { return (bool)GetValue(NameIsInvalidProperty); }
            set { SetValue(NameIsInvalidProperty, value); }
        }

        /// <summary>
        /// Manufacturer as first read from Device; unlike Manufacturer it is not rewritten by the
        /// spelling correction or the fallback to Unknown.
        /// </summary>
        public string OriginalManufacturer
        {
            get { return (string)GetValue(OriginalManufacturerProperty); }
            set { SetValue(OriginalManufacturerProperty, value); }
        }

        /// <summary>
        /// Type as first read from Device, kept even if Type changes later.
        /// </summary>
        public string OriginalType
        {
            get { return (string)GetValue(OriginalTypeProperty); }
            set { SetValue(OriginalTypeProperty, value); }
        }

        public bool IsImportAndFound
        {
            get { return (bool)GetValue(IsImportAndFoundProperty); }
            set { SetValue(IsImportAndFoundProperty, value); }
        }

        public bool IsImportAndNotFound
        {
            get { return (bool)GetValue(IsImportAndNotFoundProperty); }
            set { SetValue(IsImportAndNotFoundProperty, value); }
        }


        /// <summary>
        /// The DependencyProperty for the Device Model Name
        /// </summary>
        public static readonly System.Windows.DependencyProperty ModelNameProperty =
            System.Windows.DependencyProperty.Register(
            "ModelName",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata("", OnModelNameChanged));

        /// <summary>
        /// The DependencyProperty for the Device Manufacturer
        /// </summary>
        public static readonly System.Windows.DependencyProperty ManufacturerProperty =
            System.Windows.DependencyProperty.Register(
            "Manufacturer",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata("", OnManufacturerChanged));

        /// <summary>
        /// The DependencyProperty for the Device Type
        /// </summary>
        public static readonly System.Windows.DependencyProperty TypeProperty =
            System.Windows.DependencyProperty.Register(
            "Type",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for the Device Definition
        /// </summary>
        public static readonly System.Windows.DependencyProperty DefinitionProperty =
            System.Windows.DependencyProperty.Register(
            "Definition",
            typeof(DeviceDefinition),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(null,OnDefinitionChanged));

        /// <summary>
        /// Defaults to false; the failed add paths set it to true together with ErrorOnAddingText.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsErrorOnAddingProperty =
            System.Windows.DependencyProperty.Register(
            "IsErrorOnAdding",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(false));

        /// <summary>
        /// The DependencyProperty for the Error string on adding
        /// </summary>
        public static readonly System.Windows.DependencyProperty ErrorOnAddingTextProperty =
            System.Windows.DependencyProperty.Register(
            "ErrorOnAddingText",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for the Serial or Mac
        /// </summary>
        public static readonly System.Windows.DependencyProperty SerialOrMacProperty =
            System.Windows.DependencyProperty.Register(
            "SerialOrMac",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The DependencyProperty for the Username.
        /// </summary>
        public static readonly System.Windows.DependencyProperty UsernameProperty =
            System.Windows.DependencyProperty.Register(
            "Username",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for the Password.
        /// </summary>
        public static readonly System.Windows.DependencyProperty PasswordProperty =
            System.Windows.DependencyProperty.Register(
            "Password",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for the RecordOnMotion.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RecordOnMotionProperty =
            System.Windows.DependencyProperty.Register(
            "RecordOnMotion",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(false));

        /// <summary>
        /// The DependencyProperty for SelectedDeviceManagement.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedDeviceManagementProperty =
            System.Windows.DependencyProperty.Register(
            "SelectedDeviceManagement",
            typeof(LightweightEntity),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// The DependencyProperty for NameIsInvalid
        /// </summary>
        public static readonly System.Windows.DependencyProperty NameIsInvalidProperty =
            System.Windows.DependencyProperty.Register(
            "NameIsInvalid",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(false));

        /// <summary>
        /// The DependencyProperty for OriginalManufacturer
        /// </summary>
        public static readonly System.Windows.DependencyProperty OriginalManufacturerProperty =
            System.Windows.DependencyProperty.Register(
            "OriginalManufacturer",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for OriginalType
        /// </summary>
        public static readonly System.Windows.DependencyProperty OriginalTypeProperty =
            System.Windows.DependencyProperty.Register(
            "OriginalType",
            typeof(string),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(""));

        /// <summary>
        /// The DependencyProperty for IsImportAndFound
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsImportAndFoundProperty =
            System.Windows.DependencyProperty.Register(
            "IsImportAndFound",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(false));

        /// <summary>
        /// The DependencyProperty for IsImportAndNotFound
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsImportAndNotFoundProperty =
            System.Windows.DependencyProperty.Register(
            "IsImportAndNotFound",
            typeof(bool),
            typeof(DeviceViewModel),
            new System.Windows.UIPropertyMetadata(false));




        #endregion

        /// <summary>
        /// Static property callback that forwards to the instance method so the matching can use
        /// instance state. WPF calls it only when the new value differs from the old one, so
        /// assigning the same Manufacturer again does not rerun the matching.
        /// </summary>
        private static void OnManufacturerChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            DeviceViewModel vmOCE;
            if ((vmOCE = source as DeviceViewModel) != null)
            {
                vmOCE.OnManufacturerChanged();
            }
        }

        /// <summary>
        /// Checks every new ModelName with DeviceFinderManager.IsNameValid and stores the inverse
        /// in NameIsInvalid, which AddDevice tests before creating anything.
        /// </summary>
        private static void OnModelNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            bool currentNameIsValid = DeviceFinderManager.IsNameValid((string)args.NewValue);
            DeviceViewModel vmOCE;
            if ((vmOCE = source as DeviceViewModel) != null)
            {
                vmOCE.NameIsInvalid = !currentNameIsValid;
            }
        }

        /// <summary>
        /// Forwards Definition changes to the instance so that the default credentials follow the
        /// chosen definition.
        /// </summary>
        private static void OnDefinitionChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            DeviceViewModel vmOCE;
            if ((vmOCE = source as DeviceViewModel) != null)
            {
                vmOCE.OnDefinitionChanged();
            }
        }

        /// <summary>
        /// Create a DeviceViewModel with given Device instance.
        /// </summary>
        /// <param name="device">A Device instance</param>
        /// <param name="id">The database id to identify this entity.</param>
        public DeviceViewModel(Device device, long id) : base("", false, id)
        {
            // Device is assigned first because Address reads it.
            Device = device;

            // Setting ModelName triggers the name check, so NameIsInvalid is correct from the
            // start.
            ModelName = Device.ModelName;

            SerialOrMac = !string.IsNullOrWhiteSpace(Device.SerialOrMac) ? Device.SerialOrMac : string.Empty;



            // Type must be set before Manufacturer: assigning Manufacturer runs
            // OnManufacturerChanged, which uses Type to pick the Definition and credentials. That
            // callback runs only when the manufacturer differs from the default empty string.
            Type = Device.Type;
            Manufacturer = Device.Manufacturer;
            IsKnownDevice = Device.IsKnownDevice;


            // Taken from Device rather than from the properties, which OnManufacturerChanged may
            // already have rewritten.
            OriginalManufacturer = Device.Manufacturer;
            OriginalType = Device.Type;


            InitCommands();
        }

        /// <summary>
        /// inits all commands needed within this object instance
        /// </summary>
        private void InitCommands()
        {
            // Both commands ignore their parameter and differ only in whether configuration opens
            // after the device is stored.
            AddCommand = new RelayCommand(param => { AddCommandHandler(); });
            AddAndConfigureCommand = new RelayCommand(param => { AddAndConfigureCommandHandler(); });
        }

        /// <summary>
        /// Works in two stages: first it may correct the spelling of Manufacturer and re-enter
        /// itself, then it loads the definitions for that manufacturer, chooses Definition from
        /// Type or ModelName and sets the credentials.
        /// </summary>
        private void OnManufacturerChanged()
        {
            //  Try to get a better match with correct spelling
            string[] manufacturerArray = this.Manufacturer.Split(' ');
            // Only multi-word names are corrected. Each word is matched case-insensitively as a
            // substring of the names in DeviceFinderManager.Manufacturers, and the longest
            // collected name wins. Example: for 'Foo Bar' with known names 'Foobar Systems' and
            // 'Bar', both words hit 'Foobar Systems' and 'bar' also hits 'Bar'; the longest,
            // 'Foobar Systems', is chosen.
            if (manufacturerArray.Length > 1)
            {
                List<string> manufacturers = new List<string>();
                foreach (var str in manufacturerArray)
                {
                    foreach (var manufacturer in DeviceFinderManager.Manufacturers)
                    {
                        if (manufacturer.ToLower().Contains(str.ToLower()))
                        {
                            manufacturers.Add(manufacturer);
                        }
                    }

                }
                if (manufacturers.Count > 0)
                {
                    string bestManufacturer = manufacturers.OrderByDescending(str => str.Length).First();
                    // Assigning the corrected name fires the property callback again, which runs
                    // this method for the new value, so the current call returns and leaves the
                    // rest to that nested run.
                    if (!string.Equals(Manufacturer, bestManufacturer, StringComparison.Ordinal))
                    {
                        Manufacturer = bestManufacturer;
                        return;
                    }
                }
            }


            //  Make devices in group highest priority
            List<DeviceDefinition> defs = Definitions.GetDevicesByManufacturer(Manufacturer);

            // With no definitions the manufacturer becomes Resource1.Unknown; when that differs
            // from the current value, the assignment re-enters this method before the current call
            // goes on with its own empty list.
            if (defs.Count == 0)
            {
                Manufacturer = Resource1.Unknown;
            }

            // Sorted by Name with NatCompare before SIP entries are moved, so all other entries
            // keep that order.
            defs.Sort((entryA, entryB) => NatCompare.Compare(entryA.Name, entryB.Name));
            var tmpDevs = defs.FindAll(p => p.IsMemberOfDeviceGroup(DeviceGroups.SIP));
            if (tmpDevs != null && tmpDevs.Count > 0)
            {
                // Each SIP definition is removed and reinserted at index 0, so the group ends up
                // at the front in reverse sorted order: sorted A, B, C become C, B, A. The null is
                // then inserted at index 1, directly after the first of them.
                foreach (DeviceDefinition additionalGroupDevice in tmpDevs)
                {
                    defs.Remove(additionalGroupDevice);
                    defs.Insert(0, additionalGroupDevice);
                }
                defs.Insert(1, null);
            }

            // FindCorrespondingDeviceDefinition searches this collection, so it must be refilled
            // before the lookup below.
            DeviceDefinitions.ClearAndAddRange(defs);
            // default setting of manufacturer (correct Type or Model name will be also found in case of wrong type)
            if (Type != null && Type != "" && Type != string.Empty)
            {
                // Type is tried first; ModelName is used only when Type finds nothing.
                DeviceDefinition device = FindCorrespondingDeviceDefinition(Type);
                if (device == null)
                {
                    device = FindCorrespondingDeviceDefinition(ModelName);
                }
                // Setting Definition fires OnDefinitionChanged, which already applies the defaults
                // for a non-null definition; the branches below also clear the credentials when
                // nothing matched.
                Definition = device;
                if (!AuthentificationFieldsSetByImport && device != null)
                {
                    Username = device.DeviceNetworkDefinition.DefaultUserName;
                    Password = device.DeviceNetworkDefinition.DefaultPassword;
                }
                else if (!AuthentificationFieldsSetByImport)
                {
                    Username = "";
                    Password = "";
                }
            }
            else
            {
                // Without a Type no definition is chosen, and credentials supplied by import are
                // still kept.
                if (!AuthentificationFieldsSetByImport)
                {
                    Username = "";
                    Password = "";
                }
                Definition = null;
            }
        }


        /// <summary>
        /// Returns the first definition whose lowercased, trimmed name, or one of its '/'-separated
        /// parts, equals the search text; if there is none, it returns the last definition in list
        /// order that matches by containment in either direction, or null. Example: searching
        /// 'x100' over 'X10' and then 'X100 / X200' first records X10 as a containment, then stops
        /// at the exact part 'x100'.
        /// </summary>
        private DeviceDefinition FindCorrespondingDeviceDefinition(string type)
        {
            DeviceDefinition result = null;
            // An empty or blank search text is contained in every name, so every definition counts
            // as a containment match.
            string searchType = type.ToLower().Trim();
            foreach (var definition in this.DeviceDefinitions)
            {
                if (definition == null)
                {
                    continue;
                }
                // Each '/'-separated part is compared on its own, and one exact part is enough to
                // end the search.
                string[] nameSplitted = definition.Name.Split('/');
                if (nameSplitted.Length > 1)
                {
                    bool breakLoop = false;
                    foreach (string spl in nameSplitted)
                    {
                        string splitted = spl.ToLower().Trim();
                        StringComparisonResult compResult = this.Compare(splitted, searchType);
                        // A containment only records the candidate and keeps scanning the
                        // remaining parts and definitions, so a later containment replaces it and
                        // a later exact match still wins.
                        if (compResult == StringComparisonResult.CONTAINS)
                        {
                            result = definition;
                            continue;
                        }
                        else if (compResult == StringComparisonResult.IDENTICAL)
                        {
                            result = definition;
                            breakLoop = true;
                            break;
                        }
                    }
                    // breakLoop carries an exact match out of the inner loop so the outer loop
                    // stops too.
                    if (!breakLoop)
                        continue;
                    else
                        break;
                }
                else if (nameSplitted.Length == 1)
                {
                    // A name without '/' follows the same rule: containment records it, equality
                    // stops the search.
                    string name = nameSplitted[0].ToLower().Trim();
                    StringComparisonResult compResult = this.Compare(name, searchType);
                    if (compResult == StringComparisonResult.CONTAINS)
                    {
                        result = definition;
                        continue;
                    }
                    else if (compResult == StringComparisonResult.IDENTICAL)
                    {
                        result = definition;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Outcome of Compare; NOT_IDENTICAL means neither string contains the other.
        /// </summary>
        private enum StringComparisonResult
        {
            IDENTICAL,
            CONTAINS,
            NOT_IDENTICAL
        }

        /// <summary>
        /// Equality is tested after containment because equal strings also contain each other; the
        /// later test upgrades CONTAINS to IDENTICAL. Both tests are ordinal and case-sensitive, so
        /// callers pass lowercased text.
        /// </summary>
        private StringComparisonResult Compare(string first, string second)
        {
            StringComparisonResult result = StringComparisonResult.NOT_IDENTICAL;
            if (first.Contains(second) || second.Contains(first))
            {
                result = StringComparisonResult.CONTAINS;
            }
            if (first.Equals(second))
            {
                result = StringComparisonResult.IDENTICAL;
            }
            return result;
        }

        /// <summary>
        /// Handle for add command
        /// </summary>
        private void AddCommandHandler()
        {
            // The plain add command does not open configuration afterwards.
            AddDevice(false);
        }

        /// <summary>
        /// Records whether configuration opens after storing, then starts the same add flow as the
        /// parameterless overload.
        /// </summary>
        public void AddDevice(bool OpenConfigAfterwards)
        {
            _doNotOpenConfigAfterAdding = !OpenConfigAfterwards;
            AddDevice();
        }

        /// <summary>
        /// Handle for add and configure command
        /// </summary>
        private void AddAndConfigureCommandHandler()
        {
            AddDevice(true);
        }

        /// <summary>
        /// Adds the current device.
        /// </summary>
        public void AddDevice()
        {
            // Stops before any background work when the ModelName check failed, reporting the
            // name-not-unique text.
            if (NameIsInvalid)
            {
                IsErrorOnAdding = true;
                ErrorOnAddingText = SolneDor.TextResources.Resource1.ConfigLayer_NameNotUnique;
                FireDeviceNotAdded();
                return;
            }

            AddHardwareHelper helper = new AddHardwareHelper();
            CreateDeviceInfo deviceInfo = new CreateDeviceInfo();

            deviceInfo.Host = Address;
            deviceInfo.Name = ModelName;
            deviceInfo.Password = Password;
            deviceInfo.User = Username;
            deviceInfo.UsePassword = true;
            // Credentials are used only when both fields are filled; if either is empty, password
            // use is turned off while the values still travel in deviceInfo.
            if (Password == "" || Username == "")
            {
                deviceInfo.UsePassword = false;
            }

            // Without a Definition the Type in deviceInfo keeps its default value.
            if (Definition != null)
            {
                deviceInfo.Type = (EntityType)Definition.EntityType;

            }

            //if we don't have a valid de device management(means selectedComboBoxDeviceManagement not set by user), use id -1 to add the device to device management of lan
            if (SelectedDeviceManagement != null)
            {
                deviceInfo.ReID = SelectedDeviceManagement.ID;
            }
            else
            {
                deviceInfo.ReID = -1;
            }
            deviceInfo.ActivateRecordOnMotion = RecordOnMotion;

            // The wait cursor stays on across both background steps and is reset only in the
            // failure branches of CreateDeviceCallback or at the start of StoreDeviceCallback.
            DelegateUtils.SetWaitCursor();
            // CreateDevice runs on a thread-pool task and writes DeviceEntitiy and _treeLocations
            // through its out parameters. The continuation is attached before Start and, without a
            // scheduler argument, runs off the UI thread, which is why CreateDeviceCallback
            // marshals to the dispatcher.
            var task = new Task<Error>(() => helper.CreateDevice(deviceInfo, out DeviceEntitiy, out _treeLocations));
            task.ContinueWith(CreateDeviceCallback);
            task.Start();
        }

        private void CreateDeviceCallback(Task<Error> task)
        {
            // Dispatcher.Invoke reruns this method synchronously on the UI thread, which owns the
            // dependency properties and shows the dialogs; the pool thread returns once that run
            // has finished.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(CreateDeviceCallback), task);
                return;
            }

            // A failed create shows the error dialog, stores the text for the row and ends the
            // chain without storing anything.
            if (task.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.AddHardwareError, string.Empty, task.Result);
                DelegateUtils.ResetWaitCursor();

                IsErrorOnAdding = true;
                ErrorOnAddingText = Resource1.AddHardwareError;
                FireDeviceNotAdded();
                return;
            }
            // Only camera definitions get the settings check; a null Definition counts as not a
            // camera.
            bool isCamera =
                Definition != null && Definition.IsMemberOfDeviceGroup(DeviceGroups.Camera);
            // IsDeviceSettingsValid returns false only when the user answers No in one of its
            // dialogs; the created entity is then not stored and no error text is set.
            if (isCamera && !IsDeviceSettingsValid())
            {
                DelegateUtils.ResetWaitCursor();
                FireDeviceNotAdded();
                return;
            }
            else if (!isCamera)
            {
                // Adding goes on after the event; the event only reports that no check was made.
                FireDeviceSettingsNotChecked();
            }

            // store created device
            AddHardwareHelper helper = new AddHardwareHelper();
            // The entity is enabled before storing, then StoreDevice runs on a second task with
            // the tree locations from CreateDevice.
            DeviceEntitiy.Enabled = true;
            var storeTask = new Task<Error>(() => helper.StoreDevice(DeviceEntitiy, _treeLocations));
            storeTask.ContinueWith(StoreDeviceCallback);
            storeTask.Start();
        }

        /// <summary>
        /// Returns true when the check is off, passes, or fails and the user does not answer No;
        /// only a No answer yields false. The checkbox state is written to the configuration first,
        /// so it is remembered whether or not the check runs. It needs DeviceEntitiy from
        /// CreateDevice and runs CheckDeviceInfos synchronously on the calling thread.
        /// </summary>
        public bool IsDeviceSettingsValid()
        {
            SolneDor.Base.Configuration.ConfigurationManager.Conf.
                CheckDeviceSettingsAddHardware = IsCheckDeviceSettingsChecked;
            AddHardwareHelper helper = new AddHardwareHelper();
            if (IsCheckDeviceSettingsChecked )
            {
                Log.Info("IsDeviceSettingsValid", "Executing CheckDeviceInfos for " + DeviceEntitiy);
                // A non-OK Result is reported with the not-reachable text, and a non-OK
                // ReturnValue with its own error value; Result is examined first.
                MethodResult<Error> checkDeviceInfos = helper.CheckDeviceInfos(DeviceEntitiy);
                if (checkDeviceInfos.Result != Error.OK)
                {
                    bool checkBox = false;
                    VmsDialogResult vmsDialogResult = VmsDialogs.ShowQuestion(null,
                        string.Format(Resource1.AddHardwareCheckDeviceParamsFailed,
                            DeviceEntitiy.Name),
                        string.Format(Resource1.AddHardwareCheckDeviceParamsErrorQuestion,
                            Resource1.AddHardwareErrorDmNotReachable), false,
                            VmsDialogImage.WarningImage, string.Empty, ref checkBox);
                    // Any dialog result other than No accepts the device.
                    if (!vmsDialogResult.Equals(VmsDialogResult.No))
                    {
                        Log.Warn("IsDeviceSettingsValid",
                        "DM for consistency check not reachable. Device " + DeviceEntitiy +
                        " created although parameter check has been skipped! Error: " + checkDeviceInfos.Result);                       
                        return true;
                    }
                    else
                    {
                        Log.Warn("IsDeviceSettingsValid",
                            "DM for consistency check not reachable. Ceation canceled by user! Error: " + checkDeviceInfos.Result);
                        return false;
                    }
                }
                else if (checkDeviceInfos.ReturnValue != Error.OK)
                {
                    bool checkBox = false;
                    VmsDialogResult vmsDialogResult = VmsDialogs.ShowQuestion(null,
                        string.Format(Resource1.AddHardwareCheckDeviceParamsFailed,
                            DeviceEntitiy.Name),
                        string.Format(Resource1.AddHardwareCheckDeviceParamsErrorQuestion,
                        (checkDeviceInfos.ReturnValue).ToString()),
                         false, VmsDialogImage.WarningImage, string.Empty, ref checkBox);
                    // Accepting here does not return early; it falls through to the final return
                    // true.
                    if (!vmsDialogResult.Equals(VmsDialogResult.No))
                    {
                        Log.Warn("IsDeviceSettingsValid",
                        "New device " + DeviceEntitiy + " created although parameter check has been failed! Error: " +
                        checkDeviceInfos.ReturnValue);
                    }
                    else
                    {
                        Log.Warn("IsDeviceSettingsValid",
                            "Device parameter check failed. Ceation canceled by user! Error: " + checkDeviceInfos.ReturnValue);
                        return false;
                    }
                }
                else
                {
                    Log.Info("IsDeviceSettingsValid", "Parameters for new device " + DeviceEntitiy + " sucessfully checked!");
                }
            }
            else
            {
                Log.Warn("IsDeviceSettingsValid", "Parameters for new device " + DeviceEntitiy + " not checked!");
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI thread like CreateDeviceCallback and resets the wait cursor first, so
        /// every exit of this method leaves the cursor normal.
        /// </summary>
        private void StoreDeviceCallback(Task<Error> task)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(StoreDeviceCallback), task);
                return;
            }
            DelegateUtils.ResetWaitCursor();
            try
            {
                // A non-OK, non-null store result shows the error and sets the row text but does
                // not return: polling and the final result check below still run, and the final
                // branch raises DeviceNotAdded.
                if (task.Result != Error.OK &&
                    task.Result != null)
                {
                    VmsDialogs.ShowError(Resource1.AddHardwareError, string.Empty, task.Result);
                    string displayError = CommonStrings.FormatError(Resource1.AddHardwareError, task.Result, string.Empty);


                    IsErrorOnAdding = true;
                    ErrorOnAddingText = displayError;
                }
            }
            catch (Exception)
            {
                // Any exception while reading the store result is reported as APPLICATIONERROR and
                // ends the method before polling.
                VmsDialogs.ShowError(Resource1.AddHardwareError, string.Empty, new Error(ErrorCode.APPLICATIONERROR));
                string displayError = CommonStrings.FormatError(Resource1.AddHardwareError, new Error(ErrorCode.APPLICATIONERROR), string.Empty);

                IsErrorOnAdding = true;
                ErrorOnAddingText = displayError;
                FireDeviceNotAdded();
                return;
            }

            //  Needed for the gui to show that this entity exists
            ThreadUtils.SleepAfterCreateNewEntity();

            //  Request the added entity again, if it can't be found we abort after 8 tries
            MethodResult<HeavyweightEntity> entityResult = InstallationManager.GetInstance().GetInstallation(DeviceEntitiy.InstallationID).
                EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(DeviceEntitiy.ID);
            // The entity is requested once before the loop and then up to eight more times, each
            // after another sleep, so at most nine lookups. After the eighth retry the loop breaks
            // with dontOpenConfig set, even if that last lookup found the entity. These sleeps run
            // on the UI thread.
            var tryCount = 0;
            var dontOpenConfig = false;
            while (entityResult.ReturnValue == null)
            {
                ThreadUtils.SleepAfterCreateNewEntity();
                entityResult = InstallationManager.GetInstance().GetInstallation(
                    DeviceEntitiy.InstallationID).
                    EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(DeviceEntitiy.ID);

                tryCount++;
                if (tryCount >= 8)
                {
                    dontOpenConfig = true;
                    break;
                }
            }

            // The store result is read again here; the try block above has already handled the
            // case where reading it throws.
            Error result = task.Result;
            // An explicit request not to open configuration overrides the polling outcome; a false
            // flag never clears a dontOpenConfig set by the polling.
            if (_doNotOpenConfigAfterAdding)
            {
                dontOpenConfig = _doNotOpenConfigAfterAdding;
            }

            if (!dontOpenConfig && result == Error.OK)
            {
                LightweightEntity entity;

                // For an AudioServerEntity the configuration view is opened for its first child
                // rather than for the server entity itself.
                if (DeviceEntitiy is AudioServerEntity)
                {
                    entity = InstallationManager.GetLightweightEntity(DeviceEntitiy.Children[0].InstallationID, DeviceEntitiy.Children[0].ID);
                }
                else
                {
                    entity = InstallationManager.GetLightweightEntity(DeviceEntitiy.InstallationID, DeviceEntitiy.ID);
                }

                if (entity != null)
                {
                    // The view model is added only when one exists for the entity and its Init
                    // returns OK; in either case adding still counts as successful below.
                    var tmpVM = SolneDor.Controls.ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entity);
                    if (tmpVM != null)
                    {
                        if (tmpVM.Init(entity) == Error.OK)
                        {
                            SolneDor.Controls.ApplicationViewModel.ViewModel.AddConfigLayerViewModel(tmpVM);
                        }
                    }
                }
            }


            if (result == Error.OK)
            {
                // On success the row stores the new ID, becomes a known device and is unchecked
                // before DeviceSuccessfullyAdded fires, so handlers see the final state.
                EntityID = DeviceEntitiy.ID;

                this.IsKnownDevice = true;

                this.IsChecked = false;

                FireDeviceSuccessfullyAdded();
            }
            else
            {
                // ErrorOnAddingText ends as the plain Resource1.AddHardwareError text, since the
                // second assignment replaces the formatted one.
                string displayError = CommonStrings.FormatError(Resource1.AddHardwareError, new Error(ErrorCode.APPLICATIONERROR), string.Empty);

                IsErrorOnAdding = true;
                ErrorOnAddingText = displayError;
                ErrorOnAddingText = Resource1.AddHardwareError;
                FireDeviceNotAdded();
            }
        }

        /// <summary>
        /// Each Fire method raises its event only when a handler is attached and passes null as the
        /// event arguments.
        /// </summary>
        private void FireDeviceSuccessfullyAdded()
        {
            if (DeviceSuccessfullyAdded != null)
            {
                DeviceSuccessfullyAdded(this, null);
            }
        }

        private void FireDeviceNotAdded()
        {
            if (DeviceNotAdded != null)
            {
                DeviceNotAdded(this, null);
            }
        }

        private void FireDeviceSettingsNotChecked()
        {
            if (DeviceSettingsNotChecked != null)
            {
                DeviceSettingsNotChecked(this, null);
            }
        }

        /// <summary>
        /// Fills a table of prefix costs and returns the cost in its last cell. When one string is
        /// null or empty the result is the other string's length, and 0 when both are; for example,
        /// a empty and b 'abc' give 3.
        /// </summary>
        private int LevensteinDistance(string a, string b)
        {
            // Exceptions
            if (string.IsNullOrEmpty(a))
            {
                if (!string.IsNullOrEmpty(b))
                {
                    return (b).Length;
                }
                return 0;
            }
            if (string.IsNullOrEmpty(b))
            {
                if (!string.IsNullOrEmpty(a))
                {
                    return (a).Length;
                }
                return 0;
            }
            int i, j;
            int cost;
            int[,] d = new int[a.Length + 1, b.Length + 1];
            int min1;
            int min2;
            int min3;

            // Row 0 and column 0 hold the cost of building a prefix from nothing, one per
            // character.
            for (i = 0; i <= d.GetUpperBound(0); i += 1)
            {
                d[i, 0] = i;
            }

            for (i = 0; i <= d.GetUpperBound(1); i += 1)
            {
                d[0, i] = i;
            }

            for (i = 1; i <= d.GetUpperBound(0); i += 1)
            {
                for (j = 1; j <= d.GetUpperBound(1); j += 1)
                {
                    cost = Convert.ToInt32(!(a[i - 1] == b[j - 1]));

                    min1 = d[i - 1, j] + 1;
                    min2 = d[i, j - 1] + 1;
                    min3 = d[i - 1, j - 1] + 4;
                    d[i, j] = Math.Min(Math.Min(min1, min2), min3);
                }
            }

            return d[d.GetUpperBound(0), d.GetUpperBound(1)];
        }

        /// <summary>
        /// Applies the definition's default user name and password whenever Definition becomes
        /// non-null, unless import supplied the credentials; a null Definition leaves them
        /// unchanged.
        /// </summary>
        void OnDefinitionChanged()
        {
            if (!AuthentificationFieldsSetByImport && Definition != null)
            {
                Username = Definition.DeviceNetworkDefinition.DefaultUserName;
                Password = Definition.DeviceNetworkDefinition.DefaultPassword;
            }
        }

        /// <summary>
        /// Helper method used by devicefinder filter system.
        /// True if e.g. Search String can be found in device address or model name
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool ContainsString(string s)
        {
            // Manufacturer, ModelName and Type are lowercased before the test but s is not, so
            // those fields only match a lowercase s; Address and SerialOrMac are compared
            // case-sensitively as stored. Example: s 'cam' matches a ModelName 'CAM-1', while s
            // 'CAM' does not; the first matching field returns true.
            if (!string.IsNullOrWhiteSpace(Manufacturer) && Manufacturer.ToLower().Contains(s))
                return true;
            if (!string.IsNullOrWhiteSpace(Address) && Address.Contains(s))
                return true;
            if (!string.IsNullOrWhiteSpace(ModelName) && ModelName.ToLower().Contains(s))
                return true;
            if (!string.IsNullOrWhiteSpace(SerialOrMac) && SerialOrMac.Contains(s))
                return true;
            if (!string.IsNullOrWhiteSpace(Type) && Type.ToLower().Contains(s))
                return true;
            return false;
        }
    }
}
