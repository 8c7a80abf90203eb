using System;
using System.Reflection;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Archive;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.Base;
using SolneDor.Base.Helpers;
using System.Linq;
using System.Collections.Generic;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// An Archive Audiogridobject that is used for audioviewer
    /// </summary>
    public class ArchiveAudioGridObject : IArchiveGridObject, IDisposable
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The Actual Audio grid object
        /// </summary>
        private readonly IAudioGridObject _gridObject;

        /// <summary>
        /// Timer for updating the ranges.
        /// </summary>
        private readonly System.Timers.Timer _updateRangesTimer;

        /// <summary>
        /// Facade for accessing the archive data of a single grid object.
        /// </summary>
        private readonly IArchiveMediaInfo _archiveMediaInfo;

        /// <summary>
        /// Action that is executed in case initperceeding in case the ranges where not received yet.
        /// </summary>
        private Action _executeAfterRangesReceived;
        #region Gridobject

        /// <summary>
        /// ID of the GridObject.
        /// </summary>
        public long GridObjectID => _gridObject.GridObjectID;

        /// <summary>
        /// Position of the object in the grid.
        /// </summary>
        public GridPosition GridPosition => _gridObject.GridPosition;

        /// <summary>
        /// Is the object synchronized with other objects?
        /// </summary>
        public bool Synchronized
        {
            get { return _gridObject.HardSynchronization; }
            set { _gridObject.HardSynchronization = value; }
        }

        /// <summary>
        /// Indicates if the RangesReceived event were raised at least once.
        /// Allows you to check if the Ranges for the entity are data avaliable and valid.
        /// </summary>
        public bool RangesReceived { get; private set; }

        /// <summary>
        /// Informationsobject of alarmexport, pretrigger, etc. for the Quickexport
        /// </summary>
        public ExportInfo ExportInfo => null;

        /// <summary>
        /// Installation of the EntityInstance type.
        /// </summary>
        public Guid InstallationID => _gridObject.InstallationID;

        /// <summary>
        /// ID of the entity.
        /// </summary>
        public long EntityID => _gridObject.EntityID;

        /// <summary>
        /// Mode of the audio object; determines how audio should be played back.
        /// </summary>
        public AudioMode AudioMode => _gridObject.AudioMode;

        /// <summary>
        /// Speed in ratio to normal speed. e.g. use 1.0 for normal speed, 2.0 for double speed.
        /// </summary>
        public float Speed
        {
            get { return _gridObject.Speed; }
            set
            {
                // Audio supports normal speed only: a value within four digits of 1.0 is passed
                // through, and any other speed, including reverse or fast, pauses playback by
                // setting 0.
                if (value.Equals4DigitPrecision(1.0f))
                {
                    _gridObject.Speed = value;
                }
                else
                {
                    _gridObject.Speed = 0;
                }

            }
        }

        /// <summary>
        /// Max Speed for playing backwards.
        /// </summary>
        public float MaxPlayBackwardSpeed => (AudioMode == AudioMode.ELEMENTARY_CLIP) ? 0 : 0;

        /// <summary>
        /// Max speed for playing forwards.
        /// </summary>
        public float MaxPlayForwardSpeed => (AudioMode == AudioMode.ELEMENTARY_CLIP) ? 1 : 1;

        /// <summary>
        /// The current timestamp.
        /// </summary>
        public long FrameTime => _gridObject.FrameTime;

        /// <summary>
        /// The timestamp of the Target.
        /// </summary>
        public long TargetTime => _gridObject.StreamTime;

        /// <summary>
        /// Raised on Frametimechanged. i.e. raises by 1/25 s
        /// </summary>
        public event Action<IArchiveGridObject, long> FrameTimeChanged;

        /// <summary>
        /// Raised on Targettiemchanged. i.e. raises on gotos and endpositions.
        /// </summary>
        public event Action<IArchiveGridObject, long> TargetTimeChanged;

        /// <summary>
        /// Raised when ranges where updated. This means also on initialization.
        /// </summary>
        public event Action<IArchiveGridObject> VisualRangesUpdated;
        /// <summary>
        /// Event indicating that the selected entity of the grid object changed.
        /// </summary>
        public event Action<IArchiveGridObject, bool> IsSelectedChangedEvent;
        /// <summary>
        /// Raised when the grid object enters or leaves a recording range.
        /// </summary>
        public event Action<bool> IsInRangeChanged;

        /// <summary>
        /// Indicates if the grid object is currently playing or paused/stopped.
        /// </summary>
        public bool IsPlaying => _gridObject.IsPlaying;

        /// <summary>
        /// Indicates if there are cumulated ranges.
        /// </summary>
        private bool CumulatedRangesExists => CummulatedRanges != null && CummulatedRanges.Count > 0;
        #endregion


        #region Archive Stuff
        /// <summary>
        /// Starts true so that IsInRangeChanged fires only after a target time is actually found
        /// outside the ranges.
        /// </summary>
        public bool IsInRange { get; private set; } = true;

        public VsEdgeStorage EdgeStorageConfig { get; } = new VsEdgeStorage();

        /// <summary>
        /// Audio has no picture to mask.
        /// </summary>
        public bool SuppressPrivacyMask { get; set; }

        /// <summary>
        /// An audio tile has no camera.
        /// </summary>
        public ICameraGridObject CameraGridObject => null;

        #pragma warning disable 67
        /// <summary>
        /// Audio tiles show no error overlays or recording states.
        /// </summary>
        public event Action<IArchiveGridObject, ImageOverlay, Uri, Error> ErrorOccurred;
        public event Action<IArchiveGridObject, RecordingState> RecordingStateChanged;
        #pragma warning restore 67

        /// <summary>
        /// Single frames are read for pictures; an audio tile has none.
        /// </summary>
        public void RequestArchiveFrames(Action<MediaFrame> singleFrameReadyCallback, MediaFrameTargetFormat targetFormat, List<FrameType> mediaTypes, int track, long @from, long to,
            float speed)
        {
            throw new NotSupportedException();
        }

        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat)
        {
            throw new NotSupportedException();
        }

        public MediaFrame RequestArchiveFrame(GotoMode gotoMode, long timeStamp, MediaFrameTargetFormat targetFormat, VmsTimeout timeout)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creats an AudioGridOject With Archiveinformations
        /// </summary>
        /// <param name="gridObject">The gridobject to add the Archive Info to.</param>
        /// <param name="mediaInfo">Mediainfo of the Archived data.</param>
        public ArchiveAudioGridObject(IGridObject gridObject, IArchiveMediaInfo mediaInfo)
        {
            _gridObject = (IAudioGridObject)gridObject;
            _gridObject.IsSelectedChangedEvent += GridObjectOnIsSelectedChangedEvent;
            _gridObject.FrameTimeChanged += OnFrameTimeChanged;
            _gridObject.TargetTimeChanged += OnTargetTimeChanged;

            _archiveMediaInfo = mediaInfo;
            _archiveMediaInfo.OnRangesUpdated += OnRangesUpdated;

            Restrictions = new List<IArchiveRestriction>();

            // Ranges are refreshed every second on a thread-pool thread, so OnRangesUpdated and
            // the events it raises can run off the UI thread.
            _updateRangesTimer = new System.Timers.Timer(TimeSpan.FromSeconds(1).TotalMilliseconds) {AutoReset = true};
            _updateRangesTimer.Elapsed += UpdateRangesTimerOnElapsed;
            _updateRangesTimer.Start();

            // The first fetch is started at once so that ranges do not have to wait for the first
            // timer tick; its result is not checked.
            System.Threading.Tasks.Task.Run(() =>
            {
                var result = UpdateRanges();

                return result;
            });
        }

        private void UpdateRangesTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var result = UpdateRanges();
            if (result != Error.OK)
            {
                Log.Info(nameof(UpdateRangesTimerOnElapsed), $@"Update Ranges for entity: {_gridObject.Entity.Name} failed.");
            }
        }

        /// <summary>
        /// A queued Goto or start position runs only once the ranges are non-empty; if they arrive
        /// empty, the action stays queued for a later update.
        /// </summary>
        private void OnRangesUpdated(IArchiveMediaInfo obj)
        {
            RangesReceived = true;
            VisualRangesUpdated?.Invoke(this);
            if (CumulatedRangesExists)
            {
                _executeAfterRangesReceived?.Invoke();
                // The queued action is cleared after it runs so that later range updates do not
                // repeat it.
                SetDelayedExecution(null);
            }
        }

        /// <summary>
        /// Only one deferred action is kept; a newer call replaces the pending one.
        /// </summary>
        private void SetDelayedExecution(Action delayedAction)
        {
            _executeAfterRangesReceived = delayedAction;
        }

        private void GridObjectOnIsSelectedChangedEvent(IGridObject gridObject, bool value)
        {
            IsSelectedChangedEvent?.Invoke(this, value);
        }

        private void OnFrameTimeChanged(long time)
        {
            FrameTimeChanged?.Invoke(this, time);
        }

        private void OnTargetTimeChanged(long time)
        {
            // The in-range flag is updated before TargetTimeChanged is raised, so handlers see the
            // current IsInRange.
            RaiseTimeInRange(CheckIfTimeInRange(time));

            TargetTimeChanged?.Invoke(this, time);
        }

        private bool CheckIfTimeInRange(long time)
        {
            // Only recording ranges count, and the filtered ranges are rebuilt with the current
            // Restrictions on every call.
            if (CummulatedRanges.Any(p => p.Contains(time) && p.IsRecording))
            {
                return true;
            }
            return false;
        }

        private void RaiseTimeInRange(bool isInRange)
        {
            if (IsInRange != isInRange)
            {
                IsInRange = isInRange;
                IsInRangeChanged?.Invoke(isInRange);
            }
        }

        /// <summary>
        /// Returns the time unchanged, no offset is used for audio.
        /// </summary>
        public long AddOffsetToTime(long time)
        {
            return time;
        }

        /// <summary>
        /// Returns the time unchanged, no offset is used for audio.
        /// </summary>
        public long RemoveOffsetFromTime(long time)
        {
            return time;
        }

        public long Offset { get; set; }

        /// <summary>
        /// Moves the virtual time marker to a specific time.
        /// </summary>
        /// <param name="mode">How to reach.</param>
        /// <param name="time">Aim Position.</param>
        /// <param name="precision">Range within timemarker should goto, used in combination of nextIFrame or lastIframe.</param>
        public void Goto(GotoMode mode, long time, long precision = 1)
        {
            // Before the first range update, the call is queued and replayed later without its
            // precision argument.
            if (!RangesReceived)
            {
                SetDelayedExecution(() => Goto(mode, time));
                return;
            }

            // Targets outside recorded ranges force DISTINCT mode, so a forward or backward search
            // is not attempted where no recording exists.
            if (!CheckIfTimeInRange(time))
            {
                mode = GotoMode.DISTINCT;
            }

            _gridObject.Goto(mode, time);
        }

        /// <summary>
        /// Steps forward or backwards by 1 unit of time.
        /// </summary>
        /// <param name="mode">Forward or backwards step.</param>
        /// <param name="time">Aim Position.</param>
        public long Step(GotoMode mode, long time)
        {
            Goto(mode, time);
            return time;
        }

        /// <summary>
        /// Initialize starting position of archive time
        /// </summary>
        public void InitializeStartPosition()
        {
            if (!RangesReceived)
            {
                SetDelayedExecution(InitializeStartPosition);
                return;
            }

            // Requires at least one range; Last throws on an empty list. RangesReceived alone does
            // not guarantee that, so with no ranges the call is queued until a non-empty update replays it.
            var ranges = CummulatedRanges;
            if (ranges == null || ranges.Count == 0)
            {
                SetDelayedExecution(InitializeStartPosition);
                return;
            }

            var lastPosition = ranges.Last().Stop;
            _gridObject.Goto(GotoMode.BACKWARD, lastPosition);
        }

        /// <summary>
        /// Plays the archive
        /// </summary>
        public void Play(long time)
        {
            _gridObject.Play(time);
        }

        /// <summary>
        /// Stops the audio playback
        /// </summary>
        public void Stop()
        {
            _gridObject.Stop();
        }

        /// <summary>
        /// Pauses the audio playback
        /// </summary>
        public void Pause()
        {
            _gridObject.Pause();
        }
        #endregion
        /// <summary>
        /// Selectionstate of GridObject.
        /// </summary>
        public bool IsSelected
        {
            get { return _gridObject.IsSelected; }
            set { _gridObject.IsSelected = value; }
        }

        /// <summary>
        /// Checks if the gridobject is an offline viewerobject
        /// </summary>
        public bool IsOfflineViewerObject => _gridObject.IsOfflineViewerObject;

        /// <summary>
        /// The current archive restrictions.
        /// </summary>
        private IEnumerable<IArchiveRestriction> Restrictions { get; set; }

        /// <summary>
        /// The recording ranges for the selected entity.
        /// </summary>
        public IReadOnlyCollection<Range> CummulatedRanges => Restrict(_archiveMediaInfo.GetCumulatedRanges(), false);

        /// <summary>
        /// The alarm ranges for the selected entity.
        /// </summary>
        public IReadOnlyCollection<Range> AlarmRanges => Restrict(_archiveMediaInfo.GetAlarmRanges(), true);

        /// <summary>
        /// The normal ranges for the selected entity.
        /// </summary>
        public IReadOnlyCollection<Range> NormalRanges => Restrict(_archiveMediaInfo.GetNormalRanges(), false);

        /// <summary>
        /// The ranges as each current restriction lets them through (alarm ranges through the alarm filter, the
        /// others through the normal one).
        /// </summary>
        private List<Range> Restrict(List<Range> ranges, bool alarm)
        {
            ranges = ranges ?? new List<Range>();
            foreach (IArchiveRestriction restriction in Restrictions ?? Enumerable.Empty<IArchiveRestriction>())
            {
                ranges = alarm ? restriction.FilterAlarmRanges(ranges) : restriction.FilterNormalRanges(ranges);
            }
            return ranges;
        }

        /// <summary>
        /// The Collection of comments for the gridobject.
        /// </summary>
        public IReadOnlyCollection<UserComment> Comments => _archiveMediaInfo.Comments;

        /// <summary>
        /// Fetches the updated ranges for the gridobject.
        /// </summary>
        public Error UpdateRanges()
        {
            return _archiveMediaInfo.UpdateRanges();
        }

        /// <summary>
        /// Sets an absolute time restriction on the gridobject.
        /// </summary>
        /// <param name="restriction">The restriction in milliseconds.</param>
        public void SetRestriction(long restriction)
        {
            // The window ends at the current time when this is set, so it does not move forward by
            // itself; call again to refresh it. Example: restriction 3600000 allows only the last
            // hour as of this call.
            Restrictions = new List<IArchiveRestriction>() { new ArchiveAbsoluteTimeRestriction(TimeConversion.NowAsLong - restriction, TimeConversion.NowAsLong) };
        }

        /// <summary>
        /// Clears the current restriction on the gridobject.
        /// </summary>
        public void ClearRestriction()
        {
            Restrictions = new List<IArchiveRestriction>();
        }

        public void SynchronizeEdgeStorage(long startTime, long endTime)
        {
            _archiveMediaInfo.SynchronizeEdgeStorage(startTime, endTime);
        }

        public bool VerySlowGotoUpdate => false;

        /// <summary>
        /// Type of the entity.
        /// </summary>
        public EntityType Type => _gridObject.Entity.Type;

        /// <summary>
        /// Name of the entity.
        /// </summary>
        public string Name => _gridObject.LightEntity.Name;

        public void Dispose()
        {
            _gridObject.IsSelectedChangedEvent -= GridObjectOnIsSelectedChangedEvent;
            _gridObject.FrameTimeChanged -= OnFrameTimeChanged;
            _gridObject.TargetTimeChanged -= OnTargetTimeChanged;

            // Unsubscribed before disposal so that a late range update does not reach this
            // disposed object.
            _archiveMediaInfo.OnRangesUpdated -= OnRangesUpdated;
            _archiveMediaInfo?.Dispose();

            // The timer may still fire once more during or after disposal, because Elapsed runs on
            // a pool thread.
            _updateRangesTimer?.Stop();
            _updateRangesTimer?.Dispose();

            _gridObject.Dispose();
        }
    }
}
