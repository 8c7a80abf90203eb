/*
 * Shows the details of one licence-plate event in a detail panel: the plate text, group color,
 * alarm rows, master-data rows and the cameras and views of the event's lane. Picking a row moves
 * the archive to that event. Init must run first; it subscribes to installation events and enables
 * full updates. Update shows a given event directly, while ShowInfo looks up the selected camera's
 * nearest event in a one-day cache that is loaded on a worker task. Slow lookups run as tasks, and
 * their results are marshalled back to the Dispatcher thread before bound state is written.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Resource = SolneDor.TextResources.Resource1;

namespace SolneDor.Controls
{
    public partial class LprModeResultDetailsViewModel : DependencyObject
    {
        #region Dependency Properties

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LprModeResultDetailsViewModel));

        private static readonly DependencyProperty IsInitializedProperty =
            DependencyProperty.Register("IsInitialized", typeof(bool), typeof(LprModeResultDetailsViewModel));

        public static readonly DependencyProperty LicensePlateTextProperty =
            DependencyProperty.Register("LicensePlateText", typeof(string), typeof(LprModeResultDetailsViewModel));

        public static readonly DependencyProperty LicensePlateGroupColorProperty =
            DependencyProperty.Register("LicensePlateGroupColor", typeof(Color), typeof(LprModeResultDetailsViewModel));

        public static readonly DependencyProperty CameraNameProperty =
            DependencyProperty.Register("CameraName", typeof(string), typeof(LprModeResultDetailsViewModel));

        /// <summary>
        /// Selecting a row sets this property; its change callback moves the archive to the row's
        /// start time and raises SelectedCamOrViewChangedEvent. Item2 and Item3 are the row's start
        /// and end times.
        /// </summary>
        public static readonly DependencyProperty SelectedCamOrViewProperty =
            DependencyProperty.Register("SelectedCamOrView", typeof(Tuple<LightweightEntity,long,long>), typeof(LprModeResultDetailsViewModel),
                new PropertyMetadata(null, (d, e) => ((LprModeResultDetailsViewModel)d).OnSelectedCamOrViewChanged()));

        #endregion

        #region Events

        /// <summary>
        /// Receives the selected camera or view with the row's start time, or null and -1 when the
        /// selection is cleared.
        /// </summary>
        public delegate void SelectedCamChangedDelegate(LightweightEntity cam, long timeStamp);

        public event SelectedCamChangedDelegate SelectedCamOrViewChangedEvent;

        #endregion

        #region Fields

        /// <summary>
        /// Empty until Init. EntAgent and RecAgent resolve their installation through this ID on
        /// every access, so they follow the installation set by the last Init.
        /// </summary>
        private Guid InstallationID = Guid.Empty;

        private TimeInfoCache<LPREventData> LprEventCacheCurrentSelectedCam = new TimeInfoCache<LPREventData>();

        private bool InitDone;
        private LPREventData EventData;

        /// <summary>
        /// Passed to the cache's GetNearestObject as the window before and after the requested
        /// time, in the units of TimeAsLong, when ShowInfo looks for the event to show.
        /// </summary>
        private long DeltaBefore = 15000;
        private long DeltaAfter = 1500;

        /// <summary>
        /// The camera and time of the latest request, -1 until one arrives. The cache callback
        /// reads them so that it shows the newest request rather than the one that started the
        /// load.
        /// </summary>
        private long LastCamToBeShown = -1;

        private long LastTimestampToShow = -1;

        /// <summary>
        /// Kept so that ShowInfo can fall back to it when the cache has no event near the requested
        /// time.
        /// </summary>
        private LPREventData LastEventFromResultControl;

        /// <summary>
        /// Set by a click in the camera list before it moves the archive, so that the next ShowInfo
        /// call is skipped once instead of reloading the panel.
        /// </summary>
        private bool IgnoreEventFromController;
        #endregion

        #region Properties

        /// <summary>
        /// Row pairs of caption and value for the alarm and master-data lists; each camera row
        /// holds an entity with a start and an end time.
        /// </summary>
        public ObservableCollection<Tuple<string, string>> AlarmDetailsBinding { get; private set; }
        public ObservableCollection<Tuple<string, string>> MasterDataBinding { get; private set; }
        public ObservableCollection<Tuple<LightweightEntity, long, long>> ViewsAndCamsBinding { get; private set; }

        public string LicensePlateText
        {
            get { return GetValue(LicensePlateTextProperty) as string; }
            set { SetValue(LicensePlateTextProperty, value); }
        }

        public Color LicensePlateGroupColor
        {
            get { return (Color)GetValue(LicensePlateGroupColorProperty); }
            set { SetValue(LicensePlateGroupColorProperty, value); }
        }

        public string CameraName
        {
            get { return GetValue(CameraNameProperty) as string; }
            set { SetValue(CameraNameProperty, value); }
        }

        public Tuple<LightweightEntity, long, long> SelectedCamOrView
        {
            get { return GetValue(SelectedCamOrViewProperty) as Tuple<LightweightEntity,long,long>; }
            set
            {
                SetValue(SelectedCamOrViewProperty, value);
            }
        }

        public bool IsInitialized
        {
            get { return (bool) GetValue(IsInitializedProperty); }
            set { SetValue(IsInitializedProperty, value); }
        }

        private IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; }
        }

        private IRecognitionAgent RecAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent; }
        }

        #endregion

        #region Cache

        /// <summary>
        /// True while a load runs on a worker task. UpdateCaches drops new requests until the
        /// callback clears this flag on the Dispatcher thread.
        /// </summary>
        private bool CacheIsUpdating = false;
        /// <summary>
        /// -1 differs from any camera ID that ShowInfo accepts, so the first request always starts
        /// a load.
        /// </summary>
        private long CurrentSelectedCamID = -1;
        /// <summary>
        /// Holds the selected camera's events for one day; the callback replaces it with a new
        /// cache after each load.
        /// </summary>
        private TimeInfoCache<LPREventData> CurrentSelectedCamLprEventCache = new TimeInfoCache<LPREventData>();

        #endregion

        #region Constructor

        public LprModeResultDetailsViewModel()
        {
            AlarmDetailsBinding = new ObservableCollection<Tuple<string, string>>();
            MasterDataBinding = new ObservableCollection<Tuple<string, string>>();
            ViewsAndCamsBinding = new ObservableCollection<Tuple<LightweightEntity, long, long>>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows an event chosen in the result list and records it as the latest request, so a
        /// cache load already in progress shows this camera and time when it completes. Passes
        /// jumpToTime, so the first camera row is selected and the archive moves there.
        /// </summary>
        public void Update(LPREventData eventData)
        {
            LastEventFromResultControl = eventData;
            LastTimestampToShow = eventData.TimeAsLong;
            LastCamToBeShown = eventData.CamID;

            UpdateViewModel(eventData, true);
        }

        /// <summary>
        /// The handler is removed from the installation of the previous ID before the ID is
        /// replaced, so a repeated Init leaves a subscription on the new installation only. The ?.
        /// check skips the removal when no installation or event agent is returned. InitDone
        /// enables the full refresh in UpdateViewModel.
        /// </summary>
        public void Init(Guid installationId)
        {
            IsInitialized = true;

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);
            if (installation?.EventAgent != null)
            {
                installation.EventAgent.HeavyweightEventReceived -= EventAgent_HeavyweightEventReceived;
            }

            InstallationID = installationId;

            InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            InitDone = true;
        }

        /// <summary>
        /// Records the request before calling UpdateCaches, because a load that is already running
        /// ignores the call, and its callback then reads these fields.
        /// </summary>
        private void ShowInfo(long time, long camID)
        {
            EntAgent.GetLightweightEntity(camID);
            LastCamToBeShown = camID;
            LastTimestampToShow = time;
            UpdateCaches(time, camID);
        }

        /// <summary>
        /// Uses the camera selected in the LPR controller; a negative ID means none is selected,
        /// and nothing is shown. The flag is cleared after every call, so one click suppresses
        /// exactly one call.
        /// </summary>
        public void ShowInfo(long time)
        {
            if (IgnoreEventFromController == false)
            {
                long selectedCamID = ApplicationViewModel.ViewModel.LPRController.SelectedCamID;
                if (selectedCamID < 0)
                {
                    Log.Warn("ShowInfo", "No cam selected.");
                    return;
                }

                ShowInfo(time, selectedCamID);
            }

            IgnoreEventFromController = false;
        }

        /// <summary>
        /// Prefers the cached event nearest the time. If there is none, the last event from the
        /// result list is used when it lies within 2500 on either side. For example, time 100000
        /// accepts a last event at 98000 but not one at 97500. With neither, eventData stays null
        /// and the panel is cleared.
        /// </summary>
        private void ShowInfoAfterCacheUpdate(long time, long camID)
        {
            LPREventData eventData = null;
            var events = CurrentSelectedCamLprEventCache.GetNearestObject(time, DeltaBefore, DeltaAfter);
            if (events == null)
            {
                if (LastEventFromResultControl != null && (LastEventFromResultControl.TimeAsLong > time - 2500 && LastEventFromResultControl.TimeAsLong < time + 2500))
                {
                    eventData = LastEventFromResultControl;
                }
            }
            else
            {
                eventData = events;
            }

            UpdateViewModel(eventData, false);
        }

        /// <summary>
        /// Runs on the Dispatcher thread and re-invokes itself synchronously when called from a
        /// task. A null event clears the panel. Before Init, only the camera name is set. After
        /// Init, the plate, alarm rows, group color, master data and camera rows are refreshed, and
        /// the last three finish later through tasks.
        /// </summary>
        private void UpdateViewModel(LPREventData eventData, bool jumpToTime)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => UpdateViewModel(eventData, jumpToTime));
                return;
            }
            if (eventData == null)
            {
                ClearViewModel();
                return;
            }

            if (InitDone)
            {
                LicensePlateText = eventData.LP;
                InitAlarmData(eventData);
                InitCamsAndViewsDataAsync(eventData, jumpToTime);
                InitLprMasterDataAsync(eventData);
                InitGroupColorAsync(eventData.GroupID);
                // Stored so that a group change event can rerun Update with the event now on
                // screen.
                EventData = eventData;
            }

            var camera = EntAgent.GetLightweightEntity(eventData.CamID);
            if (camera != null)
            {
                CameraName = camera.Name;
            }
        }

        /// <summary>
        /// Calls the Init methods with null, which empties their collections.
        /// </summary>
        private void ClearViewModel()
        {
            LicensePlateText = "";
            InitAlarmData(null);
            InitCamsAndViewsDataAsync(null, false);
            InitLprMasterDataAsync(null);
            LicensePlateGroupColor = Colors.Transparent;
            EventData = null;
            CameraName = "";
        }

        /// <summary>
        /// Loads one calendar day of the camera's events around time, unless the cache already
        /// covers that camera and range. Start is midnight of the day of time, and stop is the next
        /// midnight. For the current day, stop is cut back: it keeps the cache's stop when time
        /// lies before it, so earlier times reuse the cache, and otherwise it becomes now, which
        /// forces a reload. For example, with now 14:00 and a cache stop of 13:00, a request for
        /// 10:00 reuses the cache, while one for 13:30 reloads up to 14:00.
        /// </summary>
        private void UpdateCaches(long time, long camID)
        {
            //if we are currently updating don't invoke an update.
            if (CacheIsUpdating)
            {
                return;
            }

            long now = TimeConversion.NowAsLong;
            long start = TimeConversion.DateTimeToLong(TimeConversion.LongToDateTime(time).Date);
            long stop = TimeConversion.DateTimeToLong((TimeConversion.LongToDateTime(time) + new TimeSpan(24, 0, 0)).Date);

            if (now < stop)
            {
                if (time < CurrentSelectedCamLprEventCache.Stop)
                {
                    stop = CurrentSelectedCamLprEventCache.Stop;
                }
                else
                {
                    stop = now;
                }
            }

            if (camID != CurrentSelectedCamID || start != CurrentSelectedCamLprEventCache.Start || stop != CurrentSelectedCamLprEventCache.Stop)
            {
                // The camera ID is stored before the load so that the callback can compare it with
                // LastCamToBeShown.
                CurrentSelectedCamID = camID;
                CacheIsUpdating = true;
                Task<MethodResult<IEnumerable<LPREventData>>> updateTask = new Task<MethodResult<IEnumerable<LPREventData>>>
                (() =>
                {
                    return GetLprEventsForCam(camID, start, stop);
                });

                updateTask.ContinueWith(task =>
                {
                   // The continuation runs on a pool thread; the callback moves itself to the
                   // Dispatcher thread.
                   UpdateCurrentCacheCallback(task.Result);
                });
                updateTask.Start();
            }
        }

        /// <summary>
        /// Clears the busy flag first so that the follow-up UpdateCaches call below is not dropped.
        /// A failed load is logged and reported in a dialog, and the cache is replaced either way.
        /// If the selection moved to another camera during the load, a new load is started for it;
        /// otherwise the latest requested time is shown from the new cache.
        /// </summary>
        private void UpdateCurrentCacheCallback(MethodResult<IEnumerable<LPREventData>> result)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => UpdateCurrentCacheCallback(result));
                return;
            }
            
            CacheIsUpdating = false;
            if (result.Result != Error.OK)
            {
                Log.Warn("UpdateCurrentCacheCallback", "Failed to retrieve event data from server with error: " + result.Result);
                VmsDialogs.ShowInfo(Resource.Lpr_Error_EventQueryMsg, "");
            }

            CurrentSelectedCamLprEventCache = new TimeInfoCache<LPREventData>();
            CurrentSelectedCamLprEventCache.SetObjects(result.ReturnValue);
            if (LastCamToBeShown != CurrentSelectedCamID)
            {
                UpdateCaches(LastTimestampToShow, LastCamToBeShown);
                return;
            }
            ShowInfoAfterCacheUpdate(LastTimestampToShow, LastCamToBeShown);
        }

        /// <summary>
        /// A change of plate groups reruns Update for the event on screen. This rebuilds the panel
        /// from it, fetches the group color again and moves the archive to it again.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            switch (obj.Type)
            {
                case EventType.LicensePlateGroupChanged:
                    if (EventData != null)
                    {
                        Update(EventData);
                    }
                    break;
            }
        }

        #region GroupColor Binding

        private void InitGroupColorAsync(long groupID)
        {
            Task initGroupColorTask = new Task(() => InitGroupColor(groupID));
            initGroupColorTask.Start();
        }

        /// <summary>
        /// Runs on a worker task. A group read that returns OK gives the group's display back
        /// color, or Transparent if no group is returned. A failed read falls back to the
        /// installation's color for unknown plates, and to Transparent if that read fails too.
        /// </summary>
        private void InitGroupColor(long groupID)
        {
            var lprGroupColor = Colors.Transparent;
            var group = EntAgent.GetHeavyweightEntityByID<LicensePlateGroup>(groupID);
            if (group.Result == Error.OK)
            {
                var licensePlateGroup = group.ReturnValue;

                if (licensePlateGroup != null)
                {
                    lprGroupColor = licensePlateGroup.DisplayBackColor;
                }
            }
            else
            {
                var defaultColor = RecAgent.GetUnknownPlatesBackColor();
                if (defaultColor.Result == Error.OK)
                {
                    lprGroupColor = defaultColor.ReturnValue;
                }
                else
                {
                    lprGroupColor = Colors.Transparent;
                }
            }
            UpdateGroupColorBinding(lprGroupColor);
        }

        private void UpdateGroupColorBinding(Color groupColor)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => UpdateGroupColorBinding(groupColor));
                return;
            }

            LicensePlateGroupColor = groupColor;
        }

        #endregion

        #region AlarmData

        /// <summary>
        /// Rebuilds the rows in the order date, time, group, country and confidence, with the date
        /// and time in the current culture's short date and long time patterns. An empty group name
        /// in the event is resolved through the group ID, and a missing group entity shows the
        /// unknown-group text. Confidence gets a percent sign, so 87 becomes 87%.
        /// </summary>
        private void InitAlarmData(LPREventData eventData)
        {
            if (eventData == null)
            {
                AlarmDetailsBinding.Clear();
                return;
            }

            AlarmDetailsBinding.Clear();
            Tuple<string, string> date = new Tuple<string, string>(Resource.LPR_Mode_ResultDetails_Date,
                eventData.Time.ToString("d"));
            Tuple<string, string> time = new Tuple<string, string>(Resource.LPR_Mode_ResultDetails_Time,
                eventData.Time.ToString("T"));

            Tuple<string, string> group;
            if (eventData.GroupName.Equals(string.Empty))
            {
                var groupEntity = InstallationManager.GetLightweightEntity(InstallationID, eventData.GroupID);
                if (groupEntity != null)
                {
                    group = new Tuple<string, string>(Resource.LPR_Mode_QueryDialog_Group,
                        groupEntity.Name);
                }
                else
                {
                    group = new Tuple<string, string>(Resource.LPR_Mode_QueryDialog_Group,
                        Resource.LPR_UnknownGroup);
                }
            }
            else
            {
                group = new Tuple<string, string>(Resource.LPR_Mode_QueryDialog_Group,
                    eventData.GroupName);
            }

            Tuple<string, string> country = new Tuple<string, string>(Resource.LPR_Mode_QueryDialog_Country,
                CountryCodeUtils.GetAbbreviation(eventData.CountryCode));

            Tuple<string, string> confidence = new Tuple<string, string>(Resource.LPR_Mode_ResultDetails_Confidence,
                eventData.Confidence + "%");
            AlarmDetailsBinding.Add(date);
            AlarmDetailsBinding.Add(time);
            if (group != null)
            {
                AlarmDetailsBinding.Add(group);
            }
            AlarmDetailsBinding.Add(country);
            AlarmDetailsBinding.Add(confidence);
        }

        #endregion

        #region CamsAndViewsData

        /// <summary>
        /// Clears the rows at once on the calling thread. A null event also pushes an empty list;
        /// otherwise the rows are built on a worker task.
        /// </summary>
        private void InitCamsAndViewsDataAsync(LPREventData eventData, bool jumpToTime)
        {
            ViewsAndCamsBinding.Clear();
            if (eventData == null)
            {
                UpdateCamsAndViewsDataBinding(new Collection<Tuple<LightweightEntity, long, long>>());
                return;
            }
            Task initGroupColorTask = new Task(() => InitCamsAndViewsData(eventData, jumpToTime));
            initGroupColorTask.Start();
        }

        /// <summary>
        /// The rows of the event: its camera, then the other cameras and the views (layers) of its lane, each from the
        /// lane's pre-trigger time before the event to its post-trigger time after it. With jumpToTime the first row is
        /// selected, which takes the archive to the event.
        /// </summary>
        private void InitCamsAndViewsData(LPREventData eventData, bool jumpToTime)
        {
            var camsAndViews = new Collection<Tuple<LightweightEntity, long, long>>();
            long start = eventData.TimeAsLong;
            long stop = eventData.TimeAsLong;
            LPRLane lane = null;
            try
            {
                // Only positive lane IDs are looked up; a failed lookup is logged, and the event
                // is treated as having no lane.
                lane = eventData.LaneID > 0 ? RecAgent.GetLprLane(eventData.LaneID) : null;
            }
            catch (Exception ex)
            {
                Log.Warn("InitCamsAndViewsData", "Lane " + eventData.LaneID + " not read: " + ex.Message);
            }
            if (lane != null)
            {
                // Widens the range by the lane's trigger times. For example, an event at 100000
                // with pre-trigger 5000 and post-trigger 3000 gives rows from 95000 to 103000;
                // without a lane, both ends are the event time.
                start -= lane.PreTriggerTime;
                stop += lane.PostTriggerTime;
            }

            // The event's camera comes first, and Distinct keeps the first occurrence of each ID,
            // so it stays first even when the lane lists it again. IDs without a lightweight
            // entity are left out.
            var ids = new List<long> { eventData.CamID };
            if (lane != null)
            {
                ids.AddRange(lane.Cams ?? new List<long>());
                ids.AddRange(lane.Layers ?? new List<long>());
            }
            foreach (long id in ids.Distinct())
            {
                LightweightEntity entity = EntAgent.GetLightweightEntity(id);
                if (entity != null)
                {
                    camsAndViews.Add(new Tuple<LightweightEntity, long, long>(entity, start, stop));
                }
            }

            UpdateCamsAndViewsDataBinding(camsAndViews);
            if (jumpToTime && camsAndViews.Count > 0)
            {
                // Setting the selection on the Dispatcher thread triggers
                // OnSelectedCamOrViewChanged, which moves the archive to the first row's start
                // time.
                Dispatcher.Invoke(() => SelectedCamOrView = camsAndViews[0]);
            }
        }

        /// <summary>
        /// A camera's plate events of a time range, as the result list shows them.
        /// </summary>
        private MethodResult<IEnumerable<LPREventData>> GetLprEventsForCam(long camID, long start, long stop)
        {
            // An error code is passed on without events, and a null list becomes an empty one.
            // ToList converts all records on the worker task, before the callback reaches the
            // Dispatcher thread.
            MethodResult<List<LprEventData>> result = RecAgent.GetLprEventDataForCam(null, camID, start, stop);
            if (result.Result != Error.OK)
            {
                return new MethodResult<IEnumerable<LPREventData>>(result.Result);
            }
            IEnumerable<LPREventData> events = (result.ReturnValue ?? new List<LprEventData>()).Select(ToLprEvent).ToList();
            return new MethodResult<IEnumerable<LPREventData>>(events);
        }

        private static LPREventData ToLprEvent(LprEventData data)
        {
            // Takes the record's first group name and first group ID, using an empty name and -1
            // when none is given; the name fills two positions, and the other fixed positions get
            // -1 or an empty string.
            return new LPREventData(
                data.GroupNames?.FirstOrDefault() ?? "", data.GroupIds?.Count > 0 ? data.GroupIds[0] : -1,
                data.LaneName, data.LaneId, -1, data.TriggerId, data.LP, data.GroupNames?.FirstOrDefault() ?? "",
                data.CameraId, data.TimeAsLong, "", data.CameraName, data.Confidence, data.Unknown, -1, data.CountryCode);
        }

        private void UpdateCamsAndViewsDataBinding(Collection<Tuple<LightweightEntity, long, long>> camsAndViews)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => UpdateCamsAndViewsDataBinding(camsAndViews));
                return;
            }

            // Clears before adding, so rows of an earlier event never remain beside the new ones.
            ViewsAndCamsBinding.Clear();
            ViewsAndCamsBinding.AddRange(camsAndViews);
        }
        #endregion

        #region LPR Master Data

        /// <summary>
        /// A null event empties the master-data rows; otherwise the lookup by plate runs on a
        /// worker task.
        /// </summary>
        private void InitLprMasterDataAsync(LPREventData eventData)
        {
            if (eventData == null)
            {
                UpdateLprMasterDataBinding(new Collection<Tuple<string, string>>());
                return;
            }

            Task initLprMasterDataTask = new Task(() => InitLprMasterData(eventData));
            initLprMasterDataTask.Start();
        }

        private void InitLprMasterData(LPREventData eventData)
        {
            var masterDataResult = RecAgent.GetLprMasterData(eventData.LP);

            InitLprMasterDataSync(masterDataResult);
        }

        /// <summary>
        /// IsInitialized reflects the lookup: false when it fails, true when it succeeds without
        /// master data, and otherwise whether the recognition header is present. Rows are replaced
        /// only when both data and header exist, so in the other cases the rows of the previous
        /// event remain.
        /// </summary>
        private void InitLprMasterDataSync(MethodResult<LprMasterData> masterDataResult)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => InitLprMasterDataSync(masterDataResult));
                return;
            }

            if (masterDataResult.Result == Error.OK)
            {
                var list = new Collection<Tuple<string, string>>();
                if (masterDataResult.ReturnValue != null)
                {
                    var data = masterDataResult.ReturnValue;
                    RecognitionDataHeader dataHeader = RecAgent.Header;
                    IsInitialized = dataHeader != null;
                    if (dataHeader != null)
                    {
                        var genericFieldProps = dataHeader.GenericFieldProperties.ToList();
                        string genericFieldTitle = "";
                        string genericFieldText = "";
                        // Pairs each header field title with the generic field at the same index,
                        // uses an empty value where the data has fewer fields, and skips untitled
                        // fields. For example, titles Owner, empty and Unit with fields A and B
                        // give the rows Owner A and Unit with an empty value.
                        for (int i = 0; i < genericFieldProps.Count; i++)
                        {
                            genericFieldTitle = genericFieldProps[i].Title;
                            genericFieldText = data.GenericFields != null && i < data.GenericFields.Count ? data.GenericFields[i] : "";
                            if (genericFieldTitle != "")
                            {
                                var item = new Tuple<string, string>(genericFieldTitle, genericFieldText);
                                list.Add(item);
                            }
                        }
                        UpdateLprMasterDataBinding(list);
                    }
                }
                else
                {
                    IsInitialized = true;
                    // dont update viewmodel
                    return;
                }
            }
            else
            {
                IsInitialized = false;
            }
        }

        private void UpdateLprMasterDataBinding(Collection<Tuple<string, string>> masterDataItems)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => UpdateLprMasterDataBinding(masterDataItems));
                return;
            }

            MasterDataBinding.Clear();
            MasterDataBinding.AddRange(masterDataItems);
        }
        #endregion

        /// <summary>
        /// Moves the archive to the selected row's start time on this view model's installation,
        /// then raises the event even when the selection was cleared.
        /// </summary>
        private void OnSelectedCamOrViewChanged()
        {
            if (SelectedCamOrView != null)
            {
                JumpToEventInArchive(InstallationID, SelectedCamOrView.Item1.ID, SelectedCamOrView.Item2);
            }
            RaiseSelectedCamOrViewChanged();
        }

        private void RaiseSelectedCamOrViewChanged()
        {
            if (SelectedCamOrViewChangedEvent != null)
            {
                if (SelectedCamOrView != null)
                {
                    SelectedCamOrViewChangedEvent(SelectedCamOrView.Item1, SelectedCamOrView.Item2);
                }
                else
                {
                    SelectedCamOrViewChangedEvent(null, -1);
                }
            }
        }

        /// <summary>
        /// Climbs from the clicked element to its row presenter and uses the element's index among
        /// the presenter's visual descendants as the column: 0 and 1 jump to the selected row's
        /// start time, and 2 to its end time. It acts on SelectedCamOrView and sets the ignore flag
        /// for any row click while a selection exists, so the next ShowInfo call is skipped.
        /// </summary>
        public void CameraListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // iterate the visual tree
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;
            while ((originalSource != null) && !(originalSource is GridViewRowPresenter))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource == null)
                return;

            if (originalSource is GridViewRowPresenter)
            {
                int visualItemIdx =
                    (originalSource as GridViewRowPresenter).GetVisualDescendents<UIElement>()
                        .ToList()
                        .FindIndex(item => (object)item == e.OriginalSource);

                if (SelectedCamOrView != null)
                {
                    IgnoreEventFromController = true;
                    switch (visualItemIdx)
                    {
                        case 0: // cam name
                            JumpToEventInArchive(SelectedCamOrView.Item1.InstallationID, SelectedCamOrView.Item1.ID, SelectedCamOrView.Item2);
                            break;
                        case 1: // start time
                            JumpToEventInArchive(SelectedCamOrView.Item1.InstallationID, SelectedCamOrView.Item1.ID, SelectedCamOrView.Item2);
                            break;
                        case 2: // end time
                            JumpToEventInArchive(SelectedCamOrView.Item1.InstallationID, SelectedCamOrView.Item1.ID, SelectedCamOrView.Item3);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the controller's time ranges before moving it to the time, then shows the
        /// camera's LPR grid layer: an existing window holding it is brought to the front, and
        /// otherwise the layer is opened.
        /// </summary>
        private void JumpToEventInArchive(Guid installationID, long camID, long timeOfOccurence)
        {
            ApplicationViewModel.ViewModel.LPRController.UpdateTimeranges();
            ApplicationViewModel.ViewModel.LPRController.Goto(GotoMode.TIME, timeOfOccurence);

            var window = ApplicationViewModel.ViewModel.GetContainingWindowForGridLayer(installationID, camID,
                DisplayMode.LPR);

            if (window != null)
            {
                ApplicationViewModel.ViewModel.BringToFrontGridLayer(installationID, camID, DisplayMode.LPR, window.WindowIndex);
            }
            else
            {
                ApplicationViewModel.ViewModel.ShowGridLayer(installationID, camID, DisplayMode.LPR, -1);
            }
        }
        #endregion
    }


}
