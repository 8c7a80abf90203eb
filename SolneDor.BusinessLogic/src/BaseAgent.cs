/*
 * Abstract base for agents that carry media frames and camera state to subscribers. Derived
 * classes feed data in through the protected On… methods, and each raises the matching public
 * event. They use GetGopWithPreroll to cut a frame list down to what a read-frame request needs
 * before it is turned into a GOP frame. The class also holds the required and requested PTZ
 * states, exposed by reference, and one process-wide transaction ID counter that all agents share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.MediaStream;
using SolneDor.DataAccess.Cameras;

namespace SolneDor.BusinessLogic
{
	public abstract class BaseAgent
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BaseAgent));
		protected static readonly object TransactionIDLock = new object();
		protected static long TransactionIDProperty = 0;
		// static property and public method
		public static UInt16 CreateNewTransactionID()
		{
			// The counter is a 64-bit long shared by every agent, and the cast keeps only its low
			// 16 bits, so IDs wrap: the 65,536th call returns 0 and the 65,537th returns 1.
			// Returning inside the lock pairs the value read with this caller's increment.
			lock (TransactionIDLock)
			{
				Interlocked.Increment(ref TransactionIDProperty);
				return (UInt16)TransactionIDProperty;
			}
		}

		private Camera.PTZState _requiredPTZState;

		/// <summary>
		/// Returns a reference to the field, so callers can read or change the stored state in
		/// place, and assignments through it change this agent's own copy.
		/// </summary>
		public ref PTZState RequiredPTZState => ref _requiredPTZState;

		private Camera.PTZState _requestedPTZState;

		/// <summary>
		/// Same by-reference access as RequiredPTZState, but to the separate requested state.
		/// </summary>
		public ref PTZState RequestedPTZState => ref _requestedPTZState;

		protected IMediaStream MediaStream;

		protected bool IsDisposed;

		public IUserInformationProvider UserInformationProvider { get; protected set; }

		public bool AudioPermanentOn { get; set; }
		public long SessionID { get; protected set; }

		/// <summary>
		/// flag if rollover pre roll is required
		/// </summary>
		protected abstract bool CheckIfPreRollIsRequired();

		public IDecodedCacheController DecodedCacheController { get; set; }

		public Action<PTZState> DewarpingPositionChanged { get; set; }

		protected bool DoDigitalPTZ()
		{
			// The handler runs on a thread-pool task that is not awaited, so it sees
			// RequiredPTZState as it is when the task runs, not when this method was called. A
			// handler exception is only logged as a warning.
			Task.Factory.StartNew(() =>
			{
				try
				{
					DewarpingPositionChanged?.Invoke(RequiredPTZState);
				}
				catch (Exception e)
				{
					Log.Warn(nameof(DoDigitalPTZ), $"Exception in DoDewarpingPTZ: {e}");
				}
			});
			// True when any of pan, tilt or zoom speed is nonzero. For example, pan 0, tilt 0 and
			// zoom 3 give true, and all zero gives false.
			return RequiredPTZState.PanSpeed != 0 || RequiredPTZState.TiltSpeed != 0 || RequiredPTZState.ZoomSpeed != 0;
		}

		public event Action<MediaFrame> NewMediaFrameEvent;
		public event Action<ErrorState> ErrorEvent;
		public event Action<HeavyweightEvent> EntityChangedEvent;
		public event Action<AuthChanged> AuthChangedEvent;
		public event Action<State> NewStateEvent;
		public event Action<PreSetPositions> NewPresetPositionsEvent;
		public event Action<ContentInfo> ContentStreamEvent;
		public event Action<RecordingState> RecordingEvent;
		public event Action<Service> ServiceEvent;
		public event Action<StatusControlLock> StatusControlLockEvent;
		public event Action<StatusControlPriority> StatusControlPriorityEvent;
		public event Action<StatusControlPtzUser> StatusControlPtzUserEvent;
		public event Action<CamLock> CamLockEvent;
		public event Action<CamPriority> CamPriorityEvent;

		protected GOPCache GOPCache = new GOPCache(10);

		protected ServiceState RequiredState = new ServiceState(0);

		protected BaseAgent()
		{
		}

		/// <summary> The MediaFrameNavigationDecider chooses between using P/Predicted frames or full frames when performing navigation </summary>
		protected PFrameNavigationDecider PFrameNavigationDecider;

		protected static readonly List<FrameType> BackwardFrameTypes = new List<FrameType>
		                                                               {
		                                                               		FrameType.Unknown,
		                                                               		FrameType.I,
		                                                               		FrameType.P,
		                                                               		FrameType.B,
		                                                               		FrameType.IDR
		                                                               };

		/// <summary>
		/// Checks for specific conditions, e.g. preroll needed before assembling the GOP
		/// </summary>
		protected MediaFrame GetGopWithPreroll(ushort transactionID, ServiceState requestedState,
		                                                  MediaFrameList mediaFrames)
		{
			var frames = mediaFrames.MediaFrames;
			// Frames are filtered only when the list answers the current read-frame request
			// (matching transaction ID) and the mode is not Record. Otherwise the whole list goes
			// into the GOP unchanged.
			if (transactionID == requestedState.TransactionIDReadFrame && requestedState.GotoModeProperty != GotoMode.Record)
			{
				if (requestedState.GotoModeProperty == GotoMode.Forward)
				{
					// Forward picks the earliest timestamp at or after ReadFramePosition, and Min
					// throws if there is none. Example: timestamps 100, 200 and 300 with position
					// 150 give 200, so with preroll frames 100 and 200 are kept, and without
					// preroll only 200.
					var nextTimeStamp = frames.FindAll(newMediaFrame =>
						newMediaFrame.TimeStamp >= requestedState.ReadFramePosition).Min(a => a.TimeStamp);
					var nextFrame = frames.Find(a => a.TimeStamp == nextTimeStamp);
					if (CheckIfPreRollIsRequired())
						frames = frames.FindAll(a => a.TimeStamp <= nextFrame.TimeStamp);
					else
						frames = frames.FindAll(a => a.TimeStamp == nextFrame.TimeStamp);
				}
				else
				{
					// In other modes the span between the first and last frame (300 and 100 give
					// 200), plus precision and mode, decides whether P-frames may be used. Either
					// way only frames at or before ReadFramePosition remain, and without P-frame
					// navigation only full frames. First throws on an empty list.
					var moveDistance =
						Math.Abs(frames.First().TimeStamp - frames.Last().TimeStamp);

					//Check if PFrames are used
					if (PFrameNavigationDecider.UsePFrameNavigation(moveDistance, requestedState.ReadFramePrecision,
					                                               requestedState.GotoModeProperty))
						frames = frames.FindAll(newMediaFrame =>
							newMediaFrame.TimeStamp <= requestedState.ReadFramePosition);
					else
						frames = frames.FindAll(newMediaFrame =>
							newMediaFrame.TimeStamp <= requestedState.ReadFramePosition && newMediaFrame.IsFullFrame);
				}

				// After the request is served from this list, the stream stops waiting for the
				// next full frame.
				if (MediaStream != null) MediaStream.WaitForNextFullFrame = false;
			}

			var gopMediaFrame = MediaFrameHelper.CreateGopWithPreroll(frames);
			return gopMediaFrame;
		}

		#region Events

		/// <summary>
		/// Each On… method raises its event on the calling thread. With no subscribers it does
		/// nothing, and an exception from a handler reaches the caller.
		/// </summary>
		protected void OnNewMediaFrameEvent(MediaFrame obj)
		{
			NewMediaFrameEvent?.Invoke(obj);
		}

		protected void OnErrorEvent(ErrorState obj)
		{
			ErrorEvent?.Invoke(obj);
		}

		protected void OnEntityChangedEvent(HeavyweightEvent obj)
		{
			EntityChangedEvent?.Invoke(obj);
		}

		protected void OnAuthChangedEvent(AuthChanged obj)
		{
			AuthChangedEvent?.Invoke(obj);
		}

		protected void OnNewStateEvent(State obj)
		{
			NewStateEvent?.Invoke(obj);
		}

		protected void OnNewPresetPositionsEvent(PreSetPositions obj)
		{
			NewPresetPositionsEvent?.Invoke(obj);
		}

		protected void OnContentStreamEvent(ContentInfo obj)
		{
			ContentStreamEvent?.Invoke(obj);
		}

		protected void OnRecordingEvent(RecordingState obj)
		{
			RecordingEvent?.Invoke(obj);
		}

		protected void OnServiceEvent(Service obj)
		{
			ServiceEvent?.Invoke(obj);
		}

		protected void OnStatusControlLockEvent(StatusControlLock obj)
		{
			StatusControlLockEvent?.Invoke(obj);
		}

		protected void OnStatusControlPriorityEvent(StatusControlPriority obj)
		{
			StatusControlPriorityEvent?.Invoke(obj);
		}

		protected void OnStatusControlPtzUserEvent(StatusControlPtzUser obj)
		{
			StatusControlPtzUserEvent?.Invoke(obj);
		}

		protected void OnCamLockEvent(CamLock obj)
		{
			CamLockEvent?.Invoke(obj);
		}

		protected void OnCamPriorityEvent(CamPriority obj)
		{
			CamPriorityEvent?.Invoke(obj);
		}

		#endregion
	}
}
