/*
 * Drives archive playback for a single camera grid object and keeps the player UI in step with it.
 * RegisterArchiveGridObject attaches the grid object, creates a MediaSourceAgent for its camera
 * and gives the UI one ArchiveProxyImpl. From then on, time changes from the grid object flow into
 * OnTimeChangedFromGridObject, which looks up the recorded or gap range around the time through
 * GetState and then pauses, shows a not-available overlay or jumps across gaps. GetState caches
 * one Range per grid object ID in States, and OnRangesUpdated clears that entry. A timer, once
 * started, refreshes ranges every 15 seconds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Media;

namespace SolneDor.Controls
{
    public class SingleArchiveControllerImpl : IArchiveController, IDisposable
    {
        #region Declaring Fields

        #region Public Fields
        /// <summary>
        /// Cache of the last looked-up range per grid object ID. Every access in this class locks
        /// it, because agent callbacks, the timer and UI calls all reach it.
        /// </summary>
        public IDictionary<long, Range> States { get; private set; }
        public bool IsLprMode { get; set; }
        /// <summary>
        /// Time reported by CurrentArchiveTime while no grid object is registered; it is -1 until
        /// set.
        /// </summary>
        public long StoredMediaTime { get; set; }
        #endregion

        #region Private Fields
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected ArchivePlayerUI PlayerUI;

        /// <summary>
        /// Direction of the last play request. The Speed setter uses it to give the grid object's
        /// speed the matching sign.
        /// </summary>
        private bool IsPlayForward = true;
        private ArchiveGridObject GridObject = null;
        private MediaSourceAgent MediaSourceAgent = null;
        /// <summary>
        /// Visible time range from SetVisibleTimeRange. It serves as the proxy's initial range, as
        /// the start time when registration starts playback, and as the fallback range in GetRange.
        /// </summary>
        private long StartTime = 0;
        private long StopTime = 0;
        private bool Disposed = false;
        private Timer UpdateTimer;

        /// <summary>
        /// Last time raised by FireArchiveTimeChanged. It starts at -1, so the first event fires
        /// unless the time itself is -1.
        /// </summary>
        private long PreviousArchiveTime = -1;

        private bool JumpGapsProperty = false;
        #endregion

        #endregion

        #region Constructs
        public SingleArchiveControllerImpl(ArchivePlayerUI player)
        {
            StoredMediaTime = -1;
            this.States = new SortedList<long, Range>();

            PlayerUI = player;
            UpdateTimer = new Timer();
            // The interval is 15 seconds. A System.Timers.Timer is created stopped, so refreshes
            // happen only between StartCyclicUpdateTimeranges and StopCyclicUpdateTimeranges.
            UpdateTimer.Interval = 15 * 1000;
            UpdateTimer.Elapsed += new ElapsedEventHandler(OnUpdateTimerElapsed);
        }

        /// <summary>
        /// Only the first call disposes the agent and timer; later calls do nothing. The grid
        /// object and its TimeChanged subscription are left as they are.
        /// </summary>
        public void Dispose()
        {
                if (Disposed == false)
                {
                    if (MediaSourceAgent != null)
                    {
                        MediaSourceAgent.Dispose();
                        MediaSourceAgent = null;
                    }
                    if (UpdateTimer != null)
                    {
                        UpdateTimer.Dispose();
                        UpdateTimer = null;
                    }
                    Disposed = true;
                }
        }
        #endregion

        /// <summary>
        /// Only stores the values. They take effect at the next registration and in GetRange when
        /// no recorded ranges exist.
        /// </summary>
        public void SetVisibleTimeRange(long start, long stop)
        {
            StartTime = start;
            StopTime = stop;
        }

        #region helper functions
        /// <summary>
        /// Overridable. Both GetArchiveMediaInfo overloads and RegisterArchiveGridObject obtain
        /// their agent through this method.
        /// </summary>
        protected virtual MediaSourceAgent CreateMediaSourceProxy(Guid installationID, long entityID)
        {
            InstallationAgent agent = InstallationManager.GetInstance().GetInstallation(installationID);
            EntityAgent entityAgent = agent.EntityAgent;

            return new MediaSourceAgent(installationID, entityID);
        }

        /// <summary>
        /// Called by the agent when its ranges change. Dropping the cached state for the registered
        /// object makes the next GetState rebuild it from the new ranges. If the current time then
        /// lies in no cumulated range, playback pauses and the not-available overlay is shown.
        /// </summary>
        private void OnRangesUpdated(ArchiveMediaInfo mediaProxy)
        {
            if (GridObject == null)
            {
                return;
            }

            // Invalidate state to force button state refresh.
            if (GridObject.CameraID == mediaProxy.EntityID)
            {
                lock (States)
                {
                    if (States.ContainsKey(GridObject.ID))
                    {
                        States.Remove(GridObject.ID);
                    }
                }
            }

            var isValid = false;
            if (MediaSourceAgent != null)
            {
                foreach (Range range in MediaSourceAgent.GetCumulatedRanges())
                {
                    if (range.Contains(CurrentArchiveTime) && range.Stop >= CurrentArchiveTime)
                    {
                        isValid = true;
                        break;
                    }
                }

                if (isValid == false)
                {
                    Pause();
                    GridObject.OnShowErrorOverlay(ImageOverlay.NotAvailable, new Uri(CameraGridObjectImpl.GetOverlayImageFilename(ImageOverlay.NotAvailable)));
                }
            }
        }

        #endregion

        #region IArchiveController Members

        /// <summary>
        /// Kept locally for OnTimeChangedFromGridObject and mirrored to the player UI.
        /// </summary>
        public bool JumpGaps
        {
            get
            {
                return this.JumpGapsProperty;
            }
            set
            {
                this.JumpGapsProperty = value;
                this.PlayerUI.JumpGaps = value;
            }
        }

        /// <summary>
        /// Always reads false; assignments are ignored.
        /// </summary>
        public bool Synchronized
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public float Speed
        {
            get
            {
                if (this.GridObject == null)
                {
                    return 1;
                }

                return this.GridObject.Speed;
            }
            // Gives the grid object's speed the sign of IsPlayForward, while the UI receives the
            // value as passed. While playing backward, 2 becomes -2 on the grid object and -2
            // stays -2; while playing forward, -2 becomes 2. Without a grid object nothing is
            // changed.
            set
            {
                if (this.GridObject == null)
                {
                    return;
                }

                if (this.IsPlayForward && value < 0)
                {
                    this.GridObject.Speed = value * -1.0f;
                }
                else if (this.IsPlayForward == false && value > 0)
                {
                    this.GridObject.Speed = value * -1.0f;
                }
                else
                {
                    this.GridObject.Speed = value;
                }

                if (PlayerUI.PlaybackSpeed != value)
                {
                    PlayerUI.PlaybackSpeed = value;
                }
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this.GridObject.IsPlaying;
            }
        }

        /// <summary>
        /// Reads the grid object's time, or StoredMediaTime when none is registered. The setter
        /// needs a registered grid object.
        /// </summary>
        public long CurrentArchiveTime
        {
            get
            {
                if (GridObject != null)
                {
                    return GridObject.Time;
                }
                else
                {
                    return StoredMediaTime;
                }
            }
            set
            {
                GridObject.Goto(GotoMode.Goto, value);
            }
        }

        /// <summary>
        /// Reads the same value as CurrentArchiveTime; only the setter differs, by using
        /// GotoForward.
        /// </summary>
        public long CurrentArchiveTimeNext
        {
            get
            {
                if (GridObject != null)
                {
                    return GridObject.Time;
                }
                else
                {
                    return StoredMediaTime;
                }
            }
            set
            {
                GridObject.Goto(GotoMode.GotoForward, value);
            }
        }

        public event Action<long> CurrentArchiveTimeChanged;

        public long SelectedCamID
        {
            get
            {
                return this.GridObject.CameraID;
            }
        }

        public event Action<long> SelectedCameraChanged;

        /// <summary>
        /// Does nothing without a registered grid object; otherwise it pauses both the grid object
        /// and the UI.
        /// </summary>
        public void Pause()
        {
            if (GridObject == null)
            {
                return;
            }

            GridObject.Pause();
            PlayerUI.OnPause();
        }

        public void StartPlayBackward()
        {
            try
            {
                if (PlayerUI == null)
                {
                    Log.Info("StartPlayBackward", "PlayerUI == null");
                    return;
                }
                if (GridObject == null)
                {
                    Log.Info("StartPlayBackward", "GridObject == null");
                    return;
                }



                // When no range is found the method returns before OnPlayBackward, so the UI state
                // is not changed.
                Range range = GetState(GridObject, GridObject.Time);
                if (range == null)
                {
                    Log.Info("StartPlayBackward", "Got no valid range");
                    return;
                }

                PlayerUI.OnPlayBackward();

                // Inside a recording, playback runs backward from the current time. At the
                // recording's first tick, or inside a gap, it starts one tick before the start of
                // the preceding range. Example with recordings [100,200] and [300,400]: at 300 the
                // range at 299 is the gap [201,299], so playback starts at 200. At a range
                // starting at 0 it pauses instead.
                if (range.IsRecording == true)
                {
                    if (GridObject.Time != range.Start)
                    {
                        SetGridObjectPlayBackward(GridObject, GridObject.Time);
                    }
                    else
                    {
                        // At a recording's first tick the range just before it decides the target.
                        // Two adjacent recordings are only logged and then handled like a gap.
                        range = GetState(GridObject, GridObject.Time - 1);
                        if (range == null)
                        {
                            Log.Info("StartPlayBackward", "GetState2 returns null");
                            return;
                        }

                        if (range.IsRecording == true)
                        {
                            Log.Info("StartPlayBackward", "Two adjacent ranges, both recordings");
                        }

                        if (range.Start > 0)
                        {
                            SetGridObjectPlayBackward(GridObject, range.Start - 1);
                        }
                        else
                        {
                            GridObject.Pause();
                            PlayerUI.OnPause();
                        }
                    }
                }
                else
                {
                    if (range.Start > 0)
                    {
                        SetGridObjectPlayBackward(GridObject, range.Start - 1);
                    }
                    else
                    {
                        GridObject.Pause();
                        PlayerUI.OnPause();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("StartPlayBackward", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Creates the agent lazily on first use and subscribes to its range updates. Later calls
        /// return that same agent whatever grid object or IDs are passed, and the other overload
        /// behaves the same way.
        /// </summary>
        public virtual ArchiveMediaInfo GetArchiveMediaInfo(ArchiveGridObject gridObject)
        {
            if (MediaSourceAgent == null)
            {
                MediaSourceAgent = CreateMediaSourceProxy(gridObject.InstallationID, gridObject.CameraID);
                MediaSourceAgent.OnRangesUpdated += OnRangesUpdated;
            }

            return MediaSourceAgent;
        }

        public virtual ArchiveMediaInfo GetArchiveMediaInfo(Guid installationID, long entityID)
        {
            if (MediaSourceAgent == null)
            {
                MediaSourceAgent = CreateMediaSourceProxy(installationID, entityID);
                MediaSourceAgent.OnRangesUpdated += OnRangesUpdated;
            }

            return MediaSourceAgent;
        }

        /// <summary>
        /// Wraps whatever grid object is currently registered, which may be null.
        /// </summary>
        public GridObjectManager GetGridObjectManager()
        {
            return new SingleGridObjectManager(GridObject);
        }

        public void TrimCaches()
        {
        }

        /// <summary>
        /// Goto and both step methods always leave the UI paused after moving the grid object.
        /// </summary>
        public void Goto(GotoMode mode, long time)
        {
            GridObject.Goto(mode, time);
            PlayerUI.OnPause();
        }

        public void StepForward()
        {
            GridObject.Goto(GotoMode.GotoForward);
            PlayerUI.OnPause();
        }

        public void StepBackward()
        {
            GridObject.Goto(GotoMode.GotoBackward);
            PlayerUI.OnPause();
        }

        public void AlarmForward()
        {
        }

        public void ExportAVI()
        {
        }

        /// <summary>
        /// Only starts the timer, so the first refresh comes after one full interval.
        /// </summary>
        public void StartCyclicUpdateTimeranges()
        {
            if (UpdateTimer != null)
            {
                UpdateTimer.Start();
            }
        }

        public void StopCyclicUpdateTimeranges()
        {
            if (UpdateTimer != null)
            {
                UpdateTimer.Stop();
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread, since no SynchronizingObject is set on the timer.
        /// </summary>
        private void OnUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            UpdateTimeranges();
        }

        public void BeginUpdateTimeranges()
        {
            // Runs the refresh on a background task so the caller does not wait for
            // BeginUpdateRanges.
            Task.Factory.StartNew(this.UpdateTimeranges);
        }

        public void UpdateTimeranges()
        {
            if (MediaSourceAgent != null)
            {
                MediaSourceAgent.BeginUpdateRanges();
            }
        }

        /// <summary>
        /// Unsubscribes before clearing the field, then gives the UI an empty list. The media agent
        /// and the cached States entries are kept.
        /// </summary>
        public void DeregisterArchiveGridObject()
        {
            if (GridObject != null)
            {
                GridObject.TimeChanged -= new Action<ArchiveGridObject, long>(this.OnTimeChangedFromGridObject);
                GridObject = null;
            }

            PlayerUI.Update(new global::System.Collections.Generic.List<ArchiveProxy>());
        }

        public void SetTimeForSlowDevice(long time, long id)
        {
        }

        /// <summary>
        /// The grid object and a new agent are set first, because the UI proxy, StartPlayForward
        /// and GetState all read them. This replaces any existing agent unconditionally, unlike the
        /// lazy GetArchiveMediaInfo. Ranges are requested last, after the events are raised.
        /// </summary>
        public void RegisterArchiveGridObject(ArchiveGridObject gridObject, bool startPlaying)
        {
            GridObject = gridObject;
            GridObject.TimeChanged += new Action<ArchiveGridObject, long>(this.OnTimeChangedFromGridObject);

            MediaSourceAgent = CreateMediaSourceProxy(gridObject.InstallationID, gridObject.CameraID);
            MediaSourceAgent.OnRangesUpdated += OnRangesUpdated;

            ArchiveProxyImpl p = new ArchiveProxyImpl(this, MediaSourceAgent, GridObject);
            // The proxy starts with the visible time range as its cumulated range.
            p.InitalCumulatedRange = new Range(StartTime, StopTime);
            List<ArchiveProxy> l = new List<ArchiveProxy>();
            l.Add(p);
            PlayerUI.Update(l);

            if (startPlaying == true)
            {
                StartPlayForward(StartTime);
            }

            // Raised after any playback start, so listeners get the time the grid object reports
            // at that point.
            FireArchiveTimeChanged();
            FireSelectedCameraChanged();

            MediaSourceAgent.UpdateRanges();
        }

        public void RegisterArchiveGridObject(ArchiveGridObject gridObject)
        {
            RegisterArchiveGridObject(gridObject, true);
        }

        /// <summary>
        /// Same logic as the parameterless overload, but starts from the given time. Inside a
        /// recording, playback runs from that time. At a recording's last tick or inside a gap, it
        /// starts one tick after the following range. Example with [100,200] and [300,400]: 200 and
        /// 250 both lead to the gap [201,299] and playback at 300. It pauses when that range
        /// reaches TimeConversion.MaxAsLong.
        /// </summary>
        public void StartPlayForward(long startTime)
        {
            try
            {
                if (GridObject == null)
                {
                    Log.Info("StartPlayBackward", "GridObject == null");
                    return;
                }


                Range range = GetState(GridObject, startTime);
                if (range == null)
                {
                    Log.Info("StartPlayForward", "GetState returns null");
                    return;
                }

                PlayerUI.OnPlayForward();
                // The UI's speed is applied first; SetGridObjectPlayForward then turns 0 into 1
                // and a negative speed into its absolute value.
                GridObject.Speed = PlayerUI.PlaybackSpeed;

                if (range.IsRecording == true)
                {
                    if (startTime != range.Stop)
                    {
                        SetGridObjectPlayForward(GridObject, startTime);
                    }
                    else
                    {
                        range = GetState(GridObject, startTime + 1);
                        if (range == null)
                        {
                            Log.Info("StartPlayForward", "GetState2 returns null");
                            return;
                        }

                        if (range.IsRecording == true)
                        {
                            Log.Info("StartPlayForward", "Two adjacent ranges, both recordings");
                        }

                        if (range.Stop < TimeConversion.MaxAsLong)
                        {
                            SetGridObjectPlayForward(GridObject, range.Stop + 1);
                        }
                        else
                        {
                            GridObject.Pause();
                            PlayerUI.OnPause();
                        }
                    }
                }
                else
                {
                    if (range.Stop != TimeConversion.MaxAsLong)
                    {
                        SetGridObjectPlayForward(GridObject, range.Stop + 1);
                    }
                    else
                    {
                        GridObject.Pause();
                        PlayerUI.OnPause();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("StartPlayForward", "Exception: " + ex);
            }
        }

        public void StartPlayForward()
        {
            try
            {
                if (GridObject == null)
                {
                    Log.Info("StartPlayForward", "GridObject == null");
                    return;
                }
                if (Log.IsDebugEnabled())
                {
                    Log.Info("StartPlayForward", string.Format("Speed = {0},  Time = {1} / {2}", GridObject.Speed, GridObject.Time, TimeConversion.LongToDateTime(GridObject.Time)));
                }

                Log.Info("StartPlayForward", string.Format("Speed = {0},  Time = {1} / {2}", GridObject.Speed, GridObject.Time, TimeConversion.LongToDateTime(GridObject.Time)));

                Range range = GetState(GridObject, GridObject.Time);
                if (range == null)
                {
                    Log.Info("StartPlayForward", "GetState returns null");
                    return;
                }

                PlayerUI.OnPlayForward();
                GridObject.Speed = PlayerUI.PlaybackSpeed;

                if (range.IsRecording == true)
                {
                    if (GridObject.Time != range.Stop)
                    {
                        SetGridObjectPlayForward(GridObject, GridObject.Time);
                    }
                    else
                    {
                        range = GetState(GridObject, GridObject.Time + 1);
                        if (range == null)
                        {
                            Log.Info("StartPlayForward", "GetState2 returns null");
                            return;
                        }

                        if (range.IsRecording == true)
                        {
                            Log.Info("StartPlayForward", "Two adjacent ranges, both recordings");
                        }

                        if (range.Stop < TimeConversion.MaxAsLong)
                        {
                            SetGridObjectPlayForward(GridObject, range.Stop + 1);
                        }
                        else
                        {
                            GridObject.Pause();
                            PlayerUI.OnPause();
                        }
                    }
                }
                else
                {
                    if (range.Stop != TimeConversion.MaxAsLong)
                    {
                        SetGridObjectPlayForward(GridObject, range.Stop + 1);
                    }
                    else
                    {
                        GridObject.Pause();
                        PlayerUI.OnPause();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("StartPlayForward", "Exception: " + ex);
            }
        }

        /// <summary>
        /// Fires only when there are listeners and the time differs from the last one raised, so
        /// repeated callbacks at the same time produce one event.
        /// </summary>
        protected void FireArchiveTimeChanged()
        {
            if (CurrentArchiveTimeChanged != null)
            {
                long time = CurrentArchiveTime;
                if (PreviousArchiveTime != time)
                {
                    PreviousArchiveTime = time;
                    CurrentArchiveTimeChanged.Invoke(time);
                }
            }
        }

        protected void FireSelectedCameraChanged()
        {
            if (this.SelectedCameraChanged != null)
            {
                this.SelectedCameraChanged(SelectedCamID);
            }
        }
        #endregion

        #region archive playbackhelpers
        /// <summary>
        /// Relies on ranges sorted by start. A range containing the time is returned as is. If the
        /// time falls before range i, a synthetic gap from the previous stop + 1 (or 0) to range
        /// i's start - 1 is returned. Past the last range, the gap ends at DateTime.MaxValue as a
        /// long. Example with [100,200],[300,400]: 250 gives [201,299], 50 gives [0,99] and 500
        /// gives [401,max]. With no ranges, the visible time range is returned.
        /// </summary>
        private Range GetRange(IList<Range> ranges, long time)
        {
            if (ranges == null || ranges.Count == 0)
            {
                return new Range(StartTime, StopTime);
            }

            for (int i = 0; i < ranges.Count; ++i)
            {
                if (ranges[i].Contains(time) == true)
                {
                    return ranges[i];
                }
                else
                {
                    if (ranges[i].Start > time)
                    {
                        if (i == 0)
                        {
                            return new Range(Guid.Empty, -1, false, 0, ranges[i].Start - 1);
                        }
                        else
                        {
                            return new Range(Guid.Empty, -1, false, ranges[i - 1].Stop + 1, ranges[i].Start - 1);
                        }
                    }
                }
            }

            return new Range(Guid.Empty, -1, false, ranges[ranges.Count - 1].Stop + 1, TimeConversion.DateTimeToLong(DateTime.MaxValue));
        }


        /// <summary>
        /// Returns the cached range while the time stays inside it. Otherwise it rebuilds the range
        /// from the agent's cumulated ranges, filtered by the grid object's restrictions if it has
        /// any, and replaces the cache entry. An empty cell (negative camera ID, not an offline
        /// viewer) gets Range.NoRecordingRange, which is not cached. The agent is queried while the
        /// States lock is held.
        /// </summary>
        private Range GetState(ArchiveGridObject gridObject, long time)
        {
            Range ret = null;
            lock (States)
            {
                if (States.ContainsKey(gridObject.ID) == true)
                {
                    ret = States[gridObject.ID];
                    if (time < ret.Start || time > ret.Stop)
                    {
                        ArchiveMediaInfo mediaProxy = GetArchiveMediaInfo(gridObject);
                        List<Range> ranges;
                        if (gridObject.HasRestrictions == true)
                        {
                            ranges = mediaProxy.GetCumulatedRanges(gridObject.Restrictions);
                        }
                        else
                        {
                            ranges = mediaProxy.GetCumulatedRanges();
                        }
                        ret = GetRange(ranges, time);
                        States.Remove(gridObject.ID);
                        States.Add(gridObject.ID, ret);
                    }
                }
                else
                {
                    if (gridObject.CameraID < 0 && !gridObject.IsOfflineViewerObject)
                    {
                        // Empty Cell
                        ret = Range.NoRecordingRange;
                    }
                    else
                    {
                        ArchiveMediaInfo mediaProxy = GetArchiveMediaInfo(gridObject);
                        List<Range> ranges;
                        if (gridObject.HasRestrictions == true)
                        {
                            ranges = mediaProxy.GetCumulatedRanges(gridObject.Restrictions);
                        }
                        else
                        {
                            ranges = mediaProxy.GetCumulatedRanges();
                        }
                        ret = GetRange(ranges, time);
                        States.Add(gridObject.ID, ret);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Sets the forward flag and makes the speed positive before playing from the time: 0
        /// becomes 1 and -2 becomes 2.
        /// </summary>
        private void SetGridObjectPlayForward(ArchiveGridObject gridObject, long time)
        {
            if (gridObject == null)
            {
                return;
            }

            IsPlayForward = true;

            if (gridObject.Speed == 0.0f)
            {
                gridObject.Speed = 1.0f;
            }
            else if (gridObject.Speed < 0.0f)
            {
                gridObject.Speed = -gridObject.Speed;
            }

            gridObject.Play(time);
        }

        /// <summary>
        /// Runs on each grid time change and decides by the speed sign and the range at the new
        /// time. Forward, at a recording's last tick, it jumps to the start of the next recording
        /// when JumpGaps is set and pauses otherwise. Inside a gap it pauses and, with JumpGaps,
        /// resumes after the gap. Backward mirrors this using range starts. Negative camera IDs are
        /// ignored.
        /// </summary>
        protected virtual void OnTimeChangedFromGridObject(ArchiveGridObject gridObject, long time)
        {
            if (gridObject.CameraID < 0)
            {
                return;
            }

            long newTime;

            Range r = GetState(gridObject, time);
            Range state = r;
            if (gridObject.Speed > 0)
            {
                if (state.IsRecording == true)
                {
                    if (state.Stop == time)
                    {
                        if (JumpGapsProperty == true)
                        {

                            r = GetState(gridObject, time + 1);
                            state = r;
                            if (state.Stop < TimeConversion.MaxAsLong)
                            {
                                newTime = state.Stop + 1;
                                SetGridObjectPlayForward(gridObject, newTime);
                            }
                            else
                            {
                                gridObject.Pause();
                                PlayerUI.OnPause();
                            }
                        }
                        else
                        {
                            gridObject.Pause();
                            PlayerUI.OnPause();
                        }
                    }
                    else
                    {
                        if (r.IsRecording == false || r.Stop == time)
                        {
                            gridObject.OnShowErrorOverlay(ImageOverlay.NotAvailable, new Uri(CameraGridObjectImpl.GetOverlayImageFilename(ImageOverlay.NotAvailable)));
                        }
                    }
                }
                else
                {
                    gridObject.Pause();
                    if (JumpGapsProperty == true)
                    {
                        if (state.Stop < TimeConversion.MaxAsLong)
                        {
                            newTime = state.Stop + 1;
                            // In the forward gap case the grid object is stopped before it replays
                            // from the gap's end; the backward case does not stop it.
                            gridObject.Stop();
                            SetGridObjectPlayForward(gridObject, newTime);
                        }
                    }
                }
            }
            else
            {
                if (state.IsRecording == true)
                {
                    if (state.Start == time)
                    {
                        if (JumpGapsProperty == true)
                        {
                            r = GetState(gridObject, time - 1);
                            state = r;
                            if (state.Start > 0)
                            {
                                newTime = state.Start - 1;
                                SetGridObjectPlayBackward(gridObject, newTime);
                            }
                            else
                            {
                                gridObject.Pause();
                                PlayerUI.OnPause();
                            }
                        }
                        else
                        {
                            gridObject.Pause();
                            PlayerUI.OnPause();
                        }
                    }
                    else
                    {
                        if (r.IsRecording == false || r.Start == time)
                        {
                            gridObject.OnShowErrorOverlay(ImageOverlay.NotAvailable, new Uri(CameraGridObjectImpl.GetOverlayImageFilename(ImageOverlay.NotAvailable)));
                        }
                    }
                }
                else
                {
                    gridObject.Pause();
                    if (JumpGapsProperty == true)
                    {
                        if (state.Start > 0)
                        {
                            newTime = state.Start - 1;
                            SetGridObjectPlayBackward(gridObject, newTime);
                        }
                    }
                }
            }

            // Raised on every callback with a non-negative camera ID, including ones that jumped;
            // repeats of the same time are filtered in FireArchiveTimeChanged.
            FireArchiveTimeChanged();
        }

        /// <summary>
        /// Backward counterpart of SetGridObjectPlayForward: it clears the forward flag and makes
        /// the speed negative, so 0 becomes -1 and 2 becomes -2.
        /// </summary>
        private void SetGridObjectPlayBackward(ArchiveGridObject gridObject, long time)
        {
            if (gridObject == null)
            {
                return;
            }

            IsPlayForward = false;

            if (gridObject.Speed == 0.0f)
            {
                gridObject.Speed = -1.0f;
            }
            else if (gridObject.Speed > 0.0f)
            {
                gridObject.Speed = -gridObject.Speed;
            }

            gridObject.Play(time);
        }

        /// <summary>
        /// Handles a time chosen in the UI. It always pauses first and looks up the range, which
        /// also refreshes the cached state; Delete stops there. A Goto into a recording goes
        /// straight there. In a gap, a step mode moves to just inside the gap's start (backward) or
        /// stop (forward), unless the gap begins at 0 or ends at MaxAsLong.
        /// </summary>
        public void OnTimeChangedFromUi(ArchiveGridObject gridObject, GotoMode mode, long time)
        {
            PlayerUI.OnPause();
            gridObject.Pause();

            Range state;
            state = GetState(gridObject, time);

            if (mode == GotoMode.Delete)
            {
                return;
            }

            if (mode == GotoMode.Goto)
            {
                if (state.IsRecording == true)
                {
                    gridObject.Goto(mode, time);
                }
                else
                {
                    if (gridObject is CameraGridObjectViewModel)
                    {
                        gridObject.OnShowErrorOverlay(ImageOverlay.NotAvailable, new Uri(CameraGridObjectImpl.GetOverlayImageFilename(ImageOverlay.NotAvailable)));
                    }

                    // Archive proxies are sent to the gap time itself; any other grid object gets
                    // Delete for that time instead.
                    if (gridObject is ArchiveProxy)
                    {
                        gridObject.Goto(mode, time);
                    }
                    else
                    {
                        gridObject.Goto(GotoMode.Delete, time);
                    }
                }
            }
            else
            {
                if (state.IsRecording == true)
                {
                    gridObject.Goto(mode, time);
                }
                else
                {
                    if (mode == GotoMode.GotoBackward)
                    {
                        if (state.Start > 0)
                        {
                            gridObject.Goto(GotoMode.GotoBackward, state.Start + 1);
                        }
                    }
                    else
                    {
                        if (state.Stop < TimeConversion.MaxAsLong)
                        {
                            gridObject.Goto(GotoMode.GotoForward, state.Stop - 1);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Always reports ranges as available, whatever installation or ID is passed.
        /// </summary>
        public bool AreRangesAvailable(Guid installationID, long id)
        {
            return true;
        }


        public void VisibleCamerasChanged()
        {
        }
    }
}
