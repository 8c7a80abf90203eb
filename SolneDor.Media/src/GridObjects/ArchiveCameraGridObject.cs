/*
 * Wraps a camera grid object for archive playback. It switches the wrapped object into archive
 * mode and keeps its recorded ranges fresh through an IArchiveMediaInfo that a timer refreshes. It
 * also checks each requested time against a user restriction check before passing playback calls
 * on. Goto, InitializeStartPosition, Play and RequestArchiveFrames depend on range data; a call
 * made before ranges arrive is parked in a single slot under a lock and replayed from
 * OnRangesUpdated. Times outside the known ranges get a virtual range or have their mode switched
 * to Play, and repeated misses show a not-available overlay. Events from the wrapped object are
 * re-raised with this wrapper as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Disposes the media info it is given, along with its refresh timer; the wrapped grid object
    /// is only unsubscribed, not disposed.
    /// </summary>
    public class ArchiveCameraGridObject : IArchiveGridObject, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ArchiveCameraGridObject));

        private readonly IArchiveMediaInfo _archiveMediaInfo;
        private readonly IArchiveTimeRestrictionCheck _restrictionCheck;

        private readonly ICameraGridObject _gridObject;
        /// <summary>
        /// Not readonly because the elapsed handler sets it to null after an
        /// ObjectDisposedException, which stops further restarts and makes Dispose skip it.
        /// </summary>
        private Timer _updateRangesTimer;

        /// <summary>
        /// Holds the single call parked until ranges arrive and is guarded by
        /// _delayedExecutionLock. A newer parked call replaces the older one, so only the last such
        /// request is replayed.
        /// </summary>
        private Action _executeAfterRangesReceived = null;
        /// <summary>
        /// Set first in Dispose so that a timer callback already running returns without updating
        /// ranges or restarting the timer.
        /// </summary>
        private bool _isDisposing;
        /// <summary>
        /// Armed by the first miss in ShowNoImageOverlay and cleared by a hit in IsTimeInRange, so
        /// the overlay appears only from the second consecutive miss on.
        /// </summary>
        private bool _firstTimeNotInRange;

        /// <summary>
        /// Starts true. Play and the frame requests set it back to true without raising
        /// IsInRangeChanged, while RaiseTimeInRange raises the event only on an actual change.
        /// </summary>
        public bool IsInRange { get; private set; } = true;
        public event Action<bool> IsInRangeChanged;

        #region IYGridObject

        /// <summary>
        /// Guards RangesReceived and the parked call together. Without it, a call could see
        /// RangesReceived false and park itself just after OnRangesUpdated had taken and cleared
        /// the slot, so it would never be replayed.
        /// </summary>
        private readonly object _delayedExecutionLock = new object();

        /// <summary>
        /// The cumulated ranges.
        /// </summary>
        private bool CumulatedRangesExists => CummulatedRanges != null && CummulatedRanges.Count > 0;

        /// <summary>
        /// Gets a value indicating whether the underlying recorder is playing or the timeline is changing.
        /// </summary>
        public bool IsPlaying
        {
            get { return _gridObject.IsPlaying; }
        }

        /// <summary>
        /// Gets the GridObjectID. This is only for setting up the mapping to GridObject at the AdvancedMap!
        /// </summary>
        public long GridObjectID
        {
            get { return _gridObject.GridObjectID; }
        }

        /// <summary>
        /// Gets the GridPosition.
        /// </summary>
        public GridPosition GridPosition
        {
            get { return _gridObject.GridPosition; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether privacy masking for the grid object should be ignored.
        /// </summary>
        public bool SuppressPrivacyMask
        {
            get { return _gridObject.SuppressPrivacyMask; }
            set { _gridObject.SuppressPrivacyMask = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cameras should be hard synchronized.
        /// </summary>
        public bool Synchronized
        {
            get { return _gridObject.HardSynchronization; }
            set { _gridObject.HardSynchronization = value; }
        }

        /// <summary>
        /// State if ranges was already received.
        /// </summary>
        public bool RangesReceived { get; private set; }

        /// <summary>
        /// Gets the name of this entity.
        /// </summary>
        public string Name
        {
            get { return _gridObject.LightEntity.Name; }
        }

        public ExportInfo ExportInfo
        {
            get { return ExportInfo.Create(_gridObject); }
        }

        #endregion

        #region ICameraObject

        public ICameraGridObject CameraGridObject => _gridObject;

        /// <summary>
        /// Gets the entity LevelID this GridObject represents.
        /// This is also used for sound settings.
        /// </summary>
        public Guid InstallationID
        {
            get { return _gridObject.Entity.InstallationID; }
        }

        /// <summary>
        /// Gets the entity ID this GridObject represents.
        /// This is also used for display overlays.
        /// </summary>
        public long EntityID
        {
            get { return _gridObject.Entity.ID; }
        }

        /// <summary>
        /// Gets the <see cref="AudioMode"/> of this entity.
        /// </summary>
        public AudioMode AudioMode
        {
            get { return _gridObject.AudioMode; }
        }

        /// <summary>
        /// The current speed of the working Entity
        /// </summary>
        public float Speed
        {
            get { return _gridObject.Speed; }
            set { _gridObject.Speed = value; }
        }

        /// <summary>
        /// Gets the max play forward speed defined by device capabilities.
        /// </summary>
        /// <value>
        /// The max forward speed.
        /// </value>
        public float MaxPlayForwardSpeed
        {
            get
            {
                var maxSpeed = float.MaxValue;
                // Returns float.MaxValue when the device definition or its group memberships are
                // missing, or when fewer than two playback speeds are listed. Otherwise the second
                // entry is the forward maximum, stored scaled by 1000, so 16000 gives 16.0.
                if ((_gridObject?.DeviceDefinition?.DeviceGroupMemberships == null) ||
                    (_gridObject.DeviceDefinition.ArchiveLimitations?.SupportedPlaybackspeeds.Count == null) ||
                    (_gridObject.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds.Count < 2))
                {
                    return maxSpeed;
                }

                maxSpeed = (float) _gridObject.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds[1]/1000;
                return maxSpeed;
            }
        }

        /// <summary>
        /// Gets the max play backward speed defined by device capabilities.
        /// </summary>
        /// <value>
        /// The max backward speed.
        /// </value>
        public float MaxPlayBackwardSpeed
        {
            get
            {
                var maxSpeed = float.MinValue;
                // Uses the same checks as the forward speed but needs only one entry. The first
                // listed speed divided by 1000 is the backward maximum, and float.MinValue is
                // returned when it is missing.
                if ((_gridObject?.DeviceDefinition?.DeviceGroupMemberships == null) ||
                    (_gridObject.DeviceDefinition.ArchiveLimitations?.SupportedPlaybackspeeds.Count == null) ||
                    (_gridObject.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds.Count < 1))
                {
                    return maxSpeed;
                }

                maxSpeed = (float) _gridObject.DeviceDefinition.ArchiveLimitations.SupportedPlaybackspeeds[0]/1000;
                return maxSpeed;
            }
        }

        /// <summary>
        /// Gets the currently visible StreamTime in the grid object.
        /// </summary>
        public long FrameTime
        {
            get { return _gridObject.FrameTime; }
        }

        /// <summary>
        /// Gets the target time (streaming time) used for playback.
        /// </summary>
        public long TargetTime
        {
            get { return _gridObject.StreamTime; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid object is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _gridObject.IsSelected; }
            set { _gridObject.IsSelected = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the grid object is the one used by a MediaPlayer instance.
        /// </summary>
        public bool IsOfflineViewerObject
        {
            get { return _gridObject.IsOfflineViewerObject; }
        }

        /// <summary>
        /// Indicates whether update gotos should happen after fully downloaded i-frame only.
        /// </summary>
        public bool VerySlowGotoUpdate
        {
            // False when the device definition is missing.
            get { return _gridObject.DeviceDefinition?.IsMemberOfDeviceGroup(DeviceGroups.VerySlowDeviceGroup) ?? false; }
        }

        /// <summary>
        /// Gets the <see cref="EntityType"/> of this camera entity.
        /// </summary>
        public EntityType Type
        {
            get { return _gridObject.Entity.Type; }
        }

        /// <summary>
        /// Gets the list of time ranges where this camera entity has archived any content.
        /// </summary>
        public IReadOnlyCollection<Range> CummulatedRanges => _archiveMediaInfo.GetCumulatedRanges();

        /// <summary>
        /// Gets the alarm ranges.
        /// </summary>
        public IReadOnlyCollection<Range> AlarmRanges => _archiveMediaInfo.GetAlarmRanges();

        /// <summary>
        /// Gets the normal ranges.
        /// </summary>
        public IReadOnlyCollection<Range> NormalRanges => _archiveMediaInfo.GetNormalRanges();

        /// <summary>
        /// Gets the user comments.
        /// </summary>
        public IReadOnlyCollection<UserComment> Comments => _archiveMediaInfo.Comments;

        #endregion

        #region IArchiveGridObject

        public event Action<IArchiveGridObject, long> TargetTimeChanged;

        public event Action<IArchiveGridObject, long> FrameTimeChanged;

        public event Action<IArchiveGridObject> VisualRangesUpdated;

        public event Action<IArchiveGridObject, bool> IsSelectedChangedEvent;

        public event Action<IArchiveGridObject, ImageOverlay, Uri, Error> ErrorOccurred;

        public event Action<IArchiveGridObject, RecordingState> RecordingStateChanged;

        /// <summary>
        /// Adds an offset to the given time to correct the camera recording time.
        /// </summary>
        /// <param name="time">The timestamp to correct.</param>
        /// <returns>The corrected timestamp.</returns>
        public long AddOffsetToTime(long time)
        {
            return _gridObject.AddOffsetToTime(time);
        }

        /// <summary>
        /// Removes the offset from the given time that corrects the camera recording time.
        /// </summary>
        /// <param name="time">The timestamp to correct.</param>
        /// <returns>The corrected timestamp.</returns>
        public long RemoveOffsetFromTime(long time)
        {
            return _gridObject.RemoveOffsetFromTime(time);
        }

        /// <summary>
        /// Fast forward or fast reverse movements.
        /// </summary>
        public long Offset
        {
            get { return _gridObject.Offset; }
            set { _gridObject.Offset = value; }
        }

        /// <summary>
        /// Parks itself until the first range update. After that, a time that is restricted or not
        /// inside a recording range is still sent, but in Play mode. A time outside the span of all
        /// ranges first gets a virtual range from the media info.
        /// </summary>
        public void Goto(GotoMode mode, long time, long precision = 1)
        {
            lock (_delayedExecutionLock)
            {
                if (!RangesReceived)
                {
                    SetDelayedExecution(() => Goto(mode, time, precision));
                    return;
                }
            }

            // Short-circuits: when the time is not allowed, IsTimeInRange is not evaluated. Both
            // checks can trigger the not-available overlay as a side effect.
            if (!IsTimeAllowed(time) || !IsTimeInRange(time))
            {
                if (!IsTimeInBounds(time))
                {
                    _archiveMediaInfo.SetVirtualRange(time);
                }

                mode = GotoMode.Play;
            }

            _gridObject.Goto(mode, time, precision);
        }

        /// <summary>
        /// Unlike Goto, it does not park. Before ranges arrive, or when the restriction-adjusted
        /// time is itself not allowed, it returns the given time and moves nothing; otherwise it
        /// returns the time it moved to.
        /// </summary>
        public long Step(GotoMode mode, long time)
        {
            // Range according this camera is not available
            if (!RangesReceived)
            {
                return time;
            }

            // In Fastforward or Rewind, a time inside a restricted span is moved just past the
            // span's end or just before its start; other modes keep the time.
            var restrictedTime = GetTimeWithConsideredRestriction(mode, time);
            if (!IsTimeAllowed(restrictedTime))
            {
                return time;
            }

            time = restrictedTime;
            if (!IsTimeInRange(time))
            {
                // Outside recorded ranges, a Rewind or Fastforward with nowhere to go becomes
                // Play.
                mode = CheckGotoModeIfNotInRange(mode, time);
            }

            //only play in step mode. Cause there is another behavior for grid objects
            if (mode == GotoMode.Play)
            {
                // Returns the requested time rather than a position reported by the grid object.
                _gridObject.Goto(mode, time);
                return time;
            }

            return _gridObject.Step(mode, time, MediaFrameTargetFormat.OriginalFrameTargetFormat);
        }

        /// <summary>
        /// Turns Rewind into Play when no recording range ends before the time, and Fastforward
        /// into Play when none starts after it; other modes pass through. Example with one
        /// recording range from 100 to 200 and time 50: for Rewind, Stop 200 &gt;= 50 holds for
        /// every range, so the mode becomes Play; for Fastforward, Start 100 &gt; 50, so it stays.
        /// Unlike IsTimeInRange, the time is compared without the offset.
        /// </summary>
        private GotoMode CheckGotoModeIfNotInRange(GotoMode mode, long time)
        {
            switch (mode)
            {
                case GotoMode.Rewind:
                {
                    if (CummulatedRanges.All(p => p.Stop >= time || !p.IsRecording))
                    {
                        mode = GotoMode.Play;
                    }
                    break;
                }
                case GotoMode.Fastforward:
                {
                    if (CummulatedRanges.All(p => p.Start <= time || !p.IsRecording))
                    {
                        mode = GotoMode.Play;
                    }
                    break;
                }
            }

            return mode;
        }

        /// <summary>
        /// Parks until the first range update, then seeks backwards from the Stop of the last range
        /// in the collection's order. That time is also recorded as the grid object's
        /// initialization timestamp. With no ranges, the grid object is left untouched.
        /// </summary>
        public void InitializeStartPosition()
        {
            lock (_delayedExecutionLock)
            {
                if (!RangesReceived)
                {
                    SetDelayedExecution((() => InitializeStartPosition()));
                    return;
                }
            }

            // no archive exists for this gridObject
            if (!CummulatedRanges.Any())
            {
                return;
            }

            var initialTimestamp = CummulatedRanges.Last().Stop;
            _gridObject.InitializationTimeStamp = initialTimestamp;
            _gridObject.Goto(GotoMode.Rewind, initialTimestamp);
        }

        /// <summary>
        /// Clears any parked call, so a request made before ranges arrived is not replayed after
        /// the pause.
        /// </summary>
        public void Pause()
        {
            lock (_delayedExecutionLock)
            {
                SetDelayedExecution(null);
            }

            _gridObject.Pause();
        }

        /// <summary>
        /// Parks while ranges are missing or empty, so a Play on a camera with no archive waits
        /// until an update reports some ranges, or until Pause or Stop clears it.
        /// </summary>
        public void Play(long time)
        {
            lock (_delayedExecutionLock)
            {
                if (!RangesReceived || !CumulatedRangesExists)
                {
                    SetDelayedExecution(() => Play(time));
                    return;
                }
            }

            if (!IsTimeInBounds(time))
            {
                _archiveMediaInfo.SetVirtualRange(time);
            }

            _gridObject.Play(time);
            IsInRange = true;
        }

        /// <summary>
        /// Parks like Play. When the start time is not allowed, nothing is requested and the
        /// callback is never called.
        /// </summary>
        public void RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback,
            MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long from, long to, float speed = float.MaxValue)
        {
            lock (_delayedExecutionLock)
            {
                if (!RangesReceived || !CumulatedRangesExists)
                {
                    SetDelayedExecution(() => RequestArchiveFrames(singleFrameReadyCallback, targetFormat,
                        mediaTypes, track, from, to, speed));
                    return;
                }
            }

            if (IsTimeAllowed(from))
            {
                if (!IsTimeInBounds(from))
                {
                    _archiveMediaInfo.SetVirtualRange(from);
                }

                _gridObject.RequestArchiveFrames(singleFrameReadyCallback, targetFormat, mediaTypes, track, from, to, speed);
                IsInRange = true;
            }
        }

        /// <summary>
        /// Waits up to ten seconds for the frame.
        /// </summary>
        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat)
        {
            return RequestArchiveFrame(gotoMode, timeStamp, targetFormat, VmsTimeout.FromSeconds(10));
        }

        /// <summary>
        /// Synchronous and never parked: it does not wait for ranges. A restricted timestamp yields
        /// a frame carrying a restricted-timeframe error instead of calling the grid object.
        /// </summary>
        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp,
            MediaFrameTargetFormat targetFormat, VmsTimeout timeout)
        {
            if (!IsTimeAllowed(timeStamp))
            {
                return new MediaFrame(new Error(ErrorCode.ERR_USER_RESTICTED_TIMEFRAME));
            }

            if (!IsTimeInBounds(timeStamp))
            {
                _archiveMediaInfo.SetVirtualRange(timeStamp);
            }

            IsInRange = true;
            return _gridObject.RequestArchiveFrame(gotoMode, timeStamp, targetFormat, timeout);
        }

        public void Stop()
        {
            lock (_delayedExecutionLock)
            {
                SetDelayedExecution(null);
            }

            _gridObject.Stop();
        }

        #endregion

        /// <summary>
        /// Used for the first load from the constructor and by the timer when the device lists no
        /// range update timespans.
        /// </summary>
        public Error UpdateRanges()
        {
            return _archiveMediaInfo.UpdateRanges();
        }

        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
            _archiveMediaInfo.SynchronizeEdgeStorage(startTime, endTime);
        }

        /// <summary>
        /// Null when the entity is not a video source entity.
        /// </summary>
        public VsEdgeStorage EdgeStorageConfig => (_gridObject.Entity as VideoSourceEntity)?.EdgeStorage;

        /// <summary>
        /// The grid object must be an ICameraGridObject, otherwise the cast throws. updateInterval
        /// is the refresh period in milliseconds, 15 seconds by default. The first range load runs
        /// on the thread pool so construction does not block; until OnRangesUpdated runs,
        /// RangesReceived stays false and playback calls park.
        /// </summary>
        public ArchiveCameraGridObject(IGridObject gridObject, IArchiveMediaInfo mediaInfo, IArchiveTimeRestrictionCheck restrictionCheck, double updateInterval = 15000)
        {
            _gridObject = (ICameraGridObject) gridObject;
            _gridObject.IsSelectedChangedEvent += GridObjectOnIsSelectedChangedEvent;
            _gridObject.FrameTimeChanged += OnFrameTimeChanged;
            _gridObject.TargetTimeChanged += OnTargetTimeChanged;
            _gridObject.ShowOverlay += OnError;
            _gridObject.RecordingStateChanged += GridObjectOnRecordingStateChanged;
            _gridObject.IsArchiveMode = true;

            _archiveMediaInfo = mediaInfo;
            _restrictionCheck = restrictionCheck;

            _archiveMediaInfo.OnRangesUpdated += OnRangesUpdated;
            _archiveMediaInfo.OnVisualRangesUpdated += OnVisualUpdated;

            _updateRangesTimer = new Timer(updateInterval);
            _updateRangesTimer.Elapsed += UpdateRangesTimerOnElapsed;
            _updateRangesTimer.Start();

            Task.Run(() => UpdateRanges());
        }

        private void GridObjectOnRecordingStateChanged(object sender, RecordingState e)
        {
            RecordingStateChanged?.Invoke(this, e);
        }

        private void OnError(ImageOverlay imageOverlay, Uri imageUri, Error error)
        {
            ErrorOccurred?.Invoke(this, imageOverlay, imageUri, error);
        }

        /// <summary>
        /// Rechecks the range only when the target is more than 200 time units from the shown
        /// frame. For example, a target of 10500 against a frame of 10000 is rechecked, so small
        /// drifts during playback do not toggle IsInRange or the overlay.
        /// </summary>
        private void OnTargetTimeChanged(long time)
        {
            if (Math.Abs(time - _gridObject.FrameTime) > 200)
            {
                RaiseTimeInRange(IsTimeInRange(time));
            }

            TargetTimeChanged?.Invoke(this, time);
        }

        private void RaiseTimeInRange(bool isInRange)
        {
            if (IsInRange == isInRange)
            {
                return;
            }

            IsInRange = isInRange;
            IsInRangeChanged?.Invoke(isInRange);
        }

        /// <summary>
        /// Applies the offset, then looks for a recording range that contains the time, boundaries
        /// included. A time exactly at the earliest Start is tested one unit later, so with a range
        /// from 1000 to 5000 the time 1000 is checked as 1001. A hit drops any virtual range and
        /// disarms the overlay; a miss, or having no ranges, goes through ShowNoImageOverlay.
        /// </summary>
        private bool IsTimeInRange(long time)
        {
            time = AddOffsetToTime(time); // Handle time compensation for second CameraGridObject
            if (CumulatedRangesExists)
            {
                var firstTime = CummulatedRanges.Min(p => p.Start);
                if (time == firstTime)
                {
                    time += 1;
                }

                var any = CummulatedRanges.Any(p => p.Start <= time && p.Stop >= time && p.IsRecording);
                if (any)
                {
                    _archiveMediaInfo.ClearVirtualRange();
                    _firstTimeNotInRange = false;
                    return true;
                }
            }

            ShowNoImageOverlay();
            return false;
        }

        private long GetTimeWithConsideredRestriction(GotoMode mode, long time)
        {
            // Uses the user's token and falls back to the installation's token agent when the user
            // has none.
            var token = _gridObject.UserInformationProvider.Token ?? InstallationManager.GetInstance().GetInstallation(InstallationID).TokenAgent.Token;
            
            return _restrictionCheck.GetTimeWithConsideredRestriction(token, _archiveMediaInfo.EntityID, mode, time);
        }

        /// <summary>
        /// A refused time also counts as a miss for the not-available overlay.
        /// </summary>
        private bool IsTimeAllowed(long time)
        {
            var token = _gridObject.UserInformationProvider.Token ?? InstallationManager.GetInstance().GetInstallation(InstallationID).TokenAgent.Token;
            var result = _restrictionCheck.IsAllowed(token, time);
            if (!result)
            {
                ShowNoImageOverlay();
            }

            return result;
        }

        /// <summary>
        /// The first miss only arms the flag. From the second consecutive miss on, the current
        /// frame is reset and the not-available overlay is shown.
        /// </summary>
        private void ShowNoImageOverlay()
        {
            if (_firstTimeNotInRange)
            {
                _gridObject.ResetCurrentFrame();
                ShowOverlayImage(ImageOverlay.NotAvailable);
            }
            _firstTimeNotInRange = true;
        }

        /// <summary>
        /// True only strictly between the first range's Start and the last range's Stop after the
        /// offset, relying on the collection's order. With ranges 1000 to 2000 and 3000 to 4000,
        /// time 2500 is in bounds though not recorded. Times 1000 and 4500 are not in bounds, which
        /// makes callers set a virtual range.
        /// </summary>
        private bool IsTimeInBounds(long time)
        {
            time = AddOffsetToTime(time); // Handle time compensation for second CameraGridObject
            return CumulatedRangesExists && CummulatedRanges.First().Start < time && time < CummulatedRanges.Last().Stop;
        }

        /// <summary>
        /// Frame times the user may not see are not forwarded.
        /// </summary>
        private void OnFrameTimeChanged(long time)
        {
            if (IsTimeAllowed(time))
            {
                FrameTimeChanged?.Invoke(this, time);
            }
        }

        private void GridObjectOnIsSelectedChangedEvent(IGridObject gridObject, bool value)
        {
            IsSelectedChangedEvent?.Invoke(this, value);
        }

        private void UpdateRangesTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Only update non slaved entities
                if (!_gridObject.IsSelected && _gridObject.UpdateRangesTimerOnSelectedOnly)
                {
                    // The timer keeps running in this case, so the check repeats at the next
                    // interval.
                    return;
                }

                // Stopped during the update so the next tick cannot overlap a slow update. The
                // disposing check comes after the stop, so a callback racing Dispose leaves the
                // timer stopped.
                _updateRangesTimer.Stop();
                if (_isDisposing)
                {
                    return;
                }

                Error result;
                var limitations = _gridObject.DeviceDefinition.ArchiveLimitations;
                // Devices that list range update timespans get the slow-device update, which
                // receives those limitations.
                if (limitations == null || limitations.SupportedRangeUpdateTimespans.Count == 0)
                {
                    result = UpdateRanges();
                }
                else
                {
                    result = _archiveMediaInfo.UpdateRangesForSlowDevices(limitations);
                }

                // A failed update is only logged; the timer is restarted anyway.
                if (result != Error.OK)
                {
                    Log.Info("UpdateRangesTimerOnElapsed", "Update Ranges for entity: " + _gridObject.Entity.Name + " failed.");
                }

                _updateRangesTimer.Start();
            }
            catch (ObjectDisposedException ex)
            {
                Log.Debug("UpdateRangesTimerOnElapsed", ex.GetBaseException().Message);
                // Dropping the timer stops restarts and makes Dispose skip it.
                _updateRangesTimer = null;
            }
            catch (Exception ex)
            {
                Log.Warn("UpdateRangesTimerOnElapsed", ex.GetBaseException().Message);
                _updateRangesTimer.Start();
            }
        }

        /// <summary>
        /// Marks ranges as received even when they are empty, so Goto and InitializeStartPosition
        /// stop parking while Play and the frame requests keep waiting. The parked call is taken
        /// and cleared only when ranges exist, and it runs after the lock is released so its grid
        /// object work is done without holding the lock.
        /// </summary>
        private void OnRangesUpdated(IArchiveMediaInfo archiveMediaInfo)
        {
            Action ranges = null;
            lock (_delayedExecutionLock)
            {
                RangesReceived = true;
                if (CumulatedRangesExists)
                {
                    ranges = _executeAfterRangesReceived;
                    SetDelayedExecution(null);
                }
            }

            ranges?.Invoke();
        }

        private void OnVisualUpdated()
        {
            VisualRangesUpdated?.Invoke(this);
        }

        private void ShowOverlayImage(ImageOverlay overlay)
        {
            var imageFilename = CameraGridObjectImpl.GetOverlayImageFilename(overlay);
            // Invokes the grid object's overlay delegate directly, so the OnError subscription
            // also raises ErrorOccurred with a null error.
            _gridObject.ShowOverlay?.Invoke(overlay, new Uri(imageFilename), null);
        }

        /// <summary>
        /// Callers hold _delayedExecutionLock; passing null cancels the parked call.
        /// </summary>
        private void SetDelayedExecution(Action delayedAction)
        {
            _executeAfterRangesReceived = delayedAction;
        }
        
        public void Dispose()
        {
            _isDisposing = true;

            _gridObject.IsSelectedChangedEvent -= GridObjectOnIsSelectedChangedEvent;
            _gridObject.FrameTimeChanged -= OnFrameTimeChanged;
            _gridObject.TargetTimeChanged -= OnTargetTimeChanged;
            _gridObject.ShowOverlay -= OnError;
            _gridObject.RecordingStateChanged -= GridObjectOnRecordingStateChanged;

            _archiveMediaInfo.OnRangesUpdated -= OnRangesUpdated;
            _archiveMediaInfo.OnVisualRangesUpdated -= OnVisualUpdated;

            if (_updateRangesTimer != null)
            {
                _updateRangesTimer.Enabled = false;
                _updateRangesTimer.Stop();
                _updateRangesTimer.Dispose();
            }

            _archiveMediaInfo?.Dispose();
        }
    }
}
