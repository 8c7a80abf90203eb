/*
 * Backs the configuration page of a video analytics channel. WPF dependency properties mirror the
 * channel entity: UpdateViewModel copies entity values into them, UpdateEntity writes them back,
 * and DataValid checks the name, camera, expert parameters and calibration before saving. The
 * channel's capabilities, calibration and expert mode, come from a GenericAnalyticsChannel chosen
 * in Init by channel type, so Init must run before UpdateViewModel. A thread-pool timer polls the
 * analytics service every three seconds for the channel's view state and shows it as colored text.
 * Polling and restarting only go ahead once UpdateModuleAddress, run as a background task, has
 * stored a module IP and config ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.Media;
using SolneDor.Base.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
	public class VcaConfigPageViewModel : AnalyticsGeneralPageViewModel
	{
        /// <summary>
        /// Interval in milliseconds, used as both the due time and the period of the view-state
        /// poll timer, so the state is refreshed about every three seconds.
        /// </summary>
        private const int TIMER_DELAY = 3000;

        #region private

        /// <summary>
        /// Chosen in Init from the channel type. UpdateViewModel reads its capability flags from
        /// it, so it is null until Init has run.
        /// </summary>
        private GenericAnalyticsChannel _genericAnalyticsChannel = null;
		
		/// <summary>
		/// IP and config ID that the selected runtime module last reported, filled by
		/// UpdateModuleAddress. Empty and -1 mean not yet known, and both polling and restart
		/// return early while either marker holds.
		/// </summary>
		private string _lastIP;
		private int _lastConfigID;

		/// <summary>
		/// Values of _lastIP and _lastConfigID from before their most recent update. When there
		/// were none, these take the new values instead of staying empty or -1.
		/// </summary>
		private string _previousIP;
		private int _previousConfigID;

	    #endregion

	    #region dependency properties

		/// <summary>
		/// Shown channel state. It starts gray with the common unknown text until a poll reports a
		/// known view state.
		/// </summary>
		public static readonly DependencyProperty ChannelStateColorProperty = DependencyProperty.Register("ChannelStateColor", typeof(Color), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(Colors.Gray));
		public static readonly DependencyProperty ChannelStateTextProperty = DependencyProperty.Register("ChannelStateText", typeof(string), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(Resource1.Common_Unknown));
		
		/// <summary>
		/// Copied from the analytics channel in UpdateViewModel. It gates loading and storing of
		/// calibration data and the people-only optimization flag.
		/// </summary>
		public static readonly DependencyProperty SupportsCalibrationProperty = DependencyProperty.Register("SupportsCalibration", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Changing this runs OnUseCameraPhysicsChanged, which flags the page modified and toggles
        /// CalibrationEnabled.
        /// </summary>
        public static readonly DependencyProperty UseCameraPhysicsProperty = DependencyProperty.Register("UseCameraPhysics", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnUseCameraPhysicsChanged));

	    /// <summary>
	    /// Forwards the change to the shared page-modified handler, then makes manual calibration
	    /// the opposite of camera physics: UseCameraPhysics true gives CalibrationEnabled false.
	    /// </summary>
	    public static void OnUseCameraPhysicsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
	    {
	        if (source is VcaConfigPageViewModel vcaConfigPage)
	        {
	            OnPagePropertyChanged(source, e);
	            vcaConfigPage.EnableDisableCalibration();
	        }
	    }

        /// <summary>
        /// Defaults to true, which matches UseCameraPhysics defaulting to false.
        /// </summary>
        public static readonly DependencyProperty CalibrationEnabledProperty = DependencyProperty.Register("CalibrationEnabled", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(true));
		/// <summary>
		/// Set by CameraPhysicsAvailable according to whether the selected camera has any physics
		/// data.
		/// </summary>
		public static readonly DependencyProperty CameraPhysicsEnabledProperty = DependencyProperty.Register("CameraPhysicsEnabled", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false));
		
		/// <summary>
		/// Mirrors the channel's people-only tracker flag. It is only read from and written to the
		/// entity when calibration is supported.
		/// </summary>
		public static readonly DependencyProperty UseOptimizationForPeopleCheckedProperty = DependencyProperty.Register("UseOptimizationForPeopleChecked", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false,  OnPagePropertyChanged));

		/// <summary>
		/// Every change, including the copy made in UpdateViewModel, goes through
		/// OnPagePropertyChanged.
		/// </summary>
		public static readonly DependencyProperty CameraViewTypeProperty = DependencyProperty.Register("CameraViewType", typeof(VCACameraViewType), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

		#endregion

		#region public

		public Color ChannelStateColor
		{
			get
			{
				return (Color)GetValue(ChannelStateColorProperty);
			}
			set
			{
				SetValue(ChannelStateColorProperty, value);
			}
		}

		public string ChannelStateText
		{
			get
			{
				return (string)GetValue(ChannelStateTextProperty);
			}
			set
			{
				SetValue(ChannelStateTextProperty, value);
			}
		}

		public bool SupportsCalibration
		{
			get
			{
				return (bool)GetValue(SupportsCalibrationProperty);
			}
			set
			{
				SetValue(SupportsCalibrationProperty, value);
			}
		}

        public bool UseCameraPhysics
        {
            get
            {
                return (bool)GetValue(UseCameraPhysicsProperty);
            }
            set
            {
                SetValue(UseCameraPhysicsProperty, value);
            }
        }

		public bool CalibrationEnabled
		{
			get
			{
				return Convert.ToBoolean(GetValue(CalibrationEnabledProperty));
			}
			set
			{
				SetValue(CalibrationEnabledProperty, value);
			}
		}
		public bool CameraPhysicsEnabled
		{
			get
			{
				return (bool)GetValue(CameraPhysicsEnabledProperty);
			}
			set
			{
				SetValue(CameraPhysicsEnabledProperty, value);
			}
		}

		public bool UseOptimizationForPeopleChecked
		{
			get
			{
				return (bool)GetValue(UseOptimizationForPeopleCheckedProperty);
			}
			set
			{
				SetValue(UseOptimizationForPeopleCheckedProperty, value);
			}
		}

		public VCACameraViewType CameraViewType
		{
			get
			{
				return (VCACameraViewType)GetValue(CameraViewTypeProperty);
			}
			set
			{
				SetValue(CameraViewTypeProperty, value);
			}
		}

		
		/// <summary>
		/// Holds every value of VCACameraViewType, built once per instance from the enum, as the
		/// choices for CameraViewType.
		/// </summary>
		public ObservableCollection<VCACameraViewType> AllCameraViewTypes
		{
			get;
		} = new ObservableCollection<VCACameraViewType>(Enum.GetValues(typeof(VCACameraViewType)).Cast<VCACameraViewType>());

	    /// <summary>
	    /// Holds the person and vehicle calibration lists and the camera grid object. Its Modified
	    /// event is wired to this page in the constructor.
	    /// </summary>
	    public VcaCalibrationControlViewModel CalibrationViewModel { get; } = new VcaCalibrationControlViewModel();

        #region archive data
        /// <summary>
        /// The archive times have no change callback, so only toggling UseArchiveData flags the
        /// page as modified.
        /// </summary>
        public static readonly DependencyProperty UseArchiveDataProperty = DependencyProperty.Register("UseArchiveData", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty ArchiveStartTimeProperty = DependencyProperty.Register("ArchiveStartTime", typeof(DateTime), typeof(VcaConfigPageViewModel));
        public static readonly DependencyProperty ArchiveStopTimeProperty = DependencyProperty.Register("ArchiveStopTime", typeof(DateTime), typeof(VcaConfigPageViewModel));
        public static readonly DependencyProperty ArchiveEventsProperty = DependencyProperty.Register("ArchiveEvents", typeof(string), typeof(VcaConfigPageViewModel));

        public bool UseArchiveData
        {
            get
            {
                return (bool)GetValue(UseArchiveDataProperty);
            }
            set
            {
                SetValue(UseArchiveDataProperty, value);
            }
        }

        /// <summary>
        /// Like the other command setters, this skips an identical instance so PropertyChanged
        /// fires only on a real change. InitCommands assigns a new instance on each Init.
        /// </summary>
        private ICommand _chooseArchiveDataCommand;
        public ICommand ChooseArchiveDataCommand
        {
            get => _chooseArchiveDataCommand;
            private set
            {
                if (Equals(_chooseArchiveDataCommand, value))
                {
                    return;
                }

                _chooseArchiveDataCommand = value;
                RaisePropertyChanged(nameof(ChooseArchiveDataCommand));
            }
        }

        public DateTime ArchiveStartTime
        {
            get
            {
                return (DateTime)GetValue(ArchiveStartTimeProperty);
            }
            set
            {
                SetValue(ArchiveStartTimeProperty, value);
            }
        }

        public DateTime ArchiveStopTime
        {
            get
            {
                return (DateTime)GetValue(ArchiveStopTimeProperty);
            }
            set
            {
                SetValue(ArchiveStopTimeProperty, value);
            }
        }

        public string ArchiveEvents
        {
            get
            {
                return (string)GetValue(ArchiveEventsProperty);
            }
            set
            {
                SetValue(ArchiveEventsProperty, value);
            }
        }
        #endregion


        #region expert mode

        /// <summary>
        /// SupportsExpertMode is copied from the analytics channel. ShowExpertSettings is turned on
        /// by UpdateViewModel or by ExpertModeCommand.
        /// </summary>
        public static readonly DependencyProperty SupportsExpertModeProperty = DependencyProperty.Register("SupportsExpertMode", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ShowExpertSettingsProperty = DependencyProperty.Register("ShowExpertSettings", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));

        /// <summary>
        /// Each expert value maps one to one onto a channel field: AutoAcquire, ForceView,
        /// ExportAlertImages, DeleteExportedAlertImagesAfterDays and AdditionalParamterString.
        /// Every change flags the page modified.
        /// </summary>
        public static readonly DependencyProperty DoLearnNewViewAngleProperty = DependencyProperty.Register("DoLearnNewViewAngle", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty DoForceNewViewAngleProperty = DependencyProperty.Register("DoForceNewViewAngle", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty DoExportFramesOnAlarmProperty = DependencyProperty.Register("DoExportFramesOnAlarm", typeof(bool), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(false, OnPagePropertyChanged));
        public static readonly DependencyProperty ImageDeletionInDaysCountProperty = DependencyProperty.Register("ImageDeletionInDaysCount", typeof(int), typeof(VcaConfigPageViewModel), new UIPropertyMetadata(0, OnPagePropertyChanged));
        /// <summary>
        /// Defaults to an empty string. DataValid accepts it, because nothing is left after the
        /// parameter pairs are removed.
        /// </summary>
        public static readonly DependencyProperty GenericParametersProperty = DependencyProperty.Register("GenericParameters", typeof(string), typeof(VcaConfigPageViewModel), new UIPropertyMetadata("", OnPagePropertyChanged));

        public bool SupportsExpertMode
        {
            get { return (bool)GetValue(SupportsExpertModeProperty); }
            set { SetValue(SupportsExpertModeProperty, value); }
        }

        public bool ShowExpertSettings
        {
            get { return (bool)GetValue(ShowExpertSettingsProperty); }
            set { SetValue(ShowExpertSettingsProperty, value); }
        }

        public bool DoLearnNewViewAngle
        {
            get { return (bool)GetValue(DoLearnNewViewAngleProperty); }
            set { SetValue(DoLearnNewViewAngleProperty, value); }
        }

        public bool DoForceNewViewAngle
        {
            get { return (bool)GetValue(DoForceNewViewAngleProperty); }
            set { SetValue(DoForceNewViewAngleProperty, value); }
        }

        public bool DoExportFramesOnAlarm
        {
            get { return (bool)GetValue(DoExportFramesOnAlarmProperty); }
            set { SetValue(DoExportFramesOnAlarmProperty, value); }
        }

        public int ImageDeletionInDaysCount
        {
            get { return (int)GetValue(ImageDeletionInDaysCountProperty); }
            set { SetValue(ImageDeletionInDaysCountProperty, value); }
        }

        public string GenericParameters
        {
            get { return (string)GetValue(GenericParametersProperty); }
            set { SetValue(GenericParametersProperty, value); }
        }

        #endregion

        /// <summary>
        /// Reported to the base page as the runtime entity type; it is fixed for this page.
        /// </summary>
        public override EntityType RuntimeEntityType
        {
            get
            {
                return EntityType.RuntimeVideoAnalysis;
            }
        }

        #region commands
        private ICommand _newRuleCommand;
        public ICommand NewRuleCommand
        {
            get => _newRuleCommand;
            private set
            {
                if (Equals(_newRuleCommand, value))
                {
                    return;
                }
                _newRuleCommand = value;
                RaisePropertyChanged(nameof(NewRuleCommand));
            }
        }

        /// <summary>
        /// Typed as RelayCommand rather than ICommand so that FireCanExecuteChanged can be called
        /// whenever CanRestartChannel changes.
        /// </summary>
        private RelayCommand _restartChannelCommand;
        public RelayCommand RestartChannelCommand
        {
            get => _restartChannelCommand;
            private set
            {
                if (Equals(_restartChannelCommand, value))
                {
                    return;
                }
                _restartChannelCommand = value;
                RaisePropertyChanged(nameof(RestartChannelCommand));
            }
        }

        private ICommand _expertModeCommand;
        public ICommand ExpertModeCommand
        {
            get => _expertModeCommand;
            private set
            {
                if (Equals(_expertModeCommand, value))
                {
                    return;
                }
                _expertModeCommand = value;
                RaisePropertyChanged(nameof(ExpertModeCommand));
            }
        }
        #endregion

        #endregion

        #region private

        /// <summary>
        /// Thread-pool timer that drives CheckChannelViewState. It is stopped with Change(-1, -1)
        /// while a poll or restart runs and rearmed afterwards, so no new tick is scheduled
        /// mid-poll.
        /// </summary>
        private readonly Timer _checkChannelViewStateTimer;
		private bool _canRestartChannel;
		
		/// <summary>
		/// True only when a known view state has been shown since restart was last disabled and the
		/// configuration layer holds no unsaved changes. The layer check is evaluated on every
		/// read, not stored.
		/// </summary>
		private bool CanRestartChannel
		{
			get
			{
				return _canRestartChannel && !ConfigLayerViewModel.IsModified;
			}
			set
			{
				_canRestartChannel = value;
			}
		}

		/// <summary>
		/// Marks that the module's IP or config ID changed, or that a different module was saved.
		/// RestartChannel clears it.
		/// </summary>
		private bool VoModulChanged
		{
			get; set;
		}

		/// <summary>
		/// The layer's heavyweight entity cast to VideoAnalysis. It is null if the entity is of
		/// another type, and PageShow checks for that.
		/// </summary>
		private VideoAnalysis VideoAnalysisChannel
		{
			get
			{
				return LayerHeavyweightEntity as VideoAnalysis;
			}
		}

		#endregion

		/// <summary>
		/// The unknown markers are set before the timer starts. The first tick fires at once (due
		/// time 0) on a thread-pool thread and reads them.
		/// </summary>
		public VcaConfigPageViewModel()
		{
			_lastIP = string.Empty;
			_lastConfigID = -1;
			_previousIP = string.Empty;
			_previousConfigID = -1;
			VoModulChanged = false;

            IgnoreModified = true;
            _checkChannelViewStateTimer = new Timer(CheckChannelViewStateTimer_Tick);
			_checkChannelViewStateTimer.Change(0, TIMER_DELAY);
            // Calibration edits flag this page as modified through the same Modified handler.
            CalibrationViewModel.Modified += Modified;

            IgnoreModified = false;
        }

        #region public methods

        #region ConfigPageViewModel

        /// <summary>
        /// Disposes the calibration view model and the timer before base disposal. A tick already
        /// running may then hit ObjectDisposedException, which CheckChannelViewStateAsync catches.
        /// </summary>
        public override void Dispose()
        {
            CalibrationViewModel?.Dispose();
            _checkChannelViewStateTimer?.Dispose();
            System.GC.SuppressFinalize(this);
            base.Dispose();
        }

        /// <summary>
        /// Runs base initialization, then picks the analytics channel implementation for the
        /// channel's type and initializes it with the channel entity. Later calls depend on its
        /// capability flags. IgnoreModified is set around these steps, like the other property
        /// copies in this class.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            var result = base.Init(entityAgent, out error);
            IgnoreModified = true;

            _genericAnalyticsChannel = GenericAnalyticsChannelFactory.GetGenericAnalyticsChannel(VideoAnalysisChannel.Type);
            _genericAnalyticsChannel.Init(VideoAnalysisChannel);

            SupportsChannelStates = true;
            InitCommands();
            IgnoreModified = false;

            error = Error.OK;
            return result;
        }

        /// <summary>
        /// Copies the channel entity into the page properties with IgnoreModified set, after the
        /// base update. Expert settings are shown if any expert value differs from its default. For
        /// example, DeleteExportedAlertImagesAfterDays 7 with everything else off still shows them.
        /// This method only ever turns ShowExpertSettings on, never off.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            SupportsCalibration = _genericAnalyticsChannel.SupportsCalibration;
			
            if (SupportsCalibration)
            {
                // for people only tracker we have to read on optimization setting
                UseOptimizationForPeopleChecked = VideoAnalysisChannel.UsePeopleOnlyTracker; 
            }

            CameraViewType = VideoAnalysisChannel.CameraViewType;

            SupportsExpertMode = _genericAnalyticsChannel.SupportsExpertMode;
            if (SupportsExpertMode)
            {
                if (VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays > 0 ||
                    VideoAnalysisChannel.AutoAcquire ||
                    VideoAnalysisChannel.ForceView ||
                    !VideoAnalysisChannel.AdditionalParamterString.Equals("") ||
                    VideoAnalysisChannel.ExportAlertImages)
                {
                    ShowExpertSettings = true;
                }
            }

            ImageDeletionInDaysCount = VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays;

            DoLearnNewViewAngle = VideoAnalysisChannel.AutoAcquire;
            DoForceNewViewAngle = VideoAnalysisChannel.ForceView;
            GenericParameters = VideoAnalysisChannel.AdditionalParamterString;
            DoExportFramesOnAlarm = VideoAnalysisChannel.ExportAlertImages;


            // Parameters: Archive Data
            if (VideoAnalysisChannel.LoopCalibration.Enabled)
            {
                // Archive settings are loaded only when loop calibration is enabled. Otherwise
                // UseArchiveData and both times keep their current values.
                UseArchiveData = VideoAnalysisChannel.LoopCalibration.Enabled;
                ArchiveStartTime = SolneDor.Base.TimeConversion.LongToDateTime(VideoAnalysisChannel.LoopCalibration.StartTime);
                ArchiveStopTime = SolneDor.Base.TimeConversion.LongToDateTime(VideoAnalysisChannel.LoopCalibration.EndTime);
            }

            // Selects the classification whose ID equals the channel's. If several match, the last
            // one wins; if none match, the selection is left as it was.
            for (var i = 0; i < ClassificationTypesBinding.Count; i++)
            {
                var classification = ClassificationTypesBinding[i];
                if (VideoAnalysisChannel.VideoClassification == classification.ID)
                {
                    SelectedClassificationType = classification;
                }
            }

            // Runs last so the calibration lists follow the SupportsCalibration value set above.
            LoadCalibrationData();

            IgnoreModified = false;
        }

        /// <summary>
        /// Writes page values back into the channel after the base update. Calibration data and the
        /// people-only flag are written only when calibration is supported, while camera view type
        /// and Enabled are always written.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            VideoAnalysisChannel.Enabled = IsEnabled;

            if (SupportsExpertMode)
            {
                VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays = ImageDeletionInDaysCount;

                VideoAnalysisChannel.AutoAcquire = DoLearnNewViewAngle;
                VideoAnalysisChannel.ForceView = DoForceNewViewAngle;
                VideoAnalysisChannel.AdditionalParamterString = GenericParameters;
                VideoAnalysisChannel.ExportAlertImages = DoExportFramesOnAlarm;
            }


            if (SupportsCalibration)
            {
                StoreCalibrationData();
                // for people only tracker we have to set optimization setting
                VideoAnalysisChannel.UsePeopleOnlyTracker = UseOptimizationForPeopleChecked;
            }

            VideoAnalysisChannel.CameraViewType = CameraViewType;

          
            // Enabled archive data stores both times as longs through TimeConversion, plus the
            // client ID for the entity's installation. Disabled archive data replaces the whole
            // LoopCalibration with a new instance.
            if (UseArchiveData)
            {
                VideoAnalysisChannel.LoopCalibration.Enabled = true;
                VideoAnalysisChannel.LoopCalibration.StartTime = SolneDor.Base.TimeConversion.DateTimeToLong(ArchiveStartTime);
                VideoAnalysisChannel.LoopCalibration.EndTime = SolneDor.Base.TimeConversion.DateTimeToLong(ArchiveStopTime);
                VideoAnalysisChannel.LoopCalibration.ClientID = SolneDor.Base.Configuration.ConfigurationManager.Conf.GetClientID(LayerLightweightEntity.InstallationID);
            }
            else
            {
                VideoAnalysisChannel.LoopCalibration = new LoopCalibration();
            }
      

			// These expert writes run whether or not SupportsExpertMode is set, so the entity ends
			// up holding the page values in both cases.
			VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays = ImageDeletionInDaysCount;

			VideoAnalysisChannel.AutoAcquire = DoLearnNewViewAngle;
			VideoAnalysisChannel.ForceView = DoForceNewViewAngle;
			VideoAnalysisChannel.AdditionalParamterString = GenericParameters;
			VideoAnalysisChannel.ExportAlertImages = DoExportFramesOnAlarm;
        }

		/// <summary>
		/// Runs its checks in a fixed order and returns the first failure: the name, then, for an
		/// enabled channel, the camera, the expert parameters and the calibration. base.DataValid
		/// runs only after all of these pass. A disabled channel goes from the name check straight
		/// to base.DataValid.
		/// </summary>
		public override DataValidResult DataValid()
		{
            var nameValidResult = NameValid(Name);
            if (!nameValidResult.IsValid)
            {
               // If a failed name check carries no message, the text falls back to the not-unique
               // message formatted with the name.
               var isEmpty =  String.IsNullOrEmpty(nameValidResult.Message);
               string defaultMsg = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
               string msg = isEmpty ? defaultMsg : nameValidResult.Message;

               return new DataValidResult(false, msg);
            }

		    if (IsEnabled)
		    {
		        if (SelectedCamera == null)
		        {
		            return new DataValidResult(false, Resource1.LPR_ConfigPage_CameraMissing);
		        }

		        // Parameters
		        if (ShowExpertSettings)
		        {
		            // Each run of key:value; pairs is removed, and anything left over is an error.
		            // For example "12:3.5;7:1;" is reduced to empty and accepted, while "12:3.5"
		            // has no closing semicolon, so it stays and is rejected. Values may be
		            // integers or decimals with a point.
		            Regex regex = new Regex(@"(\d+:\d+\.?\d*;)+");
		            string checkString = GenericParameters;
		            checkString = regex.Replace(checkString, "");
		            checkString = checkString.Trim();

		            if (!checkString.Equals(String.Empty))
		            {
		                return new DataValidResult(false, Resource1.Vca_Config_ErrorInGenericParameters);
		            }
		        }

		        // With camera physics the page is accepted here, without the calibration checks
		        // and without calling base.DataValid.
		        if (UseCameraPhysics)
		        {
		            return new DataValidResult(true);
		        }

		        // preset calibration
		        // a) people ok
		        // b) car ok
                if (CameraViewType != VCACameraViewType.CameraViewType_Vehicle_Only)
                {
                    // People calibration is required unless the view type is vehicle only.
                    var isCalib1 = IsPeopleCalibrationDataValid();
                    if (!isCalib1.IsValid)
                    {
                        return isCalib1;
                    }
                }

                // Vehicle calibration is required unless the view type is people only, so any
                // other view type needs both checks to pass.
                if (CameraViewType != VCACameraViewType.CameraViewType_People_Only)
                {
                    var isCalib2 = IsVehicleCalibrationDataValid();
                    if (!isCalib2.IsValid)
                    {
                        return isCalib2;
                    }
                }
		    }

			return base.DataValid();
        }

        /// <summary>
        /// Makes sure the calibration view has a camera grid object for the channel's camera. It
        /// then pushes the channel's video classification and frame rate to that object before
        /// showing it.
        /// </summary>
        public override void PageShow()
        {
	        base.PageShow();

            if (VideoAnalysisChannel != null)
            {
                // A grid object bound to another camera is disposed and dropped, so a new one is
                // created below for the current CameraID.
                if (CalibrationViewModel.GridObjectVM is CameraGridObjectViewModel && 
                   ((CameraGridObjectViewModel)CalibrationViewModel.GridObjectVM).CameraID != VideoAnalysisChannel.CameraID)
                {
                    // switch the analytics device to other camera 
                    // ==> dispose and create new CameraGridObject
                    CalibrationViewModel.GridObjectVM.Dispose();
                    CalibrationViewModel.GridObjectVM = null;
                }

                if (CalibrationViewModel.GridObjectVM == null)
                {
	                // A new grid object is only created when the layer entity is an
	                // AnalyticsDevice and its camera loads. Otherwise GridObjectVM stays null, and
	                // the null-conditional calls below do nothing.
	                if (LayerHeavyweightEntity is AnalyticsDevice analyticsDevice)
	                {
		                var result = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(analyticsDevice.CameraID);
		                if (result.Result == Error.OK)
		                {
                            CalibrationViewModel.GridObjectVM = GridObjectViewModel.GetInstance(result.ReturnValue);
                            var videoClassificationId = VideoAnalysisChannel.VideoClassification;
                            ((CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.GridObject as CameraGridObjectImpl)?.SetAlternativeVideoClassification(videoClassificationId);

                            // CameraFPS is cast to int and used for all three CamSettings values,
                            // together with default streaming mode settings.
                            var cameraFps = VideoAnalysisChannel.CameraFPS;
                            ((CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.GridObject as CameraGridObjectImpl)?.SetFramerate(new CamSettings<int>((int)cameraFps, (int)cameraFps, (int)cameraFps), new CamSettings<StreamingMode>());
                        }
                    }
                }
                else
                {
                    // An existing grid object for the same camera gets the classification and
                    // frame rate again, because UpdateCamera may have changed them before calling
                    // PageShow.
                    var videoClassificationId = VideoAnalysisChannel.VideoClassification;
                    ((CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.GridObject as CameraGridObjectImpl)?.SetAlternativeVideoClassification(videoClassificationId);

                    var cameraFps = VideoAnalysisChannel.CameraFPS;
                    ((CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.GridObject as CameraGridObjectImpl)?.SetFramerate(new CamSettings<int>((int)cameraFps, (int)cameraFps, (int)cameraFps), new CamSettings<StreamingMode>());
                }

                CalibrationViewModel.GridObjectVM?.OnGridObjectShow();

                // The tracking data display is switched on if it was off.
                if (CalibrationViewModel.GridObjectVM is CameraGridObjectViewModel gv && !((ICameraGridObject)gv.GridObject).ShowTrackingData)
                {
                    ((ICameraGridObject)gv.GridObject).ShowTrackingData = true;
                }
            }
        }

        /// <summary>
        /// Only notifies the grid object. The object stays attached, so the next PageShow can reuse
        /// it if the camera has not changed.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();

            CalibrationViewModel?.GridObjectVM?.OnGridObjectHide();
        }
        #endregion

        /// <summary>
        /// Disables restart, then loads the module's address on a new task so the UI thread does
        /// not wait for the entity fetch. The module ID is captured first, so the task uses the
        /// selection made at call time. Restart becomes available again only after a later poll
        /// shows a known state.
        /// </summary>
        protected override void UpdateModuleAsync()
        {
            if (SelectedModule != null)
            {
                CanRestartChannel = false;
                RestartChannelCommand.FireCanExecuteChanged();

                var runtimeVideoAnalysisID = SelectedModule.ID;
                var task = new Task(() => UpdateModuleAddress(runtimeVideoAnalysisID));
                task.Start();
            }
        }

        /// <summary>
        /// Checks whether the new camera has physics data. Unless changes are being ignored, it
        /// then flags the page modified and copies the camera, classification and frame rate into
        /// the entity.
        /// </summary>
        protected override void CameraChanged()
        {
	        if (SelectedCamera != null)
	        {
		        CameraPhysicsAvailable(SelectedCamera.Entity);
	        }

	        if (!IgnoreModified)
            {
                Modified(this, new EventArgs());
                UpdateCamera();
            }
        }

		/// <summary>
		/// Saving a module change marks the module as changed and starts a restart at once.
		/// </summary>
		protected override void ChangedSelectedModuleOnUpdateEntity()
		{
			base.ChangedSelectedModuleOnUpdateEntity();

			VoModulChanged = true;
			RestartChannelCommandHandler();
		}
		#endregion

		#region private methods
        /// <summary>
        /// Keeps CalibrationEnabled as the negation of UseCameraPhysics.
        /// </summary>
        private void EnableDisableCalibration()
		{
			if (UseCameraPhysics)
			{
				CalibrationEnabled = false;
			}
			else
			{
				CalibrationEnabled = true;
			}
		}

	    /// <summary>
	    /// Camera physics counts as available if the angle, height or focal length is nonzero, or
	    /// the chip size is non-empty. Without it, UseCameraPhysics is forced off, and its change
	    /// callback then re-enables calibration. A failed camera lookup leaves both flags
	    /// unchanged.
	    /// </summary>
	    private void CameraPhysicsAvailable(LightweightEntity camera)
	    {
	        var result = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.ID);
	        if (result.Result == Error.OK)
	        {
	            var physics = result.ReturnValue.CameraPhysics;
	            var isPhysicsDataAvailable = physics.CameraAngle != 0 ||
	                                        physics.CameraHeight != 0 ||
	                                        !string.IsNullOrEmpty(physics.ChipSize) ||
	                                        physics.FocalLength != 0;

	            if (isPhysicsDataAvailable)
	            {
	                CameraPhysicsEnabled = true;
	            }
                else
	            {
	                UseCameraPhysics = false;
	                CameraPhysicsEnabled = false;
	            }
	        }
	    }

        /// <summary>
        /// The lists are cleared before adding, so loading again does not duplicate entries.
        /// </summary>
        private void LoadCalibrationData()
		{
			if (SupportsCalibration)
			{
                UseCameraPhysics = VideoAnalysisChannel.UseCameraPhysics;
                
				CalibrationViewModel.ClearPersonCalibrationData();
                CalibrationViewModel.AddCalibrationData(VideoAnalysisChannel.PeopleOnlyTrackerData);

                CalibrationViewModel.ClearVehicleCalibrationData();
                CalibrationViewModel.AddCalibrationData(VideoAnalysisChannel.VehicleTrackerData);
            }
		}

		/// <summary>
		/// Stores the current calibration lists in the entity as new arrays built with ToArray.
		/// </summary>
		private void StoreCalibrationData()
		{
            VideoAnalysisChannel.UseCameraPhysics = UseCameraPhysics;

			List<SolneDor.Base.CalibrationData> pData = CalibrationViewModel.PersonCalibrationData;
			VideoAnalysisChannel.PeopleOnlyTrackerData = pData.ToArray();

			List<SolneDor.Base.VehicleCalibrationData> vData = CalibrationViewModel.VehicleCalibrationData;
			VideoAnalysisChannel.VehicleTrackerData = vData.ToArray();
		}

        /// <summary>
        /// Restart is the only command with a CanExecute condition; the others are always enabled.
        /// </summary>
        private void InitCommands()
        {
            NewRuleCommand = new RelayCommand(param => NewRuleCommandHandler());
            RestartChannelCommand = new RelayCommand(param => RestartChannelCommandHandler(), param => CanRestartChannel);
            ChooseArchiveDataCommand = new RelayCommand(param => ChooseArchiveDataCommandHandler());
            ExpertModeCommand = new RelayCommand(param => ExpertModeCommandHandler());
        }

		/// <summary>
		/// Shows the add-rule dialog again and again, on the same view model, until the name is
		/// unique or the dialog is cancelled. A name that exactly matches an existing RuleName
		/// shows an info message and reopens the dialog.
		/// </summary>
		private void NewRuleCommandHandler()
		{
			var viewModel = new VcaAddNewRuleDialogViewModel(VideoAnalysisChannel);
			var ruleNameIsUnique = false;
			var abort = false;

			do
			{
				var dialog = new VcaAddNewRuleDialogView
				{
					DataContext = viewModel
				};
				var dialogResult = dialog.ShowDialog();
				// Both false and a null dialog result count as cancel.
				if (dialogResult.GetValueOrDefault() == true)
				{
					VideoAnalysisRuleOV6 existingRule = VideoAnalysisChannel.Rules.Find(
						(VideoAnalysisRuleOV6 rule) => { return rule.RuleName == viewModel.RuleName; });
					if (existingRule == null)
					{
						ruleNameIsUnique = true;
					}

					if (ruleNameIsUnique)
					{
						AddNewRule(viewModel.RuleName, viewModel.SelectedRuleType.RuleType);
					}
					else
					{
                        VmsDialogs.ShowInfo(string.Format(Resource1.VcaRuleConfigPage_RuleExists, viewModel.RuleName), "");
                    }
				}
				else
				{
					// dialog closed via X
					abort = true;
				}
			} while (!ruleNameIsUnique && !abort);
		}

		/// <summary>
		/// Refuses to add once the channel already has MaxNumberOfRules rules; the caller's loop
		/// still ends because the name was unique. A new rule starts disabled, with two fresh IDs
		/// from EntityAgent.NextId, one for the rule and one for its trigger. It is appended to the
		/// channel and opened as a newly selected config page.
		/// </summary>
		private void AddNewRule(string ruleName, VcaRuleBaseType type)
		{
		    // Check if the maximal supported number of rules is already reached => abort
			if (VideoAnalysisChannel.Rules.Count >= VideoAnalysis.MaxNumberOfRules)
			{
                VmsDialogs.ShowInfo(Resource1.Vca_Config_AddRuleWizard_MaxRulesMsg, Resource1.Vca_Config_AddRuleWizard_MaxRulesDesc);
                return;
            }

            var newRule = new VideoAnalysisRuleOV6
			{
				RuleName = ruleName
			};
			newRule.RuleDescription.RuleBaseType = type;
			newRule.UniqueID = EntityAgent.NextId;
			newRule.TriggerID = EntityAgent.NextId;
			newRule.Enabled = false;

			VideoAnalysisChannel.Rules.Add(newRule);

			var newRulePage = new VcaRuleConfigPageViewModel(newRule)
			{
				ConfigLayerViewModel = ConfigLayerViewModel
			};

		    newRulePage.Init(EntityAgent, out Error err);
			ConfigLayerViewModel.AddConfigPageAndSelect(newRulePage);

		    // Raised last, so the page is flagged modified only after the rule and its page exist.
		    Modified(this, new EventArgs());
		}

		/// <summary>
		/// Disables the restart button and stops polling before restarting. RestartChannel or
		/// SetChannelViewState rearms the timer.
		/// </summary>
		private void RestartChannelCommandHandler()
		{
			CanRestartChannel = false;
			RestartChannelCommand.FireCanExecuteChanged();

			_checkChannelViewStateTimer.Change(-1, -1);
			RestartChannel();
		}

		/// <summary>
		/// Restart is requested by writing the channel entity through EntityAgent.SetEntity, and
		/// only while the configuration layer has no unsaved changes.
		/// </summary>
		private void SendRestartCommand()
		{
			if (!ConfigLayerViewModel.IsModified)
			{
				EntityAgent.SetEntity(VideoAnalysisChannel);
			}
		}

		/// <summary>
		/// Without a known module IP and config ID, polling resumes and nothing is sent. Otherwise
		/// the changed-module flag is cleared, the restart is sent and the state is reset to gray.
		/// </summary>
		private void RestartChannel()
		{
			if (_lastIP.Equals(string.Empty))
			{
				_checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
				return;
			}

			if (_lastConfigID < 0)
			{
				_checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
				return;
			}

			if (VoModulChanged)
			{
				VoModulChanged = false;
			}

			SendRestartCommand();

			SetChannelViewState(Resource1.Unknown, Colors.Gray);
		}

		/// <summary>
		/// Marshals to the dispatcher thread first, because timer ticks call this and dependency
		/// properties must be set on their own thread. Any text other than the common unknown text
		/// re-enables restart. The timer is rearmed in every case, so this call ends each poll
		/// cycle.
		/// </summary>
		private void SetChannelViewState(string text, Color backColor)
		{
			if (!Dispatcher.CheckAccess())
			{
				Dispatcher.Invoke(new Action<string, Color>(SetChannelViewState), text, backColor);
				return;
			}
			ChannelStateColor = backColor;
			ChannelStateText = text;

			if (!ChannelStateText.Equals(Resource1.Common_Unknown))
			{
				CanRestartChannel = true;
				RestartChannelCommand.FireCanExecuteChanged();
			}

			_checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
		}

		/// <summary>
		/// Stops the timer before polling, so the next three-second wait counts from the end of
		/// this poll, not from its start.
		/// </summary>
		private void CheckChannelViewStateAsync()
		{
			try
			{
				_checkChannelViewStateTimer.Change(-1, -1);
				CheckChannelViewState();
			}
			catch (ObjectDisposedException)
			{
				// page disposed while the poll was running
			}
		}

		/// <summary>
		/// Reads the shared fields once into locals, asks the service for the view state and maps
		/// it to text and color. 2 maps to good and yellow-green, 0 to bad signal and red, 1 to
		/// view unknown and orange, 3 to invalid and red, and 4 to searching and yellow. A negative
		/// result or any other number stays gray with the common unknown text.
		/// </summary>
		private void CheckChannelViewState()
		{
			var ip = _lastIP;
			var configID = _lastConfigID;
			if (ip.Equals(string.Empty))
			{
				_checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
				return;
			}

			if (configID < 0)
			{
				_checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
				return;
			}

			var viewStateID = GetViewStateFromChannel();
			string text = Resource1.Common_Unknown;
			Color backColor = Colors.Gray;

			if (viewStateID >= 0)
			{
				if (viewStateID == 2)
				{
					text = Resource1.Vca_View_Good;
					backColor = Colors.YellowGreen;
				}
				if (viewStateID == 0)
				{
					text = Resource1.Vca_View_BadSignal;
					backColor = Colors.Red;
				}
				if (viewStateID == 1)
				{
					text = Resource1.Vca_View_Unknown;
					backColor = Colors.Orange;
				}
				if (viewStateID == 3)
				{
					text = Resource1.Vca_View_Invalid;
					backColor = Colors.Red;
				}
				if (viewStateID == 4)
				{
					text = Resource1.Vca_View_Searching;
					backColor = Colors.Yellow;
				}
			}
			else
			{
				backColor = Colors.Gray;
				text = Resource1.Common_Unknown;
			}

			SetChannelViewState(text, backColor);
		}

		/// <summary>
		/// Returns the reported view state, or -1 in any of these cases: the service cannot be
		/// located, the installation is missing, the protocol cannot be created, the request fails
		/// within its 20-second timeout, the response is null, or the response carries an error
		/// code. Once created, the protocol is disposed on every path.
		/// </summary>
		private int GetViewStateFromChannel()
		{
			var ret = -1;

			var locateServiceREsult = EntityAgent.LocateService(VideoAnalysisChannel.REID);
			if (locateServiceREsult.Result != Error.OK)
			{
				return ret;
			}

			// The installation supplies the send and receive transformations that the protocol is
			// created with.
			var installationFacade = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
			if (installationFacade == null)
			{
				return ret;
			}

			var createCommProtocolResult = CommunicationProtocolFactory.CreateSrpcClientCommunicationProtocol(VideoAnalysisChannel.InstallationID,
				locateServiceREsult.ReturnValue.ServiceHost,
				locateServiceREsult.ReturnValue.ServicePort, VideoAnalysisChannel.REID,
				installationFacade.SendTransformation, installationFacade.ReceiveTransformation);
			if (createCommProtocolResult.Result != Error.OK)
			{
				createCommProtocolResult.ReturnValue?.Dispose();
				return ret;
			}

			var request = new ViewStateForOVDeviceReq
			{
				VideoAnalysisChannelID = VideoAnalysisChannel.ID
			};
			var sendReqResult = createCommProtocolResult.ReturnValue.SendREQ(request.ToGObject(), false,
				VmsTimeout.FromSeconds(20));
			if (sendReqResult.Result != Error.OK)
			{
				createCommProtocolResult.ReturnValue?.Dispose();
				return ret;
			}

			var response = ViewStateForOVDeviceRsp.FromGObject(sendReqResult.ReturnValue);
			if (response != null)
			{
				if (response.ErrorCode != Convert.ToInt32(Error.OK))
				{
					createCommProtocolResult.ReturnValue?.Dispose();
					return ret;
				}

				ret = response.ViewState;
			}

			createCommProtocolResult.ReturnValue?.Dispose();
			return ret;
		}

		/// <summary>
		/// Runs on a thread-pool thread, not on the UI thread.
		/// </summary>
		private void CheckChannelViewStateTimer_Tick(object state)
		{
			CheckChannelViewStateAsync();
		}

		/// <summary>
		/// Copies the selected classification, camera and frame rate into the entity, then reruns
		/// PageShow so the calibration grid object follows the new camera. A null selection leaves
		/// the entity's value as it was, but FrameRate is always converted and stored.
		/// </summary>
		private void UpdateCamera()
		{
			if (SelectedClassificationType != null)
			{
				VideoAnalysisChannel.VideoClassification = (int)SelectedClassificationType.ID;
			}

            if (SelectedCamera != null)
            {
                VideoAnalysisChannel.CameraID = SelectedCamera.ID;
                VideoAnalysisChannel.CameraName = SelectedCamera.Entity.Name;
            }

			// set FrameRate for PageShow
			VideoAnalysisChannel.CameraFPS = Convert.ToInt64(FrameRate);

			PageShow();
		}

		/// <summary>
		/// Runs on the background task started by UpdateModuleAsync. If an address was already
		/// known and the module reports a different IP or config ID, VoModulChanged is set. The
		/// fields are updated only when the module's LastIP has more than one character. For
		/// example, on the first load (_lastIP empty, config ID -1) with a module reporting config
		/// ID 5, the last values become the module's. The previous values, being empty and -1, are
		/// then set to those same new values.
		/// </summary>
		private void UpdateModuleAddress(long moduleID)
		{
			var result = EntityAgent.GetHeavyweightEntityByID<RuntimeVideoAnalysis>(moduleID);
			if (result.Result == Error.OK)
			{
				var module = result.ReturnValue;

				if (module != null)
				{
					if (!string.IsNullOrEmpty(_lastIP) &&
						_lastConfigID >= 0)
					{
						if (_lastIP != module.LastIP ||
							_lastConfigID != module.LastConfigID)
						{
							VoModulChanged = true;
						}
					}
					if (module.LastIP.Length > 1)
					{
						_previousIP = _lastIP;
						_previousConfigID = _lastConfigID;
						_lastIP = module.LastIP;
						_lastConfigID = module.LastConfigID;
						if (_previousConfigID == -1)
						{
							_previousConfigID = _lastConfigID;
						}
						if (String.IsNullOrEmpty(_previousIP))
						{
							_previousIP = _lastIP;
						}
					}
				}
			}
		}

        private void ChooseArchiveDataCommandHandler()
        {
        }

        private void ExpertModeCommandHandler()
        {
            string msg = SolneDor.TextResources.Resource1.Common_ChangeToComplexMessage;
            string caption = SolneDor.TextResources.Resource1.Common_ChangeToComplexDescription;
            // Only an OK answer to the confirmation shows the expert settings.
            if (VmsDialogs.ShowQuestion(msg, caption, false) == VmsDialogResult.OK)
            {
                ShowExpertSettings = true;
            }
        }

        /// <summary>
        /// Needs at least three vehicle calibration entries before the tires are checked. Two
        /// entries, for example, give the missing-calibration message naming the vehicle target.
        /// </summary>
        private DataValidResult IsVehicleCalibrationDataValid()
        {
            if (CalibrationViewModel.VehicleCalibrationData.Count < 3)
            {
                // configuration is not done
                string msg = string.Format(Resource1.Vca_Config_MissingCalibrationDataMsg, Resource1.Vca_Config_Rule_TargetVehicle);
                return new DataValidResult(false, msg);
            }

            return IsTireCalibrationDataValid();
        }

        /// <summary>
        /// Needs at least three person calibration entries. Fewer give the missing-calibration
        /// message naming the person target.
        /// </summary>
        private DataValidResult IsPeopleCalibrationDataValid()
        {
            if (CalibrationViewModel.PersonCalibrationData.Count < 3)
            {
                // configuration is not done
                string msg = string.Format(Resource1.Vca_Config_MissingCalibrationDataMsg, Resource1.Vca_Config_Rule_TargetPerson);
                return new DataValidResult(false, msg);
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Every vehicle entry needs at least one tire, and no tire may have -1 in X or Y; the
        /// first offending entry returns the too-few-tires message. An empty list would pass here,
        /// but IsVehicleCalibrationDataValid has already required three entries.
        /// </summary>
        private DataValidResult IsTireCalibrationDataValid()
        {
            var isValidResult = new DataValidResult(true);

            foreach (SolneDor.Base.VehicleCalibrationData vcaTire in CalibrationViewModel.VehicleCalibrationData)
            {
                if (vcaTire.Tires.Count == 0)
                {
                    return new DataValidResult(false, Resource1.Vca_Config_TooFewTiresMsg);
                }

                foreach (SolneDor.Base.VcaTire tire in vcaTire.Tires)
                {
                    if (tire.Position.X == -1 || tire.Position.Y == -1)
                    {
                        return new DataValidResult(false, Resource1.Vca_Config_TooFewTiresMsg);
                    }
                }
            }

            return isValidResult;
        }
        #endregion
    }
}
