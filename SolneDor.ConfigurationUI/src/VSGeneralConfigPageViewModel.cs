/*
 * Drives the general settings page for one video source or several edited together.
 * UpdateViewModel copies each value from the shared MultiVideoSourceConfiguration into a
 * MultiConfigViewModel wrapper exposed as a dependency property. DataValid and DataReasonable
 * check those wrappers and the configuration, and UpdateEntity writes the wrappers back into the
 * same configuration object. Four action slots (inactivity, stream start, stream stop, network
 * failure) are edited through modal choice dialogs whose trees are built lazily from the
 * installation's entity tree. MultiVideoServerConfiguration must be assigned from outside before
 * UpdateEntity, the PTZ handler or any action tree reads it, since they use it without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ConfigurationUI.ViewModels.ConfigPages;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Linq;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.ImageResources;
using SolneDor.Media;
using SolneDor.TextResources;
using Resource1 = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI
{
    public partial class VSGeneralConfigPageViewModel : VSConfigPageViewModel
    {
        #region DependencyProperties
        /// <summary>
        /// Each page setting is a MultiConfigViewModel held in a dependency property registered
        /// with OnPagePropertyChanged as its change callback. The callback fires whenever a wrapper
        /// instance is replaced, for example on the first UpdateViewModel call or when
        /// InactivityActionTimeout is rebuilt on every reload. It does not fire when only the value
        /// inside an existing wrapper changes; that path goes through each wrapper's ValueChanged
        /// delegate instead.
        /// </summary>
        private static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(MultiConfigViewModel<string>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty AllowDisablingProperty = DependencyProperty.Register("AllowDisabling", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty StreamVideoAudioProperty = DependencyProperty.Register("StreamVideoAudio", typeof(MultiConfigViewModel<StreamStartMode>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty CameraIdProperty = DependencyProperty.Register("CameraId", typeof(MultiConfigViewModel<int>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(MultiConfigViewModel<string>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty ShowDateTimeProperty = DependencyProperty.Register("ShowDateTime", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty CamTypeProperty = DependencyProperty.Register("CamType", typeof(MultiConfigViewModel<VideoCameraDefinition>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty SensitivityProperty = DependencyProperty.Register("Sensitivity", typeof(MultiConfigViewModel<long>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty UseVisualizationBufferProperty = DependencyProperty.Register("UseVisualizationBuffer", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty VisualizationBufferDurationProperty = DependencyProperty.Register("VisualizationBufferDuration", typeof(MultiConfigViewModel<int>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty ControlCameraProperty = DependencyProperty.Register("ControlCamera", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty RotateArrowButtonsProperty = DependencyProperty.Register("RotateArrowButtons", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty AlignCameraProperty = DependencyProperty.Register("AlignCamera", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        /// <summary>
        /// Registered under the name SelectedCameraOrientation rather than the field's own name, so
        /// any binding or lookup has to use that registered name.
        /// </summary>
        private static readonly DependencyProperty SelectedCameraAlignmentProperty = DependencyProperty.Register("SelectedCameraOrientation", typeof(string), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));        
        private static readonly DependencyProperty DewarpingLenseProperty = DependencyProperty.Register("DewarpingLense", typeof(MultiConfigViewModel<DewarpingLense>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty DewarpingTypeProperty = DependencyProperty.Register("DewarpingType", typeof(MultiConfigViewModel<DewarpingTypeElement>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty DewarpingOrientationProperty = DependencyProperty.Register("DewarpingOrientation", typeof(MultiConfigViewModel<DewarpingOrientionElement>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty InactivityActionProperty = DependencyProperty.Register("InactivityAction", typeof(MultiConfigViewModel<VsInactivityAction>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        /// <summary>
        /// The ActionItems properties have no change callback and are never written back by
        /// UpdateEntity. They only hold a display pair of (action entity, service entity) that
        /// UpdateViewModel rebuilds from the matching action setting.
        /// </summary>
        public static readonly DependencyProperty InactivityActionItemsProperty = DependencyProperty.Register("InactivityActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        private static readonly DependencyProperty InactivityActionTimeoutProperty = DependencyProperty.Register("InactivityActionTimeout", typeof(MultiConfigViewModel<long>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty VideoStreamingStartActionProperty = DependencyProperty.Register("VideoStreamingStartAction", typeof(MultiConfigViewModel<VsStartAction>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public static readonly DependencyProperty VideoStreamingStartActionItemsProperty = DependencyProperty.Register("VideoStreamingStartActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        public static readonly DependencyProperty VideoStreamingStopActionItemsProperty = DependencyProperty.Register("VideoStreamingStopActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        private static readonly DependencyProperty VideoStreamingStopActionProperty = DependencyProperty.Register("VideoStreamingStopAction", typeof(MultiConfigViewModel<VsStopAction>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty VideoStreamingStopTextProperty = DependencyProperty.Register("VideoStreamingStopText", typeof(string), typeof(VSGeneralConfigPageViewModel));
        private static readonly DependencyProperty NetworkFailureActionProperty = DependencyProperty.Register("NetworkFailureAction", typeof(MultiConfigViewModel<VsNetworkFailureAction>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public static readonly DependencyProperty NetworkFailureActionItemsProperty = DependencyProperty.Register("NetworkFailureActionItems", typeof(Tuple<LightweightEntity, LightweightEntity>), typeof(VSGeneralConfigPageViewModel));
        private static readonly DependencyProperty NetworkFailureActionDeadtimeProperty = DependencyProperty.Register("NetworkFailureActionDeadtime", typeof(MultiConfigViewModel<long>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty ExternalControlDevicesProperty = DependencyProperty.Register("ExternalControlDevices", typeof(MultiConfigViewModel<LightweightEntity>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        // Custom Icons
        private static readonly DependencyProperty CustomIconsProperty = DependencyProperty.Register("CustomIcons", typeof(MultiConfigViewModel<ImageIdentifier>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(MultiConfigViewModel<bool>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty ImageRotationProperty = DependencyProperty.Register("ImageRotation", typeof(MultiConfigViewModel<int>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty PTZModeProperty = DependencyProperty.Register("PTZMode", typeof(MultiConfigViewModel<PTZMode>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        private static readonly DependencyProperty VsFeaturesProperty = DependencyProperty.Register("VsFeatures", typeof(MultiConfigViewModel<VsFeatures>), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        /// <summary>
        /// Defaults to true. InitCommands turns it off when several video sources are edited at
        /// once, and OpenCameraConverterCommandHandler turns it off after the converter has been
        /// opened.
        /// </summary>
        public static readonly DependencyProperty IsConvertCommandVisibleProperty = DependencyProperty.Register("IsConvertCommandVisible", typeof(bool), typeof(VSGeneralConfigPageViewModel), new UIPropertyMetadata(true));
        private static Logger Log = LoggerFactory.GetLogger(typeof(VSGeneralConfigPageViewModel));
        #endregion DependencyProperties

        /// <summary>
        /// The configuration being edited, passed in by the constructor. UpdateViewModel reads from
        /// this instance and UpdateEntity writes into the same instance, so the caller sees page
        /// edits only after UpdateEntity has run.
        /// </summary>
        public MultiVideoSourceConfiguration VideoSource;
        /// <summary>
        /// Parent group of video sources, not set by this class. HideSubBranchesInAvailableActions,
        /// OnMultiConfigValueControlCameraChanged and UpdateEntity dereference it directly.
        /// UpdateEntity also renames it when it contains exactly one source group.
        /// </summary>
        public MultiVideoServerConfiguration MultiVideoServerConfiguration;
        public CameraGridObject Cam;

        /// <summary>
        /// Cached action trees, one per action slot. Each matching Available...Actions getter
        /// creates its tree on the first read that has a usable installation and branch, then
        /// returns the same tree on later reads. Dispose releases whichever trees were created.
        /// </summary>
        private ActionTreeViewModel AvailableInactivityActionsProperty;
        private ActionTreeViewModel AvailableStartActionsProperty;
        private ActionTreeViewModel AvailableStopActionsProperty;
        private ActionTreeViewModel AvailableNetworkFailureActionsProperty;

        public bool IsConvertCommandVisible
        {
            get { return (bool)GetValue(VSGeneralConfigPageViewModel.IsConvertCommandVisibleProperty); }
            set { SetValue(VSGeneralConfigPageViewModel.IsConvertCommandVisibleProperty, value); }
        }

        /// <summary>
        /// ActionButtonPressedHandler tells these commands apart by reference equality. Each lambda
        /// in InitCommands passes the current property value, so replacing a command instance after
        /// InitCommands keeps dispatch consistent only if the new instance is the one stored in the
        /// property.
        /// </summary>
        public ICommand InactivityActionCommand { get; private set; }
        public ICommand StartActionCommand { get; private set; }
        public ICommand StopActionCommand { get; private set; }
        public ICommand NetworkFailureActionCommand { get; private set; }
        public ICommand OpenCameraConverterCommand { get; protected set; }

        /// <summary>
        /// IgnoreModified is switched on around the setup steps and off again at the end, the same
        /// bracket that UpdateViewModel uses. No setting values are loaded here; the wrappers stay
        /// null until UpdateViewModel runs.
        /// </summary>
        public VSGeneralConfigPageViewModel(MultiVideoSourceConfiguration videoSource)
        {
            IgnoreModified = true;
            //use the video source config object from the VSConfigLayerViewModel
            VideoSource = videoSource;

            PageCaption = Resource1.ConfigurationMenuSec1Con1;

            // Must run after VideoSource is assigned, because InitCommands reads
            // VideoSource.IsMultiConfig to decide whether the converter command is shown.
            InitCommands();

            IgnoreModified = false;
        }

        /// <summary>
        /// Releases only the action trees that were actually built. A getter that never ran, or
        /// that returned null because no single installation and branch were known, leaves its
        /// field null, so each field is checked before disposing.
        /// </summary>
        public override void Dispose()
        {
            if(AvailableInactivityActionsProperty != null)
            {
                AvailableInactivityActionsProperty.Dispose();
            }
            if (AvailableStartActionsProperty != null)
            {
                AvailableStartActionsProperty.Dispose();
            }
            if (AvailableStopActionsProperty != null)
            {
                AvailableStopActionsProperty.Dispose();
            }
            if (AvailableNetworkFailureActionsProperty != null)
            {
                AvailableNetworkFailureActionsProperty.Dispose();
            }
        }

        #region MultiConfig Properties

        /// <summary>
        /// Like every wrapper in this region, this property stays null until the first
        /// UpdateViewModel call creates it, and later reloads refresh the same instance. DataValid
        /// and UpdateEntity dereference the wrappers directly, so they rely on UpdateViewModel
        /// having run first.
        /// </summary>
        public MultiConfigViewModel<string> Name
        {
            get { return (MultiConfigViewModel<string>)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Loaded from and written back to VideoSource.StreamVideoAudio, the start mode for
        /// streaming video and audio.
        /// </summary>
        public MultiConfigViewModel<StreamStartMode> StreamVideoAudio
        {
            get { return (MultiConfigViewModel<StreamStartMode>)GetValue(StreamVideoAudioProperty); }
            set { SetValue(StreamVideoAudioProperty, value); }
        }

        /// <summary>
        /// The setter is private; outside code changes the device through the wrapper's Value.
        /// OnMultiConfigValueCameraTypeChanged clears that value whenever the camera type becomes
        /// anything other than the generic board with external ONVIF movement.
        /// </summary>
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

        /// <summary>
        /// Mirrors VideoSource.VideoSourceID. If UpdateEntity cannot produce a configuration from
        /// this wrapper, it sets the existing VideoSourceID value to -1 instead.
        /// </summary>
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

        /// <summary>
        /// Mirrors VideoSource.UseTitle, while the Title text itself is kept in the separate Title
        /// wrapper.
        /// </summary>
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


        /// <summary>
        /// Mirrors VideoSource.PTZSensitivityValue as a long.
        /// </summary>
        public MultiConfigViewModel<long> Sensitivity
        {
            get { return (MultiConfigViewModel<long>)GetValue(SensitivityProperty); }
            set { SetValue(SensitivityProperty, value); }
        }

        /// <summary>
        /// Its ValueChanged delegate is wired to OnMultiConfigValueControlCameraChanged rather than
        /// the common handler, so switching PTZ control on can show the digital preset notice and
        /// refresh the preset page name.
        /// </summary>
        public MultiConfigViewModel<bool> ControlCamera
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ControlCameraProperty); }
            set
            {
                SetValue(ControlCameraProperty, value);
            }
        }

        /// <summary>
        /// Mirrors VideoSource.SwitchArrowButtons.
        /// </summary>
        public MultiConfigViewModel<bool> RotateArrowButtons
        {
            get { return (MultiConfigViewModel<bool>)GetValue(RotateArrowButtonsProperty); }
            set { SetValue(RotateArrowButtonsProperty, value); }
        }

        /// <summary>
        /// Mirrors VideoSource.PresetPositionsEnabled. OnMultiConfigValueCameraTypeChanged turns it
        /// on together with ControlCamera when the new camera type reports any PTZ capability.
        /// </summary>
        public MultiConfigViewModel<bool> AlignCamera
        {
            get { return (MultiConfigViewModel<bool>)GetValue(AlignCameraProperty); }
            set { SetValue(AlignCameraProperty, value); }
        }

        /// <summary>
        /// Mirrors VideoSource.UseTimeShiftBuffer. The length of that buffer is kept in
        /// VisualizationBufferDuration, which maps to TimeshiftVideoBufferSize.
        /// </summary>
        public MultiConfigViewModel<bool> UseVisualizationBuffer
        {
            get { return (MultiConfigViewModel<bool>)GetValue(UseVisualizationBufferProperty); }
            set { SetValue(UseVisualizationBufferProperty, value); }
        }

        public MultiConfigViewModel<int> VisualizationBufferDuration
        {
            get { return (MultiConfigViewModel<int>)GetValue(VisualizationBufferDurationProperty); }
            set { SetValue(VisualizationBufferDurationProperty, value); }
        }

        /// <summary>
        /// Holds the whole VsInactivityAction object. Its Timeout is stored in milliseconds, while
        /// the page edits it in seconds through InactivityActionTimeout.
        /// </summary>
        public MultiConfigViewModel<VsInactivityAction> InactivityAction
        {
            get { return (MultiConfigViewModel<VsInactivityAction>)GetValue(InactivityActionProperty); }
            set { SetValue(InactivityActionProperty, value); }
        }

        /// <summary>
        /// Mirrors VideoSource.Features.
        /// </summary>
        public MultiConfigViewModel<VsFeatures> VsFeatures
        {
            get { return (MultiConfigViewModel<VsFeatures>)GetValue(VsFeaturesProperty); }
            set { SetValue(VsFeaturesProperty, value); }
        }

        /// <summary>
        /// Item1 is the resolved action entity and Item2 its service entity. When no real action
        /// can be shown, Item1 is null and Item2 holds a placeholder whose caption reads undefined
        /// or no action, or has no caption at all.
        /// </summary>
        public Tuple<LightweightEntity,LightweightEntity> InactivityActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(InactivityActionItemsProperty); }
            set { SetValue(InactivityActionItemsProperty, value); }
        }

        public Tuple<LightweightEntity, LightweightEntity> NetworkFailureActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(NetworkFailureActionItemsProperty); }
            set { SetValue(NetworkFailureActionItemsProperty, value); }
        }

        /// <summary>
        /// Shown in seconds, while VsInactivityAction.Timeout is kept in milliseconds.
        /// UpdateViewModel divides by 1000 and UpdateEntity multiplies back, so a stored 90000
        /// appears as 90 and an entered 90 is written back as 90000. A new instance of this wrapper
        /// is created on every reload.
        /// </summary>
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

        public Tuple<LightweightEntity, LightweightEntity> VideoStreamingStartActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>)GetValue(VideoStreamingStartActionItemsProperty); }
            set { SetValue(VideoStreamingStartActionItemsProperty, value); }
        }

        /// <summary>
        /// Built from VideoStreamingStopAction in UpdateViewModel. Unlike the start and network
        /// failure pairs, an undefined stop action gets the blank placeholder rather than the
        /// undefined caption.
        /// </summary>
        public Tuple<LightweightEntity, LightweightEntity> VideoStreamingStopActionItems
        {
            get { return (Tuple<LightweightEntity, LightweightEntity>) GetValue(VideoStreamingStopActionItemsProperty); }
            set { SetValue(VideoStreamingStopActionItemsProperty, value); }
        }


        public MultiConfigViewModel<VsStopAction> VideoStreamingStopAction
        {
            get { return (MultiConfigViewModel<VsStopAction>)GetValue(VideoStreamingStopActionProperty); }
            set { SetValue(VideoStreamingStopActionProperty, value); }
        }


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

        /// <summary>
        /// Changes go to OnMultiConfigValueCameraTypeChanged. That handler may clear the external
        /// PTZ device and switch PTZ control and preset positions on before raising the common
        /// notification.
        /// </summary>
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

        #endregion MultiConfig Properties

        #region available action trees
        /// <summary>
        /// Built on first read only when VideoSource.SingleInstallationID differs from Guid.Empty
        /// and SingleBranchID differs from -1. Otherwise null is returned and nothing is cached, so
        /// a later read tries again. HideSubBranchesInAvailableActions is evaluated once, when the
        /// tree is created, so later changes to the sources' branches do not affect an existing
        /// tree.
        /// </summary>
        public ActionTreeViewModel AvailableInactivityActions
        {
            get
            {
                var installationLoaded = VideoSource.SingleInstallationID;
                var branchId = VideoSource.SingleBranchID;

                if (AvailableInactivityActionsProperty == null && installationLoaded != Guid.Empty && branchId != -1)
                {
                    AvailableInactivityActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsInactivityAction);
                    ActionTreeNodeViewModel instRoot = new ActionTreeNodeViewModel(AvailableInactivityActionsProperty, HideSubBranchesInAvailableActions, IsInactivityAction);
                    // The single root is the branch entity fetched through the installation's
                    // EntityAgent. It loads lazily, always shows branches and entities, and starts
                    // expanded, so the first level is visible when the dialog opens.
                    instRoot.SetModel(InstallationManager.GetInstance().GetInstallation(installationLoaded).EntityAgent.GetLightweightEntity(branchId), TreeLoadingLogic.TREE_LAZY_LOADING, TreeVisibilityLogic.TREE_BRANCHES_SHOW_ALWAYS_ENTITIES_SHOW_ALWAYS);
                    instRoot.IsExpanded = true;
                    AvailableInactivityActionsProperty.Roots.Add(instRoot);
                }

                return AvailableInactivityActionsProperty;
            }
        }

        /// <summary>
        /// Built the same way as AvailableInactivityActions, with the same preconditions and
        /// caching, but the tree and its root are filtered by IsStartAction.
        /// </summary>
        public ActionTreeViewModel AvailableStartActions
        {
            get
            {
                var installationLoaded = VideoSource.SingleInstallationID;
                var branchId = VideoSource.SingleBranchID;

                if (AvailableStartActionsProperty == null && installationLoaded != Guid.Empty && branchId != -1)
                {
                    AvailableStartActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsStartAction);
                    ActionTreeNodeViewModel instRoot = new ActionTreeNodeViewModel(AvailableStartActionsProperty, HideSubBranchesInAvailableActions, IsStartAction);
                    instRoot.SetModel(InstallationManager.GetInstance().GetInstallation(installationLoaded).EntityAgent.GetLightweightEntity(branchId), TreeLoadingLogic.TREE_LAZY_LOADING, TreeVisibilityLogic.TREE_BRANCHES_SHOW_ALWAYS_ENTITIES_SHOW_ALWAYS);
                    instRoot.IsExpanded = true;
                    AvailableStartActionsProperty.Roots.Add(instRoot);
                }

                return AvailableStartActionsProperty;
            }
        }

        /// <summary>
        /// Same construction as the other action trees; the filter here is IsStopAction.
        /// </summary>
        public ActionTreeViewModel AvailableStopActions
        {
            get
            {
                var installationLoaded = VideoSource.SingleInstallationID;
                var branchId = VideoSource.SingleBranchID;

                if (AvailableStopActionsProperty == null && installationLoaded != Guid.Empty && branchId != -1)
                {
                    AvailableStopActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsStopAction);
                    ActionTreeNodeViewModel instRoot = new ActionTreeNodeViewModel(AvailableStopActionsProperty, HideSubBranchesInAvailableActions, IsStopAction);
                    instRoot.SetModel(InstallationManager.GetInstance().GetInstallation(installationLoaded).EntityAgent.GetLightweightEntity(branchId), TreeLoadingLogic.TREE_LAZY_LOADING, TreeVisibilityLogic.TREE_BRANCHES_SHOW_ALWAYS_ENTITIES_SHOW_ALWAYS);
                    instRoot.IsExpanded = true;
                    AvailableStopActionsProperty.Roots.Add(instRoot);
                }

                return AvailableStopActionsProperty;
            }
        }

        /// <summary>
        /// Same construction as the other action trees; the filter here is IsNetworkFailureAction.
        /// </summary>
        public ActionTreeViewModel AvailableNetworkFailureActions
        {
            get
            {
                var installationLoaded = VideoSource.SingleInstallationID;
                var branchId = VideoSource.SingleBranchID;

                if (AvailableNetworkFailureActionsProperty == null && installationLoaded != Guid.Empty && branchId != -1)
                {
                    AvailableNetworkFailureActionsProperty = new ActionTreeViewModel(false, HideSubBranchesInAvailableActions, IsNetworkFailureAction);
                    ActionTreeNodeViewModel instRoot = new ActionTreeNodeViewModel(AvailableNetworkFailureActionsProperty, HideSubBranchesInAvailableActions, IsNetworkFailureAction);
                    instRoot.SetModel(InstallationManager.GetInstance().GetInstallation(installationLoaded).EntityAgent.GetLightweightEntity(branchId), TreeLoadingLogic.TREE_LAZY_LOADING, TreeVisibilityLogic.TREE_BRANCHES_SHOW_ALWAYS_ENTITIES_SHOW_ALWAYS);
                    instRoot.IsExpanded = true;
                    AvailableNetworkFailureActionsProperty.Roots.Add(instRoot);
                }

                return AvailableNetworkFailureActionsProperty;
            }
        }
        #endregion

        /// <summary>
        /// Returns true only if every video source, across all groups, that the EntityAgent can
        /// resolve has branch ID 0. Unresolved sources are skipped, so with no resolvable sources
        /// the result stays true. For example, branch IDs 0 and 0 give true, while 0 and 5 give
        /// false. The value is passed to each action tree and its root node when the tree is built.
        /// </summary>
        private bool HideSubBranchesInAvailableActions
        {
            get
            {
                bool result = true;
                foreach (var vsGroup in MultiVideoServerConfiguration.MultiVideoSources)
                {
                    foreach (var vs in vsGroup.VideoSources)
                    {
                        LightweightEntity vsLe = EntityAgent.GetLightweightEntity(vs.ID);
                        if (vsLe != null)
                        {
                            // Once result is false the && keeps it false, but the loops still
                            // visit and look up every remaining source.
                            result = result && vsLe.GetBranchID() == 0;
                        }
                    }
                }
                return result;
            }
        }


        #region VideoStream Action filter for the action trees
        /// <summary>
        /// Node filter for the inactivity tree. It returns false for the video streaming branch and
        /// service types, both stop types and the start-only type, and true for every other entity
        /// type. ActionButtonPressedHandler also uses it to recheck the type of the chosen action.
        /// </summary>
        private bool IsInactivityAction(EntityType actionType)
        {
            //Video Streaming only start
            if (actionType.Equals(EntityTypes.VideoStreamingBranch)
                || actionType.Equals(EntityTypes.VideoStreamingService)
                || actionType.Equals(EntityTypes.VSStopService)
                || actionType.Equals(EntityTypes.VSStopAction)
                || actionType.Equals(EntityTypes.VideoStreamingOnlyStart))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Excludes exactly the same five entity types as IsInactivityAction, so the start, stop,
        /// network failure and inactivity trees offer the same set of actions.
        /// </summary>
        private bool IsStartAction(EntityType actionType)
        {
            //Video Streaming only stop, only start
            if (actionType.Equals(EntityTypes.VideoStreamingBranch) 
                || actionType.Equals(EntityTypes.VideoStreamingService) 
                || actionType.Equals(EntityTypes.VSStopService) 
                || actionType.Equals(EntityTypes.VSStopAction) 
                || actionType.Equals(EntityTypes.VideoStreamingOnlyStart))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same five excluded types as the other filters; used for the stop action tree.
        /// </summary>
        private bool IsStopAction(EntityType actionType)
        {
            //Video Streaming only stop, only start
            if (actionType.Equals(EntityTypes.VideoStreamingBranch) 
                || actionType.Equals(EntityTypes.VideoStreamingService) 
                || actionType.Equals(EntityTypes.VSStopService) 
                || actionType.Equals(EntityTypes.VSStopAction) 
                || actionType.Equals(EntityTypes.VideoStreamingOnlyStart))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same five excluded types as the other filters; used for the network failure tree.
        /// </summary>
        private bool IsNetworkFailureAction(EntityType actionType)
        {
            //Video Streaming only stop, only start
            if (actionType.Equals(EntityTypes.VideoStreamingBranch)
                || actionType.Equals(EntityTypes.VideoStreamingService)
                || actionType.Equals(EntityTypes.VSStopService) 
                || actionType.Equals(EntityTypes.VSStopAction) 
                || actionType.Equals(EntityTypes.VideoStreamingOnlyStart))
            {
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Reloads every wrapper from VideoSource. Each setting follows the same steps: create the
        /// wrapper from the configuration value if none exists, refresh it with UpdateViewModel,
        /// then attach its change handler. Because the handler is attached with plain assignment,
        /// repeated reloads replace the earlier delegate rather than adding a second one.
        /// IgnoreModified stays true until all wrappers and action pairs are rebuilt.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // Enabled. Do not use AllowDisabling anymore since we miss the actual value
            if (Enabled == null)
                Enabled = new MultiConfigViewModel<bool>(VideoSource.Enabled);
            Enabled.UpdateViewModel(VideoSource.Enabled);
            Enabled.ValueChanged = OnMultiConfigValueChanged;

            // video audio streaming start mode
            if (StreamVideoAudio == null)
                StreamVideoAudio = new MultiConfigViewModel<StreamStartMode>(VideoSource.StreamVideoAudio);
            StreamVideoAudio.UpdateViewModel(VideoSource.StreamVideoAudio);
            StreamVideoAudio.ValueChanged = OnMultiConfigValueChanged;

            //additional vs config
            GenerateMissingActions();

            // Redundant video source actions are pruned only while no conversion is in progress.
            // GenerateMissingActions, just above, runs in both cases, so missing actions are
            // always added first.
            if(!ConversionInProgress)
            {
                DeleteRedundantActions();
            }

            // Name
            if (Name == null)
                Name = new MultiConfigViewModel<string>(VideoSource.Name);

            // The wrapper is refreshed even when it was just created from the same value, so the
            // create and refresh steps need no separate case.
            Name.UpdateViewModel(VideoSource.Name);
            Name.ValueChanged = OnMultiConfigValueChanged;

            // CameraId
            if (CameraId == null)
                CameraId = new MultiConfigViewModel<int>(VideoSource.VideoSourceID);

            CameraId.UpdateViewModel(VideoSource.VideoSourceID);
            CameraId.ValueChanged = OnMultiConfigValueChanged;

            // ShowTitle
            if (ShowTitle == null)
                ShowTitle = new MultiConfigViewModel<bool>(VideoSource.UseTitle);

            ShowTitle.UpdateViewModel(VideoSource.UseTitle);
            ShowTitle.ValueChanged = OnMultiConfigValueChanged;

            // Title
            if (Title == null)
                Title = new MultiConfigViewModel<string>(VideoSource.Title);

            Title.UpdateViewModel(VideoSource.Title);
            Title.ValueChanged = OnMultiConfigValueChanged;

            // Date&Time
            if (ShowDateTime == null)
                ShowDateTime = new MultiConfigViewModel<bool>(VideoSource.TimeDateEnabled);

            ShowDateTime.UpdateViewModel(VideoSource.TimeDateEnabled);
            ShowDateTime.ValueChanged = OnMultiConfigValueChanged;

            //Image Rotation
            if (ImageRotation == null)
            {
                ImageRotation = new MultiConfigViewModel<int>(VideoSource.ImageRotation);
            }

            ImageRotation.UpdateViewModel(VideoSource.ImageRotation);
            ImageRotation.ValueChanged = OnMultiConfigValueChanged;

            // Rotate the PTZ Control Arrow Buttons
            if (RotateArrowButtons == null)
            {
                RotateArrowButtons = new MultiConfigViewModel<bool>(VideoSource.SwitchArrowButtons);
            }

            RotateArrowButtons.UpdateViewModel(VideoSource.SwitchArrowButtons);
            RotateArrowButtons.ValueChanged = OnMultiConfigValueChanged;

            // PTZ Control active
            if (ControlCamera == null)
                ControlCamera = new MultiConfigViewModel<bool>(VideoSource.PTZEnabled);

            ControlCamera.UpdateViewModel(VideoSource.PTZEnabled);
            // Re-attaching this specific handler on every reload keeps the PTZ notice tied to
            // ControlCamera, even if UpdateViewModel runs several times.
            ControlCamera.ValueChanged = OnMultiConfigValueControlCameraChanged;

            if (AlignCamera == null)
                AlignCamera = new MultiConfigViewModel<bool>(VideoSource.PresetPositionsEnabled);

            AlignCamera.UpdateViewModel(VideoSource.PresetPositionsEnabled);
            AlignCamera.ValueChanged = OnMultiConfigValueChanged;

            // Guarding Sensitivity
            if (Sensitivity == null)
                Sensitivity = new MultiConfigViewModel<long>(VideoSource.PTZSensitivityValue);

            Sensitivity.UpdateViewModel(VideoSource.PTZSensitivityValue);
            Sensitivity.ValueChanged = OnMultiConfigValueChanged;

            // Visualisation Buffer
            if (UseVisualizationBuffer == null)
                UseVisualizationBuffer = new MultiConfigViewModel<bool>(VideoSource.UseTimeShiftBuffer);

            UseVisualizationBuffer.UpdateViewModel(VideoSource.UseTimeShiftBuffer);
            UseVisualizationBuffer.ValueChanged = OnMultiConfigValueChanged;

            if (VisualizationBufferDuration == null)
                VisualizationBufferDuration = new MultiConfigViewModel<int>(VideoSource.TimeshiftVideoBufferSize);

            VisualizationBufferDuration.UpdateViewModel(VideoSource.TimeshiftVideoBufferSize);
            VisualizationBufferDuration.ValueChanged = OnMultiConfigValueChanged;

            // CameraType
            if (CamType == null)
                CamType = new MultiConfigViewModel<VideoCameraDefinition>(VideoSource.TypeAsDefinition);

            CamType.UpdateViewModel(VideoSource.TypeAsDefinition);
            // CamType is the other wrapper with a dedicated handler; every remaining wrapper uses
            // OnMultiConfigValueChanged.
            CamType.ValueChanged = OnMultiConfigValueCameraTypeChanged;

            // VSFeatures
            if (VsFeatures == null)
                VsFeatures = new MultiConfigViewModel<VsFeatures>(VideoSource.Features);

            VsFeatures.UpdateViewModel(VideoSource.Features);
            VsFeatures.ValueChanged = OnMultiConfigValueChanged;

            // PTZMode
            if (PTZMode == null)
                PTZMode = new MultiConfigViewModel<PTZMode>(VideoSource.PTZMode);

            PTZMode.UpdateViewModel(VideoSource.PTZMode);
            PTZMode.ValueChanged = OnMultiConfigValueChanged;

            // ExtControlDevices
            if (ExternalControlDevices == null)
                ExternalControlDevices = new MultiConfigViewModel<LightweightEntity>(VideoSource.ExternalPTZDevice);

            ExternalControlDevices.UpdateViewModel(VideoSource.ExternalPTZDevice);
            ExternalControlDevices.ValueChanged = OnMultiConfigValueChanged;

            // Custom Icons
            if (CustomIcons == null)
                CustomIcons = new MultiConfigViewModel<ImageIdentifier>(VideoSource.CustomIconsList);

            CustomIcons.UpdateViewModel(VideoSource.CustomIconsList);
            CustomIcons.ValueChanged = OnMultiConfigValueChanged;

            //Dewarping orientation
            if (DewarpingOrientation == null)
            {
                DewarpingOrientation = new MultiConfigViewModel<DewarpingOrientionElement>(VideoSource.DewarpingOrientation);
            }

            DewarpingOrientation.UpdateViewModel(VideoSource.DewarpingOrientation);
            DewarpingOrientation.ValueChanged = OnMultiConfigValueChanged;

            //Dewarping type
            if (DewarpingType == null)
            {
                DewarpingType = new MultiConfigViewModel<DewarpingTypeElement>(VideoSource.DewarpingType);
            }

            DewarpingType.UpdateViewModel(VideoSource.DewarpingType);
            DewarpingType.ValueChanged = OnMultiConfigValueChanged;

            //Lense-Type
            if (DewarpingLense == null)
            {
                DewarpingLense = new MultiConfigViewModel<DewarpingLense>(VideoSource.DewarpingLense);
            }

            DewarpingLense.UpdateViewModel(VideoSource.DewarpingLense);
            DewarpingLense.ValueChanged = OnMultiConfigValueChanged;

            // InactivityAction
            if (InactivityAction == null)
                InactivityAction = new MultiConfigViewModel<VsInactivityAction>(VideoSource.InactivityAction);

            InactivityAction.UpdateViewModel(VideoSource.InactivityAction);
            InactivityAction.ValueChanged = OnMultiConfigValueChanged;

            // NetworkFailureAction
            if (NetworkFailureAction == null)
                NetworkFailureAction = new MultiConfigViewModel<VsNetworkFailureAction>(VideoSource.NetworkFailureAction);

            NetworkFailureAction.UpdateViewModel(VideoSource.NetworkFailureAction);
            NetworkFailureAction.ValueChanged = OnMultiConfigValueChanged;

            // NetworkFailureActionDeadtime
            if (NetworkFailureActionDeadtime == null)
                NetworkFailureActionDeadtime = new MultiConfigViewModel<long>(VideoSource.NetworkFailureActionDeadTime);

            NetworkFailureActionDeadtime.UpdateViewModel(VideoSource.NetworkFailureActionDeadTime);
            NetworkFailureActionDeadtime.ValueChanged = OnMultiConfigValueChanged;

            // VideoStreamingStart
            if (VideoStreamingStartAction == null)
                VideoStreamingStartAction = new MultiConfigViewModel<VsStartAction>(VideoSource.VideoStreamingStartAction);

            VideoStreamingStartAction.UpdateViewModel(VideoSource.VideoStreamingStartAction);
            VideoStreamingStartAction.ValueChanged = OnMultiConfigValueChanged;

            // VideoStreamingStop
            if (VideoStreamingStopAction == null)
                VideoStreamingStopAction = new MultiConfigViewModel<VsStopAction>(VideoSource.VideoStreamingStopAction);

            VideoStreamingStopAction.UpdateViewModel(VideoSource.VideoStreamingStopAction);
            VideoStreamingStopAction.ValueChanged = OnMultiConfigValueChanged;

            #region ActionProperties

            // The timeout wrapper is rebuilt on every reload because its value is derived from
            // InactivityAction rather than read from VideoSource. An undefined action gives -1,
            // and a defined one gives Timeout divided by 1000. Both branches copy
            // ChangeOnMultiConfig from the action wrapper and limit the value to the range 0 to
            // Int32.MaxValue.
            if (InactivityAction.IsUndefined)
            {
                // Placeholder display pair: Item1 stays null and Item2 is a MultiConfig-typed
                // entity whose caption is the localized undefined text.
                LightweightEntity targetServiceInactivity = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, EntityTypes.MultiConfig, -1, false, 0);
                InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(null,targetServiceInactivity);
                MultiConfigViewModel<long> InactivityActionTimeout_ = new MultiConfigViewModel<long>(new MultiConfigEx<long>(VideoSource.IsMultiConfig, InactivityAction.IsAvailable, -1, true));
                InactivityActionTimeout_.ChangeOnMultiConfig = InactivityAction.ChangeOnMultiConfig;
                InactivityActionTimeout_.MinValue = 0;
                InactivityActionTimeout_.MaxValue = Int32.MaxValue;
                InactivityActionTimeout = InactivityActionTimeout_;
                InactivityActionTimeout.ValueChanged = OnMultiConfigValueChanged;
            }
            else
            {
                // Both the service and the action must resolve through the EntityAgent. If either
                // lookup returns null, the pair falls back to a no-action placeholder with entity
                // type -1.
                LightweightEntity targetServiceInactivity = EntityAgent.GetLightweightEntity(InactivityAction.Value.ServiceID);
                LightweightEntity targeActionInactivity = EntityAgent.GetLightweightEntity(InactivityAction.Value.ActionID);
                if (targetServiceInactivity != null && targeActionInactivity != null)
                {
                    InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(targeActionInactivity, targetServiceInactivity);
                }
                else
                {
                    LightweightEntity action = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false, 0);
                    InactivityActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, action);
                }
                // Integer division converts milliseconds to seconds, so a stored 30000 shows as 30
                // and 30500 also shows as 30.
                MultiConfigViewModel<long> InactivityActionTimeout_ = new MultiConfigViewModel<long>(new MultiConfigEx<long>(VideoSource.IsMultiConfig, InactivityAction.IsAvailable, InactivityAction.Value.Timeout / 1000));
                InactivityActionTimeout_.ChangeOnMultiConfig = InactivityAction.ChangeOnMultiConfig;
                InactivityActionTimeout_.MinValue = 0;
                InactivityActionTimeout_.MaxValue = Int32.MaxValue;
                InactivityActionTimeout = InactivityActionTimeout_;
                InactivityActionTimeout.ValueChanged = OnMultiConfigValueChanged;
            }

            // The network failure, start and stop pairs first check IsAvailable; the inactivity
            // pair above does not. When the setting is not available, the pair becomes a
            // placeholder with no caption.
            if(NetworkFailureAction.IsAvailable)
            {
                if (NetworkFailureAction.IsUndefined)
                {
                    LightweightEntity targetServiceNetworkFailure = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, EntityTypes.MultiConfig, -1, false, 0);
                    NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null,targetServiceNetworkFailure);
                }
                else
                {
                    LightweightEntity targetServiceNetworkFailure = EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ServiceID);
                    LightweightEntity targeActionNetworkFailure = EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ActionID);
                    if (targetServiceNetworkFailure != null && targeActionNetworkFailure != null)
                    {
                        NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(targeActionNetworkFailure, targetServiceNetworkFailure);
                    }
                    else
                    {
                        LightweightEntity action = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false, 0);
                        NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, action);
                    }
                }
            }
            else
            {
                LightweightEntity _tmp = new LightweightEntity(Guid.Empty, -1, "", EntityTypes.MultiConfig, -1, false, 0);
                NetworkFailureActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, _tmp);
            }

            // Follows the same three-way rule as the network failure pair: not available gives a
            // blank placeholder, undefined gives the undefined caption, and a defined action is
            // resolved to its action and service entities.
            if (VideoStreamingStartAction.IsAvailable)
            {
                if (VideoStreamingStartAction.IsUndefined)
                {
                    LightweightEntity targetServiceVideoStreamingStart = new LightweightEntity(Guid.Empty, -1, Resource1.Configuration_Undefined, EntityTypes.MultiConfig, -1, false, 0);
                    VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null,targetServiceVideoStreamingStart);
                    
                }
                else
                {
                    LightweightEntity targetServiceVideoStreamingStart = EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ServiceID);
                    LightweightEntity targeActionVideoStreamingStart = EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ActionID);
                    if (targetServiceVideoStreamingStart != null && targeActionVideoStreamingStart != null)
                    {
                        VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(targeActionVideoStreamingStart, targetServiceVideoStreamingStart);
                    }
                    else
                    {
                        LightweightEntity action = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false, 0);
                        VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, action);
                    }
                }
            }
            else
            {
                LightweightEntity _tmp = new LightweightEntity(Guid.Empty, -1, "", EntityTypes.MultiConfig, -1, false, 0);
                VideoStreamingStartActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, _tmp);
            }

            // Stop handling has only two outcomes. An undefined stop action falls into the same
            // blank placeholder as an unavailable one, instead of showing the undefined caption as
            // start and network failure do.
            if (VideoStreamingStopAction.IsAvailable && !VideoStreamingStopAction.IsUndefined)
            {
                LightweightEntity targetServiceVideoStreamingStop = EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ServiceID);
                LightweightEntity targeActionVideoStreamingStop = EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ActionID);
                if (targetServiceVideoStreamingStop != null && targeActionVideoStreamingStop != null)
                {
                    VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(targeActionVideoStreamingStop, targetServiceVideoStreamingStop);
                }
                else
                {
                    LightweightEntity action = new LightweightEntity(Guid.Empty, -1, Resource1.Common_NoAction, (EntityType)(-1), -1, false, 0);
                    VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, action);
                }
            }
            else
            {
                LightweightEntity _tmp = new LightweightEntity(Guid.Empty, -1, "", EntityTypes.MultiConfig, -1, false, 0);
                VideoStreamingStopActionItems = new Tuple<LightweightEntity, LightweightEntity>(null, _tmp);
            }
            #endregion

            // IgnoreModified is cleared before the ModifiedOnLoad check, so the notification below
            // is raised only after the flag has been turned back off. ModifiedOnLoad is reset
            // before notifying, so a later reload does not signal the same change again.
            IgnoreModified = false;
            if (VideoSource.ModifiedOnLoad)
            {
                VideoSource.ModifiedOnLoad = false;
                OnMultiConfigValueChanged();            
            }
        }

        /// <summary>
        /// Each RelayCommand ignores its parameter and passes its own command property to
        /// ActionButtonPressedHandler. Because the lambdas read the property when they execute, the
        /// handler receives the same instance it compares against.
        /// </summary>
        private void InitCommands()
        {
            InactivityActionCommand = new RelayCommand(
                param =>
                {
                    ActionButtonPressedHandler(InactivityActionCommand);
                }
            );

            StartActionCommand = new RelayCommand(
                param =>
                {
                    ActionButtonPressedHandler(StartActionCommand);
                }
            );

            StopActionCommand = new RelayCommand(
                param =>
                {
                    ActionButtonPressedHandler(StopActionCommand);
                }
            );

            NetworkFailureActionCommand = new RelayCommand(
                param =>
                {
                    ActionButtonPressedHandler(NetworkFailureActionCommand);
                }
            );

            OpenCameraConverterCommand = new RelayCommand(
                param =>
                {
                    OpenCameraConverterCommandHandler();
                }
            );

            // When several sources are edited together the converter is not offered. For a single
            // source, IsConvertCommandVisible keeps its default of true until the converter has
            // been opened.
            if(this.VideoSource.IsMultiConfig)
            {
                IsConvertCommandVisible = false;
            }
        }
                
        /// <summary>
        /// Opens the converter through the video config layer if one is attached; with no layer
        /// nothing opens. In both cases the command is hidden afterwards, so it can be used once
        /// per page instance.
        /// </summary>
        private void OpenCameraConverterCommandHandler()
        {
            VideoConfigLayerViewModel?.OpenCameraConverter();

            //only for single vs
            IsConvertCommandVisible = false;
        }

        /// <summary>
        /// Shared handler for the four action slots, which picks a branch by comparing command
        /// instances. Each branch builds an ActivityChoiceViewModel over that slot's lazily built
        /// tree and preselects the current action when it is defined and enabled. It then shows
        /// ActivityChoiceWindow modally and writes a new action object into the slot's wrapper only
        /// when the dialog returns true.
        /// </summary>
        private void ActionButtonPressedHandler(ICommand command)
        {
            
            if (command == InactivityActionCommand)
            {
                ActivityChoiceViewModel dataContext = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableInactivityActions);
                // Clears any previous selection first. The current action is preselected only when
                // the setting is defined and enabled, so an undefined or disabled value opens the
                // dialog with nothing chosen.
                dataContext.SetSelectedActivities(null);
                if (!InactivityAction.IsUndefined)
                {
                    if (InactivityAction.Value.Enabled)
                    {
                        List<LightweightEntity> actionsToSelect = new List<LightweightEntity>();
                        actionsToSelect.Add(EntityAgent.GetLightweightEntity(InactivityAction.Value.ActionID));
                        dataContext.SetSelectedActivities(actionsToSelect);
                    }
                }

                Window window = new ActivityChoiceWindow();
                window.DataContext = dataContext;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                var dialogResult = window.ShowDialog();

                // ShowDialog returns a nullable bool; both null and false are treated as cancel
                // and leave the setting untouched.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActions = dataContext.GetSelectedActivities();
                    VsInactivityAction inactivityAction = new VsInactivityAction();
                    // Only the first selected pair is used: Item1 is the action and Item2 its
                    // service. An empty selection or an action ID of 0 or below stores a disabled
                    // action instead.
                    if (selectedActions.Count > 0 && selectedActions[0].Item1.ID > 0)
                    {
                        // The chosen type is rechecked with the same filter that built the tree,
                        // and a type the filter rejects is also stored as a disabled action.
                        if (IsInactivityAction(selectedActions[0].Item1.Type))
                        {
                            inactivityAction.Enabled = true;
                            inactivityAction.ServiceID = selectedActions[0].Item2.ID;
                            inactivityAction.ActionID = selectedActions[0].Item1.ID;
                            // The Timeout set here is provisional, because UpdateEntity later
                            // overwrites it with the seconds field times 1000. When the seconds
                            // field is undefined it is set to 60 and the action gets 60000 ms, so
                            // both stay consistent.
                            if (!InactivityActionTimeout.IsUndefined)
                            {
                                inactivityAction.Timeout = InactivityActionTimeout.Value;
                            }
                            else
                            {
                                InactivityActionTimeout.Value = 60;
                                inactivityAction.Timeout = 60 * 1000;
                            }
                        }
                        else
                        {
                            inactivityAction.Enabled = false;
                        }
                    }
                    else
                    {
                        inactivityAction.Enabled = false;
                    }
                    // Assigning Value replaces the whole action object, so any field not set above
                    // keeps the default of a new VsInactivityAction.
                    InactivityAction.Value = inactivityAction;
                }
            }
            else if (command == StartActionCommand)
            {
                ActivityChoiceViewModel dataContext = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableStartActions);
                dataContext.SetSelectedActivities(null);
                if (!VideoStreamingStartAction.IsUndefined)
                {
                    if (VideoStreamingStartAction.Value.Enabled)
                    {
                        List<LightweightEntity> actionsToSelect = new List<LightweightEntity>();
                        actionsToSelect.Add(EntityAgent.GetLightweightEntity(VideoStreamingStartAction.Value.ActionID));
                        dataContext.SetSelectedActivities(actionsToSelect);
                    }
                }

                Window window = new ActivityChoiceWindow();
                window.DataContext = dataContext;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                var dialogResult = window.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActions = dataContext.GetSelectedActivities();
                    VsStartAction startAction = new VsStartAction();
                    // Same rule as the inactivity slot, but with no type recheck and no timeout: a
                    // first selection with a positive action ID enables the start action, and
                    // anything else disables it.
                    if (selectedActions.Count > 0 && selectedActions[0].Item1.ID > 0)
                    {
                        startAction.Enabled = true;
                        startAction.ServiceID = selectedActions[0].Item2.ID;
                        startAction.ActionID = selectedActions[0].Item1.ID;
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
                ActivityChoiceViewModel dataContext = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableStopActions);
                dataContext.SetSelectedActivities(null);
                if (!VideoStreamingStopAction.IsUndefined)
                {
                    if (VideoStreamingStopAction.Value.Enabled)
                    {
                        List<LightweightEntity> actionsToSelect = new List<LightweightEntity>();
                        actionsToSelect.Add(EntityAgent.GetLightweightEntity(VideoStreamingStopAction.Value.ActionID));
                        dataContext.SetSelectedActivities(actionsToSelect);
                    }
                }

                Window window = new ActivityChoiceWindow();
                window.DataContext = dataContext;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                var dialogResult = window.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActions = dataContext.GetSelectedActivities();
                    VsStopAction stopAction = new VsStopAction();
                    // Same rule as the start slot: a first selection with a positive action ID
                    // sets the service and action and enables the stop action, and anything else
                    // disables it.
                    if (selectedActions.Count > 0 && selectedActions[0].Item1.ID > 0)
                    {
                        stopAction.Enabled = true;
                        stopAction.ServiceID = selectedActions[0].Item2.ID;
                        stopAction.ActionID = selectedActions[0].Item1.ID;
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
                ActivityChoiceViewModel dataContext = new ActivityChoiceViewModel(ConfigLayerViewModel, AvailableNetworkFailureActions);
                dataContext.SetSelectedActivities(null);
                if (!NetworkFailureAction.IsUndefined)
                {
                    if (NetworkFailureAction.Value.Enabled)
                    {
                        List<LightweightEntity> actionsToSelect = new List<LightweightEntity>();
                        actionsToSelect.Add(EntityAgent.GetLightweightEntity(NetworkFailureAction.Value.ActionID));
                        dataContext.SetSelectedActivities(actionsToSelect);
                    }
                }

                Window window = new ActivityChoiceWindow();
                window.DataContext = dataContext;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                var dialogResult = window.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value)
                {
                    List<Tuple<LightweightEntity, LightweightEntity>> selectedActions = dataContext.GetSelectedActivities();
                    VsNetworkFailureAction action = new VsNetworkFailureAction();
                    // Same rule as the start and stop slots. The dead time is edited separately
                    // through NetworkFailureActionDeadtime and is not touched by this dialog.
                    if (selectedActions.Count > 0 && selectedActions[0].Item1.ID > 0)
                    {
                        action.Enabled = true;
                        action.ServiceID = selectedActions[0].Item2.ID;
                        action.ActionID = selectedActions[0].Item1.ID;
                    }
                    else
                    {
                        action.Enabled = false;
                    }
                    NetworkFailureAction.Value = action;
                }
            }
            
        }

        /// <summary>
        /// Copies every wrapper back into VideoSource through GetMultiConfig, so UpdateViewModel
        /// must have created the wrappers first. The display pairs and IsConvertCommandVisible are
        /// not written back.
        /// </summary>
        public override void UpdateEntity()
        {
            VideoSource.Enabled = Enabled.GetMultiConfig();

            // Name
            VideoSource.Name = Name.GetMultiConfig();
            // Stream video / audio start mode
            VideoSource.StreamVideoAudio = StreamVideoAudio.GetMultiConfig();

            // Counts the source groups in MultiVideoServerConfiguration; with two or more, the
            // server configuration keeps its own name.
            if (MultiVideoServerConfiguration.MultiVideoSources.Count == 1)
            {
                // the vs group takes the name of its only vs
                MultiVideoServerConfiguration.Name = Name.GetMultiConfig();
            }

            // CameraId
            try
            {
                // The catch accepts any exception from building the configuration and then sets
                // the existing VideoSourceID entry's Value to -1 instead of replacing the entry.
                VideoSource.VideoSourceID = CameraId.GetMultiConfig();
            }
            catch
            {
                VideoSource.VideoSourceID.Value = -1;
            }

            // CameraType
            VideoSource.TypeAsDefinition = CamType.GetMultiConfig();

            // VsFeatures
            VideoSource.Features = VsFeatures.GetMultiConfig();
            
            // ExtControlDevice
            VideoSource.ExternalPTZDevice = ExternalControlDevices.GetMultiConfig();

            // Custom Icons
            VideoSource.CustomIconsList = CustomIcons.GetMultiConfig();

            // ShowTitle
            VideoSource.UseTitle = ShowTitle.GetMultiConfig();
            VideoSource.Title = Title.GetMultiConfig();
            VideoSource.TimeDateEnabled = ShowDateTime.GetMultiConfig();
            VideoSource.ImageRotation = ImageRotation.GetMultiConfig();

            // Rotate the PTZ Control Arrow Buttons
            VideoSource.SwitchArrowButtons = RotateArrowButtons.GetMultiConfig();

            VideoSource.PTZEnabled = ControlCamera.GetMultiConfig();

            VideoSource.PresetPositionsEnabled = AlignCamera.GetMultiConfig();

            VideoSource.PTZSensitivityValue = Sensitivity.GetMultiConfig();

            VideoSource.UseTimeShiftBuffer = UseVisualizationBuffer.GetMultiConfig();
            VideoSource.TimeshiftVideoBufferSize = VisualizationBufferDuration.GetMultiConfig();

            VideoSource.PTZMode = PTZMode.GetMultiConfig();

            //InactivityAction
            try
            {
                // Converts the seconds field back to milliseconds on the action object itself, so
                // 45 becomes 45000. If that throws, a 60000 ms timeout is assigned instead.
                InactivityAction.Value.Timeout = InactivityActionTimeout.Value * 1000;
            }
            catch
            {
                InactivityAction.Value.Timeout = 60 * 1000;
            }
            // Must follow the timeout update so that the copied action carries the millisecond
            // value.
            VideoSource.InactivityAction = InactivityAction.GetMultiConfig();

            //NetworkFailureAction
            VideoSource.NetworkFailureAction = NetworkFailureAction.GetMultiConfig();

            //VideoStreamingStateAction
            VideoSource.NetworkFailureActionDeadTime = NetworkFailureActionDeadtime.GetMultiConfig();
            VideoSource.VideoStreamingStartAction = VideoStreamingStartAction.GetMultiConfig();
            VideoSource.VideoStreamingStopAction = VideoStreamingStopAction.GetMultiConfig();

            VideoSource.DewarpingLense = DewarpingLense.GetMultiConfig();
            VideoSource.DewarpingOrientation = DewarpingOrientation.GetMultiConfig();
            VideoSource.DewarpingType = DewarpingType.GetMultiConfig();
        }

        /// <summary>
        /// Validates the data
        /// </summary>
        public override DataValidResult DataValid()
        {
            // Checks the wrappers in a fixed order and returns the first failure, with a localized
            // message naming that field; later fields are not checked once one fails. Base page
            // validation runs only when every check here passes.
            if (!Enabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.EnabledWithColon));
            }

            // Name
            if (!Name.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_Name_Colon));
            }

            // CameraType
            if (!CamType.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_CameraType_Colon));
            }


            // ExternalControlDevices
            if (!ExternalControlDevices.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ExtPTZdevice));
            }

            // ShowTitle
            if (!ShowTitle.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DisplayTitle));
            }

            // ShowTitle and Title report the same message text, as do the two visualization buffer
            // checks, so the message alone does not tell which of each pair failed.
            if (!Title.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DisplayTitle));
            }

            // ShowDateTime
            if (!ShowDateTime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_Show_DateTime));
            }

            // UseVisualizationBuffer
            if (!UseVisualizationBuffer.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_VisualizationBuffer_Colon));
            }

            // VisualizationBufferDuration
            if (!VisualizationBufferDuration.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_VisualizationBuffer_Colon));
            }

            // ImageRotation
            if (!ImageRotation.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ImgRotation));
            }

            // RotateArrowButtons
            if (!RotateArrowButtons.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_InvertArrowKeys));
            }

            // ControlCamera
            if (!ControlCamera.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ControlCam));
            }

            // AlignCamera
            if (!AlignCamera.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_PositionCam));
            }

            // Sensitivity
            if (!Sensitivity.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_PTZSensitivity_Colon));
            }

            // PTZMode
            if (!PTZMode.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_TilePanMode));
            }


            if (!DewarpingLense.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_FishEyObjective));
            }

            if (!DewarpingOrientation.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_CameraOrientation));
            }

            if (!DewarpingType.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_DewarpingMode));
            }

            // The timeout is checked before InactivityAction itself, and its message joins the
            // inactivity caption with the timeout unit text.
            if (!InactivityActionTimeout.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActionOnIncativity + Resource1.VsGeneralConfigPageView_TimeOut_Unit));
            }

            // InactivityAction
            if (!InactivityAction.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActionOnIncativity));
            }

            // NetworkFailureAction
            if (!NetworkFailureAction.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioOnNetworkError));
            }

            if (!NetworkFailureActionDeadtime.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioOnNetworkError + Resource1.Configuration_Sequence_Actions_DeadTime));
            }

            // VideoStreamingState
            if (!VideoStreamingStartAction.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioStartVideoStream));
            }

            if (!VideoStreamingStopAction.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VsGeneralConfigPageView_ActioEndVideoStream));
            }

            // check Custom Icons
            if (!CustomIcons.IsDataValid)
            {
                // Unlike the other checks, this message is a fixed literal rather than a localized
                // resource.
                return new DataValidResult(false, "Custom Icons are not valid");
            }

            return base.DataValid();
        }

        /// <summary>
        /// Collects warnings instead of stopping at the first: every rule that triggers adds one
        /// entry, and an empty list means nothing to report. It reads VideoSource directly, which
        /// holds page edits only after UpdateEntity has copied them in.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> results = new List<DataValidResult>();

                        
            //streaming with vision feature options
            if ((long)VideoSource.Type.Value == (long)VisionTypes.VA05FishEyeWdpDefaultEntityType)
            {
                //it is not allowed to disable all channels on fisheye
                if(VideoSource.VideoServers.Any(vs => ((long)vs.Type == (long) StreamingServerTypes.AXIS_FISHEYE_MULTICHANNEL_JPEG)))
                { 
                    // Added when the source type is the fisheye vision type and at least one video
                    // server has the multichannel fisheye JPEG streaming type.
                    results.Add(new DataValidResult(false, TextResources.Resource1.VideoSource_FisheyeDeactivateAllChannels));
                }
            }

            // Adds one warning however many sources match: a source counts when PTZ is enabled and
            // it has a motion detection channel that performs motion detection, automatic
            // reference image checks or tampering detection.
            if (VideoSource.VideoSources.Any(vs => vs.PTZEnabled && vs.Children.OfType<VideoAnalysisMotionDetectionChannel>().Any(
                    c => c.PerformMotiondetection || c.PerformAutomaticReferenceImageCheck || c.PerformTampering)))
            {
                results.Add(new DataValidResult(false,TextResources.Resource1.VideoSource_ServerSideAnalyticsWithPTZ));                
            }

            return results;
        }

        /// <summary>
        /// Handles camera type changes. The external PTZ device is cleared for any type other than
        /// the generic board with external ONVIF movement. When the new definition reports any of
        /// the seventeen listed capability flags, PTZ control and preset positions are both
        /// switched on. A type with none of them leaves both settings as they were, and the common
        /// notification runs last in every case.
        /// </summary>
        protected void OnMultiConfigValueCameraTypeChanged()
        {
            // Reset Extra PTZ Device if CameraType is changed
            if (CamType.Value != Definitions.GetVideoCameraDefinition(EntityTypes.GENERIC_VIDEOINPUT_BOARD_WITH_EXTERNAL_ONVIF_MOVEMENT))
            {
                ExternalControlDevices.Value = null;
            }

            // A null definition skips the capability check but still clears the external device
            // above and raises the notification below.
            if(CamType.Value != null)
            {
                var tmp = CamType.Value;

                var videoSourceFeatures = tmp.Features;

                if (videoSourceFeatures.CanAbsolutePan ||
                    videoSourceFeatures.CanAbsoluteTilt ||
                    videoSourceFeatures.CanAbsoluteZoom ||
                    videoSourceFeatures.CanAutoFocus ||
                    videoSourceFeatures.CanAutoIris ||
                    videoSourceFeatures.CanAutoNullLux ||
                    videoSourceFeatures.CanContinuousPan ||
                    videoSourceFeatures.CanContinuousTilt ||
                    videoSourceFeatures.CanContinuousZoom ||
                    videoSourceFeatures.CanCenterPT ||
                    videoSourceFeatures.CanFocus ||
                    videoSourceFeatures.CanIris ||
                    videoSourceFeatures.CanNullLux ||
                    videoSourceFeatures.CanPreset ||
                    videoSourceFeatures.CanRelativePan ||
                    videoSourceFeatures.CanRelativeTilt ||
                    videoSourceFeatures.CanRelativeZoom)
                {
                    ControlCamera.Value = true;
                    AlignCamera.Value = true;
                }
            }

            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// Only switching PTZ control on triggers the check. Every source in every group that the
        /// EntityAgent resolves is scanned, and each one with a DigitalPTZPresetLink among its
        /// logical children shows its own info dialog, so two such sources show it twice. The
        /// change notification and the preset page name refresh also run when PTZ is switched off.
        /// </summary>
        private void OnMultiConfigValueControlCameraChanged()
        {
            // if the PTZ Control is acitavted and the camera contains logical children with presettye digital we show an info messagebox that the connected entity are no longer be detected
            if(ControlCamera.Value)
            {                
                foreach (MultiVideoSourceConfiguration vsGroup in this.MultiVideoServerConfiguration.MultiVideoSources)
                {
                    foreach (VideoSourceEntity vs in vsGroup.VideoSources)
                    {
                        LightweightEntity vsLe = EntityAgent.GetLightweightEntity(vs.ID);
                        if (vsLe == null)
                        {
                            continue;
                        }
                        var logicalChildren = vsLe.GetLogicalChildren();
                        // List.Find returns null when no logical child has the digital preset link
                        // type, so sources without such links show nothing.
                        if (logicalChildren.Find(item => item.Type == EntityTypes.DigitalPTZPresetLink) != null)
                        {
                            string msg = Resource1.VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Msg;
                            string dsc = Resource1.VsGeneralConfigPage_OnPtzActivated_DisabledDigitalPresets_Dsc;

                            VmsDialogs.ShowInfo(msg, dsc);
                        }

                    }
                }
                
            }
            
            OnMultiConfigValueChanged();

            VideoConfigLayerViewModel?.UpdatePresetPageName();
        }

        /// <summary>
        /// Walks VideoSource.VideoSources with one shared index into DeviceDefinitions,
        /// VideoServers and OriginalVideoSources, so each of those lists must hold at least as many
        /// entries as there are sources that pass the check. For each passing source, redundant
        /// actions of three entity types are removed, comparing the source with the original source
        /// at the same index.
        /// </summary>
        protected void DeleteRedundantActions()
        {
            // cleanup from video source logic
            var lastIndex = 0;

            // connect original video sources with decorator
            foreach (var vs in VideoSource.VideoSources)
            {
                //2nd condition (or) is due to an internal issue
                if(!VideoSource.DeviceDefinitions[lastIndex].IsMemberOfDeviceGroup(DeviceGroups.VINO) || (VideoSource.VideoServers[lastIndex].DeviceDefinition != null))
                {
                    // Passed to DeleteRedundantVideoSourceActions as 1, or as 0 when the device
                    // definition belongs to the DECORATOR group.
                    int isDecorator = 1;

                    if (VideoSource.DeviceDefinitions[lastIndex].IsMemberOfDeviceGroup(DeviceGroups.DECORATOR))
                    {
                        isDecorator = 0;
                    }

                    DeleteRedundantVideoSourceActions(EntityTypes.ReferenceVideoSourceAction,
                        isDecorator, vs, VideoSource.OriginalVideoSources[lastIndex]);
                    DeleteRedundantVideoSourceActions(EntityTypes.SingleActionVideoSource,
                        isDecorator, vs, VideoSource.OriginalVideoSources[lastIndex]);
                    DeleteRedundantVideoSourceActions(EntityTypes.VSStopAction,
                        isDecorator, vs, VideoSource.OriginalVideoSources[lastIndex]);
                    // lastIndex advances only when the condition above held, so a skipped source
                    // does not move the index for the next source.
                    lastIndex++;
                }
            }
        }
    }
}
