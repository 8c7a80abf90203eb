/*
 * Drives a manual video export dialog. It copies the stored export settings into bindable
 * properties and builds a camera tree of a single root entity, filtered to cameras the user may
 * export. It validates the input, writes the settings back, then hands the job to a ManualExporter
 * and registers itself in the main window's export status list. Exporter feedback and error
 * callbacks arrive on other threads and are marshalled to the UI thread, where they become status
 * text and a 0–100 progress value. Callers run Validate first and then StartExportServer or
 * StartExportClient. The settings object, the current exporter and the global
 * ActivityTracker.FakeActivity flag are the state shared across these steps.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.Export {
    public partial class ExportMainViewModel :  ExportStatusViewModel{
        /// <summary>
        /// Taken from the root entity; Guid.Empty makes the password check skip the secure-password
        /// rule.
        /// </summary>
        private Guid                    _installationID;
        /// <summary>
        /// Holds only the most recent exporter; CancelExport stops it and releases it.
        /// </summary>
        private ManualExporter          _manualExporter;
        /// <summary>
        /// The settings object is read in UpdateViewModel and written in UpdateConfiguration, so
        /// dialog values persist between exports.
        /// </summary>
        private readonly SolneDorExportSettings _exportSettings;
        private readonly IInstallationRepository _installationRepository;
        private        LightweightEntity      _rootEntity;
        /// <summary>
        /// One calculator serves both the transfer and the server feedback paths for the life of
        /// this view model.
        /// </summary>
        private readonly ProgressCalculator _progressCalculator = new ProgressCalculator();
        #region "Properties"

        /// <summary>
        /// Read from global configuration on each get; no change notification is raised here.
        /// </summary>
        public bool ShowFilteredSearchResultsOnly {
            get { return ConfigurationManager.Conf.ShowFilteredSearchResultsOnly; }
        }
        public ICommand ToggleAllCommand { get; }
        public FilterableEntityTreeViewModel CameraTree { get; set; }

        public ObservableCollection<int> Seconds { get; private set; }
        public ObservableCollection<int> Minutes { get; private set; }
        public ObservableCollection<int> Hours { get; private set; }

        public DateAndTimeOfDayViewModel ExportStartTime { get; set; }
        public TimeFromTillViewModel ExportMediaTime { get; set; } = new TimeFromTillViewModel();

        private bool _exportToServer;
        public bool ExportToServer {
            get { return _exportToServer; }
            set { Set(ref _exportToServer, value); }
        }

        private bool _useStandardPassword;
        public bool UseStandardPassword {
            get { return _useStandardPassword; }
            set { Set(ref _useStandardPassword, value); }
        }

        private string _password;
        public string Password {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        private string _passwordRepeat;
        public string PasswordRepeat {
            get { return _passwordRepeat; }
            set { Set(ref _passwordRepeat, value); }
        }

        private bool _standardRecording;
        public bool StandardRecording {
            get { return _standardRecording; }
            set { Set(ref _standardRecording, value); }
        }

        private bool _alarmRecording;
        public bool AlarmRecording {
            get { return _alarmRecording; }
            set { Set(ref _alarmRecording, value); }
        }

        /// <summary>
        /// Starts true; UpdateViewModel then replaces it from the settings or forces it on.
        /// </summary>
        private bool _includePrivacyMask = true;
        public bool IncludePrivacyMask {
            get { return _includePrivacyMask; }
            set { Set(ref _includePrivacyMask, value); }
        }

        private bool _useBandwidthLimit;
        public bool UseBandwidthLimit {
            get { return _useBandwidthLimit; }
            set { Set(ref _useBandwidthLimit, value); }
        }

        private int _bandwidthLimit;
        public int BandwidthLimit {
            get { return _bandwidthLimit; }
            set { Set(ref _bandwidthLimit, value); }
        }

        private string _exportPath;
        public string ExportPath {
            get { return _exportPath; }
            set { Set(ref _exportPath, value); }
        }

        private bool _createSubDirectories;
        public bool CreateSubDirectories {
            get { return _createSubDirectories; }
            set { Set(ref _createSubDirectories, value); }
        }

        private bool _schedule;
        public bool Schedule {
            get { return _schedule; }
            set { Set(ref _schedule, value); }
        }

        private bool _split;
        public bool Split {
            get { return _split; }
            set { Set(ref _split, value); }
        }

        private long _maximumSize;
        public long MaximumSize {
            get { return _maximumSize; }
            set { Set(ref _maximumSize, value); }
        }

        #endregion

        /// <summary>
        /// Uses the globally configured export settings; the other constructor lets a caller inject
        /// its own.
        /// </summary>
        public ExportMainViewModel(IInstallationRepository installationRepository, LightweightEntity rootEntity, IEnumerable<LightweightEntity> selectedEntities) :
            this(installationRepository, rootEntity, selectedEntities, ConfigurationManager.Conf.SolneDorExportSettings) {
        }

        /// <summary>
        /// The order matters: the tree must exist before UpdateViewModel, because the privacy-mask
        /// rule reads the checked cameras from it.
        /// </summary>
        public ExportMainViewModel(IInstallationRepository installationRepository, LightweightEntity rootEntity, IEnumerable<LightweightEntity> selectedEntities, SolneDorExportSettings exportSettings) {
            ToggleAllCommand = new RelayCommand(ToggleAllCommandExecute);
            _installationRepository = installationRepository;
            _rootEntity     = rootEntity;
            _installationID = rootEntity.InstallationID;
            _exportSettings = exportSettings;

            // Combines a camera-type filter with an export-right filter, so the tree offers only
            // cameras the user may export.
            FilterProviderAndComposite filterProviderAndComposite =
                new FilterProviderAndComposite(new List<IFilterProvider> {
                    new EntityTypeFilterProvider(EntityType.Camera),
                    new RightsFilterProvider(RightType.Export)
                });
            
            // The passed selection becomes the initially checked entities, and the single root
            // from GetRootEntities is the only top node.
            CameraTree = new FilterableEntityTreeViewModel(GetRootEntities(), true, false, new AllIsCheckableProvider(), selectedEntities, filterProviderAndComposite, true);
            UpdateViewModel();
        }

        protected List<ILightweightEntity> GetRootEntities() {
            return new List<ILightweightEntity>{_rootEntity};
        }

        /// <summary>
        /// This is true only if the user has the Configuration right on every selected camera; with
        /// no camera selected, All returns true.
        /// </summary>
        private bool IsUserAllowedToDeselectPrivacyMask() {
            return GetSelectedCameras().All(x => x.CurrentUserHasRight(RightType.Configuration));
        }

        /// <summary>
        /// Copies the settings into the bound properties; the export path is picked for the current
        /// target, server or client.
        /// </summary>
        internal void UpdateViewModel() {
            ExportToServer = _exportSettings.ExportToServer;
            ExportPath = ExportToServer ? _exportSettings.ImageExportPathServer : _exportSettings.ImageExportPathClient;
            StandardRecording = _exportSettings.StandardRecording;
            AlarmRecording = _exportSettings.AlarmRecording;
            // If the user lacks the Configuration right on any selected camera, the mask is forced
            // on whatever the stored value is.
            IncludePrivacyMask = !IsUserAllowedToDeselectPrivacyMask() || _exportSettings.IncludePrivacyMask;
            UseStandardPassword = _exportSettings.UseDefaultPassword;
            UseBandwidthLimit = _exportSettings.UseBandwidthLimit;
            BandwidthLimit = _exportSettings.BandwidthLimit;
            CreateSubDirectories = _exportSettings.CreateSubdirectories;
            Split = _exportSettings.Split;
            MaximumSize = _exportSettings.SplitSize;
            
            // Passes the stored bounds to the base class initialisation.
            Init(_exportSettings.Bounds);
        }

        /// <summary>
        /// Writes the dialog state back into the settings object after the base class has saved its
        /// own part.
        /// </summary>
        public override void UpdateConfiguration() {
            base.UpdateConfiguration();

            _exportSettings.ExportToServer = ExportToServer;
            // Only the path for the current target is overwritten; the stored path of the other
            // target is kept.
            if (_exportSettings.ExportToServer)
                _exportSettings.ImageExportPathServer = ExportPath;
            else
                _exportSettings.ImageExportPathClient = ExportPath;
            _exportSettings.StandardRecording = StandardRecording;
            _exportSettings.AlarmRecording = AlarmRecording;
            _exportSettings.IncludePrivacyMask = IncludePrivacyMask;
            _exportSettings.UseDefaultPassword = UseStandardPassword;
            _exportSettings.UseBandwidthLimit = UseBandwidthLimit;
            _exportSettings.BandwidthLimit = BandwidthLimit;
            _exportSettings.CreateSubdirectories = CreateSubDirectories;
            _exportSettings.Split = Split;
            _exportSettings.SplitSize = MaximumSize;
        }

        /// <summary>
        /// Saves the settings first so that the export info is built from them.
        /// </summary>
        public void StartExportServer() {
            UpdateConfiguration();
            StartExport(isServer: true);
        }

        public void StartExportClient() {
            UpdateConfiguration();
            // Set before a client export; OnErrorEx and CancelExport reset it to false.
            ActivityTracker.FakeActivity = true;
            StartExport(isServer: false);
        }

        /// <summary>
        /// Builds the export description for the chosen target and starts a new exporter with it.
        /// </summary>
        private void StartExport(bool isServer) {
            ManualExportInfo manualExportInfo = GetManualExportInfo(isServer);
            QueueNewManualExporter(manualExportInfo);
        }

        /// <summary>
        /// Re-evaluated lazily on each call from the tree's current checks; it drops items that are
        /// not LightweightEntity and any entity that is not a camera or a camera subtype.
        /// </summary>
        private IEnumerable<LightweightEntity> GetSelectedCameras() {
            return CameraTree.GetCheckedEntities()
                .ConvertAll(e => e.Item1 as LightweightEntity)
                .Where(e => e != null && e.IsEqualOrSubtypeOf(EntityType.Camera));
        }

        /// <summary>
        /// Replaces any previous exporter reference. Progress comes through the FeedbackNotifier
        /// event, while the two error callbacks are single delegates that return the user's dialog
        /// choice.
        /// </summary>
        private void QueueNewManualExporter(ManualExportInfo manualExportInfo) {
            _manualExporter = new ManualExporter(manualExportInfo);
            _manualExporter.FeedbackNotifier += OnFeedback;
            _manualExporter.ErrorNotifierEx = OnErrorEx;
            _manualExporter.ErrorFeedback = OnErrorFeedback;
            _manualExporter.StartExport();
            // The view model registers itself in the status list only after the export has been
            // started.
            ApplicationViewModel.ViewModel.MainWindow.ExportStatusList.AddExport(this);
        }

        /// <summary>
        /// Can be raised off the UI thread; in that case it re-posts itself asynchronously with
        /// BeginInvoke and returns at once.
        /// </summary>
        private void OnFeedback(ManualExportState manualExportState) {
            if (!DelegateUtils.CheckAccess()) {
                DelegateUtils.BeginInvoke(new Action<ManualExportState>(OnFeedback), new object[] { manualExportState });
                return;
            }
            // Client exports report two phases; states other than Preparing and Transferring
            // produce no update. Server exports always go to SetServerExportFeedback.
            if (manualExportState.TransferDataToClient) {
                switch (manualExportState.State) {
                    case ManualExportState.Preparing: // progress from manualExportState struct
                        SetClientExportFeedbackPreparing(manualExportState);
                        break;
                    case ManualExportState.Transferring: // progress from transfer counter
                        SetClientExportFeedbackTransferring(manualExportState);
                        break;
                    default:
                        break;
                }
            }
            else {
                // export to server path (100%)
                SetServerExportFeedback(manualExportState);
            }
        }

        /// <summary>
        /// The preparing phase takes the first 25% of the progress bar.
        /// </summary>
        private void SetClientExportFeedbackPreparing(ManualExportState manualExportState)
        {
            double progress = manualExportState.CurrentCameraProgress;
            // With several cameras, the finished cameras count 100 each: for 3 cameras at index 1
            // and 50% current, (100*1+50)/3 = 50 overall.
            if (manualExportState.CameraCount > 1)
            {
                double currentCam = manualExportState.CurrentCameraProgress;
                progress = (100 * manualExportState.CurrentCameraIndex + currentCam) / manualExportState.CameraCount;
            }
            // This scales 0–100 onto 0–0.25, and the next line multiplies by 100: 50 becomes
            // 0.125, then 12.5, which Math.Round rounds to even, giving 12.
            progress = progress * 25d / 10000d;
            int roundedProgress = Convert.ToInt32(Math.Round(progress * 100d));
            roundedProgress = CheckProgressValue(roundedProgress);
            if (roundedProgress < .5) roundedProgress = 0;

            Message = Resource1.ExportStatus_ClientPreparing_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            // The camera index is zero-based, so 1 is added for display; with a single camera only
            // its name is shown.
            Camera = manualExportState.CameraCount == 1 ? manualExportState.CurrentCameraName : manualExportState.CurrentCameraName + " " +
                                    string.Format(Resource1.ExportStatus_CameraMultiFormat, manualExportState.CurrentCameraIndex + 1, manualExportState.CameraCount);
            DataLabel = Resource1.ExportStatus_ClientPreparing_Data;
            // Bytes divided by 1024³ as a float give gigabytes for the format string.
            Data =
                String.Format(Resource1.ExportStatus_ClientPreparing_DataFormat,
                    manualExportState.TotalDataProcessed / (1024 * 1024 * 1024f),
                    Resource1.ExportStatus_UnitGigabyte);

            DurationLabel = String.Empty;
            Duration = String.Empty;
            Progress = roundedProgress;
        }

        /// <summary>
        /// The transfer phase fills progress from 25 to 100 and estimates the remaining time from
        /// the average rate so far.
        /// </summary>
        private void SetClientExportFeedbackTransferring(ManualExportState manualExportState) {
            TimeSpan totalDuration = new TimeSpan(0, 0, 0);

            // With nothing transferred there is no rate, so the estimate stays zero, which leaves
            // the previous Duration text in place.
            if (manualExportState.DataTransfered > 0) {
                double totalSeconds = (DateTime.Now - manualExportState.DataTransferStarted).TotalSeconds;
                double dataTransferPerSecond = manualExportState.DataTransfered / totalSeconds;
                double tmp = (manualExportState.TotalDataProcessed - manualExportState.DataTransfered) / dataTransferPerSecond;
                // Example: 200 of 1000 units sent in 50 s is 4 per second, so (1000−200)/4 = 200
                // s, which is 3 min 20 s.
                totalDuration = new TimeSpan(0, 0, (int)tmp);
            }

            double mantisProgress = _progressCalculator.GetProgress(manualExportState);
            // This maps the calculator's 0–100 onto 25–100: 40 gives 25 + 30 = 55.
            int progress = Convert.ToInt32(Math.Round(((25 + 75 * (float)mantisProgress / 100) / 100) * 100));
            progress = CheckProgressValue(progress);

            Message = Resource1.ExportStatus_ClientTransfering_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            Camera = manualExportState.CameraCount == 1 ? manualExportState.CurrentCameraName : manualExportState.CurrentCameraName + " " +
                                    string.Format(Resource1.ExportStatus_CameraMultiFormat, manualExportState.CurrentCameraIndex + 1, manualExportState.CameraCount);
            DataLabel = Resource1.ExportStatus_ClientTransfering_Data;
            Data = String.Format(Resource1.ExportStatus_ClientTransfering_DataFormat,
                manualExportState.DataTransfered / (1024 * 1024 * 1024f),
                manualExportState.TotalDataProcessed / (1024 * 1024 * 1024f),
                Resource1.ExportStatus_UnitGigabyte);
            DurationLabel = Resource1.ExportStatus_ClientTransfering_Duration;
            // A zero estimate keeps the old text. Otherwise it shows whole total hours and
            // minutes, and the minutes are at least 1, so 30 s remaining shows as 1 minute.
            Duration = totalDuration.Hours == 0 && totalDuration.Minutes == 0 && totalDuration.Seconds == 0
                ? Duration
                : String.Format(Resource1.ExportStatus_ClientTransfering_DurationFormat, (int)totalDuration.TotalHours, Math.Max(1, totalDuration.Minutes));
            Progress = progress;
        }

        /// <summary>
        /// A server export has no client transfer phase, so the calculator's value is used over the
        /// full 0–100 range after rounding.
        /// </summary>
        private void SetServerExportFeedback(ManualExportState manualExportState)
        {
            int progress = Convert.ToInt32(Math.Round(_progressCalculator.GetProgress(manualExportState)/100 * 100));
            progress = CheckProgressValue(progress);
            if (progress < .5) progress = 0;

            Message = Resource1.ExportStatus_Server_Message;
            CameraLabel = Resource1.ExportStatus_Camera;
            Camera = manualExportState.CameraCount == 1 ? manualExportState.CurrentCameraName : manualExportState.CurrentCameraName + " " +
                                    string.Format(Resource1.ExportStatus_CameraMultiFormat, manualExportState.CurrentCameraIndex + 1, manualExportState.CameraCount);
            DataLabel = Resource1.ExportStatus_Server_Data;
            Data =
                String.Format(Resource1.ExportStatus_Server_DataFormat,
                    manualExportState.TotalDataProcessed / (1024 * 1024 * 1024f),
                    Resource1.ExportStatus_UnitGigabyte);
            DurationLabel = String.Empty;
            Duration = String.Empty;
            Progress = progress;
        }

        /// <summary>
        /// The exporter needs the user's answer, so this marshals synchronously with Invoke rather
        /// than BeginInvoke.
        /// </summary>
        private VmsDialogResult OnErrorEx(Error error, LightweightEntity camera) {
            if (!DelegateUtils.CheckAccess()) {
                return (VmsDialogResult)DelegateUtils.Invoke(new Func<Error, LightweightEntity, VmsDialogResult>(OnErrorEx), new object[] { error, camera });
            }
            Duration = String.Empty;
            // Success marks the export finished at 100%; a scheduled export also names its start
            // date and time.
            if (error == Error.OK) {
                IsError = false;
                IsFinished = true;
                Progress = 100;
                Message = Resource1.Export_Error_OK;
                if (Schedule)
                    Message = String.Format(Resource1.Export_Error_OK_Sheduled,
                        ExportStartTime.Value.ToShortDateString(), ExportStartTime.Value.ToShortTimeString());
            }
            else if (error.Code == Error.ExportedFilesLocked.Code) {
                IsError = false;
                IsFinished = true;
            }
            else {
                // For client exports, temp-directory errors get their own dialog and no status
                // message.
                if (!ExportToServer && (error.Code == Error.CannotCreateXpTempDir.Code || error.Code == Error.CannotAccessXpTempDir.Code || error.Code == Error.NoXpTempDir.Code)) {
                    VmsDialogs.ShowError(
                        Resource1.ImageExportErrorTempDirMsg,
                        Resource1.ImageExportErrorTempDirDesc,
                        error);
                }
                else {
                    Message = Resource1.Export_Error + " " + error;
                    // The ignore-or-cancel choice is offered only when more than one camera is
                    // selected and the failing camera is known.
                    if (GetSelectedCameras().Count() > 1 && camera != null) {
                        VmsDialogResult res = VmsDialogs.ShowErrorWithIgnore(
                            String.Format(Resource1.ImageExporCameraFailed, camera.LocalizedName),
                            Resource1.ImageExporIgnoreExplanation, error);
                        // Cancel returns here before the error and finished flags are set and
                        // before FakeActivity is cleared.
                        if (res == VmsDialogResult.Cancel) {
                            return VmsDialogResult.Cancel;
                        }
                    }
                }
                IsError = true;
                IsFinished = true;
            }
            // Every path that does not return Cancel clears the flag set in StartExportClient.
            ActivityTracker.FakeActivity = false;
            return VmsDialogResult.OK;
        }

        /// <summary>
        /// Marshals to the UI thread synchronously, always asks the user whether to ignore, and
        /// returns that choice; the status message is set after the dialog closes.
        /// </summary>
        private VmsDialogResult OnErrorFeedback(Error error, LightweightEntity camera, string message) {
            if (!DelegateUtils.CheckAccess()) {
                return (VmsDialogResult)DelegateUtils.Invoke(new Func<Error, LightweightEntity, string, VmsDialogResult>(OnErrorFeedback), new object[] { error, camera, message });
            }
            VmsDialogResult res = VmsDialogs.ShowErrorWithIgnore(message,
                Resource1.ImageExporIgnoreExplanation, error);
            Message = Resource1.Export_Error + " " + error;
            return res;
        }

        /// <summary>
        /// Looks up the multimedia database and validates with warnings shown; a null database
        /// skips the checks that depend on it.
        /// </summary>
        public virtual bool Validate() {
            MultimediaDatabase multimediaDatabase = GetMultimediaDatabase();
            return Validate(true, multimediaDatabase);
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. When showWarnings is
        /// false, each failure returns false without a dialog.
        /// </summary>
        public virtual bool Validate(bool showWarnings, MultimediaDatabase mdbEntity) {

            if (!GetSelectedCameras().Any()) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoCameras);
                return false;
            }

            if (!StandardRecording && !AlarmRecording) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoRecordingMode);
                return false;
            }

            // Rejects turning the privacy mask off for any user who lacks the Configuration right
            // on every selected camera, matching the forcing in UpdateViewModel.
            if (!IsUserAllowedToDeselectPrivacyMask() && !IncludePrivacyMask) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_DeselectPrivacyMask);
                return false;
            }

            // The time validator returns a non-empty message when the times are invalid; an empty
            // or whitespace result means they passed.
            var timeValidator = new ExportMainViewModelValidator(new DefaultTimeService());
            var timeValidationResult = timeValidator.ValidateTime(this);
            if (!String.IsNullOrWhiteSpace(timeValidationResult)) {
                ShowValidationWarning(showWarnings, timeValidationResult);
                return false;
            }

            if (!ValidatePassword(showWarnings, mdbEntity)) {
                return false;
            }

            // A client export needs the database's temporary export path configured; server
            // exports skip this check.
            if (!ExportToServer && mdbEntity != null && String.IsNullOrWhiteSpace(mdbEntity.ManualExportTemporaryPath)) {
                ShowValidationWarning(showWarnings, Resource1.ImageExportErrorTempDirMissing, Resource1.ImageExportErrorTempDirDesc);
                return false;
            }

            if (String.IsNullOrWhiteSpace(ExportPath)) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoExportPath);
                return false;
            }

            // With splitting on, a maximum size below 100 is rejected, and the same 100 is shown
            // in the message.
            if (Split && MaximumSize < 100) {
                ShowValidationWarning(showWarnings, String.Format(Resource1.Export_Validation_LowMaximumSize, 100));
                return false;
            }
            return true;
        }

        /// <summary>
        /// With the standard password, the database must have a default password stored; otherwise
        /// the user's own entry must be present, repeated exactly, and secure when the current user
        /// is required to use secure export passwords.
        /// </summary>
        private bool ValidatePassword(bool showWarnings, MultimediaDatabase mdbEntity) {
            if (UseStandardPassword) {
                if (mdbEntity != null) {
                    if (String.IsNullOrWhiteSpace(mdbEntity.GetManualExportPass())) {
                        ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoDefaultPassword);
                        return false;
                    }

                    // The password-reset notice is only a warning; validation still succeeds after
                    // it.
                    if (ShouldShowAesPasswordResetInformation(InstallationManager.GetInstance().GetInstallationFacade(mdbEntity.InstallationID), mdbEntity)) {
                        ShowValidationWarning(showWarnings, $"{Resource1.Export_Password_Resetted} {Resource1.Export_Validation_OldDefaultPassword}");
                    }
                }
            } else {
                if (!ValidatePasswordInput(showWarnings)) {
                    return false;
                }

                if (_installationID != Guid.Empty &&
                    InstallationManager.GetInstance().GetInstallation(_installationID).AuthAgent.CurrentUserUseSecureExportPassword() &&
                    !StringUtils.IsPasswordSecure(Password)) {
                    ShowValidationWarning(true, Resource1.Configuration_User_UseSecurePassword);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The comparison is ordinal, so the two entries must match exactly, case included.
        /// </summary>
        private bool ValidatePasswordInput(bool showWarnings) {
            if (String.IsNullOrWhiteSpace(Password)) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_NoPassword);
                return false;
            }

            if (!String.Equals(Password, PasswordRepeat, StringComparison.Ordinal)) {
                ShowValidationWarning(showWarnings, Resource1.Export_Validation_PasswordsNotEqual);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The notice applies when the stored passwords are not AES and the server is at least
        /// 6.14.0.
        /// </summary>
        private bool ShouldShowAesPasswordResetInformation(IInstallationFacade installation, MultimediaDatabase mdbEntity) {
            return !mdbEntity.AreAesPasswords && IsServerVersionAtLeast(installation, 14);
        }

        /// <summary>
        /// A missing installation or entity agent counts as not at least. The check builds version
        /// 6.versionNumber.0, so 14 gives 6.14.0, and 7.0 also passes.
        /// </summary>
        private bool IsServerVersionAtLeast(IInstallationFacade installation, int versionNumber) {
            if (installation?.EntityAgent == null)
                return false;
            return installation.EntityAgent.ServerVersion >= new Version(6, versionNumber, 0);
        }

        protected virtual void ShowValidationWarning(bool showWarning, string msg) {
            ShowValidationWarning(showWarning, msg, String.Empty);
        }

        protected virtual void ShowValidationWarning(bool showWarning, string msg, string desc) {
            if (!showWarning) return;

            VmsDialogs.ShowWarning(msg, desc);
        }

        /// <summary>
        /// Returns the multimedia database of the root entity's video server
        /// </summary>
        protected virtual MultimediaDatabase GetMultimediaDatabase() {
            // Walks root entity → physical parent video server → that server's lightweight entity
            // → its first logical child of type MDB → the heavyweight database, and returns null
            // if any step finds nothing.
            if (_rootEntity == null)
                return null;

            var installation = InstallationManager.GetInstance().GetInstallation(_rootEntity.InstallationID);
            if (installation?.EntityAgent == null)
                return null;

            IEntityAgent eAgent = installation.EntityAgent;

            MethodResult<VideoServerEntity> vsResult = eAgent.GetHeavyweightEntityByID<VideoServerEntity>(_rootEntity.PhysicalParentID);
            if (vsResult.Result != Error.OK)
                return null;

            VideoServerEntity vsEnt = vsResult.ReturnValue;
            LightweightEntity devEnt = null;
            if (vsEnt != null) {
                devEnt = eAgent.GetLightweightEntity(vsEnt.REID);
            }

            if (devEnt == null)
                return null;

            LightweightEntity tmp = devEnt.GetLogicalChildren().Find(item => item.Type == EntityType.MDB);
            if (tmp == null)
                return null;
            MultimediaDatabase mdbEntity = eAgent.GetHeavyweightEntityByID<MultimediaDatabase>(tmp.ID).ReturnValue;
            return mdbEntity;
        }

        /// <summary>
        /// Marshals to the UI thread, then builds a new instance with the same repository, root and
        /// currently selected cameras. That constructor reloads the global export settings, and the
        /// initializer then overwrites them with this instance's values. Reference-typed members
        /// such as CameraTree, ExportMediaTime, ExportStartTime and the time lists are assigned the
        /// same objects, not copies. The exporter is not carried over.
        /// </summary>
        public object Clone() {
            if (!DelegateUtils.CheckAccess()) {
                    return DelegateUtils.Invoke(new Func<object>(Clone));
            }
            var clone =
                new ExportMainViewModel(_installationRepository, _rootEntity, GetSelectedCameras()) {
                    AlarmRecording = AlarmRecording,
                    BandwidthLimit = BandwidthLimit,
                    IncludePrivacyMask = IncludePrivacyMask,
                    Camera = Camera,
                    CameraLabel = CameraLabel,
                    CameraTree = CameraTree,
                    CreateSubDirectories = CreateSubDirectories,
                    Data = Data,
                    DataLabel = DataLabel,
                    Duration = Duration,
                    DurationLabel = DurationLabel,
                    ExportMediaTime = ExportMediaTime,
                    _rootEntity = _rootEntity,
                    ExportStartTime = ExportStartTime,
                    ExportPath = ExportPath,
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
                    UseBandwidthLimit = UseBandwidthLimit,
                    UseStandardPassword = UseStandardPassword,
                    WindowHeight = WindowHeight,
                    WindowPositionLeft = WindowPositionLeft,
                    WindowPositionTop = WindowPositionTop,
                    WindowState = WindowState,
                    WindowWidth = WindowWidth
                };
            return clone;
        }

        public override void StartExport() {
            // has to be overridden, but here is not needed
        }

        /// <summary>
        /// Marks the export finished without error, stops the exporter and detaches its two error
        /// callbacks so that a late error raises no dialog. It then removes this view model from
        /// the status list and clears the activity flag.
        /// </summary>
        public override void CancelExport() {
            IsError = false;
            IsFinished = true;
            if (_manualExporter != null) {
                _manualExporter.StopExport();
                _manualExporter.ErrorNotifierEx = null;
                _manualExporter.ErrorFeedback = null;
                _manualExporter = null;
            }
            ApplicationViewModel.ViewModel.MainWindow.ExportStatusList.RemoveExport(this);
            ActivityTracker.FakeActivity = false;
        }

        /// <summary>
        /// Tracks only this command's own toggling, not the tree's actual state, so the first call
        /// always expands.
        /// </summary>
        private bool _isListExpanded;

        /// <summary>
        /// The command parameter has to be the DevExpress TreeListControl itself; any other
        /// argument is ignored.
        /// </summary>
        private void ToggleAllCommandExecute(object cameraTreeListControl) {
            if (!(cameraTreeListControl is TreeListControl tree))
                return;
            if (_isListExpanded) {
                tree.View.CollapseAllNodes();
                _isListExpanded = false;
            } else {
                tree.View.ExpandAllNodes();
                _isListExpanded = true;
            }
        }
    }
}
