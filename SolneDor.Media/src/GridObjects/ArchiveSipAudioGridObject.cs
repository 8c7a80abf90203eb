/*
 * Exposes an audio grid object and its archive range info through the archive grid interface. The
 * constructor subscribes to the audio object's selection, frame-time and target-time events, which
 * are raised again with this wrapper as sender, and to range updates from the media info. A
 * repeating one-second timer and a background task at startup both refresh the ranges. Each update
 * marks ranges as received and runs at most one deferred seek. Seeks requested before ranges exist
 * are held until then, and Dispose detaches the handlers and disposes the timer, media info and
 * wrapped object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base.Helpers;

namespace SolneDor.Media.GridObjects
{
	public class ArchiveSipAudioGridObject : IArchiveGridObject, IDisposable
	{
		#region Members

		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ArchiveSipAudioGridObject));

		private readonly IAudioGridObject _gridObject;
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so range refreshes and the
		/// OnRangesUpdated call they lead to can run off the caller's thread.
		/// </summary>
		private readonly Timer _updateRangesTimer;
		private readonly IArchiveMediaInfo _archiveMediaInfo;
		/// <summary>
		/// Holds a single pending action; a new deferral replaces any earlier one instead of
		/// queueing behind it.
		/// </summary>
		private Action _executeAfterRangesReceived;

		private bool CumulatedRangesExists => CummulatedRanges != null && CummulatedRanges.Count > 0;

		#endregion Members

		#region .ctor

		public ArchiveSipAudioGridObject(IGridObject gridObject, IArchiveMediaInfo mediaInfo)
		{
			// The cast throws InvalidCastException when the given object does not implement
			// IAudioGridObject.
			_gridObject = (IAudioGridObject)gridObject;
			_gridObject.IsSelectedChangedEvent += GridObjectOnIsSelectedChangedEvent;
			_gridObject.FrameTimeChanged += OnFrameTimeChanged;
			_gridObject.TargetTimeChanged += OnTargetTimeChanged;

			_archiveMediaInfo = mediaInfo;
			_archiveMediaInfo.OnRangesUpdated += OnRangesUpdated;

			_updateRangesTimer = new Timer(TimeSpan.FromSeconds(1).TotalMilliseconds)
			{
				AutoReset = true
			};
			_updateRangesTimer.Elapsed += UpdateRangesTimerOnElapsed;
			_updateRangesTimer.Start();

			OnDummyEvent();

			// The first refresh runs in the background so the constructor does not block;
			// otherwise ranges would first come from the timer's tick after one second.
			Task.Run(() => UpdateRanges());
		}
		#endregion .ctor

		#region IGridObject

		public long GridObjectID => _gridObject.GridObjectID;
		public GridPosition GridPosition => _gridObject.GridPosition;
		public bool Synchronized
		{
			get => _gridObject.HardSynchronization;
			set => _gridObject.HardSynchronization = value;
		}
		public bool SuppressPrivacyMask { get; set;  }

		#pragma warning disable 67
		public event Action<IArchiveGridObject> VisualRangesUpdated;
		public event Action<IArchiveGridObject, bool> IsSelectedChangedEvent;
		public event Action<IArchiveGridObject, ImageOverlay, Uri, Error> ErrorOccurred;
		public event Action<IArchiveGridObject, RecordingState> RecordingStateChanged;
		#pragma warning restore
		public bool IsPlaying => _gridObject.IsPlaying;

		public bool RangesReceived { get; private set; }

		#endregion IGridObject

		#region IUpdate

		public bool IsInRange { get; private set; } = true;

		public event Action<IArchiveGridObject, long> FrameTimeChanged;

		#endregion IUpdate

		#region ISipGridObject

		public ExportInfo ExportInfo => null;

		public ICameraGridObject CameraGridObject => null;

		public Guid InstallationID => _gridObject.InstallationID;

		public long EntityID => _gridObject.EntityID;

		public AudioMode AudioMode => _gridObject.AudioMode;

		#endregion ISipGridObject

		#region Video

		public VsEdgeStorage EdgeStorageConfig { get; } = new VsEdgeStorage();

		public float Speed
		{
			get => _gridObject.Speed;
			set
			{
				// Only speed 1 is passed through; any other value, such as 2 or -0.5, sets speed
				// 0, in line with MaxPlayForwardSpeed 1 and MaxPlayBackwardSpeed 0.
				if (value.Equals4DigitPrecision(1))
				{
					_gridObject.Speed = value;
					return;
				}
				_gridObject.Speed = 0;
			}
		}

		
		public float MaxPlayBackwardSpeed => 0;

		public float MaxPlayForwardSpeed => 1;

		public long FrameTime => _gridObject.FrameTime;

		public long TargetTime => _gridObject.StreamTime;

		public event Action<IArchiveGridObject, long> TargetTimeChanged;

		#endregion Video

		#region IUpdate

		public long AddOffsetToTime(long time)
		{
			return time;
		}

		public long RemoveOffsetFromTime(long time)
		{
			return time;
		}

		public long Offset { get; set; }

		public void Goto(GotoMode mode, long time, long precision = 1)
		{
			// Before the first range update, the request is stored and replayed by OnRangesUpdated
			// once non-empty cumulated ranges exist; the replay calls Goto again with the same
			// mode and time.
			if (!RangesReceived)
			{
				SetDelayedExecution(() => { Goto(mode, time); });
				return;
			}

			// A time outside every recording range makes the wrapped object seek in Forward mode,
			// whatever mode the caller asked for.
			if (!CheckIfTimeInRange(time))
				mode = GotoMode.Forward;

			_gridObject.Goto(mode, time);
		}

		public long Step(GotoMode mode, long time)
		{
			Goto(mode, time);
			return time;
		}

		public void InitializeStartPosition()
		{
			// Waits for both a received update and at least one cumulated range, because Last()
			// below throws on an empty collection.
			if (!RangesReceived || !CumulatedRangesExists)
			{
				SetDelayedExecution(InitializeStartPosition);
				return;
			}

			// Seeks to the first key frame after the Stop time of the final element of the
			// cumulated ranges.
			var start = CummulatedRanges.Last().Stop;
			_gridObject.Goto(GotoMode.ToKeyFrameAfter, start);
		}

		public void Play(long time)
		{
			_gridObject.Play(time);
		}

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

		public void Stop()
		{
			_gridObject.Stop();
		}

		public void Pause()
		{
			_gridObject.Pause();
		}

		public bool IsSelected
		{
			get => _gridObject.IsSelected;
			set => _gridObject.IsSelected = value;
		}

		public bool IsOfflineViewerObject => _gridObject.IsOfflineViewerObject;

		public IReadOnlyCollection<Range> CummulatedRanges => _archiveMediaInfo.GetCumulatedRanges();

		public IReadOnlyCollection<Range> AlarmRanges => _archiveMediaInfo.GetAlarmRanges();

		public IReadOnlyCollection<Range> NormalRanges => _archiveMediaInfo.GetNormalRanges();

		public IReadOnlyCollection<UserComment> Comments => _archiveMediaInfo.Comments;

		/// <summary>
		/// Called from the constructor's task and from the timer; the returned Error only reports
		/// whether the refresh succeeded, and the ranges themselves arrive through OnRangesUpdated.
		/// </summary>
		public Error UpdateRanges()
		{
			return _archiveMediaInfo.UpdateRanges();
		}

		public void SynchronizeEdgeStorage(long startTime, long endTime)
		{
			_archiveMediaInfo.SynchronizeEdgeStorage(startTime, endTime);
		}

		#pragma warning disable 0067
		public event Action<bool> IsInRangeChanged;
		#pragma warning restore 0067
		public bool VerySlowGotoUpdate => false;
		#endregion IUpdate

		#region IArchiveGridObject

		public EntityType Type => _gridObject.Entity.Type;

		public string Name => _gridObject.LightEntity.Name;

		#endregion IArchiveGridObject

		#region private methods
		private void OnDummyEvent()
		{
			ErrorOccurred?.Invoke(this, ImageOverlay.NoErrorOccured, null, Error.OK);
			RecordingStateChanged?.Invoke(this, RecordingState.NoRecordingError);
		}

		private void UpdateRangesTimerOnElapsed(object sender, ElapsedEventArgs e)
		{
			// A failure is only logged; the timer keeps firing and tries again on the next tick.
			if (UpdateRanges() != Error.OK)
				Log.Info(nameof(UpdateRangesTimerOnElapsed), $@"Update Ranges for entity: {_gridObject.Entity.Name} failed.");
		}

		private void OnRangesUpdated(IArchiveMediaInfo obj)
		{
			RangesReceived = true;
			VisualRangesUpdated?.Invoke(this);
			// With an empty result the pending action stays stored and runs on a later update that
			// does bring ranges.
			if (CumulatedRangesExists)
			{
				_executeAfterRangesReceived?.Invoke();
				// The slot is cleared after the invoke, so any deferral set while the action ran
				// is dropped too.
				SetDelayedExecution(null);
			}
		}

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
			// The in-range state is updated before the time is passed on, so TargetTimeChanged
			// handlers already see the current IsInRange.
			RaiseTimeInRange(CheckIfTimeInRange(time));

			TargetTimeChanged?.Invoke(this, time);
		}

		private bool CheckIfTimeInRange(long time)
		{
			// Example: with a single recording range from 100 to 200, a time of 150 gives true; if
			// that range is not recording, 150 gives false.
			if (CummulatedRanges.Any(p => p.Contains(time) && p.IsRecording))
				return true;

			return false;
		}

		private void RaiseTimeInRange(bool isInRange)
		{
			// IsInRange starts as true, so the first notification comes only when a target time
			// falls outside the recording ranges; repeating the same value raises nothing.
			if (IsInRange != isInRange)
			{
				IsInRange = isInRange;
				IsInRangeChanged?.Invoke(isInRange);
			}
		}

		#endregion private methods

		#region IDisposable

		public void Dispose()
		{
			// Handlers are removed before disposal so that late events from the media info or
			// wrapped object no longer reach this instance.
			_gridObject.IsSelectedChangedEvent -= GridObjectOnIsSelectedChangedEvent;
			_gridObject.FrameTimeChanged -= OnFrameTimeChanged;
			_gridObject.TargetTimeChanged -= OnTargetTimeChanged;
			_archiveMediaInfo.OnRangesUpdated -= OnRangesUpdated;
			_archiveMediaInfo?.Dispose();
			_updateRangesTimer?.Stop();
			_updateRangesTimer?.Dispose();
			_gridObject.Dispose();
		}

		#endregion IDisposable
	}
}
