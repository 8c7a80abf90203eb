/*
 * Backs the record-on-motion page for a set of video sources. UpdateViewModel wraps three settings
 * of MultiVideoSourceConfiguration in MultiConfigViewModel bindings and fills two text labels with
 * the camera-side and server-side motion detection state; UpdateEntity writes the bindings back.
 * DataValid and DataReasonable check the motion detection data, and DataReasonable warns when both
 * detectors and recording on motion are on together. Two commands jump to the sibling page that
 * configures camera-side or server-side motion detection for the same configuration object.
 * MultiVideoSourceConfiguration must be assigned before UpdateViewModel, and UpdateViewModel must
 * run before UpdateEntity or DataReasonable, which use the bindings it creates.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// View model for the camera record on motion configuration page.
    /// </summary>
    public class VSRecordOnMotionConfigPageViewModel : VSConfigPageViewModel
    {
        #region Fields

        /// <summary>
        /// Each change calls OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty RecordOnMotionEnabledProperty =
            DependencyProperty.Register("RecordOnMotionEnabled",
                typeof(MultiConfigViewModel<bool>),
                typeof(VSRecordOnMotionConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Backs RecordOnMotionPostAlert; as with the enabled flag, every change runs
        /// OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty RecordOnMotionPostAlarmProperty =
            DependencyProperty.Register("RecordOnMotionPostAlert",
                typeof(MultiConfigViewModel<int>),
                typeof(VSRecordOnMotionConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Backs RecordOnMotionPreAlert; every change runs OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty RecordOnMotionPreAlarmProperty =
            DependencyProperty.Register("RecordOnMotionPreAlert",
                typeof(MultiConfigViewModel<int>),
                typeof(VSRecordOnMotionConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Text shown for the camera-side motion detection state; it starts as the literal metadata
        /// default and is replaced by a localized enabled or disabled string in SetMdStateLabels.
        /// </summary>
        public static readonly DependencyProperty CameraBasedMdActivatedProperty =
            DependencyProperty.Register("CameraBasedMdActivated", typeof(string),
                typeof(VSRecordOnMotionConfigPageViewModel), new UIPropertyMetadata("disabled"));

        /// <summary>
        /// Server-side counterpart of the label above, set by the same method.
        /// </summary>
        public static readonly DependencyProperty ServerBasedMdActivatedProperty =
            DependencyProperty.Register("ServerBasedMdActivated", typeof(string),
                typeof(VSRecordOnMotionConfigPageViewModel), new UIPropertyMetadata("disabled"));

        /// <summary>
        /// Configuration shared by all cameras on this page; it must be set before UpdateViewModel,
        /// UpdateEntity, DataValid or DataReasonable run, since each dereferences it, and the
        /// navigation commands match sibling pages against this same instance.
        /// </summary>
        public IMultiVideoSourceConfiguration MultiVideoSourceConfiguration;

        #endregion

        #region Constructors

        public VSRecordOnMotionConfigPageViewModel()
        {
            PageCaption = Resource1.RecordOnMotion_Name;

            // The command parameter is ignored; both commands search
            // VideoConfigLayerViewModel.ConfigPages only when executed.
            GoToCameraSideMotionDetectionConfigCommand = new RelayCommand(param => GoToCameraSideMotionDetectionConfig());
            GoToServerSideMotionDetectionConfigCommand = new RelayCommand(param => GoToServerSideMotionDetectionConfig());
        }

        #endregion

        #region properties

        public MultiConfigViewModel<bool> RecordOnMotionEnabled
        {
            get { return (MultiConfigViewModel<bool>)GetValue(RecordOnMotionEnabledProperty); }
            set { SetValue(RecordOnMotionEnabledProperty, value); }
        }

        public MultiConfigViewModel<int> RecordOnMotionPostAlert
        {
            get { return (MultiConfigViewModel<int>)GetValue(RecordOnMotionPostAlarmProperty); }
            set { SetValue(RecordOnMotionPostAlarmProperty, value); }
        }

        public MultiConfigViewModel<int> RecordOnMotionPreAlert
        {
            get { return (MultiConfigViewModel<int>)GetValue(RecordOnMotionPreAlarmProperty); }
            set { SetValue(RecordOnMotionPreAlarmProperty, value); }
        }

        public string CameraBasedMdActivated
        {
            get { return (string) GetValue(CameraBasedMdActivatedProperty); }
            set { SetValue(CameraBasedMdActivatedProperty, value); }
        }

        public string ServerBasedMdActivated
        {
            get { return (string)GetValue(ServerBasedMdActivatedProperty); }
            set { SetValue(ServerBasedMdActivatedProperty, value); }
        }

        public ICommand GoToCameraSideMotionDetectionConfigCommand { get; protected set; }
        public ICommand GoToServerSideMotionDetectionConfigCommand { get; protected set; }
        #endregion

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The flag stays true through the whole refresh and is cleared only at the end, so the
            // binding changes made while loading happen under it.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // A binding is created only on the first refresh; later calls reuse it and only reload
            // its values, so the instance the view is bound to stays the same.
            if (RecordOnMotionEnabled == null)
            {
                RecordOnMotionEnabled = new MultiConfigViewModel<bool>(MultiVideoSourceConfiguration.RecordOnMotionEnabled);
            }
            RecordOnMotionEnabled.UpdateViewModel(MultiVideoSourceConfiguration.RecordOnMotionEnabled);
            // Plain assignment replaces any earlier handler, so repeated refreshes never stack
            // ValueChanged callbacks.
            RecordOnMotionEnabled.ValueChanged = OnMultiConfigValueChanged;

            if (RecordOnMotionPostAlert == null)
            {
                RecordOnMotionPostAlert = new MultiConfigViewModel<int>(MultiVideoSourceConfiguration.RecordOnMotionPostAlert);
            }
            RecordOnMotionPostAlert.UpdateViewModel(MultiVideoSourceConfiguration.RecordOnMotionPostAlert);
            RecordOnMotionPostAlert.ValueChanged = OnMultiConfigValueChanged;

            if (RecordOnMotionPreAlert == null)
            {
                RecordOnMotionPreAlert = new MultiConfigViewModel<int>(MultiVideoSourceConfiguration.RecordOnMotionPreAlert);
            }
            RecordOnMotionPreAlert.UpdateViewModel(MultiVideoSourceConfiguration.RecordOnMotionPreAlert);
            RecordOnMotionPreAlert.ValueChanged = OnMultiConfigValueChanged;



            bool hwmdActive = false;
            bool smdActive = false;
            // Both out values start false and are set by the configuration; here they only drive
            // the two labels.
            MultiVideoSourceConfiguration.CheckMDActivationState(out hwmdActive, out smdActive);

            SetMdStateLabels(hwmdActive, smdActive);

            IgnoreModified = false;
        }

        /// <summary>
        /// store data in configuration
        /// </summary>
        /// <param name="entityAgent">the entity agent</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Requires a prior UpdateViewModel: the three bindings are null until then and calling
            // GetMultiConfig on them would throw.
            base.UpdateEntity(entityAgent);

            MultiVideoSourceConfiguration.RecordOnMotionEnabled = RecordOnMotionEnabled.GetMultiConfig();
            MultiVideoSourceConfiguration.RecordOnMotionPostAlert = RecordOnMotionPostAlert.GetMultiConfig();
            MultiVideoSourceConfiguration.RecordOnMotionPreAlert = RecordOnMotionPreAlert.GetMultiConfig();
        }


        /// <summary>
        /// Motion detection errors block the page only while video servers are enabled; with them
        /// disabled, an invalid result is ignored and the base check decides.
        /// </summary>
        public override DataValidResult DataValid()
        {
            bool videoServersEnabled =
                VideoConfigLayerViewModel.VideoServerConfiguration.Enabled.Value;

            DataValidResult mdDataValid = MultiVideoSourceConfiguration.MotionDetectionDataValid();

            if (!mdDataValid.IsValid && videoServersEnabled)
            {
                return mdDataValid;
            }

            return base.DataValid();
        }


        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> reasons;

            bool hwmdActive = false;
            bool smdActive = false;


            reasons = base.DataReasonable();

            // Reason: Both Motion Detection are activated and at least one of them combined with Record on Motion can be problematic!
            MultiVideoSourceConfiguration.CheckMDActivationState(out hwmdActive, out smdActive);
            // Added as a reasonableness warning, not a validation error, and only when camera-side
            // and server-side detection are both active and recording on motion is on; e.g. hwmd
            // true, smd true, enabled false adds nothing.
            if (hwmdActive && smdActive && RecordOnMotionEnabled.Value)
            {
                reasons.Add(new DataValidResult(false, Resource1.RecordOnMotion_Warning_BothMD_Activated));
            }

            return reasons;
        }

        /// <summary>
        /// Maps each flag to the localized enabled or disabled text, replacing the "disabled"
        /// metadata default.
        /// </summary>
        private void SetMdStateLabels(bool hwmdActive, bool smdActive)
        {
            if (hwmdActive)
            {
                CameraBasedMdActivated = Resource1.Common_Enabled;
            }
            else
            {
                CameraBasedMdActivated = Resource1.Common_Disabled;
            }

            if (smdActive)
            {
                ServerBasedMdActivated = Resource1.Common_Enabled;
            }
            else
            {
                ServerBasedMdActivated = Resource1.Common_Disabled;
            }
        }

        /// <summary>
        /// Selects the first page in ConfigPages order that is either an HD motion detection page
        /// or a generic event triggers page for the same configuration instance; whichever of the
        /// two kinds comes first wins, and if none matches the selection is left unchanged.
        /// </summary>
        private void GoToCameraSideMotionDetectionConfig()
        {
            foreach (var configPage in VideoConfigLayerViewModel.ConfigPages)
            {
                VSHDMotionDetectionViewModel mdPageModel;
                VSGenericEventTriggersConfigPageViewModel extrigPageModel;
                mdPageModel = configPage as VSHDMotionDetectionViewModel;
                extrigPageModel = configPage as VSGenericEventTriggersConfigPageViewModel;

                if (mdPageModel != null && mdPageModel.MultiVideoSource == MultiVideoSourceConfiguration)
                {
                    VideoConfigLayerViewModel.SelectConfigPage(configPage);
                    break;
                }

                if (extrigPageModel != null && extrigPageModel.MultiVideoSource == MultiVideoSourceConfiguration)
                {
                    VideoConfigLayerViewModel.SelectConfigPage(configPage);
                    break;
                }
            }
        }

        /// <summary>
        /// Same search for the server-based motion detection page, matched on its
        /// MultipleVideoSources reference.
        /// </summary>
        private void GoToServerSideMotionDetectionConfig()
        {
            foreach (var configPage in VideoConfigLayerViewModel.ConfigPages)
            {
                VcaServerBasedMotionDetectionConfigPageViewModel mdPageModel;
                mdPageModel = configPage as VcaServerBasedMotionDetectionConfigPageViewModel;

                if (mdPageModel != null && mdPageModel.MultipleVideoSources == MultiVideoSourceConfiguration)
                {
                    VideoConfigLayerViewModel.SelectConfigPage(configPage);
                    break;
                }
            }
        }
    }
}
