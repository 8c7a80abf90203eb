/*
 * Backs a configuration page for one video analysis channel. UpdateViewModel copies the channel
 * entity into bindable properties and calibration data, DataValid checks them, and UpdateEntity
 * writes them back before saving. Init must run before UpdateViewModel, because it creates the
 * analytics helper whose SupportsCalibration and SupportsExpertMode flags decide which values are
 * loaded and stored. A thread-pool timer polls the analysis service every three seconds for the
 * channel's view state, once a background task has recorded the module's last IP and configuration
 * ID. PageShow keeps the calibration control's camera grid object matched to the channel's camera.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using VAViewState = SolneDor.Base.VcaViewState;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// ViewModel für VCA-Konfigurations-Seiten
    /// </summary>
    public class VcaConfigPageViewModel : AnalyticsGeneralPageViewModel
    {
        #region Fields
        /// <summary>
        /// Gray and the generic unknown text are shown until the first successful poll;
        /// SetChannelViewState enables the restart command only when the text differs from that
        /// unknown text.
        /// </summary>
        private Color _channelStateColor = Colors.Gray;
        private string _channelStateText = Resource1.Common_Unknown;
        private bool _supportsCalibration;
        private bool _useCameraPhysics;
        /// <summary>
        /// Starts true because UseCameraPhysics starts false, matching the rule CalibrationEnabled
        /// == !UseCameraPhysics kept by EnableDisableCalibration.
        /// </summary>
        private bool _calibrationEnabled = true;
        private bool _cameraPhysicsEnabled;
        private bool _useOptimizationForPeopleChecked;
        private VCACameraViewType _cameraViewType;
        private string _genericParameters = String.Empty;
        private bool _useArchiveData;
        private DateTime _archiveStartTime;
        private DateTime _archiveStopTime;
        private string _archiveEvents;
        private bool _supportsExpertMode;
        private bool _showExpertSettings;
        private bool _doLearnNewViewAngle;
        private bool _doForceNewViewAngle;
        private bool _doExportFramesOnAlarm;
        private int _imageDeletionInDaysCount;

        /// <summary>
        /// Address and configuration ID last reported by the runtime module. An empty string or a
        /// negative ID means not yet known, and both polling and restarting return early and re-arm
        /// the timer while either holds.
        /// </summary>
        private string _lastIP;
        private int _lastConfigID;
        /// <summary>
        /// Values the _last fields had before the most recent change in UpdateModuleAddress. They
        /// fall back to the current ones on the first update, so they are never left at their
        /// initial sentinels once an address is known.
        /// </summary>
        private string _previousIP;
        private int _previousConfigID;

        /// <summary>
        /// Milliseconds used as both the due time and the period whenever the poll timer is
        /// re-armed, so a poll starts about three seconds after the previous one finished.
        /// </summary>
        private const int TIMER_DELAY = 3000;
        /// <summary>
        /// Created in Init from the channel type; UpdateViewModel reads its capability flags, so it
        /// must be set before any reload.
        /// </summary>
        private GenericAnalyticsChannel _genericAnalyticsChannel;
        /// <summary>
        /// System.Threading.Timer whose callback runs on a thread-pool thread. The polling code
        /// stops it with Timeout.Infinite before each request and restarts it afterwards, so polls
        /// do not overlap.
        /// </summary>
        private readonly Timer _checkChannelViewStateTimer;

        private ICommand _newRuleCommand;
        private RelayCommand _restartChannelCommand;
        private ICommand _expertModeCommand;
        private ICommand _chooseArchiveDataCommand;
        /// <summary>
        /// Raw flag only; the CanRestartChannel property also requires the configuration layer to
        /// have no unsaved changes.
        /// </summary>
        private bool _canRestartChannel;

        #endregion

        #region Properties

        /// <summary>
        /// Staus Channel View Color
        /// </summary>
        public Color ChannelStateColor
        {
            get => _channelStateColor;
            set
            {
                // Also assigned from the timer thread through SetChannelViewState, not only from
                // bindings.
                if (value != _channelStateColor)
                {
                    _channelStateColor = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Staus Channel View Text
        /// </summary>
        public string ChannelStateText
        {
            get => _channelStateText;
            set
            {
                if (value != _channelStateText)
                {
                    _channelStateText = value;
                    OnPropertyChanged(true);
                }
            }
        }

        /// <summary>
        /// Gibt an ob Calibrierung verfügbar ist
        /// </summary>
        public bool SupportsCalibration
        {
            get => _supportsCalibration;
            set
            {
                if (value != _supportsCalibration)
                {
                    _supportsCalibration = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Gibt an ob Kamera-Physik verwendet werden soll
        /// </summary>
        public bool UseCameraPhysics
        {
            get => _useCameraPhysics;
            set
            {
                if (value != _useCameraPhysics)
                {
                    _useCameraPhysics = value;
                    OnPropertyChanged();
                    // Each change flips CalibrationEnabled to the opposite value, so manual
                    // calibration is disabled while camera physics is in use.
                    EnableDisableCalibration();
                }
            }
        }

        /// <summary>
        /// Gibt an ob Calibrierung möglich ist
        /// </summary>
        public bool CalibrationEnabled
        {
            get => _calibrationEnabled;
            set
            {
                if (value != _calibrationEnabled)
                {
                    _calibrationEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gibt an ob Kamera-Physik möglich ist
        /// </summary>
        public bool CameraPhysicsEnabled
        {
            get => _cameraPhysicsEnabled;
            set
            {
                if (value != _cameraPhysicsEnabled)
                {
                    _cameraPhysicsEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gibt an ob Optimierung für Personen verwendet werden soll
        /// </summary>
        public bool UseOptimizationForPeopleChecked
        {
            get => _useOptimizationForPeopleChecked;
            set
            {
                if (value != _useOptimizationForPeopleChecked)
                {
                    _useOptimizationForPeopleChecked = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Auswahl des Kamera-Blickwinkels
        /// </summary>
        public VCACameraViewType CameraViewType
        {
            get => _cameraViewType;
            set
            {
                if (value != _cameraViewType)
                {
                    _cameraViewType = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Enthält eine Liste von allen möglichen Kamera-Blickwinkel 
        /// </summary>
        public ObservableCollection<VCACameraViewType> AllCameraViewTypes { get; }

        /// <summary>
        /// ViewModel für Calibration-Control
        /// </summary>
        public VcaCalibrationControlViewModel CalibrationViewModel { get; }

        /// <summary>
        /// Gibt an ob Archiv-Daten für Kalibrierung verwendet wersollen
        /// </summary>
        public bool UseArchiveData
        {
            get => _useArchiveData;
            set
            {
                if (value != _useArchiveData)
                {
                    _useArchiveData = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Command für Infotext "Archiv"
        /// </summary>
        public ICommand ChooseArchiveDataCommand
        {
            get => _chooseArchiveDataCommand;
            private set
            {
                // Skips the notification when the same command instance is assigned again;
                // InitCommands assigns each command once per Init.
                if (Equals((object)_chooseArchiveDataCommand, (object)value)) { return; }

                _chooseArchiveDataCommand = value;
                base.RaisePropertyChanged("ChooseArchiveDataCommand");
            }
        }

        /// <summary>
        /// Start-Zeit der Archiv-Daten
        /// </summary>
        public DateTime ArchiveStartTime
        {
            get => _archiveStartTime;
            set
            {
                if (value != _archiveStartTime)
                {
                    _archiveStartTime = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// End-Zeit der Archiv-Daten
        /// </summary>
        public DateTime ArchiveStopTime
        {
            get => _archiveStopTime;
            set
            {
                if (value != _archiveStopTime)
                {
                    _archiveStopTime = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Anzahl der Events, wie viele Archiv-Daten analysiert werden sollen.
        /// </summary>
        public string ArchiveEvents
        {
            get => _archiveEvents;
            set
            {
                if (value != _archiveEvents)
                {
                    _archiveEvents = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gibt an ob Expert-Settings möglich sind
        /// </summary>
        public bool SupportsExpertMode
        {
            get => _supportsExpertMode;
            set
            {
                if (value != _supportsExpertMode)
                {
                    _supportsExpertMode = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Gibt an ob die Expert-Settings anzeigt werden sollen
        /// </summary>
        public bool ShowExpertSettings
        {
            get => _showExpertSettings;
            set
            {
                if (value != _showExpertSettings)
                {
                    _showExpertSettings = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Gibt an ob für diese Video-Analyse Kontrollansicht aktiviert ist
        /// </summary>
        public bool DoLearnNewViewAngle
        {
            get => _doLearnNewViewAngle;
            set
            {
                if (value != _doLearnNewViewAngle)
                {
                    _doLearnNewViewAngle = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Gibt an ob für diese Video-Analyse Erzwingung der Ansicht aktiviert ist
        /// </summary>
        public bool DoForceNewViewAngle
        {
            get => _doForceNewViewAngle;
            set
            {
                if (value != _doForceNewViewAngle)
                {
                    _doForceNewViewAngle = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gibt an ob für diese Video-Analyse Bilder exportiert werden soll
        /// </summary>
        public bool DoExportFramesOnAlarm
        {
            get => _doExportFramesOnAlarm;
            set
            {
                if (value != _doExportFramesOnAlarm)
                {
                    _doExportFramesOnAlarm = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gibt die Zeit für die Löschung der Exportierte Bilder nach x Tagen
        /// </summary>
        public int ImageDeletionInDaysCount
        {
            get => _imageDeletionInDaysCount;
            set
            {
                if (value != _imageDeletionInDaysCount)
                {
                    _imageDeletionInDaysCount = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Generische Parameter
        /// </summary>
        public string GenericParameters
        {
            get => _genericParameters;
            set
            {
                if (value != _genericParameters)
                {
                    _genericParameters = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        /// <summary>
        /// Entitätstyp der konfigurierten Objektinstanz
        /// </summary>
        public override EntityType RuntimeEntityType => EntityType.VIDEOANALYSIS;

        /// <summary>
        /// Command für Button "New Rule"
        /// </summary>
        public ICommand NewRuleCommand
        {
            get => _newRuleCommand;
            private set
            {
                if (Equals((object)_newRuleCommand, (object)value)) { return; }

                _newRuleCommand = value;
                base.RaisePropertyChanged("NewRuleCommand");
            }
        }
        /// <summary>
        /// Command für Button "Aktualisieren"
        /// </summary>
        public RelayCommand RestartChannelCommand
        {
            get => _restartChannelCommand;
            private set
            {
                if (Equals((object)_restartChannelCommand, (object)value)) { return; }

                _restartChannelCommand = value;
                base.RaisePropertyChanged("RestartChannelCommand");
            }
        }

        /// <summary>
        /// Command für den Wechsel in den Experten-Modus
        /// </summary>
        public ICommand ExpertModeCommand
        {
            get => _expertModeCommand;
            private set
            {
                if (Equals((object)_expertModeCommand, (object)value)) { return; }

                _expertModeCommand = value;
                base.RaisePropertyChanged("ExpertModeCommand");
            }
        }
        /// <summary>
        /// Gibt an ob Channel restart aktiviert ist
        /// </summary>
        private bool CanRestartChannel
        {
            // Example: the flag is true, but the user has edited a field so IsModified is true,
            // then the getter returns false and the restart button stays disabled until the change
            // is saved or discarded.
            get => _canRestartChannel && !ConfigLayerViewModel.IsModified;
            set => _canRestartChannel = value;
        }
        /// <summary>
        /// Gibt an ob VO Module geändert wurde
        /// </summary>
        private bool VoModulChanged { get; set; }

        /// <summary>
        /// VideoAnalyseChannel auf welchem die View angezeigt wird
        /// </summary>
        private VideoAnalysis VideoAnalysisChannel => LayerHeavyweightEntity as VideoAnalysis;

        /// <summary>
        /// Standard-CTOR
        /// </summary>
        public VcaConfigPageViewModel()
        {
            // An empty IP and an ID of -1 are the "unknown" sentinels tested by RestartChannel,
            // CheckChannelViewState and UpdateModuleAddress.
            _lastIP = String.Empty;
            _lastConfigID = -1;

            _previousIP = String.Empty;
            _previousConfigID = -1;
            VoModulChanged = false;

            // While IgnoreModified is true, CameraChanged neither raises Modified nor restarts the
            // camera views, so building the page is not reported as a user edit.
            IgnoreModified = true;
            _checkChannelViewStateTimer = new Timer(CheckChannelViewStateTimer_Tick);
            // A due time of 0 fires the first tick at once. Until a module address is known, each
            // tick only re-arms the timer and returns.
            _checkChannelViewStateTimer.Change(0, TIMER_DELAY);

            CalibrationViewModel = new VcaCalibrationControlViewModel();
            // Edits in the calibration control are forwarded as page modifications.
            CalibrationViewModel.Modified += Modified;

            // Offers every value of VCACameraViewType as a choice, so new enum members appear
            // without further code.
            AllCameraViewTypes = new ObservableCollection<VCACameraViewType>(Enum.GetValues(typeof(VCACameraViewType)).OfType<VCACameraViewType>());

            IgnoreModified = false;
        }


        /// <summary>
        /// Disposes the calibration view model and the timer before the base page. A tick that is
        /// still running then hits ObjectDisposedException on Timer.Change, which
        /// CheckChannelViewStateAsync catches.
        /// </summary>
        public override void Dispose()
        {
            CalibrationViewModel?.Dispose();
            _checkChannelViewStateTimer?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Initialisiert die ConfigPage.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // The base initialisation runs first; the task it returns is handed back unchanged
            // after this page's own setup.
            Task returnValue = base.Init(entityAgent, out error);

            IgnoreModified = true;

            // VideoAnalysisChannel is an "as" cast of the layer entity, so this line assumes the
            // page was opened on a VideoAnalysis entity.
            _genericAnalyticsChannel = GenericAnalyticsChannelFactory.GetGenericAnalyticsChannel(VideoAnalysisChannel.Type);
            _genericAnalyticsChannel.Init(VideoAnalysisChannel);

            SupportsChannelStates = true;

            // Commands only exist from here on; RestartChannelCommand is dereferenced by
            // UpdateModuleAsync and the restart path.
            InitCommands();

            IgnoreModified = false;
            error = Error.OK;
            return returnValue;
        }

        /// <summary>
        /// Holt die Daten aus der VideoAnalyse Channel Entity und aktualisiert dann das ViewModel damit.
        /// </summary>
        /// <param name="entityAgent">EntityAgent zur Benutzung in der Methode</param>
        /// <param name="ignoreModified"></param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Base values such as name, camera and module are loaded first; the code below relies
            // on ClassificationTypesBinding already being filled.
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Suppresses Modified side effects while the fields below are loaded from the entity.
            IgnoreModified = true;

            // People optimisation is read only for channel types that support calibration;
            // otherwise the checkbox keeps its previous value.
            SupportsCalibration = _genericAnalyticsChannel.SupportsCalibration;
            if (SupportsCalibration)
            {
                UseOptimizationForPeopleChecked = VideoAnalysisChannel.UsePeopleOnlyTracker;
            }
            CameraViewType = VideoAnalysisChannel.CameraViewType;

            SupportsExpertMode = _genericAnalyticsChannel.SupportsExpertMode;
            if (SupportsExpertMode)
            {
                // Opens the expert section automatically when any expert value differs from its
                // default: a positive deletion period, auto-acquire, forced view, a non-empty
                // parameter string or image export. It is never switched off here, so a reload
                // does not hide a section the user already opened.
                if (VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays > 0 || VideoAnalysisChannel.AutoAcquire || VideoAnalysisChannel.ForceView || !VideoAnalysisChannel.AdditionalParamterString.Equals("") || VideoAnalysisChannel.ExportAlertImages)
                {
                    ShowExpertSettings = true;
                }
            }
            // These are copied whether or not expert mode is supported, so the properties always
            // mirror the entity.
            ImageDeletionInDaysCount = VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays;
            DoLearnNewViewAngle = VideoAnalysisChannel.AutoAcquire;
            DoForceNewViewAngle = VideoAnalysisChannel.ForceView;
            GenericParameters = VideoAnalysisChannel.AdditionalParamterString;
            DoExportFramesOnAlarm = VideoAnalysisChannel.ExportAlertImages;

            // Archive settings are loaded only when loop calibration is enabled; otherwise
            // UseArchiveData and both times keep whatever they held before.
            if (VideoAnalysisChannel.LoopCalibration.Enabled)
            {
                UseArchiveData = VideoAnalysisChannel.LoopCalibration.Enabled;
                ArchiveStartTime = VideoAnalysisChannel.LoopCalibration.StartTime.LongToDateTime();
                ArchiveStopTime = VideoAnalysisChannel.LoopCalibration.EndTime.LongToDateTime();
            }

            // Selects the classification item whose ID matches the entity. If several match, the
            // last one wins; if none match, the selection is left unchanged.
            foreach (QueryPanelItemViewModel item in ClassificationTypesBinding)
            {
                if (VideoAnalysisChannel.VideoClassification == item.ID)
                {
                    SelectedClassificationType = item;
                }
            }

            // Runs after SupportsCalibration has been set, because LoadCalibrationData does
            // nothing when it is false.
            LoadCalibrationData();

            IgnoreModified = false;
        }

        /// <summary>
        /// Aktualisiert die VideoAnalyse Channel Entity mit den Daten aus dem ViewModel.
        /// Wird aufgerufen vor dem Speichern der Konfiguration.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Called before saving; the base class writes its own values first.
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

            // Calibration points and the people tracker flag are written only for channel types
            // that support calibration, so other types keep their stored values.
            if (SupportsCalibration)
            {
                StoreCalibrationData();
                VideoAnalysisChannel.UsePeopleOnlyTracker = UseOptimizationForPeopleChecked;
            }

            VideoAnalysisChannel.CameraViewType = CameraViewType;

            // Times are converted to the entity's long representation by the DateTimeToLong
            // extension, the inverse of LongToDateTime used when loading.
            if (UseArchiveData)
            {
                VideoAnalysisChannel.LoopCalibration.Enabled = true;
                VideoAnalysisChannel.LoopCalibration.StartTime = ArchiveStartTime.DateTimeToLong();
                VideoAnalysisChannel.LoopCalibration.EndTime = ArchiveStopTime.DateTimeToLong();
                // The client ID is looked up from the installation of the lightweight entity on
                // every save while archive data is used.
                VideoAnalysisChannel.LoopCalibration.ClientID = ConfigurationManager.Conf.GetClientID(LayerLightweightEntity.InstallationID);
            }
            else
            {
                // Turning archive data off replaces the whole object with a new instance rather
                // than only clearing Enabled.
                VideoAnalysisChannel.LoopCalibration = new LoopCalibration();
            }

            VideoAnalysisChannel.DeleteExportedAlertImagesAfterDays = ImageDeletionInDaysCount;
            VideoAnalysisChannel.AutoAcquire = DoLearnNewViewAngle;
            VideoAnalysisChannel.ForceView = DoForceNewViewAngle;
            VideoAnalysisChannel.AdditionalParamterString = GenericParameters;
            VideoAnalysisChannel.ExportAlertImages = DoExportFramesOnAlarm;
        }

        /// <summary>
        /// Prüft ob die Werte des ViewModels gespeichert werden dürfen
        /// </summary>
        /// <returns></returns>
        public override DataValidResult DataValid()
        {
            // The name check comes first and applies even to disabled channels; all later checks
            // run only when the channel is enabled.
            DataValidResult dataValidResult = NameValid(Name);
            if (!dataValidResult.IsValid)
            {
                // Falls back to the formatted "name not unique" text when NameValid gives no
                // reason, so the user always gets a message.
                bool noErrorReason = dataValidResult.Message == null || dataValidResult.Message.Equals(string.Empty);
                string predefinedMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string message = noErrorReason ? predefinedMessage : dataValidResult.Message;
                return new DataValidResult(false, message);
            }

            if (IsEnabled)
            {
                if (SelectedCamera == null)
                {
                    return new DataValidResult(false, Resource1.LPR_ConfigPage_CameraMissing);
                }

                if (ShowExpertSettings)
                {
                    // Strips every run of "number:number[.decimals];" groups and rejects whatever
                    // text is left. Example: "1:2;3:4.5;" becomes empty and passes, "1:2; x"
                    // leaves "x" and fails, and an empty parameter string passes.
                    Regex calibrationRegex = new Regex("(\\d+:\\d+\\.?\\d*;)+");
                    string inputString = GenericParameters;
                    inputString = calibrationRegex.Replace(inputString, "");
                    inputString = inputString.Trim();
                    if (!inputString.Equals(string.Empty))
                    {
                        return new DataValidResult(false, Resource1.Vca_Config_ErrorInGenericParameters);
                    }
                }

                // With camera physics in use the result is valid at once, so neither calibration
                // point counts nor base.DataValid are checked.
                if (UseCameraPhysics)
                {
                    return new DataValidResult(true);
                }

                // A vehicle-only view skips the people check and a people-only view skips the
                // vehicle check; any other view type must pass both.
                if (CameraViewType != VCACameraViewType.VehicleBased)
                {
                    DataValidResult res = IsPeopleCalibrationDataValid();
                    if (!res.IsValid) { return res; }
                }

                if (CameraViewType != VCACameraViewType.PeopleBased)
                {
                    DataValidResult res = IsVehicleCalibrationDataValid();
                    if (!res.IsValid) { return res; }
                }
            }

            // Reached for disabled channels, or when all enabled-channel checks above passed.
            return base.DataValid();
        }


        /// <summary>
        /// Ensures the calibration control shows a grid object for the channel's current camera,
        /// with the channel's classification and frame rate applied.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            if (VideoAnalysisChannel != null)
            {
                // The grid object is tied to one camera ID. When the channel now points at another
                // camera, it is disposed and cleared so the next block builds a new one.
                if (CalibrationViewModel.GridObjectVM is CameraGridObjectViewModel currentCameraGridObjectVM && currentCameraGridObjectVM.CameraID != VideoAnalysisChannel.CameraID)
                {
                    // Camera has changed so this CameraGridObject is outdated 
                    currentCameraGridObjectVM.Dispose();
                    CalibrationViewModel.GridObjectVM = null;
                }

                // Builds the grid object from the camera entity. If the camera cannot be loaded,
                // GridObjectVM stays null and the calls below are skipped by the null checks.
                if (CalibrationViewModel.GridObjectVM == null)
                {
                    if (LayerHeavyweightEntity is VideoAnalysis videoLayer)
                    {
                        var cameraResult = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoLayer.CameraID);
                        if (cameraResult.Result == Error.OK)
                        {
                            CalibrationViewModel.GridObjectVM = GridObjectViewModel.GetInstance(cameraResult.ReturnValue, null, true);
                            int classificationTypeID = VideoAnalysisChannel.VideoClassification;
                            (CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.CameraGridObject?.SetAlternativeVideoClassification(classificationTypeID);
                            // CameraFPS is a long and is cast to int. The same rate fills all
                            // three slots of CamSettings, and every slot uses the first stream.
                            long frameRate = VideoAnalysisChannel.CameraFPS;
                            (CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.CameraGridObject?.SetFramerate(new CamSettings<int>((int)frameRate, (int)frameRate, (int)frameRate), new CamSettings<StreamingMode>(StreamingMode.SMStream1, StreamingMode.SMStream1, StreamingMode.SMStream1));
                        }
                    }
                }
                else
                {
                    // An existing grid object for the same camera is reused, but classification
                    // and frame rate are applied again because either may have changed since it
                    // was created.
                    int classificationTypeID = VideoAnalysisChannel.VideoClassification;
                    (CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.CameraGridObject?.SetAlternativeVideoClassification(classificationTypeID);
                    long frameRate = VideoAnalysisChannel.CameraFPS;
                    (CalibrationViewModel.GridObjectVM as CameraGridObjectViewModel)?.CameraGridObject?.SetFramerate(new CamSettings<int>((int)frameRate, (int)frameRate, (int)frameRate), new CamSettings<StreamingMode>(StreamingMode.SMStream1, StreamingMode.SMStream1, StreamingMode.SMStream1));
                }

                // Shows the grid object, then switches on tracking data if it is off, so the
                // calibration view always displays tracked objects.
                CalibrationViewModel.GridObjectVM?.OnGridObjectShow();

                if (CalibrationViewModel.GridObjectVM is CameraGridObjectViewModel cameraGridObjectVM && !cameraGridObjectVM.CameraGridObject.ShowTrackingData)
                {
                    cameraGridObjectVM.CameraGridObject.ShowTrackingData = true;
                }
            }
        }

        /// <summary>
        /// Hides the grid object without disposing it, so PageShow can reuse it for the same
        /// camera.
        /// </summary>
        public override void PageHide()
        {
            base.PageHide();
            CalibrationViewModel?.GridObjectVM?.OnGridObjectHide();
        }

        /// <summary>
        /// Lädt die Adresse des Channels aus dem Datenbank. Läuft als Task.
        /// </summary>
        protected override void UpdateModuleAsync()
        {
            // Disables restarting and loads the module's runtime address on a thread-pool task;
            // nothing waits for that task, so _lastIP and _lastConfigID are filled in later.
            if (SelectedModule != null)
            {
                CanRestartChannel = false;
                RestartChannelCommand.FireCanExecuteChanged();
                // The ID is copied into a local so the task uses the module selected at call time,
                // even if the selection changes before it runs.
                long moduleID = SelectedModule.ID;
                Task task = new Task(() => UpdateModuleAddress(moduleID));
                task.Start();
            }
        }

        /// <summary>
        /// Called when the camera selection changes. Physics availability is recomputed even while
        /// loading; the rest runs only for user changes.
        /// </summary>
        protected override void CameraChanged()
        {
            if (SelectedCamera != null)
            {
                // May force UseCameraPhysics off when the new camera has no physics data.
                CameraPhysicsAvailable(SelectedCamera.Entity);
            }

            if (!IgnoreModified)
            {
                // UpdateCamera writes the selection into the entity and calls PageShow, which sees
                // the new camera ID and rebuilds the grid object.
                Modified(this, new EventArgs());

                // To restart the channel views with the new camera
                UpdateCamera();
            }
        }

        /// <summary>
        /// Wird bei Änderung der Module-Auswahl im ComboBox der übergeordneten Klasse aufgerufen.
        /// </summary>
        protected override void ChangedSelectedModuleOnUpdateEntity()
        {
            // Übergeordnete Methode aufrufen
            base.ChangedSelectedModuleOnUpdateEntity();

            // Marks the module change and restarts the channel immediately on the newly chosen
            // module.
            VoModulChanged = true;

            // Channel neustarten
            RestartChannelCommandHandler();
        }

        private void EnableDisableCalibration()
        {
            CalibrationEnabled = !UseCameraPhysics;
        }

        /// <summary>
        /// Camera physics counts as available when the camera has any of angle, height, chip size
        /// or focal length set. If the camera entity cannot be loaded, both flags are left
        /// unchanged.
        /// </summary>
        private void CameraPhysicsAvailable(LightweightEntity camera)
        {
            MethodResult<VideoSourceEntity> cameraResult =
                EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.ID);
            if (cameraResult.Result == Error.OK)
            {
                if (cameraResult.ReturnValue.CameraPhysics.CameraAngle != 0 ||
                    cameraResult.ReturnValue.CameraPhysics.CameraHeight != 0 ||
                    !String.IsNullOrEmpty(cameraResult.ReturnValue.CameraPhysics.ChipSize) ||
                    cameraResult.ReturnValue.CameraPhysics.FocalLength != 0)
                {
                    CameraPhysicsEnabled = true;
                }
                else
                {
                    // UseCameraPhysics is cleared before CameraPhysicsEnabled; its setter
                    // re-enables manual calibration.
                    UseCameraPhysics = false;
                    CameraPhysicsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Lädt Kalibrierungsdaten aus der Video-Analyse Entity
        /// </summary>
        private void LoadCalibrationData()
        {
            // Sets UseCameraPhysics first, which also sets CalibrationEnabled. Each list is
            // cleared before adding, so reloading replaces the points instead of appending
            // duplicates.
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
        /// Speichert Kalibrations-Daten in der Video-Analyse Entity
        /// </summary>
        private void StoreCalibrationData()
        {
            // The control's lists are copied into new arrays, so later edits in the control do not
            // reach the entity until the next save.
            VideoAnalysisChannel.UseCameraPhysics = UseCameraPhysics;

            List<CalibrationData> calibrationData = CalibrationViewModel.PersonCalibrationData;
            VideoAnalysisChannel.PeopleOnlyTrackerData = calibrationData.ToArray();

            List<VehicleCalibrationData> vehicleCalibrationData = CalibrationViewModel.VehicleCalibrationData;
            VideoAnalysisChannel.VehicleTrackerData = vehicleCalibrationData.ToArray();
        }

        private void InitCommands()
        {
            NewRuleCommand = new RelayCommand(param => NewRuleCommandHandler());
            // The restart command's CanExecute reads CanRestartChannel, so its enabled state
            // depends on both the flag and unsaved changes; FireCanExecuteChanged must be called
            // after either changes.
            RestartChannelCommand = new RelayCommand(param => RestartChannelCommandHandler(), param => CanRestartChannel);
            ChooseArchiveDataCommand = new RelayCommand(param => ChooseArchiveDataCommandHandler());
            ExpertModeCommand = new RelayCommand(param => ExpertModeCommandHandler());
        }

        /// <summary>
        /// Shows the new-rule dialog until the user cancels or enters a name not yet used by a rule
        /// of this channel.
        /// </summary>
        private void NewRuleCommandHandler()
        {
            var viewModel = new VcaAddNewRuleDialogViewModel(VideoAnalysisChannel);
            bool doAddNewRule = false;
            bool quit = false;
            do
            {
                // The same view model is reused on every pass, so after a duplicate-name notice
                // the dialog reopens with the user's previous entries.
                bool? dialogResult = new VcaAddNewRuleDialogView { DataContext = viewModel }.ShowDialog();
                if (dialogResult == true)
                {
                    // Names are compared with string equality, so names that differ only in case
                    // count as different.
                    if (VideoAnalysisChannel.Rules.Find(rule => rule.RuleName == viewModel.RuleName) == null)
                    {
                        doAddNewRule = true;
                    }

                    if (doAddNewRule)
                    {
                        AddNewRule(viewModel.RuleName, viewModel.SelectedRuleType.RuleType);
                    }
                    else
                    {
                        VmsDialogs.ShowInfo(String.Format(Resource1.VcaRuleConfigPage_RuleExists, viewModel.RuleName));
                    }
                }
                else
                {
                    quit = true;
                }
            } while (!doAddNewRule && !quit);
        }

        /// <summary>
        /// Adds a disabled rule with fresh IDs from EntityAgent, opens its configuration page, and
        /// marks this page modified. At the maximum rule count it only shows a notice; the dialog
        /// loop still ends because the name check already passed.
        /// </summary>
        private void AddNewRule(string ruleName, VcaRuleBaseType type)
        {
            if (VideoAnalysisChannel.Rules.Count < VideoAnalysis.MaxNumberOfRules)
            {
                VideoAnalysisRuleOV6 newRule = new VideoAnalysisRuleOV6
                {
                    RuleName = ruleName
                };
                newRule.RuleDescription.RuleBaseType = type;
                newRule.UniqueID = EntityAgent.NextId;
                newRule.TriggerID = EntityAgent.NextId;
                // New rules start disabled and must be switched on in their own page.
                newRule.Enabled = false;
                VideoAnalysisChannel.Rules.Add(newRule);
                var newRuleViewModel = new VcaRuleConfigPageViewModel(newRule)
                {
                    ConfigLayerViewModel = ConfigLayerViewModel
                };
                // The rule page shares this page's ConfigLayerViewModel and is initialised before
                // it is added and selected.
                newRuleViewModel.Init(EntityAgent, out _);
                ConfigLayerViewModel.AddConfigPageAndSelect(newRuleViewModel);
                Modified(this, new EventArgs());
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.Vca_Config_AddRuleWizard_MaxRulesMsg, Resource1.Vca_Config_AddRuleWizard_MaxRulesDesc);
            }
        }

        /// <summary>
        /// Disables the button and stops polling so no tick runs during the restart; RestartChannel
        /// or SetChannelViewState re-arms the timer.
        /// </summary>
        private void RestartChannelCommandHandler()
        {
            CanRestartChannel = false;
            RestartChannelCommand.FireCanExecuteChanged();

            _checkChannelViewStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
            RestartChannel();
        }

        /// <summary>
        /// Sends the channel entity only when there are no unsaved changes, so a restart never
        /// carries unvalidated edits.
        /// </summary>
        private void SendRestartCommand()
        {
            if (!ConfigLayerViewModel.IsModified)
            {
                EntityAgent.SetEntity(VideoAnalysisChannel);
            }
        }

        /// <summary>
        /// Without a known address or configuration ID, polling resumes and the button stays
        /// disabled until a later poll reports a known state.
        /// </summary>
        private void RestartChannel()
        {
            if (_lastIP.Equals(""))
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

            // After sending, the indicator shows gray until the next poll reads the real state.
            SendRestartCommand();
            SetChannelViewState(Resource1.Unknown, Colors.Gray);
        }

        /// <summary>
        /// Single place where poll and restart results reach the UI. The timer is always re-armed
        /// here, so every path through a poll ends by scheduling the next one.
        /// </summary>
        private void SetChannelViewState(string text, Color backColor)
        {
            ChannelStateColor = backColor;
            ChannelStateText = text;

            // Example: a poll that fails returns the generic unknown text, so the restart command
            // stays disabled; a VIEW_GOOD result enables it.
            if (!ChannelStateText.Equals(Resource1.Common_Unknown))
            {
                CanRestartChannel = true;
                RestartChannelCommand.FireCanExecuteChanged();
            }

            _checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
        }

        /// <summary>
        /// Timer callback body. Stopping the timer first keeps a slow request (up to the 20-second
        /// send timeout) from overlapping the next tick.
        /// </summary>
        private void CheckChannelViewStateAsync()
        {
            try
            {
                _checkChannelViewStateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                CheckChannelViewState();
            }
            catch (ObjectDisposedException)
            {
                // page disposed while the poll was running
            }
        }

        private void CheckChannelViewState()
        {
            // Copies the fields into locals because UpdateModuleAddress writes them from another
            // task while this runs.
            string tempIp = _lastIP;
            int tempConfigId = _lastConfigID;

            if (tempIp.Equals(""))
            {
                _checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
                return;
            }

            if (tempConfigId < 0)
            {
                _checkChannelViewStateTimer.Change(TIMER_DELAY, TIMER_DELAY);
                return;
            }

            int state = GetViewStateFromChannel();

            string textInfo = Resource1.Common_Unknown;
            Color backColor = Colors.Gray;

            // A negative state means the query failed and is shown gray and unknown. Example:
            // VIEW_BAD shows red with the bad-signal text, VIEW_LEARNING yellow with the searching
            // text, and a non-negative value matching no case keeps gray and unknown.
            if (state >= 0)
            {
                if (state == (int)VAViewState.VIEW_GOOD)
                {
                    textInfo = Resource1.Vca_View_Good;
                    backColor = Colors.YellowGreen;
                }

                if (state == (int)VAViewState.VIEW_BAD)
                {
                    textInfo = Resource1.Vca_View_BadSignal;
                    backColor = Colors.Red;
                }

                if (state == (int)VAViewState.VIEW_UNKNOWN)
                {
                    textInfo = Resource1.Vca_View_Unknown;
                    backColor = Colors.Orange;
                }

                if (state == (int)VAViewState.VIEW_INVALID)
                {
                    textInfo = Resource1.Vca_View_Invalid;
                    backColor = Colors.Red;
                }

                if (state == (int)VAViewState.VIEW_LEARNING)
                {
                    textInfo = Resource1.Vca_View_Searching;
                    backColor = Colors.Yellow;
                }
            }
            else
            {
                backColor = Colors.Gray;
                textInfo = Resource1.Common_Unknown;
            }

            // Re-arms the timer as well as updating the indicator.
            SetChannelViewState(textInfo, backColor);
        }

        /// <summary>
        /// Gibt den ViewState vom Channel zurück
        /// </summary>
        /// <returns>Returns interger tye of ViewState.</returns>
        private int GetViewStateFromChannel()
        {
            // Returns -1 on every failure: service not located, installation missing, protocol not
            // created, request failed, or a response with a non-zero error code. A null response
            // also leaves -1.
            int returnValue = -1;
            // The service that runs the channel is found by the channel's REID, which is also
            // passed when creating the protocol.
            MethodResult<DataAccess.LocateServiceResult> locateServiceResult = EntityAgent.LocateService(VideoAnalysisChannel.REID);
            if (locateServiceResult.Result == Error.OK)
            {
                // The installation comes from the application's configuration-mode installation
                // ID, not from the channel.
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
                if(installation == null)
                {
                    return returnValue;
                }

                // From here on, each return path disposes the protocol it created, including when
                // creation reports an error but still returned an object.
                MethodResult<DataAccess.ICommunicationProtocol> result = installation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(locateServiceResult.ReturnValue.ServiceHost, locateServiceResult.ReturnValue.ServicePort, VideoAnalysisChannel.REID);
                if (result.Result != Error.OK)
                {
                    result.ReturnValue?.Dispose();
                    return returnValue;
                }

                DataAccess.Srpc.Requests.ViewStateForOVDeviceReq req = new DataAccess.Srpc.Requests.ViewStateForOVDeviceReq
                {
                    VideoAnalysisChannelID = VideoAnalysisChannel.ID
                };

                // Waits at most 20 seconds for the response; this runs on the timer thread with
                // the timer stopped.
                MethodResult<GObject> resResult = result.ReturnValue.SendREQ(req.ToGObject(), false, false, VmsTimeout.FromSeconds(20));
                if (resResult.Result != Error.OK)
                {
                    result.ReturnValue?.Dispose();
                    return returnValue;
                }

                // The response is decoded from the generic object; only a non-null response with
                // error code 0 supplies the view state.
                DataAccess.Srpc.Responses.ViewStateForOVDeviceRsp rsp = DataAccess.Srpc.Responses.ViewStateForOVDeviceRsp.FromGObject(resResult.ReturnValue);
                if (rsp != null)
                {
                    if (rsp.ErrorCode != 0)
                    {
                        result.ReturnValue?.Dispose();
                        return returnValue;
                    }
                    returnValue = rsp.ViewState;
                }

                result.ReturnValue?.Dispose();
            }

            return returnValue;
        }

        /// <summary>
        /// Runs on a thread-pool thread, so all polling work and the property changes it makes
        /// happen off the UI thread.
        /// </summary>
        private void CheckChannelViewStateTimer_Tick(object state)
        {
            CheckChannelViewStateAsync();
        }

        /// <summary>
        /// Writes the current classification, camera and frame rate into the entity, then calls
        /// PageShow so the grid object is rebuilt or updated from these new values.
        /// </summary>
        private void UpdateCamera()
        {
            if(SelectedClassificationType != null)
            {
                VideoAnalysisChannel.VideoClassification = (int)SelectedClassificationType.ID;
            }
            if (SelectedCamera != null)
            {
                VideoAnalysisChannel.CameraID = SelectedCamera.ID;
                VideoAnalysisChannel.CameraName = SelectedCamera.Entity.Name;
            }
            // FrameRate is converted with Convert.ToInt64, so a fractional value is rounded to the
            // nearest whole number.
            VideoAnalysisChannel.CameraFPS = Convert.ToInt64(FrameRate);

            PageShow();
        }

        /// <summary>
        /// Runs on a background task. It records the module's last IP and configuration ID, and
        /// marks a module change when they differ from values already known.
        /// </summary>
        private void UpdateModuleAddress(long moduleID)
        {
            MethodResult<RuntimeVideoAnalysis> runtimeVaResult = EntityAgent.GetHeavyweightEntityByID<RuntimeVideoAnalysis>(moduleID);
            if (runtimeVaResult.Result == Error.OK)
            {
                RuntimeVideoAnalysis runtimeVA = runtimeVaResult.ReturnValue;
                if (runtimeVA != null)
                {
                    // A change is detected only when both old values are known. Example: stored
                    // config ID 5 and runtime ID 7 with the same IP sets VoModulChanged.
                    if (!String.IsNullOrEmpty(_lastIP) && _lastConfigID >= 0)
                    {
                        if ((_lastIP != runtimeVA.LastIP) || (_lastConfigID != runtimeVA.LastConfigID))
                        {
                            VoModulChanged = true;
                        }
                    }

                    // Runtime IPs of length 0 or 1 are ignored, so the stored address stays the
                    // last one longer than one character.
                    if (runtimeVA.LastIP.Length > 1)
                    {
                        _previousIP = _lastIP;
                        _previousConfigID = _lastConfigID;

                        _lastIP = runtimeVA.LastIP;
                        _lastConfigID = runtimeVA.LastConfigID;
                        // On the first known address the previous values are still -1 and empty,
                        // so they are set to the new ones. Example: first call with ID 5 gives
                        // previous 5 and last 5; a later call with ID 7 gives previous 5 and last
                        // 7.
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

        /// <summary>
        /// Asks for confirmation before showing expert settings; no path here hides them again.
        /// </summary>
        private void ExpertModeCommandHandler()
        {
            var msg = Resource1.Common_ChangeToComplexMessage;
            var desc = Resource1.Common_ChangeToComplexDescription;
            VmsDialogResult dialogResult = VmsDialogs.ShowQuestion(msg, desc);
            if (dialogResult == VmsDialogResult.Yes)
            {
                ShowExpertSettings = true;
            }
        }

        /// <summary>
        /// At least three vehicle points are required before the tire check runs. Example: two
        /// points give the missing-data message naming vehicles.
        /// </summary>
        private DataValidResult IsVehicleCalibrationDataValid()
        {
            if (CalibrationViewModel.VehicleCalibrationData.Count < 3)
            {
                string message = String.Format(Resource1.Vca_Config_MissingCalibrationDataMsg, Resource1.Vca_Config_Rule_TargetVehicle);
                return new DataValidResult(false, message);
            }

            return IsTireCalibrationDataValid();
        }

        /// <summary>
        /// At least three person points are required; the points themselves are not checked
        /// further.
        /// </summary>
        private DataValidResult IsPeopleCalibrationDataValid()
        {
            if (CalibrationViewModel.PersonCalibrationData.Count < 3)
            {
                string message = String.Format(Resource1.Vca_Config_MissingCalibrationDataMsg, Resource1.Vca_Config_Rule_TargetPerson);
                return new DataValidResult(false, message);
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Each vehicle point needs at least one tire, and every tire needs both coordinates set;
        /// -1 in X or Y counts as unset. The first failing point ends the check.
        /// </summary>
        private DataValidResult IsTireCalibrationDataValid()
        {
            DataValidResult vehiclesCombinedResult = new DataValidResult(true);
            foreach (VehicleCalibrationData data in CalibrationViewModel.VehicleCalibrationData)
            {
                if (data.Tires.Count == 0)
                {
                    return new DataValidResult(false, Resource1.Vca_Config_TooFewTiresMsg);
                }

                foreach (VcaTire tire in data.Tires)
                {
                    // Example: a tire at (-1, 40) fails even though Y is set.
                    if (tire.Position.X == -1 || tire.Position.Y == -1)
                    {
                        return new DataValidResult(false, Resource1.Vca_Config_TooFewTiresMsg);
                    }
                }
            }

            return vehiclesCombinedResult;
        }
    }
}
