/*
 * Backs a dialog that makes one or more copies of a video server device. The user enters a start
 * host, a name, a copy count and a target device management, and ticks which optional settings to
 * copy. Change callbacks on the dependency properties work out the end IP and an example name, and
 * they set three private invalid flags. Each flag setter re-queries OkCommand, whose CanExecute
 * runs IsOkCommandEnabled and fills ErrorMessageLabel. Executing OkCommand runs
 * FillCopyDeviceInfos, which writes one CopyDeviceInfo per copy into the public CopyDeviceInfos
 * list. In the constructor, OkCommand is created before any property whose callback touches the
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ConfigurationUI
{
    public class HardwareCopyWizardViewModel : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Shared logger for this type; the static callbacks use it when the sender is not this
        /// view model.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Its change callback works out IPAddressEnd from the start address and the copy count,
        /// and sets InvalidIP.
        /// </summary>
        private static readonly DependencyProperty IPAddressStartProperty =
            DependencyProperty.Register(nameof(IPAddressStart),
                typeof(string),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(OnIPAddressStartChanged));

        private static readonly DependencyProperty IPAddressEndProperty =
            DependencyProperty.Register(nameof(IPAddressEnd),
                typeof(string),
                typeof(HardwareCopyWizardViewModel));

        /// <summary>
        /// Its change callback sets InvalidName and refreshes ExampleCameraName.
        /// </summary>
        private static readonly DependencyProperty CameraNameProperty =
            DependencyProperty.Register(nameof(CameraName),
                typeof(string),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(OnCameraNameChanged));

        /// <summary>
        /// Defaults to 1, which is the single-copy case that every callback and FillCopyDeviceInfos
        /// treats specially.
        /// </summary>
        private static readonly DependencyProperty NumberOfCopiesProperty =
            DependencyProperty.Register(nameof(NumberOfCopies),
                typeof(int),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(1, OnNumberOfCopiesChanged));

        private static readonly DependencyProperty UserAndPasswordProperty =
            DependencyProperty.Register(nameof(UserAndPassword),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty DigitalInputsProperty =
            DependencyProperty.Register(nameof(DigitalInputs),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty DigitalOutputsProperty =
            DependencyProperty.Register(nameof(DigitalOutputs),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty RotateImageProperty =
            DependencyProperty.Register(nameof(RotateImage),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty StandardRecordingProperty =
            DependencyProperty.Register(nameof(StandardRecording),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty AlarmRecordingProperty =
            DependencyProperty.Register(nameof(AlarmRecording),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty VideoProfilesProperty =
            DependencyProperty.Register(nameof(VideoProfiles),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        private static readonly DependencyProperty MotionDetectionProperty =
            DependencyProperty.Register(nameof(MotionDetection),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel));

        /// <summary>
        /// Shows the range of generated names, or stays empty for a single copy.
        /// </summary>
        private static readonly DependencyProperty ExampleCameraNameProperty =
            DependencyProperty.Register(nameof(ExampleCameraName),
                typeof(string),
                typeof(HardwareCopyWizardViewModel));

        /// <summary>
        /// Written as a side effect of IsOkCommandEnabled, so it shows the first rule that is
        /// currently failing.
        /// </summary>
        private static readonly DependencyProperty ErrorMessageLabelProperty =
            DependencyProperty.Register(nameof(ErrorMessageLabel),
                typeof(string),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(string.Empty));

        private static readonly DependencyProperty CheckDeviceSettingsEnabledProperty =
            DependencyProperty.Register(nameof(CheckDeviceSettingsEnabled),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(false));

        private static readonly DependencyProperty CheckDeviceSettingsCheckedProperty =
            DependencyProperty.Register(nameof(CheckDeviceSettingsChecked),
                typeof(bool),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Starts as the host label; the constructor swaps in the archive path label for devices in
        /// the allowArchivePath group.
        /// </summary>
        private static readonly DependencyProperty HostOrPathLabelProperty =
            DependencyProperty.Register(nameof(HostOrPathLabel),
                typeof(string),
                typeof(HardwareCopyWizardViewModel),
                new UIPropertyMetadata(Resource1.VSrvGeneralConfigPage_Host_Colon));

        /// <summary>
        /// Toggle state for SelectAllOptions; it is not read back from the individual checkboxes.
        /// </summary>
        private bool _allSelected;
        private long _sourceEntityID;
        private Guid _installationID;

        /// <summary>
        /// All three flags start true, so OkCommand stays disabled until a callback or the
        /// constructor clears them.
        /// </summary>
        private bool _invalidIPProperty = true;
        private bool _invalidNameProperty = true;
        private bool _invalidDMProperty = true;
        /// <summary>
        /// May stay null; every use checks for null first.
        /// </summary>
        private DeviceDefinition _deviceDefinition;

        /// <summary>
        /// Cleared and refilled each time OkCommand executes; read by whoever opened the dialog
        /// once it has closed.
        /// </summary>
        public List<CopyDeviceInfo> CopyDeviceInfos = new List<CopyDeviceInfo>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// Created in the constructor and limited to DeviceManagement entities under the source
        /// device's branch; its SelectedEntry becomes the NewReID of every copy.
        /// </summary>
        public EntitySelectionListViewModel DeviceManagements { get; private set; }


        /// <summary>
        /// Passed to the selection list as its change callback, so the device management rule
        /// follows the user's selection.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            InvalidDM = (DeviceManagements.SelectedEntry == null);
        }

        public RelayCommand SelectAllOptionalParameters { get; private set; }

        public RelayCommand OkCommand { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     IPAddress has changed
        /// </summary>
        public static void OnIPAddressStartChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Works out the end of the address range. With one copy, any non-empty text is
            // accepted and copied unchanged to IPAddressEnd, so a host name also passes. With more
            // copies, the start must parse as an IPAddress and split into four dotted parts.
            HardwareCopyWizardViewModel the_model = source as HardwareCopyWizardViewModel;
            if (the_model == null)
            {
                Log.Error("OnIPAddressStartChanged", @"HardwareCopyWizardViewModel is null");
                return;
            }
            if (the_model.NumberOfCopies == 1)
            {
                if (the_model.IPAddressStart.Length == 0)
                {
                    the_model.InvalidIP = true;
                    return;
                }
                the_model.IPAddressEnd = the_model.IPAddressStart;
                the_model.InvalidIP = false;
                return;
            }

            // With more copies, the last octet of the start is shifted by NumberOfCopies - 1.
            IPAddress numCheck;
            if (IPAddress.TryParse(the_model.IPAddressStart, out numCheck))
            {
                var parts = the_model.IPAddressStart.Split('.');
                if (parts.Length == 4)
                {
                    int lastAdressPart;
                    int.TryParse(parts[3], out lastAdressPart);
                    lastAdressPart = lastAdressPart + the_model.NumberOfCopies - 1;
                    if (lastAdressPart > 255)
                    {
                        the_model.InvalidIP = true;
                    }
                    else
                    {
                        the_model.InvalidIP = false;
                    }
                    parts[3] = lastAdressPart.ToString();
                    the_model.IPAddressEnd = $"{parts[0]}.{parts[1]}.{parts[2]}.{parts[3]}";
                    return;
                }

                // Reached for addresses that parse but do not split into four dotted parts, such
                // as IPv6.
                the_model.InvalidIP = true;
                return;
            }
            else
            {
                the_model.InvalidIP = true;
                return;
            }
        }

        #region Properties

        public string HostOrPathLabel
        {
            get { return (string) GetValue(HostOrPathLabelProperty); }
            set { SetValue(HostOrPathLabelProperty, value); }
        }

        public bool CheckDeviceSettingsEnabled
        {
            get { return (bool) GetValue(CheckDeviceSettingsEnabledProperty); }
            set { SetValue(CheckDeviceSettingsEnabledProperty, value); }
        }


        public bool CheckDeviceSettingsChecked
        {
            get { return (bool) GetValue(CheckDeviceSettingsCheckedProperty); }
            set { SetValue(CheckDeviceSettingsCheckedProperty, value); }
        }


        public string ErrorMessageLabel
        {
            get { return (string) GetValue(ErrorMessageLabelProperty); }
            set { SetValue(ErrorMessageLabelProperty, value); }
        }


        /// <summary>
        ///     Device IP-Start address (input field of view)
        /// </summary>
        public string IPAddressStart
        {
            get { return (string) GetValue(IPAddressStartProperty); }
            set { SetValue(IPAddressStartProperty, value); }
        }

        /// <summary>
        ///     Device IP-End address (output field of view)
        /// </summary>
        public string IPAddressEnd
        {
            get { return (string) GetValue(IPAddressEndProperty); }
            set { SetValue(IPAddressEndProperty, value); }
        }

        /// <summary>
        ///     Camera-Name (input-Name)
        /// </summary>
        public string CameraName
        {
            get { return (string) GetValue(CameraNameProperty); }
            set { SetValue(CameraNameProperty, value); }
        }

        /// <summary>
        /// Gets its sender from the CameraName callback and also from OnNumberOfCopiesChanged, so
        /// the name rule is checked again when the count changes.
        /// </summary>
        public static void OnCameraNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            HardwareCopyWizardViewModel the_model = source as HardwareCopyWizardViewModel;
            if (the_model == null)
            {
                Log.Error("OnCameraNameChanged", @"HardwareCopyWizardViewModel is null");
                return;
            }

            // An empty name blocks OkCommand through InvalidName.
            if (the_model.CameraName.Length == 0)
            {
                the_model.InvalidName = true;
            }
            else
            {
                the_model.InvalidName = false;
            }

            if (the_model.NumberOfCopies == 1)
            {
                the_model.ExampleCameraName = string.Empty;
                return;
            }

            // With CameraName "Cam" and 3 copies this shows "Cam #0 - Cam #2", matching the names
            // that FillCopyDeviceInfos gives the first and last copy.
            the_model.ExampleCameraName = string.Format("{0} #0 - {1} #{2}", the_model.CameraName, the_model.CameraName,
                (the_model.NumberOfCopies - 1).ToString());
        }

        /// <summary>
        ///     Examples camera name
        /// </summary>
        public string ExampleCameraName
        {
            get { return (string) GetValue(ExampleCameraNameProperty); }
            set { SetValue(ExampleCameraNameProperty, value); }
        }

        /// <summary>
        ///     Number of copies
        /// </summary>
        public int NumberOfCopies
        {
            get { return (int) GetValue(NumberOfCopiesProperty); }
            set { SetValue(NumberOfCopiesProperty, value); }
        }

        /// <summary>
        ///     Copy user and password
        /// </summary>
        public bool UserAndPassword
        {
            get { return (bool) GetValue(UserAndPasswordProperty); }
            set { SetValue(UserAndPasswordProperty, value); }
        }

        /// <summary>
        ///     Copy digital inputs
        /// </summary>
        public bool DigitalInputs
        {
            get { return (bool) GetValue(DigitalInputsProperty); }
            set { SetValue(DigitalInputsProperty, value); }
        }

        /// <summary>
        ///     Copy digital outputs
        /// </summary>
        public bool DigitalOutputs
        {
            get { return (bool) GetValue(DigitalOutputsProperty); }
            set { SetValue(DigitalOutputsProperty, value); }
        }

        /// <summary>
        ///     Copy image rotation
        /// </summary>
        public bool RotateImage
        {
            get { return (bool) GetValue(RotateImageProperty); }
            set { SetValue(RotateImageProperty, value); }
        }

        /// <summary>
        ///     Copy standard recording
        /// </summary>
        public bool StandardRecording
        {
            get { return (bool) GetValue(StandardRecordingProperty); }
            set { SetValue(StandardRecordingProperty, value); }
        }

        /// <summary>
        ///     Copy alarm recording
        /// </summary>
        public bool AlarmRecording
        {
            get { return (bool) GetValue(AlarmRecordingProperty); }
            set { SetValue(AlarmRecordingProperty, value); }
        }

        /// <summary>
        ///     Copy video profiles
        /// </summary>
        public bool VideoProfiles
        {
            get { return (bool) GetValue(VideoProfilesProperty); }
            set { SetValue(VideoProfilesProperty, value); }
        }


        /// <summary>
        ///     Copy motion detection
        /// </summary>
        public bool MotionDetection
        {
            get { return (bool) GetValue(MotionDetectionProperty); }
            set { SetValue(MotionDetectionProperty, value); }
        }

        /// <summary>
        ///     Number of copies changed
        /// </summary>
        public static void OnNumberOfCopiesChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // A new count changes both the example name and the end address, so the name callback
            // and the IP callback run again here. Neither callback reads e.
            HardwareCopyWizardViewModel the_model = source as HardwareCopyWizardViewModel;
            if (the_model == null)
            {
                Log.Error("OnNumberOfCopiesChanged", @"HardwareCopyWizardViewModel is null");
                return;
            }
            OnCameraNameChanged(source, e);
            // Repeats what OnCameraNameChanged just set, giving the same result.
            if (the_model.NumberOfCopies == 1)
            {
                the_model.ExampleCameraName = string.Empty;
            }
            else
            {
                the_model.ExampleCameraName = string.Format("{0} #0 - {1} #{2}", the_model.CameraName,
                    the_model.CameraName, (the_model.NumberOfCopies - 1).ToString());
            }
            // Runs last so that IPAddressEnd and InvalidIP reflect the new count, for example
            // moving from the single-copy rule to the octet range check.
            OnIPAddressStartChanged(source, e);
        }

        /// <summary>
        /// Each set, even to the same value, makes OkCommand re-run IsOkCommandEnabled. This
        /// refreshes both the button state and ErrorMessageLabel.
        /// </summary>
        private bool InvalidIP
        {
            get => _invalidIPProperty;
            set
            {
                _invalidIPProperty = value;
                OkCommand.FireCanExecuteChanged();
            }
        }

        private bool InvalidName
        {
            get => _invalidNameProperty;
            set
            {
                _invalidNameProperty = value;
                OkCommand.FireCanExecuteChanged();
            }
        }

        private bool InvalidDM
        {
            get => _invalidDMProperty;
            set
            {
                _invalidDMProperty = value;
                OkCommand.FireCanExecuteChanged();
            }
        }

        #endregion Properties

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// Sets up commands and fields from the source device. If sourceEntity is null, or its
        /// installation cannot be found, it returns early, leaving later members such as
        /// DeviceManagements unassigned.
        /// </summary>
        public HardwareCopyWizardViewModel(VideoServerEntity sourceEntity, string copyName)
        {
            if (sourceEntity == null)
            {
                Log.Warn("HardwareCopyWizardViewModel", "Parameter VideoServerEntity is null");
                return;
            }

            _installationID = sourceEntity.InstallationID;

            // Must be assigned before CameraName and IPAddressStart are set below, because their
            // callbacks reach the flag setters, which call OkCommand.
            OkCommand = new RelayCommand(obj =>
            {
                FillCopyDeviceInfos();
            }, obj =>
            {
                return IsOkCommandEnabled();
            });

            _sourceEntityID = sourceEntity.ID;

            // Triggers OnCameraNameChanged, which sets InvalidName from copyName.
            CameraName = copyName;

            // Load device managements and device managements
            InstallationFacade installationFacade =
                InstallationManager.GetInstance().GetInstallation(sourceEntity.InstallationID);

            if (installationFacade == null)
            {
                Log.Warn("HardwareCopyWizardViewModel", "InstallationFacade is null");
                return;
            }
            LightweightEntity lightweightSource = installationFacade.EntityAgent.GetLightweightEntity(sourceEntity.ID);
            // The selection list below starts from this branch ID.
            long branchId = lightweightSource.GetBranchID(); // beginn from device root folder

            DeviceManagements = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(sourceEntity.InstallationID)
                    .EntityAgent,
                branchId,
                EntitySelectionBranches.AllFolders,
                new List<EntityType>
                {
                    EntityType.DeviceManagement
                },
                dm => false,
                // exclude "used devices"
                dm => true, // include available
                false,
                OnDeviceManagementsChange,
                false);

            SelectAllOptionalParameters = new RelayCommand(SelectAllOptions);

            // Triggers OnIPAddressStartChanged with the default count of 1, so IPAddressEnd starts
            // equal to the source host.
            IPAddressStart = sourceEntity.HardwareHost;
            _deviceDefinition =
                new DeviceDefinitionHelper().GetVideoServerDeviceDefinition(lightweightSource, alternativeVideoServerEntityType: (EntityType) (-1));
            // Matches the registered default, so the value is unchanged and no change callback
            // runs.
            NumberOfCopies = 1;

            // Initial tick state comes from configuration. The box is enabled only for device
            // definitions in the HasHardwareParamValidation group.
            CheckDeviceSettingsChecked = ConfigurationManager.Conf.CheckDeviceSettingsHardwareCopyWizard;

            CheckDeviceSettingsEnabled = _deviceDefinition != null &&
                                         _deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.HasHardwareParamValidation);

            // For archive path devices, the host field holds a path; IsOkCommandEnabled then
            // ignores InvalidIP.
            if (_deviceDefinition != null && _deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.allowArchivePath))
            {
                HostOrPathLabel = Resource1.Configuration_Archive_Path;
            }

            IPAddress numCheck;
            if (IPAddress.TryParse(IPAddressStart, out numCheck))
            {
                var parts = sourceEntity.HardwareHost.Split('.');
                if (parts.Length == 4)
                {
                    int actualOctet = Convert.ToInt32(parts[3]) + 1;
                    parts[3] = actualOctet.ToString();
                    IPAddressStart = $"{parts[0]}.{parts[1]}.{parts[2]}.{parts[3]}";
                    parts[3] = actualOctet.ToString();
                    IPAddressEnd = $"{parts[0]}.{parts[1]}.{parts[2]}.{parts[3]}";
                }
            }
            else
            {
                // Addresses that do not parse, such as host names or paths, are kept as they are
                // for both ends.
                IPAddressEnd = IPAddressStart;
            }

            // The flag is set directly here because the selection callback only runs on later
            // changes.
            InvalidDM = DeviceManagements.SelectedEntry == null;
            ExampleCameraName = string.Empty;
        }

        /// <summary>
        /// Flips all eight copy options together. The first call ticks them all and the next clears
        /// them all, whatever the user ticked in between. Calls from other threads are redirected
        /// to the dispatcher.
        /// </summary>
        public void SelectAllOptions(object state)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => { SelectAllOptions(state); });
                return;
            }

            _allSelected = !_allSelected;
            UserAndPassword = _allSelected;
            DigitalInputs = _allSelected;
            DigitalOutputs = _allSelected;
            RotateImage = _allSelected;
            StandardRecording = _allSelected;
            AlarmRecording = _allSelected;
            VideoProfiles = _allSelected;
            MotionDetection = _allSelected;
        }

        public void FillCopyDeviceInfos()
        {
            CopyDeviceInfos.Clear();

            for (int i = 0; i < NumberOfCopies; i++)
            {
                var info = new CopyDeviceInfo();
                info.CopyAlarmRecording = AlarmRecording;
                info.CopyAuthorization = UserAndPassword;
                info.CopyDigitalInputs = DigitalInputs;
                info.CopyDigitalOutputs = DigitalOutputs;
                info.CopyMotionDetection = MotionDetection;
                info.CopyRotateImage = RotateImage;
                info.CopyStandardRecording = StandardRecording;
                info.CopyVideoProfiles = VideoProfiles;
                // Relies on a selected device management, which InvalidDM ensures before OkCommand
                // can execute.
                info.NewReID = DeviceManagements.SelectedEntry.ID;
                info.OriginalDeviceID = _sourceEntityID;
                info.NewPort = -1;
                if (NumberOfCopies == 1)
                {
                    info.NewName = CameraName;
                }
                else
                {
                    info.NewName = CameraName + " #" + i.ToString();
                }
                if (NumberOfCopies == 1)
                {
                    info.NewHost = IPAddressStart;
                }
                else
                {
                    // A host that does not have four dotted parts is reused for every copy. A last
                    // part that does not parse counts as 0.
                    var parts = IPAddressStart.Split('.');
                    if (parts.Length == 4)
                    {
                        int lastPart;
                        int.TryParse(parts[3], out lastPart);
                        parts[3] = (lastPart + i).ToString();
                        info.NewHost = string.Format("{0}.{1}.{2}.{3}", parts[0], parts[1], parts[2], parts[3]);
                    }
                    else
                    {
                        info.NewHost = IPAddressStart;
                    }
                }

                CopyDeviceInfos.Add(info);
            }
        }

        /// <summary>
        /// Checks the rules in a fixed order: IP first (skipped for archive path devices), then
        /// name, then device management. Only the first failing rule's message appears in
        /// ErrorMessageLabel.
        /// </summary>
        private bool IsOkCommandEnabled()
        {
            if (InvalidIP && (_deviceDefinition == null || !_deviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.allowArchivePath)))
            {
                ErrorMessageLabel = Resource1.HwCopyWizardView_NotSupported;
                return false;
            }

            if (InvalidName)
            {
                ErrorMessageLabel = Resource1.HwCopyWizardView_InvalidName;
                return false;
            }

            if (InvalidDM)
            {
                ErrorMessageLabel = Resource1.HwCopyWizardView_NoDeviceManagerSelected;
                return false;
            }

            ErrorMessageLabel = string.Empty;
            return true;
        }

        /// <summary>
        /// Returns null when the installation or its entity agent cannot be found, true when the
        /// name is unique, and false after showing an info dialog. unformattedNotUniqueNameMessage
        /// is formatted with proposedNewName as its {0} argument.
        /// </summary>
        public bool? CheckUniqueNameForType(EntityType type, string unformattedNotUniqueNameMessage,
            string proposedNewName)
        {
            var theInstallation = InstallationManager.GetInstance().GetInstallation(_installationID);
            if (theInstallation == null)
            {
                Log.Warn("CheckUniqueNameForType", "Installationfacade is null");
                return null;
            }

            IEntityAgent theEntityAgent = theInstallation.EntityAgent;
            if (theEntityAgent == null)
            {
                Log.Warn("CheckUniqueNameForType", "EntityAgent instance is null");
                return null;
            }

            bool returnValue = theEntityAgent.CheckNameIsUniqueForEntityType(proposedNewName, type, -1);
            if (returnValue == false)
            {
                string message = string.Format(unformattedNotUniqueNameMessage, proposedNewName);
                string title = Resource1.AddEntityNameNotUniqueDescription;
                VmsDialogs.ShowInfo(message, title);
            }
            return returnValue;
        }
        #endregion Nested Types
    }
}
