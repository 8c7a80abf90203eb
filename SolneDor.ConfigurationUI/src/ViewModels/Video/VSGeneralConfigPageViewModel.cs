/*
 * Backs a WPF settings page for one or more video sources edited together. UpdateViewModel copies
 * each setting from the IMultiVideoSourceConfiguration given to the constructor into a
 * MultiConfigViewModel held in a dependency property, and it also adds missing action children and
 * prunes preset actions. The user edits those wrappers directly or, for four event actions,
 * through a modal choice dialog fed by a lazily built action tree. DataValid and DataReasonable
 * check the wrappers, and UpdateEntity copies them back. UpdateViewModel must run before
 * UpdateEntity or DataValid, and MultiVideoServerConfiguration must be assigned before it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;
using System.Windows;
using SolneDor.Media;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.GridObjects;
using VideoCameraDefinition = SolneDor.Base.VideoCameraDefinition;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public class VSGeneralConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Hides the inherited log member with a logger created for this type, using the new
        /// modifier so the compiler accepts the shadowing.
        /// </summary>
        private static new readonly SolneDor.Base.ILogger log = SolneDor.Base.LoggerFactory.GetLogger(typeof(VSGeneralConfigPageViewModel));

        #region Dependency Properties
        // Here are the MultiConfig entities
        static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(MultiConfigViewModel<string>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Every wrapper property in this region is registered with OnPagePropertyChanged. The
        /// callback fires when a different wrapper instance is stored: on the first UpdateViewModel
        /// for most of them, and on every load for InactivityActionTimeout, which is rebuilt each
        /// time. Edits to a value inside an existing wrapper do not reach it and go through the
        /// wrapper's ValueChanged delegate instead.
        /// </summary>
        static readonly DependencyProperty StreamVideoAudioProperty =
            DependencyProperty.Register("StreamVideoAudio", typeof(MultiConfigViewModel<StreamStartMode>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Holds the numeric source ID. When UpdateEntity cannot read it back, it writes -1 into
        /// the source's ID value instead.
        /// </summary>
        static readonly DependencyProperty CameraIdProperty =
            DependencyProperty.Register("CameraId", typeof(MultiConfigViewModel<int>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(MultiConfigViewModel<string>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        static readonly DependencyProperty ShowDateTimeProperty =
            DependencyProperty.Register("ShowDateTime", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Camera type changes go to OnMultiConfigValueCameraTypeChanged rather than the common
        /// change handler, because they also reset the external device and may switch on camera
        /// control.
        /// </summary>
        static readonly DependencyProperty CamTypeProperty =
            DependencyProperty.Register("CamType", typeof(MultiConfigViewModel<VideoCameraDefinition>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        static readonly DependencyProperty SensitivityProperty =
            DependencyProperty.Register("Sensitivity", typeof(MultiConfigViewModel<long>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        static readonly DependencyProperty StreamingPriorityProperty =
            DependencyProperty.Register("StreamingPriority", typeof(MultiConfigViewModel<StreamingPriority>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Changes to this flag go to OnMultiConfigValueControlCameraChanged, which can show a
        /// digital preset warning and renames the preset page.
        /// </summary>
        static readonly DependencyProperty ControlCameraProperty =
            DependencyProperty.Register("ControlCamera", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty RotateArrowButtonsProperty =
            DependencyProperty.Register("RotateArrowButtons", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty AlignCameraProperty =
            DependencyProperty.Register("AlignCamera", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty DewarpingLenseProperty =
            DependencyProperty.Register("DewarpingLense", typeof(MultiConfigViewModel<DewarpingLense>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty DewarpingTypeProperty =
            DependencyProperty.Register("DewarpingType", typeof(MultiConfigViewModel<DewarpingTypeElement>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty DewarpingOrientationProperty =
            DependencyProperty.Register("DewarpingOrientation", typeof(MultiConfigViewModel<DewarpingOrientionElement>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty InactivityActionProperty =
            DependencyProperty.Register("InactivityAction", typeof(MultiConfigViewModel<VsInactivityAction>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Unlike the other wrappers this one holds seconds while the stored action holds
        /// milliseconds, and UpdateViewModel replaces the whole wrapper on each load instead of
        /// refreshing it in place.
        /// </summary>
        static readonly DependencyProperty InactivityActionTimeoutProperty =
            DependencyProperty.Register("InactivityActionTimeout", typeof(MultiConfigViewModel<long>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty VideoStreamingStartActionProperty =
            DependencyProperty.Register("VideoStreamingStartAction", typeof(MultiConfigViewModel<VsStartAction>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty VideoStreamingStopActionProperty =
            DependencyProperty.Register("VideoStreamingStopAction", typeof(MultiConfigViewModel<VsStopAction>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Registered without a change callback, unlike the wrapper properties around it.
        /// </summary>
        static readonly DependencyProperty VideoStreamingStopTextProperty =
            DependencyProperty.Register("VideoStreamingStopText", typeof(string),
            typeof(VSGeneralConfigPageViewModel));

        static readonly DependencyProperty NetworkFailureActionProperty =
            DependencyProperty.Register("NetworkFailureAction", typeof(MultiConfigViewModel<VsNetworkFailureAction>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty NetworkFailureActionDeadtimeProperty =
            DependencyProperty.Register("NetworkFailureActionDeadtime", typeof(MultiConfigViewModel<long>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Its CLR setter is private, so outside code can only change the chosen device through the
        /// wrapper's Value; the camera-type handler sets that Value to null.
        /// </summary>
        static readonly DependencyProperty ExternalControlDevicesProperty =
            DependencyProperty.Register("ExternalControlDevices", typeof(MultiConfigViewModel<LightweightEntity>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty CustomIconsProperty =
            DependencyProperty.Register("CustomIcons", typeof(MultiConfigViewModel<ImageIdentifier>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(MultiConfigViewModel<bool>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty ImageRotationProperty =
            DependencyProperty.Register("ImageRotation", typeof(MultiConfigViewModel<int>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        static readonly DependencyProperty PTZModeProperty =
            DependencyProperty.Register("PTZMode", typeof(MultiConfigViewModel<PTZMode>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        /// <summary>
        /// Feature flags of the source, loaded and saved like the other wrappers and checked by no
        /// rule in DataValid.
        /// </summary>
        static readonly DependencyProperty VsFeaturesProperty =
            DependencyProperty.Register("VsFeatures", typeof(MultiConfigViewModel<VsFeatures>),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        // End of MultiConfig entities
        public static readonly DependencyProperty IsConvertCommandVisibleProperty =
            DependencyProperty.Register("IsConvertCommandVisible", typeof(bool),
            typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(true));


        /// <summary>
        /// Defaults to true from its metadata; InitCommands clears it for multi-configurations and
        /// OpenCameraConverterCommandHandler clears it after the converter is opened.
        /// </summary>
        public bool IsConvertCommandVisible
        {
            get { return (bool)GetValue(IsConvertCommandVisibleProperty); }
            set { SetValue(IsConvertCommandVisibleProperty, value); }
        }

        public ICameraGridObject Cam;
        /// <summary>
        /// The configuration being edited, assigned once by the constructor before InitCommands
        /// reads it. Its DeviceDefinitions, VideoServers and OriginalVideoSources are read at the
        /// same index as VideoSources, so the helper methods below depend on those lists lining up.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSource;

        // Mixed and server side configurations
        public MultiVideoServerConfiguration MultiVideoServerConfiguration;
        #endregion

        // commands
        public ICommand InactivityActionCommand { get; private set; }
        /// <summary>
        /// Each of the four action commands opens the activity choice dialog for one event; all
        /// share ActionButtonPressedHandler, which tells them apart by comparing the command
        /// instance.
        /// </summary>
        public ICommand StartActionCommand { get; private set; }
        public ICommand StopActionCommand { get; private set; }
        public ICommand NetworkFailureActionCommand { get; private set; }

        /// <summary>
        /// The setter is protected, so a derived page can replace the converter command that
        /// InitCommands installs.
        /// </summary>
        public ICommand OpenCameraConverterCommand { get; protected set; }

        // set of Properties
        public MultiConfigViewModel<string> Name
        {
            get { return (MultiConfigViewModel<string>)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public MultiConfigViewModel<StreamStartMode> StreamVideoAudio
        {
            get { return (MultiConfigViewModel<StreamStartMode>)GetValue(StreamVideoAudioProperty); }
            set { SetValue(StreamVideoAudioProperty, value); }
        }

        public MultiConfigViewModel<LightweightEntity> ExternalControlDevices
        {
            get { return (MultiConfigViewModel<LightweightEntity>)GetValue(ExternalControlDevicesProperty); }
            private set { SetValue(ExternalControlDevicesProperty, value); }
        }

        public MultiConfigViewModel<ImageIdentifier> CustomIcons
        {
            get { return (MultiConfigViewModel<ImageIdentifier>)GetValue(CustomIconsProperty); }
            set { SetValue(CustomIconsProperty, value); }
        }

        public MultiConfigViewModel<int> CameraId
        {
            get { return (MultiConfigViewModel<int>)GetValue(CameraIdProperty); }
            set { SetValue(CameraIdProperty, value); }
        }

        public MultiConfigViewModel<int> ImageRotation
        {
            get { return (MultiConfigViewModel<int>)GetValue(ImageRotationProperty); }
            set { SetValue(ImageRotationProperty, value); }
        }

        public MultiConfigViewModel<DewarpingLense> DewarpingLense
        {
            get { return (MultiConfigViewModel<DewarpingLense>)GetValue(DewarpingLenseProperty); }
            set { SetValue(DewarpingLenseProperty, value); }
        }

        public MultiConfigViewModel<DewarpingTypeElement> DewarpingType
        {
            get { return (MultiConfigViewModel<DewarpingTypeElement>)GetValue(DewarpingTypeProperty); }
            set { SetValue(DewarpingTypeProperty, value); }
        }

        public MultiConfigViewModel<DewarpingOrientionElement> DewarpingOrientation
        {
            get { return (MultiConfigViewModel<DewarpingOrientionElement>)GetValue(DewarpingOrientationProperty); }
            set { SetValue(DewarpingOrientationProperty, value); }
        }

        public MultiConfigViewModel<PTZMode> PTZMode
        {
            get { return (MultiConfigViewModel<PTZMode>)GetValue(PTZModeProperty); }
            set { SetValue(PTZModeProperty, value); }
        }

        public MultiConfigViewModel<bool> ShowTitle
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        public MultiConfigViewModel<string> Title
        {
            get { return (MultiConfigViewModel<string>)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public MultiConfigViewModel<bool> ShowDateTime
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ShowDateTimeProperty); }
            set { SetValue(ShowDateTimeProperty, value); }
        }

        public MultiConfigViewModel<long> Sensitivity
        {
            get { return (MultiConfigViewModel<long>)GetValue(SensitivityProperty); }
            set { SetValue(SensitivityProperty, value); }
        }

        public MultiConfigViewModel<bool> ControlCamera
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ControlCameraProperty); }
            set { SetValue(ControlCameraProperty, value); }
        }

        public MultiConfigViewModel<bool> RotateArrowButtons
        {
            get { return (MultiConfigViewModel<bool>)GetValue(RotateArrowButtonsProperty); }
            set { SetValue(RotateArrowButtonsProperty, value); }
        }

        public MultiConfigViewModel<bool> AlignCamera
        {
            get { return (MultiConfigViewModel<bool>)GetValue(AlignCameraProperty); }
            set { SetValue(AlignCameraProperty, value); }
        }

        public MultiConfigViewModel<StreamingPriority> StreamingPriority
        {
            get { return (MultiConfigViewModel<StreamingPriority>)GetValue(StreamingPriorityProperty); }
            set { SetValue(StreamingPriorityProperty, value); }
        }

        public MultiConfigViewModel<VsInactivityAction> InactivityAction
        {
            get { return (MultiConfigViewModel<VsInactivityAction>)GetValue(InactivityActionProperty); }
            set { SetValue(InactivityActionProperty, value); }
        }

        public MultiConfigViewModel<VsFeatures> VsFeatures
        {
            get { return (MultiConfigViewModel<VsFeatures>)GetValue(VsFeaturesProperty); }
            set { SetValue(VsFeaturesProperty, value); }
        }

        /// <summary>
        /// The four Items tuples drive the display of a chosen action: Item1 is the action entity
        /// and Item2 its service, or Item1 is null and Item2 is a placeholder entity whose caption
        /// is shown instead. They have no change callback and are set only by UpdateViewModel.
        /// </summary>
        public static readonly DependencyProperty InactivityActionItemsProperty =
            DependencyProperty.Register("InactivityActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        public Tuple<LightweightEntity, LightweightEntity> InactivityActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(InactivityActionItemsProperty); }
            set { SetValue(InactivityActionItemsProperty, value); }
        }

        public static readonly DependencyProperty NetworkFailureActionItemsProperty =
            DependencyProperty.Register("NetworkFailureActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        public Tuple<LightweightEntity, LightweightEntity> NetworkFailureActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(NetworkFailureActionItemsProperty); }
            set { SetValue(NetworkFailureActionItemsProperty, value); }
        }

        public MultiConfigViewModel<long> InactivityActionTimeout
        {
            get { return (MultiConfigViewModel<long>)GetValue(InactivityActionTimeoutProperty); }
            set { SetValue(InactivityActionTimeoutProperty, value); }
        }

        public MultiConfigViewModel<VsStartAction> VideoStreamingStartAction
        {
            get { return (MultiConfigViewModel<VsStartAction>)GetValue(VideoStreamingStartActionProperty); }
            set { SetValue(VideoStreamingStartActionProperty, value); }
        }

        public static readonly DependencyProperty VideoStreamingStartActionItemsProperty =
            DependencyProperty.Register("VideoStreamingStartActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        public Tuple<LightweightEntity, LightweightEntity> VideoStreamingStartActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(VideoStreamingStartActionItemsProperty); }
            set { SetValue(VideoStreamingStartActionItemsProperty, value); }
        }

        public static readonly DependencyProperty VideoStreamingStopActionItemsProperty =
            DependencyProperty.Register("VideoStreamingStopActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        public Tuple<LightweightEntity, LightweightEntity> VideoStreamingStopActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(VideoStreamingStopActionItemsProperty); }
            set { SetValue(VideoStreamingStopActionItemsProperty, value); }
        }

        public MultiConfigViewModel<VsStopAction> VideoStreamingStopAction
        {
            get { return (MultiConfigViewModel<VsStopAction>)GetValue(VideoStreamingStopActionProperty); }
            set { SetValue(VideoStreamingStopActionProperty, value); }
        }

        /// <summary>
        /// Marked Obsolete, so the compiler warns on any use of this wrapper.
        /// </summary>
        [Obsolete]
        public string VideoStreamingStopText
        {
            get { return (string)GetValue(VideoStreamingStopTextProperty); }
            set { SetValue(VideoStreamingStopTextProperty, value); }
        }

        public MultiConfigViewModel<VsNetworkFailureAction> NetworkFailureAction
        {
            get { return (MultiConfigViewModel<VsNetworkFailureAction>)GetValue(NetworkFailureActionProperty); }
            set { SetValue(NetworkFailureActionProperty, value); }
        }

        public MultiConfigViewModel<long> NetworkFailureActionDeadtime
        {
            get { return (MultiConfigViewModel<long>)GetValue(NetworkFailureActionDeadtimeProperty); }
            set { SetValue(NetworkFailureActionDeadtimeProperty, value); }
        }

        public MultiConfigViewModel<VideoCameraDefinition> CamType
        {
            get { return (MultiConfigViewModel<VideoCameraDefinition>)GetValue(CamTypeProperty); }
            set { SetValue(CamTypeProperty, value); }
        }

        public MultiConfigViewModel<bool> Enabled
        {
            get { return (MultiConfigViewModel<bool>)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// True only when every video source of every multi-source in MultiVideoServerConfiguration
        /// resolves to an entity on branch 0. For example, two sources on branch 0 give true, while
        /// branches 0 and 4 give false. An empty set yields true. It is recomputed on every read,
        /// and each tree getter reads it twice.
        /// </summary>
        bool HideSubBranchesInAvailableActions
        {
            get
            {
                bool hideSubsInAvailableActions = true;
                foreach (var multiVideoservers in MultiVideoServerConfiguration.MultiVideoSources)
                {
                    foreach (VideoSourceEntity vs in multiVideoservers.VideoSources)
                    {
                        // A source the entity agent cannot resolve returns null and is left out of
                        // the check instead of forcing false.
                        LightweightEntity l = EntityAgent.GetLightweightEntity(vs.ID);
                        if (l != null)
                        {
                            hideSubsInAvailableActions = hideSubsInAvailableActions && l.GetBranchID() == 0;
                        }
                    }
                }
                return hideSubsInAvailableActions;
            }
        }

        ActionTreeViewModel _availableInactivityActionsProperty;
        /// <summary>
        /// Built on first read and then cached for the life of the page. While SingleInstallationID
        /// is empty or SingleBranchID is -1 it returns null and builds nothing, so a later read
        /// tries again. The tree has one expanded root for the branch entity and shows only action
        /// types IsInactivityAction accepts.
        /// </summary>
        public ActionTreeViewModel AvailableInactivityActions
        {
            get
            {
                var installationID = VideoSource.SingleInstallationID;
                var branchID = VideoSource.SingleBranchID;
                if (_availableInactivityActionsProperty == null && installationID != Guid.Empty && branchID != -1)
                {
                    _availableInactivityActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsInactivityAction);
                    var root = new ActionTreeNodeViewModel(_availableInactivityActionsProperty, HideSubBranchesInAvailableActions, IsInactivityAction);
                    // The branch entity comes from the installation named by SingleInstallationID
                    // through InstallationManager, not from this page's EntityAgent.
                    root.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID));
                    root.IsExpanded = true;
                    _availableInactivityActionsProperty.Roots.Add(root);
                }
                return _availableInactivityActionsProperty;
            }
        }

        ActionTreeViewModel _availableStartActionsProperty;
        /// <summary>
        /// Built and cached like AvailableInactivityActions, with IsStartAction as the type filter.
        /// </summary>
        public ActionTreeViewModel AvailableStartActions
        {
            get
            {
                var installationID = VideoSource.SingleInstallationID;
                var branchID = VideoSource.SingleBranchID;
                if (_availableStartActionsProperty == null && installationID != Guid.Empty && branchID != -1)
                {
                    _availableStartActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsStartAction);
                    var root = new ActionTreeNodeViewModel(_availableStartActionsProperty, HideSubBranchesInAvailableActions, IsStartAction);
                    root.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID));
                    root.IsExpanded = true;
                    _availableStartActionsProperty.Roots.Add(root);
                }
                return _availableStartActionsProperty;
            }
        }

        ActionTreeViewModel _availableStopActionsProperty;
        /// <summary>
        /// Built and cached like AvailableInactivityActions, with IsStopAction as the type filter.
        /// </summary>
        public ActionTreeViewModel AvailableStopActions
        {
            get
            {
                var installationID = VideoSource.SingleInstallationID;
                var branchID = VideoSource.SingleBranchID;
                if (_availableStopActionsProperty == null && installationID != Guid.Empty && branchID != -1)
                {
                    _availableStopActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsStopAction);
                    var root = new ActionTreeNodeViewModel(_availableStopActionsProperty, HideSubBranchesInAvailableActions, IsStopAction);
                    root.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID));
                    root.IsExpanded = true;
                    _availableStopActionsProperty.Roots.Add(root);
                }
                return _availableStopActionsProperty;
            }
        }

        ActionTreeViewModel _availableNetworkFailureActionsProperty;
        /// <summary>
        /// Built and cached like AvailableInactivityActions, with IsNetworkFailureAction as the
        /// type filter.
        /// </summary>
        public ActionTreeViewModel AvailableNetworkFailureActions
        {
            get
            {
                var installationID = VideoSource.SingleInstallationID;
                var branchID = VideoSource.SingleBranchID;
                if (_availableNetworkFailureActionsProperty == null && installationID != Guid.Empty && branchID != -1)
                {
                    _availableNetworkFailureActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsNetworkFailureAction);
                    var root = new ActionTreeNodeViewModel(_availableNetworkFailureActionsProperty, HideSubBranchesInAvailableActions, IsNetworkFailureAction);
                    root.SetModel(InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntity(branchID));
                    root.IsExpanded = true;
                    _availableNetworkFailureActionsProperty.Roots.Add(root);
                }
                return _availableNetworkFailureActionsProperty;
            }
        }

        /// <summary>
        /// VideoSource is stored before InitCommands because InitCommands reads
        /// VideoSource.IsMultiConfig. IgnoreModified is raised for the setup and lowered at the
        /// end, the same bracketing UpdateViewModel uses. Every wrapper property stays null until
        /// UpdateViewModel runs.
        /// </summary>
        public VSGeneralConfigPageViewModel(IMultiVideoSourceConfiguration videoSource)
        {
            IgnoreModified = true;
            this.VideoSource = videoSource;
            PageCaption = Resource1.ConfigurationMenuSec1Con1;
            InitCommands();
            IgnoreModified = false;
        }

        /// <summary>
        /// Disposes only the action trees that a getter actually built; a tree that was never read
        /// is still null and is skipped.
        /// </summary>
        public override void Dispose()
        {
            if (_availableInactivityActionsProperty != null)
                _availableInactivityActionsProperty.Dispose();
            if (_availableStartActionsProperty != null)
                _availableStartActionsProperty.Dispose();
            if (_availableStopActionsProperty != null)
                _availableStopActionsProperty.Dispose();
            if (_availableNetworkFailureActionsProperty != null)
                _availableNetworkFailureActionsProperty.Dispose();
        }

        /// <summary>
        /// Accepts any action type except five: server shutdown or restart, server logout, set
        /// preset on a client, confirm alarm, and client shutdown or restart. It filters the
        /// inactivity tree and is checked again on the dialog result before an inactivity action is
        /// stored as enabled.
        /// </summary>
        private bool IsInactivityAction(EntityType actionType)
        {
            return !actionType.Equals(EntityTypes.ServerShutdownRestartActionComponent) &&
                !actionType.Equals(EntityTypes.ServerLogoutActionComponent) &&
                    !actionType.Equals(EntityTypes.SetPresetClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ConfirmAlarmClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ClientShutdownRestartActionComponent);
        }
        /// <summary>
        /// Applies the same five exclusions as IsInactivityAction and is used here only as the
        /// filter of the start-action tree.
        /// </summary>
        private bool IsStartAction(EntityType actionType)
        {
            return !actionType.Equals(EntityTypes.ServerShutdownRestartActionComponent) &&
                !actionType.Equals(EntityTypes.ServerLogoutActionComponent) &&
                    !actionType.Equals(EntityTypes.SetPresetClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ConfirmAlarmClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ClientShutdownRestartActionComponent);
        }
        /// <summary>
        /// Applies the same five exclusions and is used only as the filter of the stop-action tree.
        /// </summary>
        private bool IsStopAction(EntityType actionType)
        {
            return !actionType.Equals(EntityTypes.ServerShutdownRestartActionComponent) &&
                !actionType.Equals(EntityTypes.ServerLogoutActionComponent) &&
                    !actionType.Equals(EntityTypes.SetPresetClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ConfirmAlarmClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ClientShutdownRestartActionComponent);
        }
        /// <summary>
        /// Applies the same five exclusions and is used only as the filter of the network-failure
        /// tree.
        /// </summary>
        private bool IsNetworkFailureAction(EntityType actionType)
        {
            return !actionType.Equals(EntityTypes.ServerShutdownRestartActionComponent) &&
                !actionType.Equals(EntityTypes.ServerLogoutActionComponent) &&
                    !actionType.Equals(EntityTypes.SetPresetClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ConfirmAlarmClientActionComponent) &&
                    !actionType.Equals(EntityTypes.ClientShutdownRestartActionComponent);
        }

        /// <summary>
        /// Loads or reloads every wrapper from VideoSource. A wrapper is created on first load and
        /// afterwards refreshed in place, so bindings keep the same instance. Its ValueChanged is
        /// assigned, not added, so repeated loads leave exactly one handler. IgnoreModified is
        /// raised for the whole load whatever the ignoreModified argument says; the argument is
        /// only passed to the base.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            // The base load runs inside the raised flag and before any wrapper is touched.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Enabled and StreamVideoAudio are loaded before the child-action maintenance below;
            // all remaining wrappers are loaded after it.
            if (Enabled == null)
                Enabled = new MultiConfigViewModel<bool>(VideoSource.Enabled);
            Enabled.UpdateViewModel(VideoSource.Enabled);
            Enabled.ValueChanged = OnMultiConfigValueChanged;

            if (StreamVideoAudio == null)
                StreamVideoAudio = new MultiConfigViewModel<StreamStartMode>(VideoSource.StreamVideoAudio);
            StreamVideoAudio.UpdateViewModel(VideoSource.StreamVideoAudio);
            StreamVideoAudio.ValueChanged = OnMultiConfigValueChanged;

            // Adds action children a source lacks. Then, unless a camera conversion is in
            // progress, it prunes surplus preset actions. Both steps edit the children of
            // VideoSources together with OriginalVideoSources.
            GenerateMissingActions();
            if (!ConversionInProgress)
                DeleteRedundantActions();
            if (Name == null)
                Name = new MultiConfigViewModel<string>(VideoSource.Name);
            Name.UpdateViewModel(VideoSource.Name);
            Name.ValueChanged = OnMultiConfigValueChanged;
            if (CameraId == null)
                CameraId = new MultiConfigViewModel<int>(VideoSource.VideoSourceID);
            CameraId.UpdateViewModel(VideoSource.VideoSourceID);
            CameraId.ValueChanged = OnMultiConfigValueChanged;

            if (ShowTitle == null)
                ShowTitle = new MultiConfigViewModel<bool>(VideoSource.UseTitle);
            ShowTitle.UpdateViewModel(VideoSource.UseTitle);
            ShowTitle.ValueChanged = OnMultiConfigValueChanged;

            if (Title == null)
                Title = new MultiConfigViewModel<string>(VideoSource.Title);
            Title.UpdateViewModel(VideoSource.Title);
            Title.ValueChanged = OnMultiConfigValueChanged;

            if (ShowDateTime == null)
                ShowDateTime = new MultiConfigViewModel<bool>(VideoSource.TimeDateEnabled);
            ShowDateTime.UpdateViewModel(VideoSource.TimeDateEnabled);
            ShowDateTime.ValueChanged = OnMultiConfigValueChanged;

            if (ImageRotation == null)
                ImageRotation = new MultiConfigViewModel<int>(VideoSource.ImageRotation);
            ImageRotation.UpdateViewModel(VideoSource.ImageRotation);
            ImageRotation.ValueChanged = OnMultiConfigValueChanged;

            if (RotateArrowButtons == null)
                RotateArrowButtons = new MultiConfigViewModel<bool>(VideoSource.SwitchArrowButtons);
            RotateArrowButtons.UpdateViewModel(VideoSource.SwitchArrowButtons);
            RotateArrowButtons.ValueChanged = OnMultiConfigValueChanged;

            if (ControlCamera == null)
                ControlCamera = new MultiConfigViewModel<bool>(VideoSource.PTZEnabled);
            ControlCamera.UpdateViewModel(VideoSource.PTZEnabled);
            // ControlCamera gets its own handler instead of the common one, so turning PTZ on can
            // warn about digital presets.
            ControlCamera.ValueChanged = OnMultiConfigValueControlCameraChanged;

            if (AlignCamera == null)
                AlignCamera = new MultiConfigViewModel<bool>(VideoSource.PresetPositionsEnabled);
            AlignCamera.UpdateViewModel(VideoSource.PresetPositionsEnabled);
            AlignCamera.ValueChanged = OnMultiConfigValueChanged;

            if (Sensitivity == null)
                Sensitivity = new MultiConfigViewModel<long>(VideoSource.PTZSensitivityValue);
            Sensitivity.UpdateViewModel(VideoSource.PTZSensitivityValue);
            Sensitivity.ValueChanged = OnMultiConfigValueChanged;

            if (StreamingPriority == null)
                StreamingPriority = new MultiConfigViewModel<StreamingPriority>(VideoSource.StreamingPriority);
            StreamingPriority.UpdateViewModel(VideoSource.StreamingPriority);
            StreamingPriority.ValueChanged = OnMultiConfigValueChanged;

            if (CamType == null)
                CamType = new MultiConfigViewModel<VideoCameraDefinition>(VideoSource.TypeAsDefinition);
            CamType.UpdateViewModel(VideoSource.TypeAsDefinition);
            // CamType gets its own handler, which may clear the external device and switch on
            // camera control before reporting the change.
            CamType.ValueChanged = OnMultiConfigValueCameraTypeChanged;

            if (VsFeatures == null)
                VsFeatures = new MultiConfigViewModel<VsFeatures>(VideoSource.Features);
            VsFeatures.UpdateViewModel(VideoSource.Features);
            VsFeatures.ValueChanged = OnMultiConfigValueChanged;

            if (PTZMode == null)
                PTZMode = new MultiConfigViewModel<PTZMode>(VideoSource.PTZMode);
            PTZMode.UpdateViewModel(VideoSource.PTZMode);
            PTZMode.ValueChanged = OnMultiConfigValueChanged;

            if (ExternalControlDevices == null)
                ExternalControlDevices = new MultiConfigViewModel<LightweightEntity>(VideoSource.ExternalPTZDevice);
            ExternalControlDevices.UpdateViewModel(VideoSource.ExternalPTZDevice);
            ExternalControlDevices.ValueChanged = OnMultiConfigValueChanged;

            if (CustomIcons == null)
                CustomIcons = new MultiConfigViewModel<ImageIdentifier>(VideoSource.CustomIconsList);
            CustomIcons.UpdateViewModel(VideoSource.CustomIconsList);
            CustomIcons.ValueChanged = OnMultiConfigValueChanged;

            if (DewarpingOrientation == null)
                DewarpingOrientation = new MultiConfigViewModel<DewarpingOrientionElement>(VideoSource.DewarpingOrientation);
            DewarpingOrientation.UpdateViewModel(VideoSource.DewarpingOrientation);
            DewarpingOrientation.ValueChanged = OnMultiConfigValueChanged;

            if (DewarpingType == null)
                DewarpingType = new MultiConfigViewModel<DewarpingTypeElement>(VideoSource.DewarpingType);
            DewarpingType.UpdateViewModel(VideoSource.DewarpingType);
            DewarpingType.ValueChanged = OnMultiConfigValueChanged;

            if (DewarpingLense == null)
                DewarpingLense = new MultiConfigViewModel<DewarpingLense>(VideoSource.DewarpingLense);
            DewarpingLense.UpdateViewModel(VideoSource.DewarpingLense);
            DewarpingLense.ValueChanged = OnMultiConfigValueChanged;

            if (InactivityAction == null)
                InactivityAction = new MultiConfigViewModel<VsInactivityAction>(VideoSource.InactivityAction);
            InactivityAction.UpdateViewModel(VideoSource.InactivityAction);
            InactivityAction.ValueChanged = OnMultiConfigValueChanged;

            if (NetworkFailureAction == null)
                NetworkFailureAction = new MultiConfigViewModel<VsNetworkFailureAction>(VideoSource.NetworkFailureAction);
            NetworkFailureAction.UpdateViewModel(VideoSource.NetworkFailureAction);
            NetworkFailureAction.ValueChanged = OnMultiConfigValueChanged;

            if (NetworkFailureActionDeadtime == null)
                NetworkFailureActionDeadtime = new MultiConfigViewModel<long>(VideoSource.NetworkFailureActionDeadTime);
            NetworkFailureActionDeadtime.UpdateViewModel(VideoSource.NetworkFailureActionDeadTime);
            NetworkFailureActionDeadtime.ValueChanged = OnMultiConfigValueChanged;

            if (VideoStreamingStartAction == null)
                VideoStreamingStartAction = new MultiConfigViewModel<VsStartAction>(VideoSource.VideoStreamingStartAction);
            VideoStreamingStartAction.UpdateViewModel(VideoSource.VideoStreamingStartAction);
            VideoStreamingStartAction.ValueChanged = OnMultiConfigValueChanged;

            if (VideoStreamingStopAction == null)
                VideoStreamingStopAction = new MultiConfigViewModel<VsStopAction>(VideoSource.VideoStreamingStopAction);
            VideoStreamingStopAction.UpdateViewModel(VideoSource.VideoStreamingStopAction);
            VideoStreamingStopAction.ValueChanged = OnMultiConfigValueChanged;

            // An undefined inactivity action gets the Undefined placeholder and a timeout wrapper
            // built with -1 and an extra true flag, so the timeout matches the undefined state of
            // the action.
            if (InactivityAction.IsUndefined)
            {
                LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, (EntityType)EntityTypes.UndefinedComponent, -1, false);
                InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
                // The timeout copies ChangeOnMultiConfig from the action wrapper and is limited to
                // 0 through int.MaxValue seconds. UpdateEntity multiplies it by 1000 into a long,
                // so even 2147483647 s becomes 2147483647000 ms without overflow.
                InactivityActionTimeout = new MultiConfigViewModel<long>(
                        new MultiConfigEx<long>(VideoSource.IsMultiConfig, InactivityAction.IsAvailable, -1, true))
                {
                    ChangeOnMultiConfig = InactivityAction.ChangeOnMultiConfig,
                    MinValue = 0,
                    MaxValue = int.MaxValue,
                };
                InactivityActionTimeout.ValueChanged = OnMultiConfigValueChanged;
            }
            else
            {
                // Both the service and the action must still resolve. If either is missing, the
                // items show the No action placeholder with entity type -1 instead.
                var service = EntityAgent.GetLightweightEntity(InactivityAction.Value.ServiceID);
                var action = EntityAgent.GetLightweightEntity(InactivityAction.Value.ActionID);
                if (service != null && action != null)
                {
                    InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(action, service);
                }
                else
                {
                    LightweightEntity noAction = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false);
                    InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, noAction);
                }
                // Converts stored milliseconds to whole seconds by integer division: 90000 becomes
                // 90 and 1500 becomes 1, so fractions of a second do not survive a load and save.
                InactivityActionTimeout = new MultiConfigViewModel<long>(
                        new MultiConfigEx<long>(VideoSource.IsMultiConfig, InactivityAction.IsAvailable, InactivityAction.Value.Timeout / 1000))
                {
                    ChangeOnMultiConfig = InactivityAction.ChangeOnMultiConfig,
                    MinValue = 0,
                    MaxValue = int.MaxValue,
                };
                InactivityActionTimeout.ValueChanged = OnMultiConfigValueChanged;
            }

            // Network-failure items have three outcomes. If the value is not available, the
            // placeholder does not use the Undefined caption. If it is undefined, the Undefined
            // placeholder is used. If it is defined, its action and service are shown, or the No
            // action placeholder when either no longer resolves.
            if (NetworkFailureAction.IsAvailable)
            {
                if (NetworkFailureAction.IsUndefined)
                {
                    LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, (EntityType)EntityTypes.UndefinedComponent, -1, false);
                    NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
                }
                else
                {
                    var service = EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ServiceID);
                    var action = EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ActionID);
                    if (service != null && action != null)
                        NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(action, service);
                    else
                    {
                        LightweightEntity noAction = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false);
                        NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, noAction);
                    }
                }
            }
            else
            {
                LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, "", (EntityType)EntityTypes.UndefinedComponent, -1, false);
                NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
            }

            // Start-action items follow the same three outcomes as the network-failure items.
            if (VideoStreamingStartAction.IsAvailable)
            {
                if (VideoStreamingStartAction.IsUndefined)
                {
                    LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, (EntityType)EntityTypes.UndefinedComponent, -1, false);
                    VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
                }
                else
                {
                    var service = EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ServiceID);
                    var action = EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ActionID);
                    if (service != null && action != null)
                        VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(action, service);
                    else
                    {
                        LightweightEntity noAction = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false);
                        VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, noAction);
                    }
                }
            }
            else
            {
                LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, "", (EntityType)EntityTypes.UndefinedComponent, -1, false);
                VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
            }

            // Stop-action items show a resolved action only when the value is both available and
            // defined. Every other case, undefined included, falls through to the placeholder in
            // the else branch.
            if (VideoStreamingStopAction.IsAvailable && !VideoStreamingStopAction.IsUndefined)
            {
                if (VideoStreamingStopAction.IsUndefined)
                {
                    LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, (EntityType)EntityTypes.UndefinedComponent, -1, false);
                    VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
                }
                else
                {
                    var service = EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ServiceID);
                    var action = EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ActionID);
                    if (service != null && action != null)
                        VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(action, service);
                    else
                    {
                        LightweightEntity noAction = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false);
                        VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, noAction);
                    }
                }
            }
            else
            {
                LightweightEntity undefined = new LightweightEntity(Guid.Empty, -1, "", (EntityType)EntityTypes.UndefinedComponent, -1, false);
                VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, undefined);
            }

            // Lowered before the check below so the change notification it sends is not made while
            // the flag is still raised.
            IgnoreModified = false;
            // A configuration flagged as modified during loading is reported once as a page
            // change. The flag is cleared first, so a later reload does not report it again.
            if (VideoSource.ModifiedOnLoad == true)
            {
                VideoSource.ModifiedOnLoad = false;
                OnMultiConfigValueChanged();
            }
        }

        /// <summary>
        /// Each lambda reads its command property only when executed, after these assignments have
        /// finished, so ActionButtonPressedHandler receives the same instance it compares against.
        /// For a multi-configuration the convert button is hidden from the start.
        /// </summary>
        private void InitCommands()
        {
            InactivityActionCommand = new RelayCommand(param => ActionButtonPressedHandler(InactivityActionCommand));
            StartActionCommand = new RelayCommand(param => ActionButtonPressedHandler(StartActionCommand));
            StopActionCommand = new RelayCommand(param => ActionButtonPressedHandler(StopActionCommand));
            NetworkFailureActionCommand = new RelayCommand(param => ActionButtonPressedHandler(NetworkFailureActionCommand));
            OpenCameraConverterCommand = new RelayCommand(param => OpenCameraConverterCommandHandler());

            if (VideoSource.IsMultiConfig)
                IsConvertCommandVisible = false;
        }

        /// <summary>
        /// Opens the converter through the video layer when one is attached. The convert button is
        /// hidden in either case and stays hidden unless IsConvertCommandVisible is set again.
        /// </summary>
        void OpenCameraConverterCommandHandler()
        {
            if (VideoConfigLayerViewModel != null)
                VideoConfigLayerViewModel.OpenCameraConverter();
            IsConvertCommandVisible = false;
        }

        /// <summary>
        /// Dispatches on the command instance. All four branches open a modal ActivityChoiceWindow
        /// over the matching action tree and preselect the current action if it is defined and
        /// enabled. On OK, each branch stores a new action built from the first selected pair, with
        /// Item1 as the action and Item2 as its service. Cancel or close leaves the setting
        /// unchanged, and an empty selection or an action ID of 0 or below stores a disabled
        /// action.
        /// </summary>
        void ActionButtonPressedHandler(ICommand command)
        {
            if (command == InactivityActionCommand)
            {
                // The tree getter can return null when the configuration lacks a single
                // installation or branch; that value is passed to the dialog model as is.
                ActivityChoiceViewModel activitiesViewModel = new ActivityChoiceViewModel(
                        ConfigLayerViewModel,
                        AvailableInactivityActions);
                // The selection is cleared first, so an undefined or disabled action opens the
                // dialog with nothing chosen.
                activitiesViewModel.SetSelectedActivities(null);
                if (!InactivityAction.IsUndefined && InactivityAction.Value.Enabled)
                {
                    var l = new List<LightweightEntity>();
                    l.Add(EntityAgent.GetLightweightEntity(InactivityAction.Value.ActionID));
                    activitiesViewModel.SetSelectedActivities(l);
                }
                ActivityChoiceWindow activitiesWindow = new ActivityChoiceWindow()
                {
                    DataContext = activitiesViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                bool? dialogResult = activitiesWindow.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActivities = activitiesViewModel.GetSelectedActivities();
                    VsInactivityAction inactivityAction = new VsInactivityAction();
                    // Only the first selected pair counts; any further selections are ignored.
                    if (selectedActivities.Count > 0 && selectedActivities[0].Item1.ID > 0)
                    {
                        // Check if the selected action is allowed as inactivity action
                        if (IsInactivityAction(selectedActivities[0].Item1.Type))
                        {
                            inactivityAction.Enabled = true;
                            inactivityAction.ServiceID = selectedActivities[0].Item2.ID;
                            inactivityAction.ActionID = selectedActivities[0].Item1.ID;
                            // A defined timeout is copied in seconds here. UpdateEntity later
                            // assigns Timeout from InactivityActionTimeout.Value times 1000 before
                            // the action is read back for saving.
                            if (!InactivityActionTimeout.IsUndefined)
                                inactivityAction.Timeout = InactivityActionTimeout.Value;
                            else
                            {
                                // An undefined timeout is replaced by a default of 60: 60 on the
                                // page in seconds and 60000 on the action in milliseconds.
                                InactivityActionTimeout.Value = 60;
                                inactivityAction.Timeout = 60000;
                            }
                        }
                        else
                        {
                            // A type that IsInactivityAction rejects is stored as a disabled
                            // action rather than refused with a message.
                            inactivityAction.Enabled = false;
                        }
                    }
                    else
                    {
                        inactivityAction.Enabled = false;
                    }
                    // A newly built action object replaces the wrapper's value as a whole; the
                    // previous action object is not edited.
                    InactivityAction.Value = inactivityAction;
                }
            }
            else if (command == StartActionCommand)
            {
                // Same flow as the inactivity branch, without the type recheck and without a
                // timeout.
                ActivityChoiceViewModel activitiesViewModel = new ActivityChoiceViewModel(
                        ConfigLayerViewModel,
                        AvailableStartActions);
                activitiesViewModel.SetSelectedActivities(null);
                if (!VideoStreamingStartAction.IsUndefined && VideoStreamingStartAction.Value.Enabled)
                {
                    var l = new List<LightweightEntity>();
                    l.Add(EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ActionID));
                    activitiesViewModel.SetSelectedActivities(l);
                }
                ActivityChoiceWindow activitiesWindow = new ActivityChoiceWindow()
                {
                    DataContext = activitiesViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                bool? dialogResult = activitiesWindow.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActivities = activitiesViewModel.GetSelectedActivities();
                    VsStartAction startAction = new VsStartAction();
                    if (selectedActivities.Count > 0 && selectedActivities[0].Item1.ID > 0)
                    {
                        startAction.Enabled = true;
                        startAction.ServiceID = selectedActivities[0].Item2.ID;
                        startAction.ActionID = selectedActivities[0].Item1.ID;
                    }
                    else
                    {
                        startAction.Enabled = false;
                    }
                    VideoStreamingStartAction.Value = startAction;
                }
            }
            else if (command == StopActionCommand)
            {
                // Same flow as the start-action branch, over the stop-action tree.
                ActivityChoiceViewModel activitiesViewModel = new ActivityChoiceViewModel(
                        ConfigLayerViewModel,
                        AvailableStopActions);
                activitiesViewModel.SetSelectedActivities(null);
                if (!VideoStreamingStopAction.IsUndefined && VideoStreamingStopAction.Value.Enabled)
                {
                    var l = new List<LightweightEntity>();
                    l.Add(EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ActionID));
                    activitiesViewModel.SetSelectedActivities(l);
                }
                ActivityChoiceWindow activitiesWindow = new ActivityChoiceWindow()
                {
                    DataContext = activitiesViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                bool? dialogResult = activitiesWindow.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActivities = activitiesViewModel.GetSelectedActivities();
                    VsStopAction stopAction = new VsStopAction();
                    if (selectedActivities.Count > 0 && selectedActivities[0].Item1.ID > 0)
                    {
                        stopAction.Enabled = true;
                        stopAction.ServiceID = selectedActivities[0].Item2.ID;
                        stopAction.ActionID = selectedActivities[0].Item1.ID;
                    }
                    else
                    {
                        stopAction.Enabled = false;
                    }
                    VideoStreamingStopAction.Value = stopAction;
                }
            }
            else if (command == NetworkFailureActionCommand)
            {
                // Same flow as the start-action branch, over the network-failure tree; the dead
                // time is a separate wrapper and is not touched here.
                ActivityChoiceViewModel activitiesViewModel = new ActivityChoiceViewModel(
                        ConfigLayerViewModel,
                        AvailableNetworkFailureActions);
                activitiesViewModel.SetSelectedActivities(null);
                if (!NetworkFailureAction.IsUndefined && NetworkFailureAction.Value.Enabled)
                {
                    var l = new List<LightweightEntity>();
                    l.Add(EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ActionID));
                    activitiesViewModel.SetSelectedActivities(l);
                }
                ActivityChoiceWindow activitiesWindow = new ActivityChoiceWindow()
                {
                    DataContext = activitiesViewModel,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                bool? dialogResult = activitiesWindow.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActivities = activitiesViewModel.GetSelectedActivities();
                    VsNetworkFailureAction networkFailureAction = new VsNetworkFailureAction();
                    if (selectedActivities.Count > 0 && selectedActivities[0].Item1.ID > 0)
                    {
                        networkFailureAction.Enabled = true;
                        networkFailureAction.ServiceID = selectedActivities[0].Item2.ID;
                        networkFailureAction.ActionID = selectedActivities[0].Item1.ID;
                    }
                    else
                    {
                        networkFailureAction.Enabled = false;
                    }
                    NetworkFailureAction.Value = networkFailureAction;
                }
            }
        }

        /// <summary>
        /// Writes every wrapper back to VideoSource with GetMultiConfig, so UpdateViewModel must
        /// already have created them. Order matters only for the inactivity timeout, which must be
        /// written into the action before the action is read back.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            VideoSource.Enabled = Enabled.GetMultiConfig();
            VideoSource.Name = Name.GetMultiConfig();
            VideoSource.StreamVideoAudio = StreamVideoAudio.GetMultiConfig();
            // When the server configuration holds a single multi-source, its name follows the
            // camera name.
            if (MultiVideoServerConfiguration.MultiVideoSources.Count == 1)
                MultiVideoServerConfiguration.Name = Name.GetMultiConfig();
            // If reading the ID back throws for any reason, the source keeps its existing ID
            // object and only its value becomes -1.
            try
            {
                VideoSource.VideoSourceID = CameraId.GetMultiConfig();
            }
            catch
            {
                VideoSource.VideoSourceID.Value = -1;
            }
            VideoSource.TypeAsDefinition = CamType.GetMultiConfig();

            VideoSource.Features = VsFeatures.GetMultiConfig();
            VideoSource.ExternalPTZDevice = ExternalControlDevices.GetMultiConfig();
            VideoSource.CustomIconsList = CustomIcons.GetMultiConfig();
            VideoSource.UseTitle = ShowTitle.GetMultiConfig();
            VideoSource.Title = Title.GetMultiConfig();

            VideoSource.TimeDateEnabled = ShowDateTime.GetMultiConfig();
            VideoSource.ImageRotation = ImageRotation.GetMultiConfig();
            VideoSource.SwitchArrowButtons = RotateArrowButtons.GetMultiConfig();
            VideoSource.PTZEnabled = ControlCamera.GetMultiConfig();
            VideoSource.PresetPositionsEnabled = AlignCamera.GetMultiConfig();
            VideoSource.PTZSensitivityValue = Sensitivity.GetMultiConfig();
            VideoSource.StreamingPriority = StreamingPriority.GetMultiConfig();
            VideoSource.PTZMode = PTZMode.GetMultiConfig();
            // Seconds to milliseconds: 90 becomes 90000. Any exception falls back to 60000, the
            // same default the dialog uses.
            try
            {
                InactivityAction.Value.Timeout = InactivityActionTimeout.Value * 1000;
            }
            catch
            {
                InactivityAction.Value.Timeout = 60000;
            }

            // Read after the timeout is written, so the saved action carries the milliseconds
            // computed above.
            VideoSource.InactivityAction = InactivityAction.GetMultiConfig();
            VideoSource.NetworkFailureAction = NetworkFailureAction.GetMultiConfig();
            VideoSource.NetworkFailureActionDeadTime = NetworkFailureActionDeadtime.GetMultiConfig();
            VideoSource.VideoStreamingStartAction = VideoStreamingStartAction.GetMultiConfig();
            VideoSource.VideoStreamingStopAction = VideoStreamingStopAction.GetMultiConfig();

            VideoSource.DewarpingLense = DewarpingLense.GetMultiConfig();
            VideoSource.DewarpingOrientation = DewarpingOrientation.GetMultiConfig();
            VideoSource.DewarpingType = DewarpingType.GetMultiConfig();
        }
        /// <summary>
        /// Checks the wrappers in a fixed order and returns only the first failure, with a message
        /// naming that field. Only when all of them pass does it return the base page's
        /// parameterless check.
        /// </summary>
        public override DataValidResult DataValid(IEntityAgent entityAgent)
        {
            if (!Enabled.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.EnabledWithColon));
            if (!Name.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_Name_Colon));
            // The name must also be unique among cameras, excluding this source's own entity ID.
            // It is compared as Name.Value, after the wrapper itself was found valid.
            if (!entityAgent.CheckNameIsUniqueForEntityType(Name.Value, (EntityType)EntityTypes.Camera, VideoSource.EntityID.Value))
                return new DataValidResult(false, string.Format(Resource1.AddEntityNameNotUniqueCamera, Name.Value));
            if (!CamType.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_CameraType_Colon));
            if (!ExternalControlDevices.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ExtPTZdevice));
            if (!ShowTitle.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DisplayTitle));
            // ShowTitle and Title report the same field label.
            if (!Title.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DisplayTitle));
            if (!ShowDateTime.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_Show_DateTime));
            if (!StreamingPriority.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_Streaming_Priority_Colon));
            if (!ImageRotation.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ImgRotation));
            if (!RotateArrowButtons.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_InvertArrowKeys));
            if (!ControlCamera.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ControlCam));
            if (!AlignCamera.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_PositionCam));
            if (!Sensitivity.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_PTZSensitivity_Colon));
            if (!PTZMode.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_TilePanMode));
            if (!DewarpingLense.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_FishEyObjective));
            if (!DewarpingOrientation.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_CameraOrientation));
            if (!DewarpingType.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DewarpingMode));
            // The timeout message appends the unit label to the inactivity label.
            if (!InactivityActionTimeout.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActionOnIncativity + Resource1.VsGeneralConfigPageView_TimeOut_Unit));
            if (!InactivityAction.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActionOnIncativity));
            if (!NetworkFailureAction.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioOnNetworkError));
            if (!NetworkFailureActionDeadtime.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioOnNetworkError + Resource1.Configuration_Sequence_Actions_DeadTime));
            if (!VideoStreamingStartAction.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioStartVideoStream));
            if (!VideoStreamingStopAction.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioEndVideoStream));
            if (!CustomIcons.IsDataValid)
                return new DataValidResult(false, "Custom Icons are not valid");
            return base.DataValid();
        }

        /// <summary>
        /// Collects every finding instead of stopping at the first. Each finding adds one result
        /// marked false, and an empty list means nothing was found.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            var result = new List<DataValidResult>();

            // Reports a fisheye element source that sits on any fisheye video server. Both types
            // are compared as long values.
            if ((long)VideoSource.Type.Value == (long)EntityTypes.FisheyeElement)
                if (VideoSource.VideoServers.Any(vs => (long)vs.Type == (long)EntityTypes.FisheyeVS))
                    result.Add(new DataValidResult(false, Resource1.VideoSource_FisheyeDeactivateAllChannels));

            // Warn when server side video analytics are active on a PTZ camera
            if (VideoSource.VideoSources.Any(vs => vs.PTZEnabled && vs.Children.OfType<VideoAnalysisMotionDetectionChannel>().
                Any(c => c.PerformMotiondetection || c.PerformAutomaticReferenceImageCheck || c.PerformTampering)))
                result.Add(new DataValidResult(false, Resource1.VideoSource_ServerSideAnalyticsWithPTZ));
            // The list holds at most two entries, one per rule above.
            return result;
        }

        /// <summary>
        /// Runs when the camera type changes. Any type other than the PIP camera definition drops
        /// the external PTZ device. A non-null type that reports any of seventeen pan, tilt, zoom,
        /// focus, iris, lux or preset abilities switches on camera control and preset positions. A
        /// type with none of them leaves both as they were, so this handler only ever turns them
        /// on. The page change is reported in every case.
        /// </summary>
        protected void OnMultiConfigValueCameraTypeChanged()
        {
            if (CamType.Value != Definitions.GetVideoCameraDefinition((EntityType)EntityTypes.PIPCamera))
                ExternalControlDevices.Value = null;
            if (CamType.Value != null)
            {
                VideoCameraDefinition vcd = (VideoCameraDefinition)CamType.Value;
                if (vcd.Features.CanAbsolutePan ||
                    vcd.Features.CanAbsoluteTilt ||
                    vcd.Features.CanAbsoluteZoom ||
                    vcd.Features.CanAutoFocus ||
                    vcd.Features.CanAutoIris ||
                    vcd.Features.CanAutoNullLux ||
                    vcd.Features.CanContinuousPan ||
                    vcd.Features.CanContinuousTilt ||
                    vcd.Features.CanContinuousZoom ||
                    vcd.Features.CanCenterPT ||
                    vcd.Features.CanFocus ||
                    vcd.Features.CanIris ||
                    vcd.Features.CanNullLux ||
                    vcd.Features.CanPreset ||
                    vcd.Features.CanRelativePan ||
                    vcd.Features.CanRelativeTilt ||
                    vcd.Features.CanRelativeZoom)
                {
                    // Setting these through Value goes through the wrappers, so the page sees them
                    // as user-visible changes.
                    ControlCamera.Value = true;
                    AlignCamera.Value = true;
                }
            }
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// When camera control is turned on, each source in every multi-source of
        /// MultiVideoServerConfiguration that has a digital preset export action child triggers an
        /// information dialog. Several matching sources therefore show several dialogs, and turning
        /// control off shows none. Either way the change is reported, and then the video layer
        /// updates the preset page name.
        /// </summary>
        void OnMultiConfigValueControlCameraChanged()
        {
            if (ControlCamera.Value == true)
            {
                foreach (var mvss in MultiVideoServerConfiguration.MultiVideoSources)
                {
                    foreach (var vs in mvss.VideoSources)
                    {
                        // Child types are compared as long values of the entity type.
                        if (EntityAgent.GetLightweightEntity(vs.ID).GetLogicalChildren().Find(item => (long)item.Type == (long)EntityTypes.DigitalPresetExportActionComponent) != null)
                        {
                            string msg = Resource1.VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Msg;
                            string desc = Resource1.VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Dsc;
                            VmsDialogs.ShowInfo(msg, desc);
                        }
                    }
                }
            }
            OnMultiConfigValueChanged();

            // Runs after the change is reported, and only when a video layer is attached.
            if (VideoConfigLayerViewModel != null)
                VideoConfigLayerViewModel.UpdatePresetPageName();
        }

        /// <summary>
        /// DeviceDefinitions, VideoServers and OriginalVideoSources are indexed by the same
        /// position as VideoSources. For that reason i must advance on every path, including the
        /// skip below.
        /// </summary>
        /// <summary>
        /// Gives each source the recording and export actions that the add-hardware helper creates with it, where one
        /// is missing; a source of a live-view-only device has none.
        /// </summary>
        protected void GenerateMissingActions()
        {
            // Walks the sources by index because DeviceDefinitions and OriginalVideoSources are
            // read at the same position as each source.
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                if (VideoSource.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.LiveViewOnly))
                {
                    continue;
                }
                // Each tuple gives the action name, the child type value that is both checked and
                // passed to ActionEntity, and a third value also passed to its constructor.
                foreach (var action in new[] { Tuple.Create("AlertRecordingStart", 9903L, 3003L), Tuple.Create("AlertRecordingStop", 9904L, 3003L), Tuple.Create("FtpExport", 9905L, 10024L) })
                {
                    // A child is added only when no child of that type exists, so repeated loads
                    // do not create duplicates.
                    if (!VideoSource.VideoSources[i].Children.Exists(c => c.Type == (EntityType)action.Item2))
                    {
                        // AddMissingChild receives a factory from ID to entity instead of a built
                        // entity, and it gets both the edited source and its original at the same
                        // index.
                        AddMissingChild(id => new ActionEntity(id, action.Item1, (EntityType)action.Item2, action.Item3), VideoSource.VideoSources[i], VideoSource.OriginalVideoSources[i]);
                    }
                }
            }
        }

        /// <summary>
        /// For each source, DeleteRedundantVideoSourceActions is called on three preset action
        /// types, passing the edited source together with its original.
        /// </summary>
        protected void DeleteRedundantActions()
        {
            // Index kept alongside the foreach so the parallel lists stay aligned with the current
            // source.
            int i = 0;
            foreach (VideoSourceEntity vs in VideoSource.VideoSources)
            {
                // check for vmax
                if (VideoSource.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.Display) && VideoSource.VideoServers[i].DeviceDefinition == null)
                {
                    // Without this increment, each later source would be paired with the previous
                    // source's definition, server and original.
                    i++;
                    continue;
                }
                // Passed to all three calls below: 1 by default, 0 for sources whose device is a
                // continuous pan camera.
                int iNoMax = 1;
                if (VideoSource.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.ContinuousPanCamera))
                    iNoMax = 0;
                DeleteRedundantVideoSourceActions((EntityType)EntityTypes.SetCameraStartPresetComponent, iNoMax, vs, VideoSource.OriginalVideoSources[i]);
                DeleteRedundantVideoSourceActions((EntityType)EntityTypes.SetCameraStopPresetComponent, iNoMax, vs, VideoSource.OriginalVideoSources[i]);
                DeleteRedundantVideoSourceActions((EntityType)EntityTypes.SetPresetClientActionComponent, iNoMax, vs, VideoSource.OriginalVideoSources[i]);
                i++;
            }
        }
    }
}
