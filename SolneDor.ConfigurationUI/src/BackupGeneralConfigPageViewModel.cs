/*
 * Backs the backup settings page. UpdateViewModel loads a Backup entity into dependency
 * properties, DataValid checks the password pair, and UpdateEntity writes the values back. The
 * schedule is a frequency plus a start time stored as milliseconds since midnight. For the
 * frequency, 0 is daily, 1 to 7 are Monday to Sunday, and -1 means no automated backup. A manual
 * backup runs StartMaxDbExport on a worker task and reports through FinishedCallback; both hop to
 * the dispatcher thread before they read dependency properties or show dialogs. PageShow records
 * the installation ID that EnableExportDirButton needs to decide whether the folder picker is
 * enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// A <see cref="ConfigPageViewModel"/> for backup devices.
    /// </summary>
    public class BackupGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Most settings are dependency properties whose change callback is the base
        /// OnPagePropertyChanged. UseAutomatedBackup first goes through its own callback, and
        /// EnableChooseFolderBtn has no callback at all.
        /// </summary>
        private static readonly DependencyProperty FrequencyProperty = DependencyProperty.Register("Frequency", typeof(int), typeof(BackupGeneralConfigPageViewModel),
                                                                                                          new UIPropertyMetadata(0, OnPagePropertyChanged));
        /// <summary>
        /// The default DateTime.Now is evaluated once, when this static field is initialized. Every
        /// instance therefore starts from that same moment until UpdateViewModel assigns a stored
        /// time.
        /// </summary>
        private static readonly DependencyProperty AutomatedBackupStartTimeProperty = DependencyProperty.Register("AutomatedBackupStartTime", typeof(DateTime), typeof(BackupGeneralConfigPageViewModel), new UIPropertyMetadata(DateTime.Now, OnPagePropertyChanged));
        private static readonly DependencyProperty UseAutomatedbackupProperty = DependencyProperty.Register("UseAutomatedBackup", typeof(bool), typeof(BackupGeneralConfigPageViewModel),
                                                                                                                   new UIPropertyMetadata(true, OnUseAutomatedBackupPropertyChanged));
        private static readonly DependencyProperty RolloverLastBackupProperty = DependencyProperty.Register("RolloverLastBackup", typeof(bool), typeof(BackupGeneralConfigPageViewModel),
                                                                                                                   new UIPropertyMetadata(true, OnPagePropertyChanged));
        /// <summary>
        /// The registered name is BackupDestinationFolder, matching the wrapper property and the
        /// name passed to OnPropertyChanged, not this field's name.
        /// </summary>
        private static readonly DependencyProperty BackupDestinationProperty = DependencyProperty.Register("BackupDestinationFolder", typeof(string), typeof(BackupGeneralConfigPageViewModel),
                                                                                                                   new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        public static readonly DependencyProperty EnableChooseFolderBtnProperty =
            DependencyProperty.Register("EnableChooseFolderBtn", typeof(bool), typeof(BackupGeneralConfigPageViewModel), new UIPropertyMetadata(true));


        private static ILogger Log = LoggerFactory.GetLogger(typeof(BackupGeneralConfigPageViewModel));

        /// <summary>
        /// These are plain fields rather than dependency properties, so password edits raise
        /// PropertyChanged but never pass through OnPagePropertyChanged.
        /// </summary>
        private string _backupPassword;
        private string _backupPasswordRepeat;
        /// <summary>
        /// Set in PageShow from the layer entity and read by EnableExportDirButton. It stays
        /// Guid.Empty until an entity has been seen.
        /// </summary>
        private Guid _installationID;

        /// <summary>
        /// Filled anew on each UpdateViewModel with (frequency value, caption) pairs, and null
        /// before the first call.
        /// </summary>
        private ObservableCollection<Tuple<int, string>> _frequencyCollection;
        

        /// <summary>
        /// Store Button enablness of the export button
        /// </summary>
        public bool EnableChooseFolderBtn
        {
            get { return (bool)GetValue(EnableChooseFolderBtnProperty); }
            set { SetValue(EnableChooseFolderBtnProperty, value); }
        }

        /// <summary>
        /// Written by StartMaxDbExport on the worker thread and read by FinishedCallback to show
        /// the full path of the archive.
        /// </summary>
        private string BackupFileName { get; set; }

        public ObservableCollection<Tuple<int, string>> FrequencyCollection
        {
            get
            {
                return _frequencyCollection;
            }

            private set
            {
                // Skips the notification when the same collection instance is assigned again.
                if (Equals(_frequencyCollection, value)) return;
                _frequencyCollection = value;
                RaisePropertyChanged("FrequencyCollection");
            }
        }

        /// <summary>
        /// Frequency of the backups (-1 <=> when pause).
        /// </summary>
        public int Frequency
        {
            get { return (int)GetValue(FrequencyProperty); }
            set { SetValue(FrequencyProperty, value); }
        }

        /// <summary>
        /// Start time of automated backup.
        /// </summary>
        public DateTime AutomatedBackupStartTime
        {
            get { return (DateTime)GetValue(AutomatedBackupStartTimeProperty); }
            set { SetValue(AutomatedBackupStartTimeProperty, value); }
        }

        /// <summary>
        /// If automated backup will be used.
        /// </summary>
        public bool UseAutomatedBackup
        {
            get { return (bool)GetValue(UseAutomatedbackupProperty); }
            set { SetValue(UseAutomatedbackupProperty, value); }
        }

        /// <summary>
        /// Determines whether only one backup will be saved (rollover of backups).
        /// </summary>
        public bool RolloverLastBackup
        {
            get { return (bool)GetValue(RolloverLastBackupProperty); }
            set { SetValue(RolloverLastBackupProperty, value); }
        }

        /// <summary>
        /// Storage location where the backups will be saved.
        /// </summary>
        public string BackupDestinationFolder
        {
            get { return (string)GetValue(BackupDestinationProperty); }
            set { SetValue(BackupDestinationProperty, value); }
        }

        public string BackupPassword
        {
            get { return _backupPassword; }
            set
            {
                _backupPassword = value;
                RaisePropertyChanged("BackupPassword");
            }
        }

        public string BackupPasswordRepeat
        {
            get { return _backupPasswordRepeat; }
            set
            {
                _backupPasswordRepeat = value;
                RaisePropertyChanged("BackupPasswordRepeat");
            }
        }

        public ICommand PerformBackupManualCommand { get; }

        public ICommand SelectDestinationFolderCommand { get; }


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackupGeneralConfigPageViewModel()
            : base()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_ManagementDatabase;

            // Both values already equal their registered defaults, so no change callback fires for
            // them here.
            Frequency = 0;
            UseAutomatedBackup = true;

            PerformBackupManualCommand = new RelayCommand(PerformBackupManual);
            SelectDestinationFolderCommand = new RelayCommand(SelectDestinationFolder);

            BackupFileName = string.Empty;

            IgnoreModified = false;
        }

        /// <summary>
        /// Only a real change of value reaches this callback, so a true value here means automation
        /// was just switched on, and Frequency is forced back to 0, the daily entry. Switching it
        /// off leaves Frequency untouched.
        /// </summary>
        private static void OnUseAutomatedBackupPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so any other source type is
            // ignored.
            var viewModel = source as BackupGeneralConfigPageViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.UseAutomatedBackup)
            {   
                viewModel.Frequency = 0;
            }

            // Forwarded afterwards so the base handler sees this change like any other page
            // property.
            OnPagePropertyChanged(source, e);
        }


        /// <summary>
        /// Validates the input of this viewmodel.
        /// </summary>
        /// <returns><b>True</b> when the data is valid</returns>
        public override DataValidResult DataValid()
        {
            // Passwords are checked before the base rules, so a password problem is reported
            // instead of any base message.
            var compareStatus = PasswordsValid(BackupPassword, BackupPasswordRepeat);
            if (!compareStatus.IsValid)
            {
                return compareStatus;
            }

            return base.DataValid();
        }

        private DataValidResult PasswordsValid(string exportPassword, string repeatedExportPassword)
        {
            // Null and empty both fail here. A non-empty password then fails the equality check on
            // any mismatch, e.g. "abc" against "abd" or against a null repeat gives the not-equal
            // message.
            if (string.IsNullOrEmpty(exportPassword))
            {
                return new DataValidResult(false, Resource1.RE_BackupPassEmpty);
            }

            if (!exportPassword.Equals(repeatedExportPassword))
            {
                return new DataValidResult(false, Resource1.Common_PasswordsNotEqual);
            }

            return new DataValidResult(true);
        }

        private string GetDestinationFolder()
        {
            // Dependency properties can only be read on the owning dispatcher thread.
            // StartMaxDbExport calls this from a worker task, so the method re-runs itself
            // synchronously on the dispatcher and returns that result.
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(GetDestinationFolder) as string;
            }
            return BackupDestinationFolder;
        }

        public void PerformBackupManual(object state)
        {
            // The cursor is reset in FinishedCallback, which runs however the task ends, including
            // when it throws.
            DelegateUtils.SetWaitCursor();

            // The task is created unstarted so that the continuation is attached before Start. The
            // export itself then runs on the thread pool.
            var task = new Task<Error>(StartMaxDbExport);
            task.ContinueWith(FinishedCallback);

            task.Start();
        }

        private Error StartMaxDbExport()
        {
            // The name is a fixed prefix, the local date as yyyyMMdd, a dot, and the local time as
            // HHmm; for example 9:05 gives a final part of 0905.
            var backupName = string.Format("Cayuga_M_{0}.{1}", DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00"),
                                           DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00"));
            BackupFileName = string.Format("{0}.7z", backupName); // have always the *.7z format 

            // The timeout passed is five times the default one. The returned Error, or any
            // exception thrown, ends up in the task that FinishedCallback inspects.
            return EntityAgent.StartBackup(GetDestinationFolder(),
                                           BackupFileName,
                                           true,
                                           VmsTimeout.Default * 5);
        }

        private void FinishedCallback(Task<Error> task)
        {
            // The continuation runs on a pool thread, so it re-enters itself on the dispatcher
            // before touching the cursor, dialogs or BackupDestinationFolder.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(FinishedCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();

            // task.Exception is an AggregateException wrapping what StartMaxDbExport threw, and
            // only its type name is shown. task.Result is not read on this path, since reading it
            // on a faulted task would throw again.
            if (task.Exception != null)
            {
                VmsDialogs.ShowError(Resource1.ErrorException, task.Exception.GetType().Name, null);
                return;
            }

            if (task.Result == Error.OK)
            {
                // The success message shows the destination folder joined with the generated file
                // name.
                VmsDialogs.ShowInfo(Resource1.Export_Error_OK, Path.Combine(BackupDestinationFolder, BackupFileName));
            }
            else if (task.Result.Code == ErrorCode.CoreBackupDirectoryInvalid)
            {
                // An invalid backup directory gets a specific description. Every other error falls
                // to the generic branch with an empty description.
                VmsDialogs.ShowError(Resource1.Error_Default, Resource1.Backup_Config_PathError_Desc, task.Result);
            }
            else
            {
                VmsDialogs.ShowError(Resource1.Error_Default, string.Empty, task.Result);
            }
        }

        private void SelectDestinationFolder(object state)
        {
            var folderBrowserDialog = new FolderBrowserDialog();
            var result = folderBrowserDialog.ShowDialog();
            // Cancelling the dialog leaves the current folder unchanged.
            if (result != DialogResult.OK)
            {
                return;
            }

            BackupDestinationFolder = folderBrowserDialog.SelectedPath;
            OnPropertyChanged(false, "BackupDestinationFolder");
        }


        /// <summary>
        /// This function update the view model with information from the entity agent.
        /// </summary>
        /// <param name="entityAgent">Entity agent to use for reading.</param>
        /// <param name="ignoreModified">Mark this invocation as being caused by an update that was not initialized by the user.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is raised before the base call and every assignment below, then
            // cleared at the end. The ignoreModified argument is only passed on to the base.
            IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

            // The first tuple item is the value held in Frequency: 0 for daily, then 1 for Monday
            // through 7 for Sunday.
            FrequencyCollection = new ObservableCollection<Tuple<int, string>>();
            FrequencyCollection.Add(new Tuple<int, string>(0, Resource1.Daily));
            FrequencyCollection.Add(new Tuple<int, string>(1, Resource1.Monday));
            FrequencyCollection.Add(new Tuple<int, string>(2, Resource1.Tuesday));
            FrequencyCollection.Add(new Tuple<int, string>(3, Resource1.Wednesday));
            FrequencyCollection.Add(new Tuple<int, string>(4, Resource1.Thursday));
            FrequencyCollection.Add(new Tuple<int, string>(5, Resource1.Friday));
            FrequencyCollection.Add(new Tuple<int, string>(6, Resource1.Saturday));
            FrequencyCollection.Add(new Tuple<int, string>(7, Resource1.Sunday));


            // If the layer entity is not a Backup, only the frequency list is refreshed and the
            // other properties keep their current values.
            Backup layerHwd = LayerHeavyweightEntity as Backup;
            if (layerHwd != null)
            {
                // A negative stored frequency turns automation off, and the raw value such as -1
                // is still copied into Frequency. Frequency is assigned after UseAutomatedBackup
                // because switching automation on resets Frequency to 0, which would otherwise
                // overwrite the stored value.
                if (layerHwd.Frequency < 0)
                {
                    UseAutomatedBackup = false;
                }
                else
                {
                    UseAutomatedBackup = true;
                }

                Frequency = layerHwd.Frequency;
                BackupDestinationFolder = layerHwd.Location;
                // The password fields are filled only when the entity holds a non-empty encoded
                // password. Otherwise they keep their earlier values, which DataValid rejects
                // while they are empty.
                if (!String.IsNullOrEmpty(layerHwd.BackupPasswordBase64))
                {
                    BackupPassword = layerHwd.BackupPassword;
                    BackupPasswordRepeat = layerHwd.BackupPassword;
                }

                // The stored time is in milliseconds; UpdateEntity writes it as milliseconds since
                // midnight.
                var time = layerHwd.Time;

                // Check if stored timestamp is valid
                if (!CheckTimeStamp(time))
                {
                    // An out-of-range value is replaced by the current hour and minute.
                    // IgnoreModified is already cleared here, so the remaining assignments run
                    // without the ignore flag.
                    var now = DateTime.Now;
                    var hour = now.Hour;
                    var minutes = now.Minute;
                    time = DateTimeToTimeStamp(hour, minutes);
                    IgnoreModified = false;
                }

                
                // The epoch has Local kind, so ToLocalTime returns it unshifted. For example
                // 3,600,000 ms gives 01:00 on the epoch day, and only hour and minute are used
                // later.
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
                AutomatedBackupStartTime = epoch.AddMilliseconds(time).ToLocalTime();
                
                RolloverLastBackup = layerHwd.Rollover;
                // Location is assigned a second time, with the same value as above.
                BackupDestinationFolder = layerHwd.Location;
            }

            IgnoreModified = false;
        }

        private bool CheckTimeStamp(long inValue)
        {
            var maxDateTime = DateTime.MaxValue;
            // The bounds are the DateTime range expressed in milliseconds. The minimum is 0
            // because DateTime.MinValue has zero ticks, so any negative stored value fails.
            var maxValue = maxDateTime.Ticks / TimeSpan.TicksPerMillisecond;
            if (inValue > maxValue)
            {
                return false;
            }

            var minDateTime = DateTime.MinValue;
            var minValue = minDateTime.Ticks / TimeSpan.TicksPerMillisecond;
            if (inValue < minValue)
            {
                return false;
            }

            return true;
        }

        private bool CheckDateTime(DateTime inValue)
        {
            var maxDateTime = DateTime.MaxValue;
            if (inValue.Ticks > maxDateTime.Ticks)
            {
                return false;
            }

            var minDateTime = DateTime.MinValue;
            if (inValue.Ticks < minDateTime.Ticks)
            {
                return false;
            }

            return true;
        }

        private long DateTimeToTimeStamp(int hour, int minutes)
        {
            // The result is milliseconds since midnight; for example, 14:30 gives
            // (14*60+30)*60*1000 = 52,200,000. With hour 0 to 23 and minute 0 to 59, the largest
            // result (23:59) is 86,340,000, which fits easily in an int.
            return ((hour * 60) + minutes) * 60 * 1000;
        }

        /// <summary>
        /// This function updates the entity with information from the view model.
        /// </summary>
        /// <param name="entityAgent">Entity agent to use for updating.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            if (!CheckDateTime(AutomatedBackupStartTime))
            {
                AutomatedBackupStartTime = DateTime.Now;
                Log.Warn("BaclupGeneralConfigPageViewModel.UpdateEntity", "The selected update time is out of bounds of the DateTime object. Set DateTime.Now instead");
            }
            // Only hour and minute are kept; the date part and seconds of AutomatedBackupStartTime
            // are dropped.
            var timeStamp = DateTimeToTimeStamp(AutomatedBackupStartTime.Hour, AutomatedBackupStartTime.Minute);

            Backup layerHwd = LayerHeavyweightEntity as Backup;
            if (layerHwd != null)
            {
                layerHwd.Time = timeStamp;

                // -1 is written when automation is off, matching the negative check in
                // UpdateViewModel.
                if (UseAutomatedBackup)
                {
                    layerHwd.Frequency = Frequency;
                }
                else
                {
                    layerHwd.Frequency = -1;
                }
                
                layerHwd.BackupPassword = BackupPassword;
                layerHwd.Rollover = RolloverLastBackup;
                layerHwd.Location = BackupDestinationFolder;
                // The entity is always marked as zipped, in line with the .7z name used for manual
                // backups.
                layerHwd.Zipped = true;
            }
            else
            {
                // A non-Backup entity is only logged, and nothing is written to it.
                Log.Error("DoConfigureAutomaticBackup", "LayerHeavyweightEntity has wrong type.");
            }
        }

        private void EnableExportDirButton()
        {
            // The button starts disabled and is enabled only when some address of the master
            // service host passes IsLocal. A missing installation leaves it disabled.
            EnableChooseFolderBtn = false;

            var installation = InstallationManager.GetInstance().GetInstallation(_installationID);
            if (installation != null)
            {
                // The host name stays empty when the installation has no master location, and the
                // lookup below is still made with it.
                string mhostname = string.Empty;
                if (installation.CoreServiceMasterLocation != null)
                {
                    mhostname = installation.CoreServiceMasterLocation.ServiceHost;
                }
               
                try
                {
                        // The DNS lookup runs synchronously on the calling thread. Any failure is
                        // logged and leaves the button disabled.
                        var mips = System.Net.Dns.GetHostAddresses(mhostname);

                        foreach (var mip in mips)
                        {
                            if (mip.IsLocal())
                            {
                                EnableChooseFolderBtn = true;
                            }
                        }
                }

                catch (Exception x)
                {
                    Log.Warn("EnableExportDirButton", x.Message);
                    EnableChooseFolderBtn = false;
                }
                       
            }
        }

        /// <summary>
        /// When the page gets displayed.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();

            // Without a layer entity, _installationID keeps its previous value, which is
            // Guid.Empty on the first show.
            if (LayerHeavyweightEntity != null)
            {
                _installationID = LayerHeavyweightEntity.InstallationID;
            }

            // check if actual installation is a local one
            EnableExportDirButton();
        }
    }
}
