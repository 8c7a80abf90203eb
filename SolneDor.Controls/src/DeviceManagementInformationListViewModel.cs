/*
 * Backs a list of camera-management entities: the user picks an entry and a time range, the
 * statistics for that pair are loaded on a worker task, and then they are split on the UI thread
 * into Zones, Cameras and a Summary row. Refresh runs when the time range changes and from
 * OnChange, and it marks the newest task as pending so that late results from earlier refreshes
 * are dropped. After each successful load, RefreshThresholdsAsync fetches the entry's heavyweight
 * CameraManagement entity, which stays cached until the selection changes, and applies its
 * thresholds to the camera rows. GenerateExport builds report data from the selected entry for CSV
 * export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using System.Collections.ObjectModel;
using SolneDor.Base.Configuration;
namespace SolneDor.Controls
{
    public class DeviceManagementInformationListViewModel : AbstractEntityListViewModel<DeviceManagementInformationViewModel>
    {
        /// <summary>
        /// Receives errors from Refresh and from the database load, so it is assigned in the
        /// constructor before anything can trigger a refresh.
        /// </summary>
        private Action<Error> OnError;
        /// <summary>
        /// OnChange does nothing until the constructor sets this.
        /// </summary>
        private bool Initialized;
        /// <summary>
        /// Caches the last heavyweight entity that loaded successfully; it is reused only while its
        /// InstallationID and ID still match SelectedEntry.
        /// </summary>
        private CameraManagement CurrentDeviceManagement;
        /// <summary>
        /// The most recent refresh task and the entry it loads; RefreshCallback uses them to ignore
        /// completions from superseded refreshes.
        /// </summary>
        private Task PendingRefreshTask;
        private DeviceManagementInformationViewModel PendingRefreshEntry;

        #region TimeRange
        /// <summary>
        /// Pairs a time range value with the localized name shown to the user and passed to the
        /// report export.
        /// </summary>
        public class TimeRangeItem
        {
            public DeviceManagementInformationViewModel.TimeRange TimeRange { get; set; }
            public String Name { get; set; }
        }

        public TimeRangeItem[] TimeRanges { get; private set; }

        public static readonly DependencyProperty SelectedTimeRangeProperty =
            DependencyProperty.Register("SelectedTimeRange",
                                        typeof(TimeRangeItem),
                                        typeof(DeviceManagementInformationListViewModel),
                                        new PropertyMetadata(SelectedTimeRangeChangedCallback));

        /// <summary>
        /// Each change of the selected time range starts a new refresh for the current entry.
        /// </summary>
        private static void SelectedTimeRangeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var listViewModel = dependencyObject as DeviceManagementInformationListViewModel;
            if (listViewModel != null)
            {
                Error error = listViewModel.Refresh();

                if (error != Error.OK)
                {
                    listViewModel.OnError(error);
                }
            }
        }

        public TimeRangeItem SelectedTimeRange
        {
            get { return GetValue(SelectedTimeRangeProperty) as TimeRangeItem; }
            set { SetValue(SelectedTimeRangeProperty, value); }
        }
        #endregion

        public static readonly DependencyProperty RefreshEnabledProperty =
            DependencyProperty.Register("RefreshEnabled",
                                        typeof(bool),
                                        typeof(DeviceManagementInformationListViewModel),
                                        new UIPropertyMetadata(false));

        public bool RefreshEnabled
        {
            get { return (bool)GetValue(RefreshEnabledProperty); }
            set { SetValue(RefreshEnabledProperty, value); }
        }

        public static readonly DependencyProperty CSVExportEnabledProperty =
            DependencyProperty.Register("CSVExportEnabled",
                                        typeof(bool),
                                        typeof(DeviceManagementInformationListViewModel),
                                        new UIPropertyMetadata(false));

        public bool CSVExportEnabled
        {
            get { return (bool)GetValue(CSVExportEnabledProperty); }
            set { SetValue(CSVExportEnabledProperty, value); }
        }

        public ObservableCollection<DeviceManagementInformationZone> Zones { get; private set; }
        public ObservableCollection<DeviceManagementInformationCamera> Cameras { get; private set; }
        public ObservableCollection<DeviceManagementInformationCamera> Summary { get; private set; }

        #region Statistics
        public DeviceManagementInformationListViewModel(Action<Error> onError, LightweightEntity entity)
        {
            // The collections are created, and OnError is set, before SelectedTimeRange is
            // assigned, because that assignment calls Refresh, which clears these collections.
            Zones = new ObservableCollection<DeviceManagementInformationZone>();
            Cameras = new ObservableCollection<DeviceManagementInformationCamera>();
            Summary = new ObservableCollection<DeviceManagementInformationCamera>();
            this.OnError = onError;
            Initialized = true;

            this.TimeRanges = new TimeRangeItem[]
            {
                new TimeRangeItem() { TimeRange = DeviceManagementInformationViewModel.TimeRange.ONE_HOUR, Name=SolneDor.TextResources.Resource1.DeviceManagementInformation_TimeRange_OneHour },
                new TimeRangeItem() { TimeRange = DeviceManagementInformationViewModel.TimeRange.ONE_DAY, Name=SolneDor.TextResources.Resource1.DeviceManagementInformation_TimeRange_OneDay },
                new TimeRangeItem() { TimeRange = DeviceManagementInformationViewModel.TimeRange.ONE_WEEK, Name=SolneDor.TextResources.Resource1.DeviceManagementInformation_TimeRange_OneWeek }
            };
            // Single finds exactly one ONE_HOUR item among the three built above, so ONE_HOUR is
            // the starting range.
            SelectedTimeRange = TimeRanges.Single(tr => tr.TimeRange == DeviceManagementInformationViewModel.TimeRange.ONE_HOUR);

            if (entity != null)
            {
                // Preselects the element whose installation and ID both match the given entity; if
                // none matches, the selection is left as it was.
                var selectedEntry = Elements.Find(m => m.InstallationID.Equals(entity.InstallationID) && m.ID == entity.ID);
                if (selectedEntry != null)
                {
                    SelectedEntry = selectedEntry;
                }
            }
            // The statistic columns follow the configured ID order; the header list below is a
            // one-time snapshot of those columns.
            Statistics = new StatisticsInfoColumnCollection(ConfigurationManager.Conf.StatisticIdsOrder);
            GridViewHeadersColumnsProperty = Statistics.GetAllDefinedColumns().ToList<GridViewColumnInfo>();
        }

        private readonly List<GridViewColumnInfo> GridViewHeadersColumnsProperty;
        public List<GridViewColumnInfo> GridViewHeadersColumns
        {
            get { return GridViewHeadersColumnsProperty; }
        }

        public static readonly DependencyProperty StatisticsProperty =
            DependencyProperty.Register("Statistics", typeof(StatisticsInfoColumnCollection), typeof(DeviceManagementInformationListViewModel), new PropertyMetadata(null));

        public StatisticsInfoColumnCollection Statistics
        {
            get { return (StatisticsInfoColumnCollection)GetValue(StatisticsProperty); }
            set { SetValue(StatisticsProperty, value); }
        }

        #endregion Statistics
     
        #region Load Installations

        protected override void AddInstallation(Guid installationID)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);

            List<LightweightEntity> entities = installation.EntityAgent.GetLightweightEntitiesByType(EntityType.CAMERA_MANAGEMENT);
            foreach (LightweightEntity entity in entities)
            {
                // Only entities on branches where the current user has configuration rights are
                // listed; the others are skipped.
                if (installation.AuthAgent.HasCurrentUserConfigurationRightsOnBranch(entity.GetBranch()))
                {
                    Elements.Add(new DeviceManagementInformationViewModel(entity));
                }
            }
        }
        #endregion Load Installations

        protected override void OnChange()
        {
            if (!Initialized)
                return;

            Error refreshError = Refresh();

            // Refresh and CSV export are enabled exactly when an entry is selected.
            RefreshEnabled = (SelectedEntry != null);
            CSVExportEnabled = (SelectedEntry != null);

            if (refreshError != Error.OK)
                OnError(refreshError);
        }

        #region Load Database Information

        /// <summary>
        /// Returns Error.OK on every path; load failures are reported later from RefreshCallback
        /// through OnError.
        /// </summary>
        public Error Refresh()
        {
            // The collections are cleared at once, so a refresh with no selected entry leaves the
            // view empty.
            Zones.Clear();
            Cameras.Clear();
            Summary.Clear();

            Task task = null;
            PendingRefreshTask = null;
            PendingRefreshEntry = null;
            if (SelectedEntry != null)
            {
                // The entry and range are copied into locals because the task runs off the UI
                // thread, where dependency properties such as SelectedTimeRange cannot be read.
                var entry = SelectedEntry;
                var range = SelectedTimeRange.TimeRange;
                task = new Task(() => { DelegateUtils.WaitCursor = true; AsyncLoadDatabaseInfo(entry, range); });
                // The continuation is attached before Start, so RefreshCallback runs for every
                // task that is started here.
                task.ContinueWith(RefreshCallback);
                // A newer call replaces these values, which makes earlier tasks stale; for
                // example, if entry A is selected and then entry B, A's completion no longer
                // equals PendingRefreshTask and is ignored.
                PendingRefreshTask = task;
                PendingRefreshEntry = entry;
                task.Start();
            }

            return Error.OK;
        }

        /// <summary>
        /// Applies thresholds at once when the cached entity matches the selection; otherwise it
        /// loads the entity on a worker task and applies the thresholds in the callback.
        /// </summary>
        public void RefreshThresholdsAsync()
        {
            if (SelectedEntry != null)
            {
                Task<MethodResult<CameraManagement>> task;
                if (CurrentDeviceManagement == null ||
                   CurrentDeviceManagement.InstallationID != SelectedEntry.InstallationID ||
                   CurrentDeviceManagement.ID != SelectedEntry.ID)
                {
                    DelegateUtils.WaitCursor = true;
                    // The IDs are captured on the UI thread before the task starts.
                    var installationID = SelectedEntry.InstallationID;
                    var id = SelectedEntry.ID;
                    task = new Task<MethodResult<CameraManagement>>(() => { return LoadCameraManagementEntity(installationID, id); });
                    task.ContinueWith(LoadHeavyweightEntityForSelectedEntryCallback);
                    task.Start();
                }
                else
                {
                    ApplyThresholds();
                }
            }
        }

        private MethodResult<CameraManagement> LoadCameraManagementEntity(Guid installationID, long entityID)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation != null)
            {
                EntityAgent entityAgent = installation.EntityAgent;
                if (entityAgent != null)
                {
                    return entityAgent.GetHeavyweightEntityByID<CameraManagement>(entityID);
                }
            }

            // Reached when the installation or its entity agent is missing.
            return new MethodResult<CameraManagement>(Error.Unknown);
        }

        private void LoadHeavyweightEntityForSelectedEntryCallback(Task<MethodResult<CameraManagement>> task)
        {
            // The callback can run on a pool thread, so it calls itself again through the
            // dispatcher and waits there before it touches the cursor, dialogs or collections.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task<MethodResult<CameraManagement>>>(LoadHeavyweightEntityForSelectedEntryCallback), task);
                return;
            }

            DelegateUtils.WaitCursor = false;

            // The exception is checked first because reading Result on a faulted task throws.
            if (task.Exception != null)
            {
                VmsDialogs.ShowError(SolneDor.TextResources.Resource1.Configuration_DeviceManagement_Threshold_ErrorMsg, "", new Error(ErrorCode.DEVICE_MANAGEMENT_LOAD_DATABASE_FAILED));
            }
            else if (task.Result.Result != Error.OK)
            {
                VmsDialogs.ShowError(SolneDor.TextResources.Resource1.Configuration_DeviceManagement_Threshold_ErrorMsg, "", task.Result.Result);
            }
            else
            {
                // The cache is updated only on success; after a failure the previous entity stays
                // cached and no thresholds are applied.
                CurrentDeviceManagement = task.Result.ReturnValue;
                ApplyThresholds();
            }
        }

        public void ApplyThresholds()
        {
            if (CurrentDeviceManagement != null)
            {
                // One thresholds view model is built from the cached entity and shared by every
                // row in Cameras; the Summary row is not included.
                var thresholds = new DeviceManagementThresholdsViewModel();
                thresholds.UpdateViewModel(CurrentDeviceManagement);
                Cameras.ForEach(c => c.ApplyThresholds(thresholds));
            }
        }

        /// <summary>
        /// Runs on the worker task; the model keeps what it loads, and RefreshCallback reads it
        /// later through GetDatabaseInfo.
        /// </summary>
        public void AsyncLoadDatabaseInfo(DeviceManagementInformationViewModel model, DeviceManagementInformationViewModel.TimeRange range)
        {
            model.LoadDatabaseInfo(range);
        }

        public void RefreshCallback(Task task)
        {
            // This runs before the thread check, so the wait cursor is cleared on the continuation
            // thread and again after the call is marshalled to the dispatcher.
            DelegateUtils.WaitCursor = false;
 
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task>(RefreshCallback), task);
                return;
            }

            // The data of a stale task is discarded, so only the newest refresh fills the
            // collections.
            if (task != PendingRefreshTask)
                return;

            // The data is read from the entry recorded for the pending task, not from the task
            // itself, which produces no result.
            MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>> result = PendingRefreshEntry.GetDatabaseInfo();

            if (result.Result != Error.OK)
            {
                // On failure the collections stay empty, as Refresh left them.
                OnError(result.Result);
                return;
            }

            Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>> tuple = result.ReturnValue;
            List<DeviceManagementInformationZone> zones = tuple.Item1;
            List<DeviceManagementInformationCamera> cameras = tuple.Item2;

            foreach (DeviceManagementInformationZone zone in zones)
            {
                Zones.Add(zone);
            }

            foreach (DeviceManagementInformationCamera camera in cameras)
            {
                // A row counts as the summary only if it has both the localized summary name and
                // the source ID -1; all other rows are listed as cameras.
                if (camera.Content.CameraName == SolneDor.TextResources.Resource1.DeviceManagementInformation_Summary && 
                    camera.Content.CameraSourceID == -1)
                    Summary.Add(camera);
                else
                    Cameras.Add(camera);
            }

            // Thresholds are applied after the camera rows are added, since ApplyThresholds only
            // touches rows already in Cameras.
            RefreshThresholdsAsync();
        }
        #endregion Load Database Information

        #region CSV-Export
        public MethodResult<UniversalReportDataModel> GenerateExport()
        {
            // Starts as Error.Unknown and becomes OK only when an entry is selected and it returns
            // non-null report data.
            MethodResult<UniversalReportDataModel> result = new MethodResult<UniversalReportDataModel>(Error.Unknown);
            if (SelectedEntry != null)
            {
                // The display name of the time range is passed along, so the export is labelled in
                // the user's language.
                result.ReturnValue = SelectedEntry.GenerateReportData(SelectedTimeRange.Name);
                if (result.ReturnValue!=null)
                result.Result = Error.OK;
            }
            return result;
        }
        #endregion
    }
}
