/*
 * Presents database statistics for one camera-management entity chosen from a list filtered by the
 * user's configuration rights, over a selectable time range. The list of entries comes from
 * AddInstallation. Changing the selection or the time range runs Refresh, which clears the Zones,
 * Cameras and Summary collections and loads the data on a background task. RefreshCallback then
 * fills those collections on the UI thread and starts RefreshThresholdsAsync, which loads the
 * matching CameraManagement entity once, caches it, and applies its thresholds to every camera
 * row. Only the task stored in _refreshTask may publish its results, so an older load that
 * finishes late is dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.ViewModels.DataExport;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels {
    /// <summary>
    /// The view model for the device management information panel. This class is a 
    /// list of view models to all configured device management components. It offers
    /// and operation <see cref="Refresh"/> which causes the currently selected 
    /// device management component to gather up to date database information.
    /// </summary>
    public class DeviceManagementInformationListViewModel : AbstractEntityListViewModel<DeviceManagementInformationViewModel>
    {
        #region Constructors
        /// <summary>
        /// Constructor for this object.
        /// </summary>
        /// <param name="onError">A callback function if an error occured on setting the initial data. </param>
        /// <param name="entity"></param>
        public DeviceManagementInformationListViewModel(Action<Error> onError, LightweightEntity entity)
        {
            // The collections are created before the SelectedTimeRange assignment below, because
            // that setter runs Refresh and Refresh clears them.
            Zones = new ObservableCollection<DeviceManagementInformationZone>();
            Cameras = new ObservableCollection<DeviceManagementInformationCamera>();
            Summary = new ObservableCollection<DeviceManagementInformationCamera>();

            _onError = onError;
            // The base constructor runs before this body, so any OnChange call that arrives
            // earlier sees false and does nothing.
            _initialized = true;

            // The Refresh and CSV export buttons stay disabled until a load completes.
            SetEnabledFlag(false);

            // init selectable time ranges
            TimeRanges = new[]
                         {
                             new TimeRangeItem(TimeRange.Last24Hours),
                             new TimeRangeItem(TimeRange.Last7Days),
                             new TimeRangeItem(TimeRange.Last30Days),
                         };

            // finally update the selected time range
            SelectedTimeRange = TimeRanges.First(tr => tr.TimeRange == ConfigurationManager.Conf.MDBStatisticsTimeRange);

            // Preselects the entry that has the same installation ID and entity ID; if there is no
            // match, the selection stays as it was.
            if (entity != null)
            {
                var model = Elements.Find(m => m.InstallationID.Equals(entity.InstallationID) && m.ID == entity.ID);
                if (model != null)
                {
                    SelectedEntry = model;
                }
            }
            Statistics = new StatisticsInfoColumnCollection(ConfigurationManager.Conf.StatisticIdsOrder, !ConfigurationManager.Conf.StatisticIdsOrderAlreadyUpdatedForDefaultVisibility);
            ConfigurationManager.Conf.StatisticIdsOrderAlreadyUpdatedForDefaultVisibility = true;
            GridViewHeadersColumns = Statistics.GetAllDefinedColumns().ToList();
        }

        /// <summary>
        /// Holds every column that Statistics defines, captured once when the view model is built.
        /// </summary>
        public List<GridViewColumnInfo> GridViewHeadersColumns { get; }

        public StatisticsInfoColumnCollection Statistics
        {
            get => statistics;
            set => Set(ref statistics, value, nameof(Statistics));
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Invoked if the the list is initialized with items of a new installation.
        /// </summary>
        /// <param name="installationID">The current installation ID.</param>
        protected override void AddInstallation(Guid installationID)
        {
            // The list takes only CameraManagement entities, and the loop keeps those whose branch
            // the current user has configuration rights on.
            var cameraManagements = InstallationManager
                .GetInstance()
                .GetInstallation(installationID)
                .EntityAgent.GetLightweightEntitiesByType(EntityType.CameraManagement);

            foreach (var cameraManagement in cameraManagements)
            {
                if (cameraManagement.GetBranch().HasCurrentUserConfigurationRightsOnBranch())
                {
                    Elements.Add(new DeviceManagementInformationViewModel(cameraManagement));
                }
            }
        }

        /// <summary>
        /// Raised up if the list has changed.
        /// Refreshes the database information of the selected device management.
        /// </summary>
        protected override void OnChange()
        {
            // Blocks refreshes that the base class triggers while the object is still being
            // constructed.
            if (!_initialized) return;

            var error = Refresh();
            if (error != Error.OK)
                _onError(error);
        }
        #endregion

        public TimeRangeItem[] TimeRanges { get; }

        public TimeRangeItem SelectedTimeRange
        {
            get => _selectedTimeRange;
            set
            {
                // The first assignment always passes this check because the field starts as null,
                // so construction always triggers one Refresh.
                if (_selectedTimeRange != value)
                {
                    _selectedTimeRange = value;

                    var error = Refresh();
                    if (error != Error.OK)
                    {
                        _onError(error);
                    }
                    RaisePropertyChanged(nameof(SelectedTimeRange));
                    // The chosen range is written back to the configuration, and the constructor
                    // reads it from there the next time the view model is built.
                    ConfigurationManager.Conf.MDBStatisticsTimeRange = value.TimeRange;
                }
            }
        }
        
        public bool RefreshEnabled
        {
            get => _refreshEnabled;
            set => Set(ref _refreshEnabled, value, nameof(RefreshEnabled));
        }

        public bool CsvExportEnabled
        {
            get => _csvExportEnabled;
            set => Set(ref _csvExportEnabled, value, nameof(CsvExportEnabled));
        }

        public ObservableCollection<DeviceManagementInformationZone> Zones { get; }
        public ObservableCollection<DeviceManagementInformationCamera> Cameras { get; }
        public ObservableCollection<DeviceManagementInformationCamera> Summary { get; }
        
        /// <summary>
        /// Refresh returns Error.OK every time; errors that happen during loading are reported
        /// later through _onError in RefreshCallback.
        /// </summary>
        public Error Refresh()
        {
            SetEnabledFlag(false);
            // Setting this to null first means the callback of any load that is still running will
            // not match _refreshTask and will be ignored.
            _refreshTask = null;
            Zones.Clear();
            Cameras.Clear();
            Summary.Clear();
            if (SelectedEntry != null)
            {
                // Copies the entry and the range into locals so the background task keeps using
                // the values from when it started, even if the selection changes.
                var entry = SelectedEntry;
                var range = SelectedTimeRange.TimeRange;

                var task = new Task(() =>
                {
                    DelegateUtils.WaitCursor = true;
                    AsyncLoadDatabaseInfo(entry, range);
                });
                // The continuation runs when the task finishes, including when the task throws, so
                // the wait cursor is always reset.
                task.ContinueWith(RefreshCallback);
                _refreshTask = task;
                _refreshEntry = entry;
                task.Start();
            }

            return Error.OK;
        }

        public void RefreshThresholdsAsync()
        {
            if (SelectedEntry != null)
            {
                // The entity is fetched again only when the selected installation ID or entity ID
                // differs from the cached one; otherwise the cached thresholds are applied at
                // once.
                if (_currentDeviceManagement == null ||
                    _currentDeviceManagement.InstallationID != SelectedEntry.InstallationID ||
                    _currentDeviceManagement.ID != SelectedEntry.ID)
                {
                    DelegateUtils.WaitCursor = true;

                    var installationID = SelectedEntry.InstallationID;
                    var id = SelectedEntry.ID;

                    var task = new Task<MethodResult<CameraManagement>>(() =>
                    {
                        return LoadCameraManagementEntity(installationID, id);
                    });
                    task.ContinueWith(LoadHeavyweightEntityForSelectedEntryCallback);
                    task.Start();
                }
                else ApplyThresholds();
            }
        }

        private MethodResult<CameraManagement> LoadCameraManagementEntity(Guid installationID, long entityID)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation?.EntityAgent != null)
            {
                return installation.EntityAgent.GetHeavyweightEntityByID<CameraManagement>(
                    entityID,
                    null);
            }

            // Returned when the installation or its entity agent cannot be found.
            return new MethodResult<CameraManagement>(Error.Unknown);
        }

        private void LoadHeavyweightEntityForSelectedEntryCallback(Task<MethodResult<CameraManagement>> task)
        {
            // The continuation runs off the UI thread, so the method calls itself again through
            // DelegateUtils.Invoke before it touches dialogs or the cache.
            if (!DelegateUtils.CheckAccess())
                DelegateUtils.Invoke(
                   new Action<Task<MethodResult<CameraManagement>>>(LoadHeavyweightEntityForSelectedEntryCallback),
                   task);
            else
            {
                DelegateUtils.WaitCursor = false;
                // If the load threw, reading task.Result would throw again, so the exception is
                // checked before the result.
                if (task.Exception != null)
                {
                    VmsDialogs.ShowError(Resource1.Configuration_DeviceManagement_Threshold_ErrorMsg, "", new Error(ErrorCode.DeviceManagement_GetStatisticsFailed));
                }
                else if (task.Result.Result != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.Configuration_DeviceManagement_Threshold_ErrorMsg, "", task.Result.Result);
                }
                else
                {
                    _currentDeviceManagement = task.Result.ReturnValue;
                    ApplyThresholds();
                }
            }
        }

        /// <summary>
        /// Thresholds are applied only to the Cameras rows and never to the Summary rows.
        /// </summary>
        public void ApplyThresholds()
        {
            if (_currentDeviceManagement != null)
            {
                var thresholds = new DeviceManagementThresholdsViewModel();
                thresholds.UpdateViewModel(_currentDeviceManagement);
                Cameras.ForEach(c => c.ApplyThresholds(thresholds));
            }
        }

        public void AsyncLoadDatabaseInfo(DeviceManagementInformationViewModel model, TimeRange range)
        {
            model.LoadDatabaseInfo(range);
        }

        public void RefreshCallback(Task task)
        {
            DelegateUtils.WaitCursor = false;
            if (!DelegateUtils.CheckAccess())
                DelegateUtils.Invoke(
                    new Action<Task>(RefreshCallback),
                    task);
            else
            {
                if (task != _refreshTask) return;
                // The data is read from the entry that the background task loaded; Item1 holds the
                // zones and Item2 the cameras.
                var result = _refreshEntry.GetDatabaseInfo();
                if (result.Result != Error.OK)
                {
                    _onError(result.Result);
                    SetEnabledFlag(true);
                    return;
                }

                var lists = result.ReturnValue;
                var zonesList = lists.Item1;
                var camerasList = lists.Item2;

                foreach (var z in zonesList) Zones.Add(z);

                foreach (var c in camerasList)
                {
                    // The summary row is the one whose camera name equals the localized summary
                    // text and whose source ID is -1; every other row counts as a camera.
                    if (c.Content.CameraName == Resource1.DeviceManagementInformation_Summary && c.Content.CameraSourceID == -1)
                    {
                        Summary.Add(c);
                    }
                    else
                    {
                        Cameras.Add(c);
                    }
                }

                // Thresholds can only be applied after Cameras has been filled.
                RefreshThresholdsAsync();
                SetEnabledFlag(true);
            }
        }

        private void SetEnabledFlag(bool flag)
        {
            CsvExportEnabled = flag;
            RefreshEnabled = flag;
        }

        /// <summary>
        /// The result stays Error.Unknown when nothing is selected or when no report data is
        /// produced.
        /// </summary>
        public MethodResult<UniversalReportDataModel> GenerateExport()
        {
            var retVal = new MethodResult<UniversalReportDataModel>(Error.Unknown);
            if (SelectedEntry != null)
            {
                retVal.ReturnValue = SelectedEntry.GenerateReportData(SelectedTimeRange.Name);
                if (retVal.ReturnValue != null)
                {
                    retVal.Result = Error.OK;
                }
            }

            return retVal;
        }

        #region private data
        private TimeRangeItem _selectedTimeRange;
        private bool _refreshEnabled;
        private bool _csvExportEnabled;
        private readonly Action<Error> _onError;
        private readonly bool _initialized;
        CameraManagement _currentDeviceManagement;
        private Task _refreshTask;
        private DeviceManagementInformationViewModel _refreshEntry;
        StatisticsInfoColumnCollection statistics;
        #endregion
    }
}
