/*
 * Backs an export dialog that sends recorded video of one or more cameras either to a server path
 * or, through this client, to a local folder. A constructor picks one of two stored settings
 * objects and a camera list, and UpdateViewModel copies the settings into the bindable properties.
 * On start, UpdateConfiguration writes the choices back, GetManualExportInfo turns them into one
 * request, and a new ManualExporter runs it. The exporter's feedback and error callbacks are moved
 * onto the UI thread and turned into the status texts and progress of the base status model.
 * Validate checks the choices in a fixed order before an export is started.
 */
using System;
using System.Collections.ObjectModel;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class SolneDorExportViewModel : ExportStatusViewModel, ICloneable
    {
        #region Fields

        /// <summary>
        /// Kept apart from Entity because the multi-camera constructor has no entity; Clone and the
        /// secure-password check in Validate read it.
        /// </summary>
        private Guid _installationID;
        private long _branchID;
        /// <summary>
        /// The exporter of the most recent start; each start replaces it, and CancelExport stops it
        /// and clears it.
        /// </summary>
        private ManualExporter _manualExporter;
        /// <summary>
        /// Either the single-camera or the multi-camera settings object, chosen by the constructor;
        /// UpdateViewModel reads it and UpdateConfiguration writes it back.
        /// </summary>
        private SolneDorExportSettings _solneDorExportSettings;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by the single-camera constructor; when it is null, GetMultimediaDatabase
        /// returns null and Validate skips its database-based checks.
        /// </summary>
        public LightweightEntity Entity;

        #region Camera

        public EntitySelectionListViewModel CameraListModel { get; set; }

        public ObservableCollection<EntitySelectionViewModel> Elements
        {
            // Only the elements that the search view currently shows, so SelectAll and the
            // selection check in Validate ignore filtered-out cameras.
            get { return CameraListModel.SearchViewModel.VisibleElements; }
        }
        #endregion

        #region ExportSettings

        private bool _exportToServer = false;
        public bool ExportToServer
        {
            get { return _exportToServer; }
            set
            {
                // The path is swapped only when Set reports a change, so a path the user typed is
                // replaced by the stored path of the newly chosen target.
                if (Set(ref _exportToServer, value))
                {
                    if (value)
                        ExportPath = _solneDorExportSettings.ImageExportPathServer;
                    else
                        ExportPath = _solneDorExportSettings.ImageExportPathClient;
                }
            }
        }

        private bool _selectAll;
        public bool SelectAll
        {
            get { return _selectAll; }
            set
            {
                // Forwards only a real change, so setting the same value again does not touch the
                // camera selection.
                if (Set(ref _selectAll, value))
                    AllCameras_CheckedChanged(value);
            }
        }

        public ObservableCollection<int> Seconds
        {
            get; private set;
        }
        public ObservableCollection<int> Minutes
        {
            get; private set;
        }
        public ObservableCollection<int> Hours
        {
            get; private set;
        }

        private bool _standardRecording;
        public bool StandardRecording
        {
            get { return _standardRecording; }
            set { Set(ref _standardRecording, value); }
        }
        private bool _alarmRecording;
        public bool AlarmRecording
        {
            get { return _alarmRecording; }
            set { Set(ref _alarmRecording, value); }
        }
        public DateAndTimeOfDayViewModel StartMediaTime { get; set; }
        public DateAndTimeOfDayViewModel EndMediaTime { get; set; }

        #region Password

        private bool _useStandardPassword;
        public bool UseStandardPassword
        {
            get { return _useStandardPassword; }
            set { Set(ref _useStandardPassword, value); }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        private string _passwordRepeat;
        public string PasswordRepeat
        {
            get { return _passwordRepeat; }
            set { Set(ref _passwordRepeat, value); }
        }
        #endregion

        #region Bandwidth
        private bool _useBandwidthLimit;
        public bool UseBandwidthLimit
        {
            get { return _useBandwidthLimit; }
            set { Set(ref _useBandwidthLimit, value); }
        }

        private int _bandwidthLimit;
        public int BandwidthLimit
        {
            get { return _bandwidthLimit; }
            set { Set(ref _bandwidthLimit, value); }
        }

        #endregion

        #region Target

        private string _exportPath;
        public string ExportPath
        {
            get { return _exportPath; }
            set { Set(ref _exportPath, value); }
        }

        private bool _createSubDirectories;
        public bool CreateSubDirectories
        {
            get { return _createSubDirectories; }
            set { Set(ref _createSubDirectories, value); }
        }

        private bool _schedule;
        public bool Schedule
        {
            get { return _schedule; }
            set { Set(ref _schedule, value); }
        }

        private DateTime _exportDate;
        public DateTime ExportDate
        {
            get { return _exportDate; }
            set { Set(ref _exportDate, value); }
        }
        private DateTime _exportTime;
        public DateTime ExportTime
        {
            get { return _exportTime; }
            set { Set(ref _exportTime, value); }
        }
        public DateTime Export
        {
            // Takes the calendar day from ExportDate and the time of day from ExportTime; an
            // ExportTime of 14:30 gives ExportDate's day at 14:30, whatever time part ExportDate
            // holds.
            get { return ExportDate.Date + ExportTime.TimeOfDay; }
            set
            {
                // Both parts receive the whole value, because the getter reads only the date of
                // one and the time of the other.
                ExportDate = value;
                ExportTime = value;
            }
        }
        #endregion

        #region Protection

        private bool _split;
        public bool Split
        {
            get { return _split; }
            set { Set(ref _split, value); }
        }

        private long _maximumSize;
        public long MaximumSize
        {
            get { return _maximumSize; }
            set { Set(ref _maximumSize, value); }
        }
        #endregion

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Single-camera form: uses the single-export settings and a list that holds just this
        /// entity.
        /// </summary>
        public SolneDorExportViewModel(LightweightEntity entity)
        {
            Entity = entity;
            _installationID = entity.InstallationID;
            _branchID = entity.GetBranchID();

            StartMediaTime = new DateAndTimeOfDayViewModel();
            EndMediaTime = new DateAndTimeOfDayViewModel();

            _solneDorExportSettings = ConfigurationManager.Conf.SolneDorExportSettings;
            CameraListModel = new SingleEntitySelectionListViewModel(entity, false);
            UpdateViewModel();
        }

        /// <summary>
        /// Multi-camera form: lists every camera of the branch and its sub-branches, and lets the
        /// user select a camera only if they hold the export right on it.
        /// </summary>
        public SolneDorExportViewModel(Guid installationID, long branchID)
        {
            _installationID = installationID;
            _branchID = branchID;

            StartMediaTime = new DateAndTimeOfDayViewModel();
            EndMediaTime = new DateAndTimeOfDayViewModel();

            _solneDorExportSettings = ConfigurationManager.Conf.SolneDorMultiExportSettings;
            CameraListModel = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent,
                _branchID,
                EntitySelectionBranches.IncludeSubBranches,
                new System.Collections.Generic.List<EntityType>() { EntityType.EntityType_CAMERA },
                e => false,
                e => CurrentUserHasSolneDorExportRight(e),
                true,
                null,
                true);
            // Rights and licences can change while the dialog is open, so both events rerun the
            // right check on every listed camera.
            InstallationManager.GetInstance().AuthorizationChanged +=
                new Action<Guid>(InstallationChanged);
            LicenseChangeNotification.GetInstance().LicenseChanged += new Action<Guid>(InstallationChanged);
            UpdateViewModel();
        }

        private void UpdateViewModel()
        {
            // Setting ExportToServer alone may leave the path unset when the value does not
            // change, so the path is also assigned directly below.
            ExportToServer = _solneDorExportSettings.ExportToServer;
            if (ExportToServer)
                ExportPath = _solneDorExportSettings.ImageExportPathServer;
            else
                ExportPath = _solneDorExportSettings.ImageExportPathClient;

            StandardRecording = _solneDorExportSettings.StandardRecording;
            AlarmRecording = _solneDorExportSettings.AlarmRecording;

            UseStandardPassword = _solneDorExportSettings.UseDefaultPassword;

            UseBandwidthLimit = _solneDorExportSettings.UseBandwidthLimit;
            BandwidthLimit = _solneDorExportSettings.BandwidthLimit;
            CreateSubDirectories = _solneDorExportSettings.CreateSubdirectories;

            Split = _solneDorExportSettings.Split;
            MaximumSize = _solneDorExportSettings.SplitSize;

            // Passes the stored bounds on to the base model's Init.
            Init(_solneDorExportSettings.Bounds);
        }

        public override void UpdateConfiguration()
        {
            base.UpdateConfiguration();

            // Only the path of the active target is stored, so the other target keeps its earlier
            // path; the passwords and the schedule are not written to the settings.
            _solneDorExportSettings.ExportToServer = ExportToServer;
            if (_solneDorExportSettings.ExportToServer)
                _solneDorExportSettings.ImageExportPathServer = ExportPath;
            else
                _solneDorExportSettings.ImageExportPathClient = ExportPath;

            _solneDorExportSettings.StandardRecording = StandardRecording;
            _solneDorExportSettings.AlarmRecording = AlarmRecording;

            _solneDorExportSettings.UseDefaultPassword = UseStandardPassword;

            _solneDorExportSettings.UseBandwidthLimit = UseBandwidthLimit;
            _solneDorExportSettings.BandwidthLimit = BandwidthLimit;
            _solneDorExportSettings.CreateSubdirectories = CreateSubDirectories;

            _solneDorExportSettings.Split = Split;
            _solneDorExportSettings.SplitSize = MaximumSize;
        }
        #endregion

        #region Functions

        private void InstallationChanged(Guid installationID)
        {
            // Both events may arrive off the UI thread; the call is repeated synchronously on it
            // before the bindable camera elements are touched.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            foreach (EntitySelectionViewModel camera in CameraListModel.Elements)
            {
                bool solnedorExportRight = CurrentUserHasSolneDorExportRight(camera.Entity);

                // A camera that loses the right is deselected and locked, while one that keeps it
                // keeps its current selection and is only enabled again.
                camera.IsSelected &= solnedorExportRight;
                camera.IsSelectedEnabled = solnedorExportRight;
            }
        }

        private bool CurrentUserHasSolneDorExportRight(LightweightEntity entity)
        {
            // The export right is checked through RightType_DIGITALWATERMARKING.
            return entity.CurrentUserHasRight(RightType.RightType_DIGITALWATERMARKING);
        }

        public void StartExportServer()
        {
            // Saves the current choices first, so the next dialog starts with the choices used for
            // this export.
            UpdateConfiguration();
            StartExport(true);
        }

        public void StartExportClient()
        {
            UpdateConfiguration();
            // Set for client exports; CancelExport and the end paths of OnErrorEx set it back to
            // false.
            ActivityTracker.FakeActivity = true;
            StartExport(false);
        }

        private void StartExport(bool isServer)
        {
            var manualExportInfo = GetManualExportInfo(isServer);
            QueueNewManualExporter(manualExportInfo);
        }

        /// <summary>
        /// The export as the manual exporter takes it: the selected cameras over the chosen time range and
        /// recordings, to the server's export path or, through the client, to the chosen folder; a scheduled export
        /// starts on the server at the chosen time.
        /// </summary>
        private ManualExportInfo GetManualExportInfo(bool isServer)
        {
            // A zero in BandwidthLimit, MaximumSize or ServerSideExportTimestamp is what is sent
            // when the limit, the split or the schedule is switched off.
            var info = new ManualExportInfo
            {
                StandardRecording = StandardRecording,
                AlarmRecording = AlarmRecording,
                Start = TimeConversion.DateTimeToLong(StartMediaTime.Value),
                End = TimeConversion.DateTimeToLong(EndMediaTime.Value),
                UseStandardPassword = UseStandardPassword,
                Password = Password,
                TransferDataToClient = !isServer,
                ServerExportPath = isServer ? ExportPath : null,
                ClientExportPath = isServer ? null : ExportPath,
                ServerSideExportTimestamp = isServer && Schedule ? TimeConversion.DateTimeToLong(Export) : 0,
                BandwidthLimit = UseBandwidthLimit ? BandwidthLimit : 0,
                CreateSubDirectories = CreateSubDirectories,
                MaximumSize = Split ? MaximumSize : 0
            };
            // Reads the full element list, not just the visible elements, so a selected camera
            // hidden by the search is still exported.
            foreach (EntitySelectionViewModel camera in CameraListModel.Elements)
            {
                if (camera.IsSelected)
                {
                    info.Cameras.Add(Tuple.Create(camera.InstallationID, camera.ID));
                }
            }
            return info;
        }

        private void QueueNewManualExporter(ManualExportInfo manualExportInfo)
        {
            //We need to create a new Manualexporter for every Queue (at least currently since a Manualexporter only can export one camera at the same time)
            _manualExporter = new ManualExporter(manualExportInfo);

            // The feedback notifier is added as an event, while the two error callbacks are
            // assigned, which replaces any earlier handler.
            _manualExporter.FeedbackNotifier += OnFeedback;
            _manualExporter.ErrorNotifierEx = OnErrorEx;
            _manualExporter.ErrorFeedback = OnErrorFeedback;
            _manualExporter.StartExport();

            //add this export to the list displayed in the ExportStatusList
            ApplicationViewModel.ViewModel.MainWindow.ExportStatusList.AddExport(this);
        }

        /// <summary>
        /// Does nothing; exports are started through StartExportServer or StartExportClient.
        /// </summary>
        public override void StartExport()
        {
        }

        public override void CancelExport()
        {
            // A cancel counts as finished without error.
            IsError = false;
            IsFinished = true;
            if (_manualExporter != null)
            {
                _manualExporter.StopExport();

                _manualExporter.FeedbackNotifier -= null;
                _manualExporter.ErrorNotifier -= null;
                _manualExporter.ErrorNotifierEx = null;
                _manualExporter.ErrorFeedback = null;
                _manualExporter = null;
            }

            //remove this export from the list displayed in the ExportStatusList
            ApplicationViewModel.ViewModel.MainWindow.ExportStatusList.RemoveExport(this);

            ActivityTracker.FakeActivity = false;
        }

        /// <summary>
        /// Progress may come from a worker thread; BeginInvoke queues the call on the UI thread
        /// without waiting, since no result is needed.
        /// </summary>
        private void OnFeedback(ManualExportState manualexportstate)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(new Action<ManualExportState>(OnFeedback), manualexportstate);
                return;
            }
            var dataToExport = manualexportstate.TotalDataProcessed;

            // Client exports run in two phases, preparing and transferring, and other client
            // states change nothing; server exports have one phase.
            if (manualexportstate.TransferDataToClient)
            {
                if (manualexportstate.State == ManualExportState.ManualExportDataState.InitialisedForClientProgress)
                    SetClientExportFeedbackPreparing(manualexportstate);

                if (manualexportstate.State == ManualExportState.ManualExportDataState.Transfering)
                    SetClientExportFeedbackTransfering(manualexportstate);
            }
            else
            {
                SetServerExportFeedback(manualexportstate);
            }
        }

        private void SetClientExportFeedbackPreparing(ManualExportState manualexportstate)
        {
            // The preparing phase fills 0 to 25 percent of the bar. For 3 cameras, camera index 1
            // at 40 percent: (100*1+40)/3 = 46.67, then *25/10000 = 0.1167, then *100 rounds to
            // 12.
            var camProgresse = manualexportstate.CurrentCameraProgress;
            double progress = camProgresse;
            if (manualexportstate.CameraCount > 1)
            {
                double curIndex = manualexportstate.CurrentCameraProgress;
                progress = ((100 * manualexportstate.CurrentCameraIndex) + curIndex) / manualexportstate.CameraCount;
            }
            progress = progress * 25 / 10000;
            int progressInt = (int)Math.Round(progress * 100);
            progressInt = CheckProgressValue(progressInt);
            // Any result below 1, that is zero or negative, is shown as 0.
            if (progressInt < 0.5)
                progressInt = 0;

            Message = Resource1.ExportStatus_ClientPreparing_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            // One camera shows just its name; several add the 1-based position and the count
            // through the multi-camera format.
            Camera = manualexportstate.CameraCount == 1
                ? manualexportstate.CurrentCameraName
                : manualexportstate.CurrentCameraName + " " + string.Format(Resource1.ExportStatus_CameraMultiFormat,
                    manualexportstate.CurrentCameraIndex + 1, manualexportstate.CameraCount);
            DataLabel = Resource1.ExportStatus_ClientPreparing_Data;
            // The processed amount is scaled to the gigabyte unit from the resources.
            Data = string.Format(Resource1.ExportStatus_ClientPreparing_DataFormat,
                manualexportstate.TotalDataProcessed/1.0737418e+009f, Resource1.ExportStatus_UnitGigabyte);
            // Clears the remaining-time fields that only the transfer phase uses.
            DurationLabel = string.Empty;
            Duration = string.Empty;
            Progress = progressInt;
        }

        private void SetClientExportFeedbackTransfering(ManualExportState manualexportstate)
        {
            var estTransferTime = new TimeSpan(0, 0, 0);
            // The remaining time is estimated only once data has moved. For 2 units sent in 100 s
            // out of 6 units: rate 0.02 per second, (6-2)/0.02 = 200 s, so 3 min 20 s.
            if (manualexportstate.DataTransfered > 0)
            {
                double elapsed = (DateTime.Now - manualexportstate.DataTransferStarted).TotalSeconds;
                double actualTransferRate = manualexportstate.DataTransfered / elapsed;
                double timeleft = (manualexportstate.TotalDataProcessed - manualexportstate.DataTransfered) /
                                  actualTransferRate;
                estTransferTime = new TimeSpan(0, 0, (int)timeleft);
            }
            var camProgresse = manualexportstate.CurrentCameraProgress;
            double progress = camProgresse;
            if (manualexportstate.CameraCount > 1)
            {
                double curIndex = manualexportstate.CurrentCameraProgress;
                progress = ((100 * manualexportstate.CurrentCameraIndex) + curIndex) / manualexportstate.CameraCount;
            }
            // The transfer phase fills the rest of the bar from 25 to 100 percent: an overall
            // progress of 46.67 gives 25+35 = 60.
            int progressInt = (int)Math.Round((25f + (75f * (float)progress / 100f)) / 100f * 100f);
            progressInt = CheckProgressValue(progressInt);
            Message = Resource1.ExportStatus_ClientTransfering_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            Camera = manualexportstate.CameraCount == 1
                ? manualexportstate.CurrentCameraName
                : manualexportstate.CurrentCameraName + " " + string.Format(Resource1.ExportStatus_CameraMultiFormat,
                    manualexportstate.CurrentCameraIndex + 1, manualexportstate.CameraCount);
            DataLabel = Resource1.ExportStatus_ClientTransfering_Data;
            Data = string.Format(Resource1.ExportStatus_ClientTransfering_DataFormat,
                manualexportstate.DataTransfered/1.0737418e+009f, manualexportstate.TotalDataProcessed/1.0737418e+009f,
                Resource1.ExportStatus_UnitGigabyte);
            DurationLabel = Resource1.ExportStatus_ClientTransfering_Duration;
            // A zero estimate keeps the last shown duration. Otherwise whole hours and minutes are
            // shown, with at least one minute, so 30 s left reads as 0 hours 1 minute.
            Duration = (estTransferTime.Hours == 0 && estTransferTime.Minutes == 0 && estTransferTime.Seconds == 0)
                ? Duration
                : string.Format(Resource1.ExportStatus_ClientTransfering_DurationFormat, (int)estTransferTime.TotalHours,
                    Math.Max(1, estTransferTime.Minutes));
            Progress = progressInt;
        }

        private void SetServerExportFeedback(ManualExportState manualexportstate)
        {
            var camProgresse = manualexportstate.CurrentCameraProgress;
            double progress = camProgresse;
            if (manualexportstate.CameraCount > 1)
            {
                double curIndex = manualexportstate.CurrentCameraProgress;
                progress = ((100 * manualexportstate.CurrentCameraIndex) + curIndex) / manualexportstate.CameraCount;
            }
            // The server phase maps camera progress straight to the bar: 46.67 becomes 0.4667,
            // then rounds to 47.
            progress = progress / 100;
            int progressInt = (int)Math.Round(progress * 100);
            progressInt = CheckProgressValue(progressInt);
            if (progressInt < 0.5)
                progressInt = 0;

            Message = Resource1.ExportStatus_Server_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            Camera = manualexportstate.CameraCount == 1
                ? manualexportstate.CurrentCameraName
                : manualexportstate.CurrentCameraName + " " + string.Format(Resource1.ExportStatus_CameraMultiFormat,
                    manualexportstate.CurrentCameraIndex + 1, manualexportstate.CameraCount);
            DataLabel = Resource1.ExportStatus_Server_Data;
            Data = string.Format(Resource1.ExportStatus_Server_DataFormat,
                manualexportstate.TotalDataProcessed/1.0737418e+009f, Resource1.ExportStatus_UnitGigabyte);
            DurationLabel = string.Empty;
            Duration = string.Empty;
            Progress = progressInt;
        }

        private void AllCameras_CheckedChanged(bool newvalue)
        {
            // Hidden or locked cameras keep their state, so a camera without the export right is
            // never selected this way.
            foreach (EntitySelectionViewModel item in Elements)
            {
                if (item.IsSelectedEnabled && item.IsVisible)
                    item.IsSelected = newvalue;
            }
        }

        private VmsDialogResult OnErrorEx(Error error, LightweightEntity camera)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // The exporter waits for a dialog result, so the call is repeated synchronously on
                // the UI thread; a null result becomes Unknown.
                return (VmsDialogResult)(DelegateUtils.Invoke(new Func<Error, LightweightEntity, VmsDialogResult>(OnErrorEx), error, camera) ?? VmsDialogResult.Unknown);
            }
            
            // Any outcome ends the transfer estimate, so the old remaining time is cleared.
            Duration = string.Empty;

            if (error == Error.OK)
            {
                IsError = false;
                IsFinished = true;
                Progress = 100;
                Message = Resource1.Export_Error_OK;

                // Schedule is applied only to server exports, but the scheduled message is chosen
                // here whenever Schedule is set.
                if (Schedule)
                    Message = String.Format(Resource1.Export_Error_OK_Sheduled, Export.ToShortDateString(),
                        Export.ToShortTimeString());
            }
            else if (error.Code == ErrorCode.VMS_APP_ERROR_EXPORT_CANCELLED)
            {
                // A cancelled export ends quietly and keeps the last message.
                IsError = false;
                IsFinished = true;
            }
            else
            {

                // In client mode, these three codes about the temporary or target path end the
                // whole export after one dialog, with no option to skip the camera.
                if (!ExportToServer)
                {
                    if (error.Code == ErrorCode.VMS_APP_ERROR_NO_ADMINISTRATOR_PERMISSION ||
                        error.Code == ErrorCode.VMS_APP_ERROR_EXPORTPATH_DOES_NOT_EXIST || 
                        error.Code == ErrorCode.VMS_APP_ERROR_EXPORT_CANT_CREATE_TEMP_PATH)
                    {
                        VmsDialogs.ShowError(Resource1.ImageExportErrorTempDirMsg,
                            Resource1.ImageExportErrorTempDirDesc, error);
                        IsError = true;
                        IsFinished = true;
                        ActivityTracker.FakeActivity = false;
                        return VmsDialogResult.OK;
                    }
                }

                Message = Resource1.Export_Error + " " + error;

                // The option to skip a failed camera is offered only when the list holds more than
                // one camera. The count is of all listed cameras, not of the selected ones.
                if (CameraListModel.Elements.Count > 1 && camera != null)
                {
                    // If the user chooses Ignore, the result goes back to the exporter and the
                    // model is not marked finished or failed.
                    var dlgResult = VmsDialogs.ShowErrorWithIgnore(String.Format(Resource1.ImageExporCameraFailed, camera.LocalizedName), Resource1.ImageExporIgnoreExplanation, error);
                    // ignore
                    if (dlgResult == VmsDialogResult.Ignore)
                        return dlgResult;
                }

                IsError = true;
                IsFinished = true;
            }

            ActivityTracker.FakeActivity = false;

            return VmsDialogResult.OK;
        }

        /// <summary>
        /// Reports a failure for a single camera: the dialog is shown every time and the user's
        /// choice is returned, but the finished and error flags are left as they are.
        /// </summary>
        private VmsDialogResult OnErrorFeedback(Error error, LightweightEntity camera, string message)
        {
            if (!DelegateUtils.CheckAccess())
                return (VmsDialogResult)(DelegateUtils.Invoke(new Func<Error, LightweightEntity, string, VmsDialogResult>(OnErrorFeedback), error, camera, message) ?? VmsDialogResult.Unknown);


            var dlgResult = VmsDialogs.ShowErrorWithIgnore(message, Resource1.ImageExporIgnoreExplanation, error);

            Message = "" + Resource1.Export_Error + " " + error + "";
            return dlgResult;
        }

        public virtual bool Validate()
        {
            // Without an entity, or without a way to reach its database, this is null, and the
            // checks that need the database are skipped.
            var mdbEntity = GetMultimediaDatabase();

            return Validate(true, mdbEntity);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure returns false. When showWarnings is
        /// false the same checks run without any dialogs.
        /// </summary>
        public virtual bool Validate(bool showWarnings, MultimediaDatabase mdbEntity)
        {
            //Check if at least one element is selected
            bool checkPassed = false;

            foreach (EntitySelectionViewModel item in Elements)
            {
                if (item.IsSelected)
                {
                    checkPassed = true;
                    break;
                }
            }

            if (!checkPassed)
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoCameras);
                return false;
            }

            //Check if at least one recording mode was selected
            if (!StandardRecording && !AlarmRecording)
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoRecordingMode);
                return false;
            }

            //Check if Start is earlier than End
            DateTime start, end;
            start = StartMediaTime.Value;
            end = EndMediaTime.Value;
            if (start.CompareTo(end) >= 0)
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_StartEndInvalid);
                return false;
            }

            //Check if the Password meets the Requirements
            if (UseStandardPassword)
            {
                if (mdbEntity != null)
                {
                    // A default password only applies if the camera's database has one stored.
                    if(string.IsNullOrWhiteSpace(mdbEntity.GetManualExportPass()))
                    {
                        ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoDefaultPassword);
                        return false;
                    }
                    // This notice only warns; validation still goes on and can pass.
                    if (ShouldShowAesPasswordResetInformation(InstallationManager.GetInstance().GetInstallationFacade(mdbEntity.InstallationID), mdbEntity))
                    {
                        ShowValidationWarning(showWarnings, Resource1.Export_Password_Resetted + " " + Resource1.Export_Validation_OldDefaultPassword);
                    }
                }
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoPassword);
                return false;
            }
            else if (string.IsNullOrWhiteSpace(PasswordRepeat))
            {
                // A blank repeat field gets the same message as a mismatch.
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_PasswordsNotEqual);
                return false;
            }
            else if (!String.Equals(Password, PasswordRepeat, StringComparison.Ordinal))
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_PasswordsNotEqual);
                return false;
            }
            else if (_installationID != Guid.Empty && InstallationManager.GetInstance().GetInstallation(_installationID).AuthAgent.CurrentUserUseSecureExportPassword() && !StringUtils.IsPasswordSecure(Password))
            {
                // Passes true, so this warning is shown even when showWarnings is false.
                ShowValidationWarning(true, Resource1.Configuration_User_UseSecurePassword);
                return false;
            }

            // A client export also needs a temporary path set on the database; server exports skip
            // this check.
            if (!ExportToServer && mdbEntity != null)
            {
                if (string.IsNullOrWhiteSpace(mdbEntity.ManualExportTemporaryPath))
                {
                    ShowValidationWarning(showWarnings, Resource1.ImageExportErrorTempDirMissing, Resource1.ImageExportErrorTempDirDesc);
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(ExportPath))
            {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoExportPath);
                return false;
            }

            //Check if the MaximumSize exceeds the minimum
            if (Split && MaximumSize < 100)
            {
                ShowValidationWarning(showWarnings, String.Format(Resource1.Export_Validation_LowMaximumSize, 100));
                return false;
            }

            return true;
        }

        private bool ShouldShowAesPasswordResetInformation(IInstallationFacade installation, MultimediaDatabase mdbEntity)
        {
            // Databases that already use AES passwords never show the notice.
            if (mdbEntity.AreAesPasswords)
                return false;

            return IsServerVersionAtLeastR14(installation);
        }

        private bool IsServerVersionAtLeastR14(IInstallationFacade installation)
        {
            // With no installation or no entity agent the server version is unknown, so this
            // returns false.
            if (installation?.EntityAgent == null)
                return false;
            // Compares the reported server version with 6.14.0, so 6.13.x returns false and 6.14.0
            // or higher returns true.
            return installation.EntityAgent.ServerVersion >= new Version(6, 14, 0);
        }

        protected virtual void ShowValidationWarning(bool showWarning, string msg)
        {
            ShowValidationWarning(showWarning, msg, string.Empty);
        }

        protected virtual void ShowValidationWarning(bool showWarning, string msg, string desc)
        {
            if (showWarning)
            {
                if (ProductInfo.CurrentProduct == Product.Advanced)
                    VmsDialogs.ShowWarning(msg, desc, null);
                else
                    VmsDialogs.ShowWarning(msg, desc, null);
            }
        }

        /// <summary>
        /// Walks from the camera to its database: the physical parent as a video server, then that
        /// server's REID as a device, then the device's logical child of database type. A missing
        /// link at any step gives null.
        /// </summary>
        protected virtual MultimediaDatabase GetMultimediaDatabase()
        {
            if (Entity == null)
                return null;

            var installation = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID);
            if (installation == null || installation.EntityAgent == null)
                return null;

            var entityAgent = installation.EntityAgent;

            //CameraEntity from VideoServer
            MethodResult<VideoServerEntity> ret =
                entityAgent.GetHeavyweightEntityByID<VideoServerEntity>(Entity.PhysicalParentID);

            // An unsuccessful lookup gives null rather than an error, so validation simply skips
            // the database checks.
            if (ret.Result != Error.OK)
                return null;

            VideoServerEntity vsEntity = ret.ReturnValue;

            //Corresponding Device-Entity
            LightweightEntity deviceEntity = null;
            if (vsEntity != null)
                deviceEntity = entityAgent.GetLightweightEntity(vsEntity.REID);

            if (deviceEntity == null)
                return null;

            //The MultimediaDatabase is a child of the Device-Entity
            LightweightEntity mdbEntity =
                deviceEntity.GetLogicalChildren().Find(item => item.Type == EntityType.EntityType_MULTIMEDIADATABASE);

            if (mdbEntity == null)
                return null;

            // The Result of this last lookup is not checked; only ReturnValue is returned.
            return
                entityAgent.GetHeavyweightEntityByID<MultimediaDatabase>(mdbEntity.ID).ReturnValue;
        }

        /// <summary>
        /// Creates a shallow copy.
        /// </summary>
        public object Clone()
        {
            // Built through the multi-camera constructor, so the copy loads the multi-export
            // settings and subscribes to the rights and licence events before the values below are
            // copied over. Reference values such as CameraListModel and the media time models stay
            // shared with the source.
            return new SolneDorExportViewModel(_installationID, _branchID)
            {
                AlarmRecording = AlarmRecording,
                BandwidthLimit = BandwidthLimit,
                Camera = Camera,
                CameraLabel = CameraLabel,
                CameraListModel = CameraListModel,
                CreateSubDirectories = CreateSubDirectories,
                Data = Data,
                DataLabel = DataLabel,
                Duration = Duration,
                DurationLabel = DurationLabel,
                EndMediaTime = EndMediaTime,
                Entity = Entity,
                Export = Export,
                ExportDate = ExportDate,
                ExportPath = ExportPath,
                ExportTime = ExportTime,
                ExportToServer = ExportToServer,
                Hours = Hours,
                _installationID = _installationID,
                IsError = IsError,
                IsFinished = IsFinished,
                MaximumSize = MaximumSize,
                Message = Message,
                Minutes = Minutes,
                Password = Password,
                PasswordRepeat = PasswordRepeat,
                Progress = Progress,
                Seconds = Seconds,
                Schedule = Schedule,
                Split = Split,
                StandardRecording = StandardRecording,
                StartMediaTime = StartMediaTime,
                UseBandwidthLimit = UseBandwidthLimit,
                UseStandardPassword = UseStandardPassword,
                WindowHeight = WindowHeight,
                WindowPositionLeft = WindowPositionLeft,
                WindowPositionTop = WindowPositionTop,
                WindowState = WindowState,
                WindowWidth = WindowWidth
            };
        }

        #endregion
    }
}
