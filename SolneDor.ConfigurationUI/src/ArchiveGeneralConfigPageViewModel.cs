/*
 * Backs the general settings page for an archive video server: it loads the entity's name, enabled
 * state, archive path, multimedia database and retention settings into bindable properties, and
 * UpdateEntity writes them back. UpdateViewModel builds the collections and commands and then
 * reads the archive directory, so it must run before any command or camera list is used. Reading
 * the directory asks an ImportExportAgent on the selected device management's multimedia database
 * for import paths. It then tries every stored password to split those paths into verified and not
 * verified cameras. A new password entered on the page is stored only if it verifies more cameras
 * than before, and folder browsing is enabled only once the located service host is local.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class ArchiveGeneralConfigPageViewModel : HostInfoConfigPageViewModel
    {
        /// <summary>
        /// Stays false until AfterLocateService finds that the service host is local; SelectPath's
        /// CanExecute reads it.
        /// </summary>
        public static readonly DependencyProperty EnableSelectPathProperty = DependencyProperty.Register("EnableSelectPath", typeof(bool), typeof(ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(false));
        public bool EnableSelectPath
        {
            get { return (bool)GetValue(EnableSelectPathProperty); }
            set { SetValue(EnableSelectPathProperty, value); }
        }

        /// <summary>
        /// IsActivated, Name and Path register OnPagePropertyChanged as their change callback, so
        /// edits to them go through the page's shared change handling; the flags and count texts
        /// below have no such callback.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(true, ConfigPageViewModel.OnPagePropertyChanged));
        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof (string), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Read from the archive in UpdateViewModel; when true, device management selection is
        /// switched off there and DataValid skips the name check.
        /// </summary>
        public static readonly DependencyProperty IsConvertedCameraProperty =
            DependencyProperty.Register("IsConvertedCamera", typeof (bool), typeof (ArchiveGeneralConfigPageViewModel));

        public bool IsConvertedCamera
        {
            get { return (bool) GetValue(IsConvertedCameraProperty); }
            set { SetValue(IsConvertedCameraProperty, value); }
        }

        public static readonly DependencyProperty EnableDeviceManagerSelectionProperty =
            DependencyProperty.Register("EnableDeviceManagerSelection", typeof(bool), typeof(ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(true));

        public bool EnableDeviceManagerSelection
        {
            get { return (bool)GetValue(EnableDeviceManagerSelectionProperty); }
            set { SetValue(EnableDeviceManagerSelectionProperty, value); }
        }

        /// <summary>
        /// Rebuilt on each UpdateViewModel; its selected entry decides which multimedia database
        /// DoReadDirectory, GetVerifiedImports and UpdateEntity use.
        /// </summary>
        private EntitySelectionListViewModel _deviceManagements;
        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                if (Equals(_deviceManagements, value))
                {
                    return;
                }
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        /// <summary>
        /// Passed to the selection list as its change callback, so choosing a different device
        /// management is reported through the same OnPagePropertyChanged path as the dependency
        /// properties, with default event arguments since no single property changed.
        /// </summary>
        private void OnDeviceManagementsChange()
        {
            ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof (string), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        public string Path
        {
            get { return (string) GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Import paths for which no password returned camera information; filled only by
        /// UpdateCameras.
        /// </summary>
        private ObservableCollection<String> _notVerifiedCameras;
        public ObservableCollection<String> NotVerifiedCameras
        {
            get { return _notVerifiedCameras; }
            private set
            {
                if (Equals(_notVerifiedCameras, value))
                {
                    return;
                }
                _notVerifiedCameras = value;
                RaisePropertyChanged("NotVerifiedCameras");
            }
        }

        /// <summary>
        /// Camera information that one of the stored passwords matched to an import path.
        /// </summary>
        private ObservableCollection<ArchiveVideoSourceInfo> _verifiedCameras;
        public ObservableCollection<ArchiveVideoSourceInfo> VerifiedCameras
        {
            get { return _verifiedCameras; }
            private set
            {
                if (Equals(_verifiedCameras, value))
                {
                    return;
                }
                _verifiedCameras = value;
                RaisePropertyChanged("VerifiedCameras");
            }
        }

        /// <summary>
        /// Display texts built by UpdateCameras as the resource label, a space and the count, so 3
        /// unverified cameras give the label followed by " 3".
        /// </summary>
        public static readonly DependencyProperty NotVerifiedCameraCountProperty = DependencyProperty.Register("NotVerifiedCameraCount", typeof (string), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty));
        public string NotVerifiedCameraCount
        {
            get { return (string) GetValue(NotVerifiedCameraCountProperty); }
            set { SetValue(NotVerifiedCameraCountProperty, value); }
        }

        public static readonly DependencyProperty VerifiedCameraCountProperty = DependencyProperty.Register("VerifiedCameraCount", typeof (string), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty));
        public string VerifiedCameraCount
        {
            get { return (string) GetValue(VerifiedCameraCountProperty); }
            set { SetValue(VerifiedCameraCountProperty, value); }
        }

        /// <summary>
        /// Hooked to CollectionChanged of both camera collections, so every Clear and Add in
        /// UpdateCameras reports a page change.
        /// </summary>
        private void CamerasChanged()
        {
            ConfigPageViewModel.OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// Holds the password typed for DoCheckPassword, which empties it after reading it.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof (string), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty));
        public string Password
        {
            get { return (String) GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// True while any camera is not verified; CheckPassword's CanExecute returns this value.
        /// </summary>
        public static readonly DependencyProperty PasswordEnabledProperty = DependencyProperty.Register("PasswordEnabled", typeof (bool), typeof (ArchiveGeneralConfigPageViewModel), new UIPropertyMetadata(false));
        public bool PasswordEnabled
        {
            get { return (bool) GetValue(PasswordEnabledProperty); }
            set { SetValue(PasswordEnabledProperty, value); }
        }

        private RelayCommand _selectPath;
        public RelayCommand SelectPath
        {
            get { return _selectPath; }
            private set
            {
                if (Equals(_selectPath, value))
                {
                    return;
                }
                _selectPath = value;
                RaisePropertyChanged("SelectPath");
            }
        }

        /// <summary>
        /// EnableSelectPath has no change callback, so AfterLocateService must call
        /// FireCanExecuteChanged after setting it for the command state to refresh.
        /// </summary>
        private bool IsSelectPathEnabled()
        {
            return (this.EnableSelectPath);
        }

        /// <summary>
        /// Cancelling the dialog leaves Path unchanged; on OK the new path goes through
        /// PathProperty's change callback, but the directory is not reread here.
        /// </summary>
        private void DoSelectPath()
        {
            var fbd = new FolderBrowserDialog();

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                this.Path = fbd.SelectedPath;
            }
        }

        private RelayCommand _readDirectory;
        public RelayCommand ReadDirectory
        {
            get { return _readDirectory; }
            private set
            {
                if (Equals(_readDirectory, value))
                {
                    return;
                }
                _readDirectory = value;
                RaisePropertyChanged("ReadDirectory");
            }
        }

        /// <summary>
        /// Returns without any dialog when Path is null or empty, when no device management is
        /// selected, or when it has no logical child that is a multimedia database or a subtype of
        /// one.
        /// </summary>
        private void DoReadDirectory()
        {
            if (this.Path == null || this.Path.Equals(String.Empty))
            {
                return;
            }

            if (DeviceManagements.SelectedEntry == null)
            {
                return;
            }
           

            var deviceManagement = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
            var multimediaDatabase = deviceManagement?.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.MultimediaDatabase));
 

            if (multimediaDatabase == null)
            {
                return;
            }

            // The agent is addressed by the database's installation ID and entity ID.
            var agent = new ImportExportAgent(multimediaDatabase.InstallationID, multimediaDatabase.ID);
            var result = agent.GetImportPaths(this.Path, VmsTimeout.Default);
            // Only a successful call replaces the old import paths; on error the previous paths
            // and camera lists stay as they were and only the error dialog is shown.
            if (result.Result == Error.OK)
            {
                _importPaths.Clear();
                _importPaths.AddRange(result.ReturnValue);
                // The stored passwords come from the archive as a non-generic collection and are
                // cast to strings; all of them are tried again so both camera lists match the new
                // paths.
                var passwords = new List<String>(((VideoServerEntity)LayerHeavyweightEntity).Archive.GetPasswords().Cast<String>());
                UpdateCameras(passwords);
            }
            else
            {
                VmsDialogs.ShowError(string.Empty, null, result.Result);
            }
        }

        /// <summary>
        /// Number of locate retries AfterLocateService has already started.
        /// </summary>
        private int _locateCounter;
        /// <summary>
        /// Camera information gathered across all passwords by GetVerifiedImports; cleared at the
        /// start of each UpdateCameras.
        /// </summary>
        private List<ArchiveVideoSourceInfo> _cameras;
        /// <summary>
        /// Import paths from the last successful GetImportPaths call.
        /// </summary>
        private List<String> _importPaths;

        public RelayCommand CheckPassword
        {
            get { return _checkPassword; }
            private set
            {
                if (Equals(_checkPassword, value))
                {
                    return;
                }
                _checkPassword = value;
                RaisePropertyChanged("CheckPassword");
            }
        }

        /// <summary>
        /// Loaded from the archive in UpdateViewModel and written back in UpdateEntity, like the
        /// three retention members below.
        /// </summary>
        private bool _isStandardRecordingRetentionActive;
        public bool IsStandardRecordingRetentionActive
        {
            get { return _isStandardRecordingRetentionActive; }
            set
            {
                if (value == _isStandardRecordingRetentionActive) return;
                _isStandardRecordingRetentionActive = value;
                OnPropertyChanged(false, "IsStandardRecordingRetentionActive");
            }
        }

        /// <summary>
        /// Wraps the stored retention value; UpdateEntity writes back its Value, and its
        /// PropertyChanged is hooked to SetModifiedFlagOnChange.
        /// </summary>
        private MultiConfigViewModel<long> _standardRecordingRetentionTime;
        public MultiConfigViewModel<long> StandardRecordingRetentionTime
        {
            get { return _standardRecordingRetentionTime; }
            set
            {
                if (Equals(_standardRecordingRetentionTime, value)) return;
                _standardRecordingRetentionTime = value;
                OnPropertyChanged(false, "StandardRecordingRetentionTime");
            }
        }

        private bool _isAlarmRecordingRetentionActive;
        public bool IsAlarmRecordingRetentionActive
        {
            get { return _isAlarmRecordingRetentionActive; }
            set
            {
                if (value == _isAlarmRecordingRetentionActive) return;
                _isAlarmRecordingRetentionActive = value;
                OnPropertyChanged(false, "IsAlarmRecordingRetentionActive");
            }
        }

        private MultiConfigViewModel<long> _alarmRecordingRetentionTime;
        public MultiConfigViewModel<long> AlarmRecordingRetentionTime
        {
            get { return _alarmRecordingRetentionTime; }
            set
            {
                if (Equals(_alarmRecordingRetentionTime, value)) return;
                _alarmRecordingRetentionTime = value;
                OnPropertyChanged(false, "AlarmRecordingRetentionTime");
            }
        }

        private RelayCommand _checkPassword;

        private void DoCheckPassword()
        {
            // Whitespace-only input counts as empty and leaves the field untouched; a real
            // password is trimmed and the field cleared before the check.
            if (Password == null || Password.Trim().Equals(String.Empty))
            {
                return;
            }
            string currentPassword = Password.Trim();
            Password = string.Empty;


            var passwords = new List<string>(((VideoServerEntity)LayerHeavyweightEntity).Archive.GetPasswords().Cast<String>());
            // A password that is already stored is dropped without a dialog and without rereading
            // the cameras.
            if (passwords.Contains(currentPassword))
            {
                return;
            }
            passwords.Add(currentPassword);
            // UpdateCameras returns how many more cameras are verified than before, so the list
            // with the new password is written to the archive only when that is positive; e.g. 2
            // verified before and 5 after gives 3 and stores it, while 2 and 2 gives 0 and shows
            // the invalid password warning.
            if (this.UpdateCameras(passwords) > 0)
            {
                ((VideoServerEntity)LayerHeavyweightEntity).Archive.PutPasswords(new ArrayList(passwords));
            }
            else
            {
                VmsDialogs.ShowWarning(Resource1.Configuration_Archive_InvalidPassword, null, null);
            }
        }

        /// <summary>
        /// Rebuilds both camera lists from scratch: each password is queried in turn, collecting
        /// camera information in _cameras, then each import path is matched against it by
        /// case-insensitive path comparison. Returns the verified count after minus before, which
        /// is negative if fewer paths match than before.
        /// </summary>
        private int UpdateCameras(List<string> passwords)
        {
            // Taken before the lists are cleared so the difference can be computed afterwards.
            var count = VerifiedCameras.Count();
            NotVerifiedCameras.Clear();
            VerifiedCameras.Clear();
            _cameras.Clear();
            foreach (var password in passwords)
            {
                GetVerifiedImports(password);
            }
            foreach (var importPath in _importPaths)
            {
                // If several passwords return the same path, the first entry in _cameras wins,
                // which is the one from the earliest password in the list.
                var camera = _cameras.FirstOrDefault(info => info.Path.Equals(importPath, StringComparison.InvariantCultureIgnoreCase));
                if (camera != null)
                {
                    VerifiedCameras.Add(camera);
                }
                else
                {
                    NotVerifiedCameras.Add(importPath);
                }
            }
            var difference = VerifiedCameras.Count() - count;

            // Set before the command is refreshed so CheckPassword's CanExecute sees the new
            // value.
            this.PasswordEnabled = this.NotVerifiedCameras.Count > 0;
            this.NotVerifiedCameraCount = String.Format("{0} {1}", Resource1.Configuration_Archive_CamerasNotVerified, NotVerifiedCameras.Count);
            this.VerifiedCameraCount = String.Format("{0} {1}", Resource1.Configuration_Archive_CamerasVerified, VerifiedCameras.Count);
            this.CheckPassword.FireCanExecuteChanged();

            return difference;
        }

        /// <summary>
        /// Looks up the multimedia database from the current selection again on each call, then
        /// asks for the camera information under Path that this password unlocks. A failing call
        /// shows an error dialog and adds nothing, and UpdateCameras carries on with the next
        /// password.
        /// </summary>
        private void GetVerifiedImports(string password)
        {
            
            var deviceManagement = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
            var multimediaDatabase = deviceManagement?.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.MultimediaDatabase));
 

            if (multimediaDatabase == null)
            {
                return;
            }

            var agent = new ImportExportAgent(multimediaDatabase.InstallationID, multimediaDatabase.ID);
            var result = agent.GetImportInfo(this.Path, password, VmsTimeout.Default);
            if (result.Result == Error.OK)
            {
                _cameras.AddRange(result.ReturnValue);
            }
            else
            {
                VmsDialogs.ShowError(string.Empty, null, result.Result);
            }
        }
        /// <summary>
        /// IgnoreModified is raised only around the caption assignment and is false again when the
        /// constructor returns.
        /// </summary>
        public ArchiveGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }
        /// <summary>
        /// Loads the page after the base class has done its part; everything runs with
        /// IgnoreModified true, which SetModifiedFlagOnChange checks, and it is lowered only at the
        /// very end, after DoReadDirectory.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;
            IsActivated = LayerHeavyweightEntity.Enabled;
            IsConvertedCamera = ((VideoServerEntity) LayerHeavyweightEntity).Archive.IsConvertedCamera;

            // Only switches selection off; nothing in this method turns it back on for an archive
            // that is not converted.
            if (IsConvertedCamera)
            {
                EnableDeviceManagerSelection = false;
            }

            var videoServerEntity = ((VideoServerEntity) LayerHeavyweightEntity);
            Name = LayerHeavyweightEntity.Name;
            
            // An ID of zero or below, such as the -1 UpdateEntity writes when there is no
            // database, means no database; otherwise the lightweight database entity is fetched
            // from the entity's installation and its logical parent becomes the device management
            // to preselect.
            var lwMultiMediaDb = videoServerEntity.Archive.MultiMediaDBID > 0
                ? InstallationManager.GetInstance()
                    .GetInstallation(LayerHeavyweightEntity.InstallationID)
                    .EntityAgent.GetLightweightEntity(((VideoServerEntity)LayerHeavyweightEntity).Archive.MultiMediaDBID)
                : null;
            var deviceManagement = lwMultiMediaDb?.GetLogicalParent();

            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(),
                    EntitySelectionBranches.Local, new List<EntityType> {EntityType.DeviceManagement},
                    c => false, c => true, false, OnDeviceManagementsChange, false);

            // When no device management was found the predicate never matches and the selection
            // stays null, so DoReadDirectory below returns early.
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(dm => deviceManagement != null && dm.ID == deviceManagement.ID);

            Path = videoServerEntity.Archive.Path;

            // Collections and commands are created before DoReadDirectory at the end, since
            // UpdateCameras clears the collections and refreshes CheckPassword; handlers go onto
            // the new collections, so a reload does not stack them on old ones.
            _cameras = new List<ArchiveVideoSourceInfo>();
            _importPaths = new List<string>();
            NotVerifiedCameras = new ObservableCollection<String>();
            VerifiedCameras = new ObservableCollection<ArchiveVideoSourceInfo>();
            NotVerifiedCameras.CollectionChanged += (sender, e) => CamerasChanged();
            VerifiedCameras.CollectionChanged += (sender, e) => CamerasChanged();

            SelectPath = new RelayCommand(obj => DoSelectPath(), obj => IsSelectPathEnabled());
            ReadDirectory = new RelayCommand(obj => DoReadDirectory());
            CheckPassword = new RelayCommand(obj => DoCheckPassword(), obj => PasswordEnabled);
            IsAlarmRecordingRetentionActive = videoServerEntity.Archive.IsAlarmRecordingRetentionActive;
            IsStandardRecordingRetentionActive = videoServerEntity.Archive.IsStandardRecordingRetentionActive;
            AlarmRecordingRetentionTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, videoServerEntity.Archive.AlarmRecordingRetentionTime));
            StandardRecordingRetentionTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(false, true, videoServerEntity.Archive.StandardRecordingRetentionTime));
            // Always detach before attach to avoid multiple-attach
            StandardRecordingRetentionTime.PropertyChanged -= this.SetModifiedFlagOnChange;
            AlarmRecordingRetentionTime.PropertyChanged -= this.SetModifiedFlagOnChange;
            StandardRecordingRetentionTime.PropertyChanged += this.SetModifiedFlagOnChange;
            AlarmRecordingRetentionTime.PropertyChanged += this.SetModifiedFlagOnChange;
            DoReadDirectory();
            IgnoreModified = false;
        }

        /// <summary>
        /// Raises Modified for changes in the retention wrappers, except while IgnoreModified is
        /// set during loading.
        /// </summary>
        private void SetModifiedFlagOnChange(object sender, PropertyChangedEventArgs e)
        {
            if (!IgnoreModified)
            {
                Modified(this, new EventArgs());
            }
        }
        /// <summary>
        /// After the base class writes its part, copies the page back to the entity. The database
        /// ID is the first logical child of the selected device management that is a multimedia
        /// database or subtype, or -1 when there is no selection or no such child.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            LayerHeavyweightEntity.Enabled = IsActivated;
            LayerHeavyweightEntity.Name = Name;

            var videoServerEntity = (VideoServerEntity) LayerHeavyweightEntity;

            var deviceManagement = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
            var multimediaDatabase = deviceManagement?.GetLogicalChildren().ToList().Find(c => c.IsEqualOrSubtypeOf(EntityType.MultimediaDatabase));

            videoServerEntity.Archive.MultiMediaDBID = multimediaDatabase != null ? multimediaDatabase.ID : -1;
            videoServerEntity.Archive.Path = Path;
            videoServerEntity.Archive.IsAlarmRecordingRetentionActive = IsAlarmRecordingRetentionActive;
            videoServerEntity.Archive.IsStandardRecordingRetentionActive = IsStandardRecordingRetentionActive;
            videoServerEntity.Archive.AlarmRecordingRetentionTime = AlarmRecordingRetentionTime.Value;
            videoServerEntity.Archive.StandardRecordingRetentionTime = StandardRecordingRetentionTime.Value;
        }

        /// <summary>
        /// On success folder browsing is enabled only when the service host is local; a failed
        /// locate leaves EnableSelectPath as it was and starts a retry on another task while fewer
        /// than six have been started, so at most six retries follow. SelectPath's CanExecute is
        /// refreshed in both cases.
        /// </summary>
        protected override void AfterLocateService(MethodResult<LocateServiceResult> result)
        {
            if (result.Result == Error.OK)
            {
                if (EnvironmentUtils.IsLocal(result.ReturnValue.ServiceHost))
                {
                    this.EnableSelectPath = true;
                }
            }
            else
            {
                if(_locateCounter < 6)
                {
                    _locateCounter++;
                    Task.Factory.StartNew(SleepAndLocateService);
                }
            }
            this.SelectPath.FireCanExecuteChanged();
        }

        /// <summary>
        /// Runs on a task-pool thread and blocks it for five seconds before starting another locate
        /// through BeginLocateService.
        /// </summary>
        private void SleepAndLocateService()
        {
            System.Threading.Thread.Sleep(5000);
            this.BeginLocateService();
        }

        /// <summary>
        /// Converted cameras skip the name check entirely. When NameValid fails, its own message is
        /// used if it has one; a null or empty message is replaced by the resource text formatted
        /// with the current name. A valid name falls through to the base class checks.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if(this.IsConvertedCamera == false)
            {
                var nameValid = this.NameValid(this.Name);
                if(nameValid.IsValid == false)
                {
                    var isDefault = nameValid.Message == null || nameValid.Message.Equals(String.Empty);
                    var message = String.Format(Resource1.AddEntityNameNotUniqueDefault,this.Name);
                    return new DataValidResult(false, isDefault ? message : nameValid.Message);
                }
            }

            return base.DataValid();
        }
    }
}
