/*
 * Backs the image data export page of the device manager. Backup settings, manual export settings
 * and their two passwords are loaded from MDBHeavyweightEntity in UpdateViewModel, checked in
 * DataValid and written back in UpdateEntity. A password is shown as a star string built from its
 * stored length. When IsDefaultExportPassword is true, a stored password is cleared and marked
 * invalid, so DataValid refuses the page until a new one is entered. Two relay commands send both
 * passwords through ExportPasswordManager on a worker task, then report the per-entity errors on
 * the UI thread and can save them to a file. The folder chooser button is enabled only when backup
 * is on and the core service master host resolves to a local address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Server;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Every value that belongs to the page is read from and written to the inherited
    /// MDBHeavyweightEntity, which the base class is expected to supply before UpdateViewModel and
    /// UpdateEntity run.
    /// </summary>
    public class DeviceManagementImageDataExportConfigPageViewModel : DeviceManagementConfigPageViewModel
    {
        /// <summary>
        /// Defaults to true; the constructor sets it to false when OemResources.IsOnSSIVersion is
        /// set.
        /// </summary>
        public static readonly DependencyProperty ShowManualExportSettingsProperty = DependencyProperty.Register("ShowManualExportSettings", typeof(bool), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(true));
        /// <summary>
        /// Its own change callback forwards real changes to the page handler and recomputes
        /// EnableChooseFolderBtn.
        /// </summary>
        public static readonly DependencyProperty UseBackupProperty = DependencyProperty.Register("UseBackup", typeof(bool), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(false, OnUseBackupPropertyChanged));
        /// <summary>
        /// Properties registered with ConfigPageViewModel.OnPagePropertyChanged pass every change
        /// to the base page handler; UpdateViewModel sets IgnoreModified around its loads.
        /// </summary>
        public static readonly DependencyProperty BackupPathProperty = DependencyProperty.Register("BackupPath", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        /// <summary>
        /// No default value is given, so this starts as default(DateTime); only the time of day
        /// survives UpdateEntity.
        /// </summary>
        public static readonly DependencyProperty BackupTimeProperty = DependencyProperty.Register("BackupTime", typeof(DateTime), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));
        public static readonly DependencyProperty BackupLast24HoursProperty = DependencyProperty.Register("BackupLast24Hours", typeof(bool), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(false, ConfigPageViewModel.OnPagePropertyChanged));
        public static readonly DependencyProperty BackupPasswordProperty = DependencyProperty.Register("BackupPassword", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        /// <summary>
        /// Starts at -1, and Stars(-1) loops zero times and yields an empty string; only an exact 0
        /// yields the invalid-password text.
        /// </summary>
        public static readonly DependencyProperty BackupPasswordLengthProperty = DependencyProperty.Register("BackupPasswordLength", typeof(int), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(-1, OnBackupPasswordLengthChange));
        /// <summary>
        /// Display text only, with no change callback, so rewriting it does not reach the page
        /// change handler.
        /// </summary>
        public static readonly DependencyProperty BackupPasswordDummyProperty = DependencyProperty.Register("BackupPasswordDummy", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ManualExportTempPathProperty = DependencyProperty.Register("ManualExportTempPath", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        public static readonly DependencyProperty ManualExportPasswordProperty = DependencyProperty.Register("ManualExportPassword", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty, ConfigPageViewModel.OnPagePropertyChanged));
        /// <summary>
        /// Same -1 start as BackupPasswordLength; a length of 0 shows the empty-password text
        /// instead of stars.
        /// </summary>
        public static readonly DependencyProperty ManualExportPasswordLengthProperty = DependencyProperty.Register("ManualExportPasswordLength", typeof(int), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(-1, OnManualExportPasswordLengthChange));
        public static readonly DependencyProperty ManualExportPasswordDummyProperty = DependencyProperty.Register("ManualExportPasswordDummy", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Password and PasswordRepeat have no change callback and are not passed to the page
        /// change handler.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty PasswordRepeatProperty = DependencyProperty.Register("PasswordRepeat", typeof(string), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// EnableExportDirButton writes this from the host check; the callback then recomputes
        /// EnableChooseFolderBtn.
        /// </summary>
        public static readonly DependencyProperty ManualEnableChooseFolderBtnProperty = DependencyProperty.Register("ManualEnableChooseFolderBtn", typeof(bool), typeof(DeviceManagementImageDataExportConfigPageViewModel),
            new UIPropertyMetadata(true, OnManualEnableChooseFolderBtnProperty));
        /// <summary>
        /// Derived value that only SetChooseFolderButtonVisibility writes, as UseBackup &amp;&amp;
        /// ManualEnableChooseFolderBtn.
        /// </summary>
        public static readonly DependencyProperty EnableChooseFolderBtnProperty = DependencyProperty.Register("EnableChooseFolderBtn", typeof(bool), typeof(DeviceManagementImageDataExportConfigPageViewModel), new UIPropertyMetadata(true));
        private static ILogger Log = LoggerFactory.GetLogger(typeof(BackupGeneralConfigPageViewModel));

        /// <summary>
        /// Guid.Empty until UpdateViewModel or PageShow copies it from LayerHeavyweightEntity;
        /// EnableExportDirButton and StartApplyExportPasswords look up the installation with it.
        /// </summary>
        private Guid _installationID;
        private bool _shouldCreateSubdirectories;
        private bool _shouldCreateHumanReadableHtmlReportName;
        /// <summary>
        /// Mirrors the negation of the entity's AreAesPasswords flag as read in UpdateViewModel.
        /// </summary>
        private bool _isDefaultExportPassword;
        /// <summary>
        /// Turns false only when UpdateViewModel clears a stored password; any later assignment
        /// through the BackupPassword setter turns it back to true.
        /// </summary>
        private bool _backupPasswordValid = true;
        private bool _manualExportPasswordValid = true;

        /// <summary>
        /// Runs the base page handler first, then refreshes the star text on the instance.
        /// </summary>
        private static void OnBackupPasswordLengthChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ConfigPageViewModel.OnPagePropertyChanged(source, e);
            DeviceManagementImageDataExportConfigPageViewModel dmPage = source as DeviceManagementImageDataExportConfigPageViewModel;
            if (dmPage != null)
                dmPage.OnBackupPasswordLengthChange();
        }

        private static void OnUseBackupPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DeviceManagementImageDataExportConfigPageViewModel dmPage = source as DeviceManagementImageDataExportConfigPageViewModel;
            // The guard skips both the page notification and the button recomputation when the old
            // and new values are equal.
            if (dmPage != null && (bool)e.OldValue != (bool)e.NewValue)
            {
                ConfigPageViewModel.OnPagePropertyChanged(source, e);
                dmPage.UseBackup = (bool)e.NewValue;
                dmPage.SetChooseFolderButtonVisibility();
            }
        }

        /// <summary>
        /// Virtual so a derived page can change the display; for example, length 5 gives "*****"
        /// and length 0 gives the invalid-password text.
        /// </summary>
        protected virtual void OnBackupPasswordLengthChange()
        {
            this.BackupPasswordDummy = Stars(BackupPasswordLength, Resource1.Configuration_DeviceManagement_BackupPasswordInvalid);
        }

        private static void OnManualExportPasswordLengthChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ConfigPageViewModel.OnPagePropertyChanged(source, e);
            DeviceManagementImageDataExportConfigPageViewModel dmPage = source as DeviceManagementImageDataExportConfigPageViewModel;
            if (dmPage != null)
                dmPage.OnManualExportPasswordLengthChange();
        }

        /// <summary>
        /// Length 0 gives the empty-password text; any positive length gives that many stars.
        /// </summary>
        protected virtual void OnManualExportPasswordLengthChange()
        {
            this.ManualExportPasswordDummy = Stars(ManualExportPasswordLength, Resource1.Configuration_DeviceManagement_ManualExportPasswordEmpty);
        }

        /// <summary>
        /// Unlike the password callbacks, this never calls OnPagePropertyChanged, so the host check
        /// in EnableExportDirButton does not go to the page change handler.
        /// </summary>
        private static void OnManualEnableChooseFolderBtnProperty(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DeviceManagementImageDataExportConfigPageViewModel dmPage = source as DeviceManagementImageDataExportConfigPageViewModel;

            if (dmPage != null && (bool)e.OldValue != (bool)e.NewValue)
            {
                dmPage.ManualEnableChooseFolderBtn = (bool)e.NewValue;
                dmPage.SetChooseFolderButtonVisibility();
            }
        }

        public bool ShowManualExportSettings
        {
            get { return (bool)GetValue(ShowManualExportSettingsProperty); }
            set { SetValue(ShowManualExportSettingsProperty, value); }
        }

        public bool UseBackup
        {
            get { return (bool)GetValue(UseBackupProperty); }
            set { SetValue(UseBackupProperty, value); }
        }

        public string BackupPath
        {
            get { return (string)GetValue(BackupPathProperty); }
            set { SetValue(BackupPathProperty, value); }
        }

        public DateTime BackupTime
        {
            get { return (DateTime)GetValue(BackupTimeProperty); }
            set { SetValue(BackupTimeProperty, value); }
        }

        public bool BackupLast24Hours
        {
            get { return (bool)GetValue(BackupLast24HoursProperty); }
            set { SetValue(BackupLast24HoursProperty, value); }
        }

        /// <summary>
        /// Each assignment through this setter, including an empty one, marks the password valid
        /// again and makes both apply commands re-evaluate their CanExecute.
        /// </summary>
        public string BackupPassword
        {
            get { return (string)GetValue(BackupPasswordProperty); }
            set { SetValue(BackupPasswordProperty, value); BackupPasswordValid = true; ApplyPasswordsCommandFireCanExecuteChanged();}
        }

        public int BackupPasswordLength
        {
            get { return (int)GetValue(BackupPasswordLengthProperty); }
            set { SetValue(BackupPasswordLengthProperty, value); }
        }

        public string BackupPasswordDummy
        {
            get { return (string)GetValue(BackupPasswordDummyProperty); }
            set { SetValue(BackupPasswordDummyProperty, value); }
        }

        public string ManualExportTempPath
        {
            get { return (string)GetValue(ManualExportTempPathProperty); }
            set { SetValue(ManualExportTempPathProperty, value); }
        }

        public string ManualExportPassword
        {
            get { return (string)GetValue(ManualExportPasswordProperty); }
            set { SetValue(ManualExportPasswordProperty, value); ManualExportPasswordValid = true; ApplyPasswordsCommandFireCanExecuteChanged();}
        }

        /// <summary>
        /// Both commands share ApplyPasswordsToDmsCanExecute, so both must be re-queried whenever
        /// either password changes.
        /// </summary>
        private void ApplyPasswordsCommandFireCanExecuteChanged()
        {
            this.ApplyPasswordsToBranchCommand.FireCanExecuteChanged();
            this.ApplyPasswordsToSystemCommand.FireCanExecuteChanged();
        }

        public int ManualExportPasswordLength
        {
            get { return (int)GetValue(ManualExportPasswordLengthProperty); }
            set { SetValue(ManualExportPasswordLengthProperty, value); }
        }

        public string ManualExportPasswordDummy
        {
            get { return (string)GetValue(ManualExportPasswordDummyProperty); }
            set { SetValue(ManualExportPasswordDummyProperty, value); }
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public string PasswordRepeat
        {
            get { return (string)GetValue(PasswordRepeatProperty); }
            set { SetValue(PasswordRepeatProperty, value); }
        }

        public bool ManualEnableChooseFolderBtn
        {
            get { return (bool)GetValue(ManualEnableChooseFolderBtnProperty); }
            set { SetValue(ManualEnableChooseFolderBtnProperty, value); }
        }

        public bool EnableChooseFolderBtn
        {
            get { return (bool)GetValue(EnableChooseFolderBtnProperty); }
            set { SetValue(EnableChooseFolderBtnProperty, value); }
        }

        /// <summary>
        /// Plain CLR property that raises PropertyChanged but does not go through the page change
        /// handler.
        /// </summary>
        public bool IsDefaultExportPassword
        {
            get { return this._isDefaultExportPassword; }
            set
            {
                this._isDefaultExportPassword = value;
                RaisePropertyChanged(nameof(this.IsDefaultExportPassword));
            }
        }

        /// <summary>
        /// Raises its notification only when the value actually differs.
        /// </summary>
        public bool ShouldCreateSubdirectories
        {
            get { return this._shouldCreateSubdirectories; }
            set
            {
                if (value != this._shouldCreateSubdirectories)
                {
                    this._shouldCreateSubdirectories = value;
                    OnPropertyChanged(false, "ShouldCreateSubdirectories");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; DataValid reads
        /// the backing field directly.
        /// </summary>
        public bool BackupPasswordValid
        {
            get { return _backupPasswordValid; }
            set
            {
                this._backupPasswordValid = value;
                RaisePropertyChanged(nameof(this.BackupPasswordValid));
            }
        }

        public bool ManualExportPasswordValid
        {
            get { return this._manualExportPasswordValid; }
            set
            {
                this._manualExportPasswordValid = value;
                RaisePropertyChanged(nameof(this.ManualExportPasswordValid));
            }
        }

        /// <summary>
        /// Created once in the constructor; both stay disabled until both passwords contain
        /// non-whitespace text.
        /// </summary>
        public RelayCommand ApplyPasswordsToBranchCommand { get; }
        public RelayCommand ApplyPasswordsToSystemCommand { get; }

        // Constructor
        public DeviceManagementImageDataExportConfigPageViewModel()
        {
            // IgnoreModified is held true while the commands, the caption and the flag are set up,
            // then cleared at the end of the constructor.
            IgnoreModified = true;

            this.ApplyPasswordsToBranchCommand = new RelayCommand(ApplyPasswordsToBranch, ApplyPasswordsToDmsCanExecute);
            this.ApplyPasswordsToSystemCommand = new RelayCommand(ApplyPasswordsToSystem, ApplyPasswordsToDmsCanExecute);

            PageCaption = Resource1.Configuration_DeviceManagement_ImageDataExport;

            if (OemResources.IsOnSSIVersion)
            {
                this.ShowManualExportSettings = false;
            }

            IgnoreModified = false;
        }

        /// <summary>
        /// Both passwords must contain non-whitespace text; for example, a backup password "abc"
        /// with a manual password of "  " returns false.
        /// </summary>
        private bool ApplyPasswordsToDmsCanExecute(object o)
        {
            return !String.IsNullOrWhiteSpace(this.ManualExportPassword) && !String.IsNullOrWhiteSpace(this.BackupPassword);
        }

        /// <summary>
        /// Scans every open window for a config layer whose type is exactly
        /// DeviceManagementConfigLayerViewModel and that is not this page's layer; a subclass of
        /// that type does not match.
        /// </summary>
        private bool IsAnyOtherDeviceManagerOpen()
        {
            return ApplicationViewModel.ViewModel.AllWindows.Any(window =>
                window.GetConfigLayersViewModels().Any(model =>
                    model.GetType() == typeof(DeviceManagementConfigLayerViewModel) &&
                    model != this.ConfigLayerViewModel));
        }

        /// <summary>
        /// Passes false for onlyInBranch, so ExportPasswordManager applies the passwords to the
        /// whole system.
        /// </summary>
        private void ApplyPasswordsToSystem(object o)
        {
            ApplyPasswordsToDms(this.BackupPassword, this.ManualExportPassword, false);
        }

        /// <summary>
        /// Passes true for onlyInBranch, so only the branch variant is called.
        /// </summary>
        private void ApplyPasswordsToBranch(object o)
        {
            ApplyPasswordsToDms(this.BackupPassword, this.ManualExportPassword, true);
        }

        /// <summary>
        /// Uses the passwords currently typed on the page rather than the saved entity values, and
        /// does nothing if another device manager page is open or the user does not answer Yes.
        /// </summary>
        private void ApplyPasswordsToDms(string backupPassword, string manualExportPassword, bool onlyInBranch)
        {
            if (IsAnyOtherDeviceManagerOpen())
            {
                ShowInfo(Resource1.Configuration_DeviceManagement_OtherConfigPagesAreOpen, String.Empty);
            }
            else
            {
                if (ShowQuestion(Resource1.Configuration_DeviceManagement_ApplyPasswordsToDMsMessage,
                        Resource1.Configuration_DeviceManagement_ApplyPasswordsToDMsQuestion,
                        false) ==
                    VmsDialogResult.Yes)
                {
                    // The wait cursor is reset in ShowResultsForApplyPasswords on both the faulted
                    // and the completed paths.
                    DelegateUtils.SetWaitCursor();
                    Task<List<Tuple<long, Error>>> applyPasswordsTask = new Task<List<Tuple<long, Error>>>(() => StartApplyExportPasswords(backupPassword, manualExportPassword, onlyInBranch));
                    // The continuation is registered before Start and may run off the UI thread;
                    // ShowResultsForApplyPasswords marshals itself back.
                    applyPasswordsTask.ContinueWith(ShowResultsForApplyPasswords);
                    applyPasswordsTask.Start();
                }
            }
        }

        /// <summary>
        /// Runs on the worker task and builds the manager from the installation facade for
        /// _installationID. ToList forces the whole enumeration there; each tuple pairs an entity
        /// ID with its Error.
        /// </summary>
        private List<Tuple<long, Error>> StartApplyExportPasswords(string backupPassword, string manualExportPassword, bool onlyInBranch)
        {
            List <Tuple <long, Error>> ret;
            ExportPasswordManager pwdManager = new ExportPasswordManager(InstallationManager.GetInstance().GetInstallationFacade(this._installationID));
            if (onlyInBranch)
                ret = pwdManager.ApplyExportPasswordsToBranch(backupPassword, manualExportPassword, MDBHeavyweightEntity).ToList();
            else
                ret = pwdManager.ApplyExportPasswordsToSystem(backupPassword, manualExportPassword, MDBHeavyweightEntity).ToList();
            return ret;
        }

        private void ShowResultsForApplyPasswords(Task<List<Tuple<long, Error>>> applyPasswordsTask)
        {
            // When called off the dispatcher thread, it re-queues itself through
            // DelegateUtils.Invoke and returns, so all UI work below runs on the UI thread.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<List<Tuple<long, Error>>>>(ShowResultsForApplyPasswords), applyPasswordsTask);
                return;
            }

            DelegateUtils.ResetWaitCursor();

            // A faulted task has no usable Result, so exception details are shown instead.
            if (applyPasswordsTask.IsFaulted)
            {
                HandleApplyPasswordsTaskFailed(applyPasswordsTask);
                return;
            }

            List<Tuple<long, Error>> result = applyPasswordsTask.Result;

            // All() is true for an empty list, so a run that returns no tuples is reported as a
            // success.
            if (result.All(t => t.Item2 == Error.OK))
            {
                HandleApplyPasswordSuccess();
            }
            else
            {
                HandleApplyPasswordsFailed(result);
            }
        }

        /// <summary>
        /// Offers to save the error list; on Yes a Windows Forms save dialog preselects the CSV
        /// filter and warns before overwriting an existing file.
        /// </summary>
        private void HandleApplyPasswordsFailed(List<Tuple<long, Error>> applyPasswordsResult)
        {
            VmsDialogResult res =
                ShowQuestion(Resource1.Configuration_DeviceManagement_ApplyPasswords_FinishedFailure,
                    Resource1.Configuration_DeviceManagement_ApplyPasswords_FinishedExportErrors, false);
            if (res == VmsDialogResult.Yes)
            {
                using (var saveDialog = new System.Windows.Forms.SaveFileDialog())
                {
                    saveDialog.OverwritePrompt = true;
                    saveDialog.DefaultExt = ".csv";
                    saveDialog.Filter = "csv files (*.csv)|*.csv|txt files (*.txt)|*.txt|All files (*.*)|*.*";
                    saveDialog.FilterIndex = 1;
                    saveDialog.RestoreDirectory = true;
                    saveDialog.FileName = "ApplyPasswordErrors";
                    if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // WriteAllText replaces any existing content of the chosen file.
                        System.IO.File.WriteAllText(saveDialog.FileName, CreateErrorFileContent(applyPasswordsResult));
                    }
                }
            }

        }

        private void HandleApplyPasswordSuccess()
        {
            ShowInfo(Resource1.Configuration_DeviceManagement_ApplyPasswords_FinishedSuccess,
                String.Empty);
        }

        /// <summary>
        /// Each inner exception becomes "Type: message", joined by new lines; for example, one
        /// InvalidOperationException with message "x" gives "System.InvalidOperationException: x".
        /// If Exception is null, the details stay empty.
        /// </summary>
        private void HandleApplyPasswordsTaskFailed(Task<List<Tuple<long, Error>>> applyPasswordsTask)
        {
            string errorMessage = String.Empty;
            IEnumerable<string> exceptionMessages = applyPasswordsTask.Exception?.InnerExceptions.Select(e => String.Format("{0}: {1}", e.GetType(), e.Message));
            if (exceptionMessages != null)
                errorMessage = String.Join(Environment.NewLine, exceptionMessages);
            ShowError(Resource1.Configuration_DeviceManagement_ApplyPasswords_FinishedFailure, (Error)null, errorMessage);
        }

        /// <summary>
        /// Writes a semicolon-separated file with the header "DM;Error" and one row per non-OK
        /// tuple. Each row holds the name of the logical parent of the entity with that ID and the
        /// Error's text, so ID 42 whose parent is named N with error E gives "N;E".
        /// </summary>
        private string CreateErrorFileContent(IEnumerable<Tuple<long, Error>> applyPasswordsResult)
        {
            StringBuilder cont = new StringBuilder();
            cont.AppendLine("DM;Error");
            foreach (var result in applyPasswordsResult)
            {
                if (result.Item2 != Error.OK)
                {
                    LightweightEntity longName = ((IEntityRepository)EntityAgent).GetLightweightEntity(result.Item1).GetLogicalParent();
                    cont.AppendLine(String.Format("{0}{1}{2}", longName.Name, ";", result.Item2));
                }
            }

            return cont.ToString();

        }

        /// <summary>
        /// For example, 3 gives "***" and 0 gives defaultIfZero; a negative count, such as the -1
        /// default length, gives an empty string.
        /// </summary>
        private string Stars(int numberOfStars, string defaultIfZero)
        {
            var ret = String.Empty;
            if (numberOfStars == 0)
                ret = defaultIfZero;
            else
            {
                for (int i = 0; i < numberOfStars; i++)
                    ret += "*";
            }
            return ret;
        }

        /// <summary>
        /// Copies the entity into the page after the base load, with IgnoreModified set so these
        /// assignments do not reach the page change handler.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            this.UseBackup = MDBHeavyweightEntity.BackupEnabled;
            this.BackupPath = MDBHeavyweightEntity.BackupPath;
            // Runs after UseBackup is set, because the button state depends on it.
            SetChooseFolderButtonVisibility();

            this.IsDefaultExportPassword = !MDBHeavyweightEntity.AreAesPasswords;
            // The entity stores the time as a long; UpdateEntity writes back only milliseconds
            // since midnight.
            this.BackupTime = TimeConversion.LongToDateTimeUTC(MDBHeavyweightEntity.BackupTime);
            this.BackupLast24Hours = MDBHeavyweightEntity.BackupLast24Hours;
            this.BackupPassword = MDBHeavyweightEntity.GetBackupPass();
            this.BackupPasswordLength = (int)MDBHeavyweightEntity.BackupPassLength;
            // If the entity still holds a non-blank password and IsDefaultExportPassword is true,
            // the password is discarded. The order matters: setting the length to 0 first writes
            // the invalid text into the dummy, the reset text then overwrites it, and Valid is set
            // to false last because the password setter had just reset it to true.
            if (IsDefaultExportPassword && !String.IsNullOrWhiteSpace(BackupPassword))
            {
                this.BackupPassword = String.Empty;
                this.BackupPasswordLength = 0;
                this.BackupPasswordDummy = Resource1.Export_Password_Resetted;
                this.BackupPasswordValid = false;
            }

            this.ManualExportTempPath = MDBHeavyweightEntity.ManualExportTemporaryPath;
            this.ManualExportPassword = MDBHeavyweightEntity.GetManualExportPass();
            this.ManualExportPasswordLength = (int)MDBHeavyweightEntity.ManualExportPassLength;
            // Same reset sequence as the backup password, applied to the manual export password.
            if (IsDefaultExportPassword && !String.IsNullOrWhiteSpace(ManualExportPassword))
            {
                this.ManualExportPassword = String.Empty;
                this.ManualExportPasswordLength = 0;
                this.ManualExportPasswordDummy = Resource1.Export_Password_Resetted;
                this.ManualExportPasswordValid = false;
            }

            this.ShouldCreateSubdirectories = MDBHeavyweightEntity.ShouldCreateSubdirectories;

            ShouldCreateHumanReadableHtmlReportName = MDBHeavyweightEntity.ShouldCreateHumanReadableHtmlReportName;

            // Refreshes the installation ID before EnableExportDirButton uses it.
            if (this.LayerHeavyweightEntity != null)
                this._installationID = this.LayerHeavyweightEntity.InstallationID;
            EnableExportDirButton();

            IgnoreModified = false;
        }

        /// <summary>
        /// For example, UseBackup true with ManualEnableChooseFolderBtn false gives a disabled
        /// button.
        /// </summary>
        private void SetChooseFolderButtonVisibility()
        {
            EnableChooseFolderBtn = UseBackup && ManualEnableChooseFolderBtn;
        }

        /// <summary>
        /// The base result wins first. With backup on, the checks run in this order: the path must
        /// be non-blank, then the password must not be marked reset, then it must not be blank. The
        /// reset message therefore wins over the empty message for a cleared password. The manual
        /// export reset check applies even when backup is off, but a blank manual export password
        /// is not rejected here.
        /// </summary>
        public override DataValidResult DataValid()
        {
            DataValidResult result = base.DataValid();
            if (!result.IsValid)
                return result;
            if (this.UseBackup)
            {
                if (String.IsNullOrWhiteSpace(BackupPath))
                return new DataValidResult(false,
                    String.Format(Resource1.Common_Empty, Resource1.Configuration_DeviceManagement_BackupPath));
                if (!this._backupPasswordValid)
                    return new DataValidResult(false, Resource1.Export_Password_Resetted + " " + Resource1.Configuration_DeviceManagement_PasswordResetted);
                if (String.IsNullOrWhiteSpace(BackupPassword))
                    return new DataValidResult(false, String.Format(Resource1.Common_Empty, Resource1.Configuration_DeviceManagement_Password));
            }
            if (!this._manualExportPasswordValid)
                return new DataValidResult(false, Resource1.Export_Password_Resetted + " " + Resource1.Configuration_DeviceManagement_PasswordResetted);
            return result;
        }

        /// <summary>
        /// Writes the page back after the base save. BackupTime keeps only the time of day, so
        /// 02:30 becomes 9,000,000 milliseconds.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            MDBHeavyweightEntity.BackupEnabled = this.UseBackup;
            MDBHeavyweightEntity.BackupPath = this.BackupPath;
            MDBHeavyweightEntity.BackupTime = (long)this.BackupTime.TimeOfDay.TotalMilliseconds;
            MDBHeavyweightEntity.BackupLast24Hours = this.BackupLast24Hours;
            MDBHeavyweightEntity.SetBackupPass(this.BackupPassword);
            MDBHeavyweightEntity.ManualExportTemporaryPath = this.ManualExportTempPath;
            MDBHeavyweightEntity.SetManualExportPass(this.ManualExportPassword);

            MDBHeavyweightEntity.ShouldCreateSubdirectories = this.ShouldCreateSubdirectories;
            MDBHeavyweightEntity.ShouldCreateHumanReadableHtmlReportName = this.ShouldCreateHumanReadableHtmlReportName;

            // Set to true on every save, so the next UpdateViewModel sees IsDefaultExportPassword
            // as false and keeps the passwords.
            MDBHeavyweightEntity.AreAesPasswords = true;
        }

        /// <summary>
        /// Like ShouldCreateSubdirectories, it raises its notification only on a real change.
        /// </summary>
        public bool ShouldCreateHumanReadableHtmlReportName
        {
            get { return this._shouldCreateHumanReadableHtmlReportName; }
            set
            {
                if (value != this._shouldCreateHumanReadableHtmlReportName)
                {
                    this._shouldCreateHumanReadableHtmlReportName = value;
                    OnPropertyChanged(false, "ShouldCreateHumanReadableHtmlReportName");
                }
            }
        }

        /// <summary>
        /// Asks the ImportExportAgent built from the MDB lightweight entity's installation and ID
        /// to check the path with the default timeout, and returns its result unchanged.
        /// </summary>
        public MethodResult<long> CheckDirectory(string path)
        {
            return new ImportExportAgent(MDBLightweightEntity.InstallationID, MDBLightweightEntity.ID).CheckDirectory(path, VmsTimeout.Default);
        }

        /// <summary>
        /// Refreshes the installation ID and repeats the host check each time the page is shown.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();
            if (this.LayerHeavyweightEntity != null)
                this._installationID = this.LayerHeavyweightEntity.InstallationID;

            EnableExportDirButton();
        }

        /// <summary>
        /// Starts from false and stays false if the installation is not found. Otherwise it turns
        /// true when any address resolved for the core service master host is local. With no master
        /// location the host stays an empty string.
        /// </summary>
        private void EnableExportDirButton()
        {
            ManualEnableChooseFolderBtn = false;
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this._installationID);

            if (installation != null)
            {
                string serviceHost = String.Empty;
                if (installation.CoreServiceMasterLocation != null)
                {
                    serviceHost = installation.CoreServiceMasterLocation.ServiceHost;
                }

                try
                {
                    // The DNS lookup is synchronous on the calling thread; a failure is logged as
                    // a warning and leaves the button disabled.
                    IPAddress[] addresses = Dns.GetHostAddresses(serviceHost);

                    foreach (IPAddress address in addresses)
                    {
                        if (EnvironmentUtils.IsLocal(address))
                        {
                            ManualEnableChooseFolderBtn = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("EnableExportDirButton", e.Message);
                    ManualEnableChooseFolderBtn = false;
                }
            }
        }
    }
}
