/*
 * Configures automatic reference-image comparison for one or more video sources. The settings are
 * an enable flag, a threshold and a schedule made of mode, interval, daily and weekly time points,
 * and week days, each held in a MultiConfigViewModel wrapper over a MultipleVideoSources value.
 * UpdateViewModel loads the wrappers, DataValid and DataReasonable check them, and UpdateEntity
 * writes them back. An embedded AutoReferenceImageComparisonViewModel shows the live and reference
 * images: PageShow points it at the first channel, PageHide and Dispose detach it, and its slider
 * threshold feeds back into the threshold wrapper. A license check on EnableTamperingAndReferences
 * gates the page, the enable flag and camera setup. IgnoreModified is held true while loading so
 * OnPropertyChanged does not mark the layer modified.
 */
using GalaSoft.MvvmLight.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Resource = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI
{
    public class VcaAutoRefImageCompareConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Must be assigned before UpdateViewModel gets past its null checks, because it is called
        /// there without a check.
        /// </summary>
        public VcaServerSideOperationsConfigPageViewModel ServerSideOperationsConfigPageViewModel;

        /// <summary>
        /// Assigned from outside the class. When it is null, PageShow, UpdateViewModel and
        /// UpdateEntity all return without doing any work.
        /// </summary>
        public IMultiVideoSourceConfiguration MultipleVideoSources;

        #region MVVM stuff

        /// <summary>
        /// Backing field for EnableRefImageComparison. When the page is unlicensed, reads of that
        /// property bypass this field entirely.
        /// </summary>
        private MultiConfigViewModel<bool> _enableRefImageComparisonProperty;

        private AutoReferenceImageComparisonViewModel _refImgCompVm;
        private MultiConfigViewModel<DateTime> _execTimePointWeekly;
        private MultiConfigViewModel<DateTime> _execTimePointDaily;
        private MultiConfigViewModel<ExecuteModeEnum> _executionMode;
        private MultiConfigViewModel<VaWeekDays> _executionDayList;
        private MultiConfigViewModel<long> _executionIntervalMinutes;
        private MultiConfigViewModel<int> _thresholdAutoRefImageComparison;
        public AutoReferenceImageComparisonViewModel RefImgCompVm
        {
            get
            {
                return _refImgCompVm;
            }
            set
            {
                // Compares by reference, so assigning the wrapper that is already stored is a
                // no-op. Passing false lets the OnPropertyChanged override mark the layer modified
                // unless IgnoreModified is set; all the wrapper setters below do the same.
                if (Equals(_refImgCompVm, value)) return;
                _refImgCompVm = value;
                OnPropertyChanged(false, nameof(RefImgCompVm));
            }
        }

        public MultiConfigViewModel<DateTime> ExecTimePointWeekly
        {
            get
            {
                return _execTimePointWeekly;
            }
            set
            {
                if (Equals(_execTimePointWeekly, value)) return;
                _execTimePointWeekly = value;
                OnPropertyChanged(false, nameof(ExecTimePointWeekly));
            }
        }

        public MultiConfigViewModel<DateTime> ExecTimePointDaily
        {
            get
            {
                return _execTimePointDaily;
            }
            set
            {
                if (Equals(_execTimePointDaily, value)) return;
                _execTimePointDaily = value;
                OnPropertyChanged(false, nameof(ExecTimePointDaily));
            }
        }

        public MultiConfigViewModel<ExecuteModeEnum> ExecutionMode
        {
            get
            {
                return _executionMode;
            }
            set
            {
                if (Equals(_executionMode, value)) return;
                _executionMode = value;
                OnPropertyChanged(false, nameof(ExecutionMode));
            }
        }

        public MultiConfigViewModel<VaWeekDays> ExecutionDayList
        {
            get
            {
                return _executionDayList;
            }
            set
            {
                if (Equals(_executionDayList, value)) return;
                _executionDayList = value;
                OnPropertyChanged(false, nameof(ExecutionDayList));
            }
        }

        public MultiConfigViewModel<long> ExecutionIntervalMinutes
        {
            get
            {
                return _executionIntervalMinutes;
            }
            set
            {
                if (Equals(_executionIntervalMinutes, value)) return;
                _executionIntervalMinutes = value;
                OnPropertyChanged(false, nameof(ExecutionIntervalMinutes));
            }
        }

        /// <summary>
        /// Private and not bound by the view. Its value arrives through the slider handler and
        /// leaves through UpdateEntity.
        /// </summary>
        private MultiConfigViewModel<int> ThresholdAutoRefImageComparison
        {
            get
            {
                return _thresholdAutoRefImageComparison;
            }
            set
            {
                if (Equals(_thresholdAutoRefImageComparison, value)) return;
                _thresholdAutoRefImageComparison = value;
                OnPropertyChanged(false, nameof(ThresholdAutoRefImageComparison));
            }
        }
        #endregion

        public MultiConfigViewModel<bool> EnableRefImageComparison
        {
            get
            {
                // When unlicensed, every read builds a new wrapper from MultiConfigEx<bool>(false,
                // false, false) instead of returning the stored field. So the null check in
                // UpdateViewModel never fires, and UpdateEntity writes that fresh wrapper's value.
                if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences)) return new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(false, false, false));
                return _enableRefImageComparisonProperty;
            }
            set
            {
                // When unlicensed, the incoming value is discarded and a new wrapper of the same
                // form is stored instead, but a change notification is still raised.
                if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences)) 
                {
                    _enableRefImageComparisonProperty = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(false, false, false));
	                OnPropertyChanged(false, nameof(EnableRefImageComparison));
	                return ;
                }
                _enableRefImageComparisonProperty = value;
                OnPropertyChanged(false, nameof(EnableRefImageComparison));
            }
        }

        public bool EnablePage
        {
            get
            {
                // Runs a new license check on every read; nothing here raises a change
                // notification when the license state changes.
                return new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences);
            }
        }

        public VideoAnalysisMotionDetectionChannel FirstVideoAmdChannel
        {
            get
            {
                // Returns null when there is no configuration, the channel list is null, or the
                // list is empty. UpdateViewModel stops early in any of these cases.
                if (MultipleVideoSources?.ServerBasedMotionDetectionChannels != null && MultipleVideoSources.ServerBasedMotionDetectionChannels.Count > 0)
                {
                    return MultipleVideoSources.ServerBasedMotionDetectionChannels[0];
                }

                return null;
            }
        }

        public VideoSourceEntity FirstVideoChannel
        {
            get
            {
                // Assumes VideoSources is non-null whenever MultipleVideoSources is set; only an
                // empty list is guarded.
                if (MultipleVideoSources == null)
                {
                    return null;
                }
                if (MultipleVideoSources.VideoSources.Count < 1)
                {
                    return null;
                }
                return MultipleVideoSources.VideoSources[0];
            }
        }

        /// <summary>
        /// Uses the declaring type found through reflection, so the logger is named after this
        /// class.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #region Constructor

        public VcaAutoRefImageCompareConfigPageViewModel(Guid installationID)
        {
            IgnoreModified = true;
            PageCaption = Resource.ConfigurationMenuSec2Con_AuomRefImageComp;

            RefImgCompVm = new AutoReferenceImageComparisonViewModel(installationID);
            // Passing null for both arguments leaves the comparison view without a camera until
            // PageShow supplies one.
            RefImgCompVm.InitializeCamera(null, null);

            // Unsubscribed in Dispose; the handler copies slider changes into the threshold
            // wrapper.
            RefImgCompVm.PropertyChanged += OnThresholdSliderMilliPercentPropertyChanged;

            ExecutionTimesCheckedChanged = new RelayCommand(DoExecutionTimesCheckedChanged);

            IgnoreModified = false;
        }

        private void OnThresholdSliderMilliPercentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped while IgnoreModified is true, so the slider value pushed during
            // UpdateViewModel is not written back into the wrapper it came from.
            if (!IgnoreModified && e.PropertyName == nameof(RefImgCompVm.ThresholdSliderMilliPercent))
                ThresholdAutoRefImageComparison.Value = RefImgCompVm.ThresholdSliderMilliPercent;
        }

        #endregion Constructor

        #region Base Methods

        public override void PageShow()
        {
            try
            {
	            IgnoreModified = true;
	            base.PageShow();

	            // Both early exits reset IgnoreModified before returning, because the normal reset
	            // at the end of the block is skipped.
	            if ((MultipleVideoSources == null) || (MultipleVideoSources.VideoSources.Count < 1))
	            {
		            Log.Warn("PageShow", "no videosources available");
		            IgnoreModified = false;
		            return;
	            }
	            if (!new LicenseCheck().IsLicensed(ApplicationViewModel.ViewModel.ConfigModeInstallationID, l => l.EnableTamperingAndReferences))
	            {
		            IgnoreModified = false;
		            Log.Info("PageShow", "no license for Tampering and/or reference image comparison");
		            return;
	            }

	            // A camera is attached only when exactly one video source is selected. With two or
	            // more sources the view keeps the null camera set by the constructor or by
	            // PageHide.
	            if (FirstVideoChannel != null && 1 == MultipleVideoSources.VideoSources.Count)
	            {
		            var amdClassification = MultipleVideoSources.ServerBasedMotionDetectionSelectedProfile.Value;
		            RefImgCompVm.InitializeCamera(FirstVideoChannel, amdClassification);
	            }
	            IgnoreModified = false;
            }
            catch(Exception e)
            {
                // Any exception is logged and swallowed, so showing the page never throws to the
                // caller.
                Log.Warn("PageShow", "Exception: " + e);
            }
        }

        public override void PageHide()
        {
            base.PageHide();

            // Detaches the camera with nulls so no live image stays attached while the page is
            // hidden.
            RefImgCompVm.InitializeCamera(null, null);
        }

        #region Save data to Entity

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            // The threshold wrapper is created only after UpdateViewModel passes its null checks,
            // so a load that stopped early writes nothing here.
            if (MultipleVideoSources != null && ThresholdAutoRefImageComparison != null)
            {
                MultipleVideoSources.ThresholdAutoRefImageComparison = ThresholdAutoRefImageComparison.GetMultiConfig();
                MultipleVideoSources.EnablePerformAutoRefImageComparison = EnableRefImageComparison.GetMultiConfig();
                // The interval wrapper's ChangeOnMultiConfig is copied to the other four schedule
                // wrappers before any of them is read. This way all five schedule values are taken
                // with the same setting, and the order matters because GetMultiConfig follows on
                // the lines below.
                ExecTimePointWeekly.ChangeOnMultiConfig = ExecutionIntervalMinutes.ChangeOnMultiConfig;
                ExecTimePointDaily.ChangeOnMultiConfig = ExecutionIntervalMinutes.ChangeOnMultiConfig;
                ExecutionMode.ChangeOnMultiConfig = ExecutionIntervalMinutes.ChangeOnMultiConfig;
                ExecutionDayList.ChangeOnMultiConfig = ExecutionIntervalMinutes.ChangeOnMultiConfig;
                MultipleVideoSources.ExecutionIntervalMinutes = ExecutionIntervalMinutes.GetMultiConfig();
                MultipleVideoSources.ExecutionMode = ExecutionMode.GetMultiConfig();
                MultipleVideoSources.ExecutionTimePointDaily = ExecTimePointDaily.GetMultiConfig();
                MultipleVideoSources.ExecutionTimePointWeekly = ExecTimePointWeekly.GetMultiConfig();
                MultipleVideoSources.ExecutionDayList = ExecutionDayList.GetMultiConfig();
            }
        }

        #endregion

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // Requires at least one server-based motion detection channel as well as a
            // configuration. Returning here also skips the IgnoreModified reset at the end of the
            // method.
            if (MultipleVideoSources == null || FirstVideoAmdChannel == null)
            {
                Log.Warn("UpdateViewModel", "VideoSource is null");
                return;
            }

            if (ThresholdAutoRefImageComparison == null)
            {
                ThresholdAutoRefImageComparison = new MultiConfigViewModel<int>(MultipleVideoSources.ThresholdAutoRefImageComparison);
            }
            ThresholdAutoRefImageComparison.UpdateViewModel(MultipleVideoSources.ThresholdAutoRefImageComparison);
            ThresholdAutoRefImageComparison.ValueChanged = OnMultiConfigValueChanged;
            // Pushes the stored threshold into the slider. The slider handler ignores this change
            // because IgnoreModified is true at this point.
            RefImgCompVm.ThresholdSliderMilliPercent = MultipleVideoSources.ThresholdAutoRefImageComparison.Value;


            ServerSideOperationsConfigPageViewModel.GenerateMissingServerBasedMotionDetectionChannelsAndTriggers();

            // When unlicensed, the getter never returns null, so the update and handler assignment
            // below act on a throwaway wrapper.
            if (EnableRefImageComparison == null)
            {
	            EnableRefImageComparison = new MultiConfigViewModel<bool>(MultipleVideoSources.EnablePerformAutoRefImageComparison);
            }
            EnableRefImageComparison.UpdateViewModel(MultipleVideoSources.EnablePerformAutoRefImageComparison);
            EnableRefImageComparison.ValueChanged = OnMultiConfigValueChanged;

            if (ExecTimePointWeekly == null)
            {
                ExecTimePointWeekly = new MultiConfigViewModel<DateTime>(MultipleVideoSources.ExecutionTimePointWeekly);
            }
            ExecTimePointWeekly.UpdateViewModel(MultipleVideoSources.ExecutionTimePointWeekly);
            // Every schedule wrapper uses OnExecutionDayListValueChanged rather than
            // OnMultiConfigValueChanged, so editing any one schedule field affects all five.
            ExecTimePointWeekly.ValueChanged = OnExecutionDayListValueChanged;

            if (ExecTimePointDaily == null)
            {
                ExecTimePointDaily = new MultiConfigViewModel<DateTime>(MultipleVideoSources.ExecutionTimePointDaily);
            }
            ExecTimePointDaily.UpdateViewModel(MultipleVideoSources.ExecutionTimePointDaily);
            ExecTimePointDaily.ValueChanged = OnExecutionDayListValueChanged;

            if (ExecutionIntervalMinutes == null)
            {
                ExecutionIntervalMinutes = new MultiConfigViewModel<long>(MultipleVideoSources.ExecutionIntervalMinutes);
            }
            ExecutionIntervalMinutes.UpdateViewModel(MultipleVideoSources.ExecutionIntervalMinutes);
            ExecutionIntervalMinutes.ValueChanged = OnExecutionDayListValueChanged;

            if (ExecutionMode == null)
            {
                ExecutionMode = new MultiConfigViewModel<ExecuteModeEnum>(MultipleVideoSources.ExecutionMode);
            }
            ExecutionMode.UpdateViewModel(MultipleVideoSources.ExecutionMode);
            ExecutionMode.ValueChanged = OnExecutionDayListValueChanged;

            if (ExecutionDayList == null)
            {
                ExecutionDayList = new MultiConfigViewModel<VaWeekDays>(MultipleVideoSources.ExecutionDayList);
            }
            ExecutionDayList.UpdateViewModel(MultipleVideoSources.ExecutionDayList);
            ExecutionDayList.ValueChanged = OnExecutionDayListValueChanged;
            // Removing the handler before adding it keeps repeated loads from stacking
            // subscriptions. The subscription catches changes made inside the week-day object
            // itself, which do not replace the wrapper's Value.
            ExecutionDayList.Value.PropertyChanged -= OnExecutionDayListValueChanged;
            ExecutionDayList.Value.PropertyChanged += OnExecutionDayListValueChanged;
            IgnoreModified = false;
        }


        /// <summary>
        /// Marks all five schedule wrappers as defined once any one of them changes, so the
        /// schedule is treated as a unit. It then calls the same OnMultiConfigValueChanged hook
        /// that the other wrappers use.
        /// </summary>
        private void OnExecutionDayListValueChanged()
        {
            ExecutionDayList.IsUndefined = false;
            ExecTimePointWeekly.IsUndefined = false;
            ExecTimePointDaily.IsUndefined = false;
            ExecutionIntervalMinutes.IsUndefined = false;
            ExecutionMode.IsUndefined = false;

            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// Adapts the PropertyChanged event signature to the parameterless handler above.
        /// </summary>
        private void OnExecutionDayListValueChanged(object sender, PropertyChangedEventArgs e)
        {
            OnExecutionDayListValueChanged();
        }

        /// <summary>
        /// Holds IgnoreModified true only while the base class initializes. The task is returned
        /// without being awaited, and the flag is cleared only when error is Error.OK.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;

            Task task = base.Init(entityAgent, out error);
            if (error != Error.OK)
            {
                Log.Warn("VsAutoRefImageCompare.Init()", "unusable to init the base class");
                return task;
            }
            IgnoreModified = false;

            return task;
        }

        public override void Dispose()
        {
            base.Dispose();

	        // Runs PageHide so the camera is detached before the comparison view model is
	        // disposed. The threshold handler is removed last.
	        PageHide();
            RefImgCompVm.Dispose();

            RefImgCompVm.PropertyChanged -= OnThresholdSliderMilliPercentPropertyChanged;
        }

        #endregion Base Methods     

        #region Commands

        /// <summary>
        /// Raised by the view when an execution-time checkbox changes. Its handler ignores the
        /// parameter and only signals a modification.
        /// </summary>
        public RelayCommand ExecutionTimesCheckedChanged { get; }

        private void DoExecutionTimesCheckedChanged(object param)
        {
            OnMultiConfigValueChanged();
        }

        #endregion
        #region Validation
        public override DataValidResult DataValid()
        {
            // Checks run in a fixed order and the first invalid wrapper decides the message.
            // Wrappers that are still null because the page was never loaded are skipped. All five
            // schedule fields share one message.
            if (EnableRefImageComparison != null && !EnableRefImageComparison.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.EnabledWithColon));
            if (ExecTimePointDaily != null && !ExecTimePointDaily.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.Config_AutoRefImageComp_ExecTime));
            if (ExecTimePointWeekly != null && !ExecTimePointWeekly.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.Config_AutoRefImageComp_ExecTime));
            if (ExecutionDayList != null && !ExecutionDayList.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.Config_AutoRefImageComp_ExecTime));
            if (ExecutionIntervalMinutes != null && !ExecutionIntervalMinutes.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.Config_AutoRefImageComp_ExecTime));
            if (ExecutionMode != null && !ExecutionMode.IsDataValid)
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource.Config_AutoRefImageComp_ExecTime));

            return base.DataValid();
        }

        public override List<DataValidResult> DataReasonable()
        {
            var results = base.DataReasonable();
            // Runs only when comparison is enabled with a valid value and a live image with
            // non-zero Width exists. For example, a 1920x1080 live image against a 1280x720
            // reference adds one size-mismatch result; the presence check uses Width, while the
            // comparison uses pixel dimensions.
            if (EnableRefImageComparison != null && EnableRefImageComparison.IsDataValid && EnableRefImageComparison.Value)
            {
                if (RefImgCompVm?.DisplayLiveImage != null && RefImgCompVm.DisplayLiveImage.Width != 0)
                {
	                if (RefImgCompVm.DisplayLiveImage.PixelWidth != RefImgCompVm.DisplayReferenceImage.PixelWidth ||
		                RefImgCompVm.DisplayLiveImage.PixelHeight != RefImgCompVm.DisplayReferenceImage.PixelHeight)
	                {
		                results.Add(new DataValidResult(false, Resource.Config_AutoRefImageComp_ReferenceImageSizeNotMatch));
	                }
	            }
            }
            return results;
        }
        #endregion

        #region PropertyChanged
        protected override void OnPropertyChanged(bool ignoreModified = false, [CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(ignoreModified, propertyName);

            // The layer is marked modified only when both the instance flag and the per-call flag
            // are false. Loading code sets IgnoreModified to stop this, while ordinary property
            // setters pass false for the per-call flag.
            if ((ConfigLayerViewModel != null) &&
                (!IgnoreModified) &&
                (!ignoreModified))
            {
                ConfigLayerViewModel.IsModified = true;
            }
        }
        #endregion
    }
}
