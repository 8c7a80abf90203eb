using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Agent for ReplayTrace
	/// </summary>
	public class TraceRecordingAgent : MediaAgent, IDisposable, ArchiveMediaInfo
	{
		/// <summary>
		/// Logger
		/// </summary>
		static private readonly Logger Log = LoggerFactory.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Incremented before it is read, so the first agent created gets session 2, the next one
		/// 3, and so on.
		/// </summary>
		private static long SessionIDstatic = 1;
		/// <summary>
		/// SessionID of the Replay. Used for Alarmdialog.
		/// </summary>
		public long SessionID { get; set; }
		/// <summary>
		/// Triggers hard synchronization of all cams: all cams jump to the same synchronzed timestamp at start.
		/// </summary>
		public bool HardSynchronisation { get; set; }
		private Dictionary<LightweightEntity, CameraAgent> CameraAgents = new Dictionary<LightweightEntity, CameraAgent>();
		private Dictionary<LightweightEntity, MediaSourceAgent> MediaSourceAgents = new Dictionary<LightweightEntity, MediaSourceAgent>();
		List<TraceRecordingEntry> SelectedCameras = new List<TraceRecordingEntry>();
		private string Name = SolneDor.TextResources.Resource1.TraceRecordingName;
		private long lastImageTimeStamp;
		protected BufferedFrameRequester FrameRequester;
		/// <summary>
		/// 24 * 60 * 60 * 1000 = 86,400,000. This is one day only if TimeConversion timestamps are
		/// in milliseconds.
		/// </summary>
		private long MaxHistoryTime = 24 * 60 * 60 * 1000;

		/// <summary>
		/// Constructor 
		/// </summary>
		public TraceRecordingAgent()
		{
			Interlocked.Increment(ref SessionIDstatic);
			SessionID = SessionIDstatic;
		}

		/// <summary>
		/// Change the state of a selected camera. Remove all entries which are older than 24 hours.
		/// </summary>
		/// <param name="camera">which camera should be modified</param>
		/// <param name="newstate">true if camera has been selected, false if camera has been desecleted</param>
		public void ChangeSelectedCamera(LightweightEntity camera, bool newstate)
		{
			long now = TimeConversion.DateTimeToLong(DateTime.Now);
			// A StopTime of 0 marks the entry that is still open. Only the last entry can be open,
			// so it is closed before anything is appended or the call ends with a deselect.
			if (SelectedCameras.Count > 0 && SelectedCameras[SelectedCameras.Count - 1].StopTime == 0)
			{
				SelectedCameras[SelectedCameras.Count - 1].Stop(now);
			}
			if (newstate == true)
			{
				// The entry starts at now + 1 because the previous entry was just stopped at now.
				// That keeps neighbouring entries from overlapping. With now = 5000 the old entry
				// covers up to 5000 and the new one starts at 5001, so a lookup at 5000 still
				// finds the old camera.
				SelectedCameras.Add(new TraceRecordingEntry(camera, now + 1));
			}
			// Entries are appended in time order, so the oldest is always at index 0. Pruning goes
			// by StartTime alone, so an entry that started more than a day ago is dropped even
			// while it is still open.
			while (SelectedCameras.Count > 0 &&  SelectedCameras[0].StartTime < now - MaxHistoryTime)
			{
				SelectedCameras.RemoveAt(0);
			}
		}

		/// <summary>
		/// retrieve LightweightEntity corresponding to timestamp of a selected camera
		/// </summary>
		/// <param name="timestamp">timestamp in question</param>
		/// <returns>camera entity</returns>
		public LightweightEntity GetLightweightEntity(long timestamp)
		{
			// With no selection history there is no camera for any timestamp.
			if (SelectedCameras.Count == 0)
			{
				return null;
			}

			// -1 asks for the most recent selection. It also moves lastImageTimeStamp to that
			// entry's start, so the state properties follow the new camera.
			if (timestamp == -1)
			{
				LightweightEntity entity = SelectedCameras.Last().Entity;
				lastImageTimeStamp = SelectedCameras.Last().StartTime;
				return entity;
			}

			// Both bounds are inclusive, and an open entry (StopTime 0) matches every timestamp
			// from its start onward. Find returns the first match in list order.
			TraceRecordingEntry selectedCamera = SelectedCameras.Find(a => a.StartTime <= timestamp && (a.StopTime >= timestamp || a.StopTime == 0));
			if (selectedCamera != null)
			{
				return selectedCamera.Entity;
			}
			return null;
		}

		private CameraAgent GetCameraAgent(LightweightEntity camera)
		{
			CameraAgent cameraAgent = null;
			// Agents are cached per entity. A failed heavyweight lookup is not cached, so it is
			// retried on every call, and null is returned until it succeeds.
			if (CameraAgents.ContainsKey(camera))
			{
				cameraAgent = CameraAgents[camera];
			}
			else
			{
				var installation = InstallationManager.GetInstance().GetInstallation(camera.InstallationID);
				var heavyweightEntityResult = installation.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(camera.ID);
				if (heavyweightEntityResult.Result == Error.OK)
				{
					cameraAgent = new CameraAgent(heavyweightEntityResult.ReturnValue);
					// The agent stays in the cache whatever Init returns, because that result is
					// not checked.
					CameraAgents.Add(camera, cameraAgent);
					cameraAgent.Init(StreamMode.VideoStreamMode);
					// Every cached camera agent forwards its frames here, not only the one for the
					// current timestamp. lastImageTimeStamp therefore follows whichever agent
					// delivered last.
					cameraAgent.NewMediaFrameEvent += OnNewImageStream;
				}
			}
			return cameraAgent;
		}

		private MediaSourceAgent GetMediaSourceAgent(LightweightEntity camera)
		{
			MediaSourceAgent mediaSourceAgent = null;
			if (MediaSourceAgents.ContainsKey(camera))
			{
				mediaSourceAgent = MediaSourceAgents[camera];
			}
			else
			{
				mediaSourceAgent = new MediaSourceAgent(camera.InstallationID, camera.ID);
				// Any per-camera range update is raised again as this agent's OnRangesUpdated with
				// this as the sender, so listeners see the trace as a single source.
				mediaSourceAgent.OnRangesUpdated += OnRangesUpdatedFromMediaSourceAgent;
				MediaSourceAgents.Add(camera, mediaSourceAgent);
			}
			return mediaSourceAgent;
		}

		/// <summary>
		/// Retrieves the camera agent corresponding to the timestamp.
		/// </summary>
		/// <param name="timestamp">timestamp in question</param>
		/// <returns>camera agent</returns>
		private CameraAgent GetCameraAgent(long timestamp)
		{
			CameraAgent cameraAgent = null;
			LightweightEntity camera = GetLightweightEntity(timestamp);
			if (camera != null)
			{
				cameraAgent = GetCameraAgent(camera);
			}
			return cameraAgent;
		}

		/// <summary>
		/// Stop time of an entry for range and comment filtering. An open entry (StopTime 0) has no upper bound.
		/// </summary>
		private static long GetEffectiveStopTime(TraceRecordingEntry entry)
		{
			return entry.StopTime == 0 ? long.MaxValue : entry.StopTime;
		}

		#region state

		/// <summary>
		/// Get Entity of the camera. May change for different timestamp
		/// </summary>
		public HeavyweightEntity Ent
		{
			get
			{
				HeavyweightEntity heavyweightEntity = null;
				// Before any frame has arrived LastImageTimeStamp is 0, which no entry matches. In
				// that case the entity of the last selected camera is used instead.
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					heavyweightEntity = cameraAgent.Ent;
				}
				else if (SelectedCameras.Count > 0)
				{
					cameraAgent = GetCameraAgent(SelectedCameras.Last().Entity);
					if (cameraAgent != null)
					{
						heavyweightEntity = cameraAgent.Ent;
					}
				}
				return heavyweightEntity;
			}
		}

		/// <summary>
		/// VideoSource Entity for the closest timestamp
		/// </summary>
		public VideoSourceEntity VideoSourceEntity
		{
			get
			{
				VideoSourceEntity videoSourceEntity = null;
				// The same fallback to the last selected camera applies here as for Ent.
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					videoSourceEntity = cameraAgent.VideoSourceEntity;
				}
				else if (SelectedCameras.Count > 0)
				{
					cameraAgent = GetCameraAgent(SelectedCameras.Last().Entity);
					if (cameraAgent != null)
					{
						videoSourceEntity = cameraAgent.VideoSourceEntity;
					}
				}
				return videoSourceEntity;
			}
		}

		/// <summary>
		/// access rights of the last selected camera
		/// </summary>
		public MediaAgentRights AccessRights
		{
			get
			{
				MediaAgentRights ret = default(MediaAgentRights);
				// Unlike Ent and VideoSourceEntity there is no fallback. Without a camera at the
				// last frame time the default rights are returned.
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					ret = cameraAgent.AccessRights;
				}
				return ret;
			}
		}

		/// <summary>
		/// connected state
		/// </summary>
		public bool Connected
		{
			get
			{
				bool ret = false;
				// Reports false when no camera matches the last frame time.
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					ret = cameraAgent.Connected;
				}
				return ret;
			}
		}

		/// <summary>
		/// state of the last cam
		/// </summary>
		public States State
		{
			get
			{
				// ST_Invalid is returned when no camera matches the last frame time.
				States ret = States.ST_Invalid;
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					ret = cameraAgent.State;
				}
				return ret;
			}
		}

		/// <summary>
		/// Configures the timestampnormalizer buffer size
		/// </summary>
		/// <param name="bufferSize">size of buffer</param>
		public void ConfigureTimestampNormalizerBuffer(int bufferSize)
		{
		}

		/// <summary>
		/// get classification 
		/// </summary>
		public CamSettingsClassification<int> CamClassifications
		{
			get
			{
				// All values are -1 when no camera matches the last frame time. The setter ignores
				// its value.
				CamSettingsClassification<int> ret = new CamSettingsClassification<int>(-1,-1,-1,-1,-1,-1,-1,-1,-1);
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					ret = cameraAgent.CamClassifications;
				}
				return ret;
			}
			set
			{
			}
		}

		/// <summary>
		/// returns the last current timestamp
		/// </summary>
		public long LastImageTimeStamp
		{
			get
			{
				return lastImageTimeStamp;
			}
		}
		#endregion state

		#region events

		/// <summary>
		/// new image event
		/// </summary>
		public event Action<MediaFrame> NewMediaFrameEvent;

		/// <summary>
		/// Error event for cameras
		/// </summary>
		public event Action<ErrorState> ErrorEvent;

		/// <summary>
		/// Entity changed event
		/// </summary>
		public event Action<HeavyweightEvent> EntityChangedEvent;

		/// <summary>
		/// Authentification changed event (access right or priority)
		/// </summary>
		public event Action<AuthChanged> AuthChangedEvent;

		/// <summary>
		/// The New State Event
		/// </summary>
		public event Action<State> NewStateEvent;

		/// <summary>
		/// The New Presetpositions Event
		/// </summary>
		public event Action<PreSetPositions> NewPresetPositionsEvent;

		/// <summary>
		/// The Content Stream Event
		/// </summary>
		public event Action<ContentInfo> ContentStreamEvent;

		/// <summary>
		/// The recording event
		/// </summary>
		public event Action<RecordingState> RecordingEvent;

		/// <summary>
		/// The Service Event
		/// </summary>
		public event Action<Service> ServiceEvent;

		/// <summary>
		/// The StatusControlLockEvent for cameras
		/// </summary>
		public event Action<StatusControlLock> StatusControlLockEvent;

		/// <summary>
		/// The StatusControlPriorityEvent for cameras
		/// </summary>
		public event Action<StatusControlPriority> StatusControlPriorityEvent;

		/// <summary>
		/// The CamLock event for cameras
		/// </summary>
		public event Action<CamLock> CamLockEvent;

		/// <summary>
		/// The CamPriority event for cameras
		/// </summary>
		public event Action<CamPriority> CamPriorityEvent;

		/// <summary>
		/// The DewarpingPosition event
		/// </summary>
		public Action<PTZState> DewarpingPositionChanged { get; set; }

		#endregion events

		#region functions

		/// <summary>
		/// status of permanent audio current (Getter || Setter)
		/// </summary>
		public bool AudioPermanentOn
		{
			get
			{
				bool ret = false;
				CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
				if (cameraAgent != null)
				{
					ret = cameraAgent.AudioPermanentOn;
				}
				return ret;
			}

			set
			{
				// Only agents already in the cache receive the value. Agents created later keep
				// their own setting.
				foreach (CameraAgent C in CameraAgents.Values)
				{
					C.AudioPermanentOn = value;
				}
			}
		}

		/// <summary>
		/// returns the name of current camera
		/// </summary>
		public string CamName
		{
			get
			{
				return Name;
			}
		}

		/// <summary>
		/// returns the proxy of the current camera
		/// </summary>
		/// <returns>The proxy</returns>
		public CameraProxy GetProxy()
		{
			CameraProxy proxy = null;
			// Returns null when no camera matches the last frame time.
			CameraAgent cameraAgent = GetCameraAgent(LastImageTimeStamp);
			if (cameraAgent != null)
			{
				proxy = cameraAgent.GetProxy();
			}
			return proxy;
		}

		/// <summary>
		/// Inits the camera.
		/// Sets the Camera to state Init to receive events. All Resources are initialized.
		/// </summary>
		/// <param name="streamType">StreamMode: Video or Content</param>
		/// <returns></returns>
		public Error Init(StreamMode streamType)
		{
			// Only the video stream mode is accepted. Nothing is initialised here, because camera
			// agents are created and initialised on demand.
			if (streamType == StreamMode.ContentStreamMode)
			{
				return new Error(ErrorCode.COM_NotImplemented);
			}
			return Error.OK;
		}

		/// <summary>
		/// stop camera. Disable all events.
		/// </summary>
		/// <returns></returns>
		public Error Stop()
		{
			// Stops every cached camera agent, including ones not selected any more. The agents
			// stay cached.
			foreach (CameraAgent c in CameraAgents.Values)
			{
				c.Stop();
			}
			return Error.OK;
		}

		/// <summary>
		/// Pause the playing
		/// </summary>
		public void Pause()
		{
			FrameRequester.Pause();
		}

		protected void OnNewImageStream(MediaFrame newMediaFrame)
		{
			Log.Debug("OnNewImageStream", "camera: new image received");
			// The timestamp is updated only while someone subscribes. Without a listener
			// LastImageTimeStamp stays where it was.
			if (NewMediaFrameEvent != null)
			{
				try
				{
					// The timestamp is set before the event is raised, so handlers that read the
					// state properties already see the camera of this frame.
					lastImageTimeStamp = newMediaFrame.TimeStamp;
					// An exception thrown by a subscriber is logged and swallowed, so it never
					// reaches the camera agent that delivered the frame.
					NewMediaFrameEvent(newMediaFrame);
				}
				catch (Exception e)
				{
					Log.Warn("OnNewImageStream", "CameraEngine:OnNewImageStream exception: " + e.Message);
					Log.Warn("OnNewImageStream", e.StackTrace);
				}
			}
		}

		/// <summary>
		/// read a single frame. Either in forward or backword direction or exact to a certain point in time.
		/// Read will be done asynchronously. No blocking behavior.
		/// </summary>
		/// <param name="gotoMode">forward, backword, exact</param>
		/// <param name="timestampPosition">exact position if GotoMode == GotoTimestamp. GotoMode = PrevFrame: frame timestamp must be > timestampPosition before request. Vice versa for NextFrame.</param>
		/// <returns>State indicating wether the request was rejected or accepted</returns>
		public MediaRequestResult ReadFrame(GotoMode gotoMode, long timestampPosition)
		{
			// This error result is returned when no selected camera covers timestampPosition.
			MediaRequestResult ret = new MediaRequestResult(new Error(ErrorCode.COM_Unexpected), 1);
			// The camera is chosen from the requested position, so reading across a selection
			// change moves to another camera agent.
			CameraAgent cameraAgent = GetCameraAgent(timestampPosition);
			if (cameraAgent != null)
			{
				ret = cameraAgent.ReadFrame(gotoMode, timestampPosition);
			}
			return ret;
		}

		/// <summary>
		/// Set playback speed
		/// </summary>
		/// <param name="speed">requested playback speed</param>
		/// <returns>MediaReqeustResult</returns>
		public MediaRequestResult SetPlaybackSpeed(float speed)
		{
			if (FrameRequester != null)
			{
				FrameRequester.PlaybackSpeed = speed;
			}
			return new MediaRequestResult(Error.OK, 4711);
		}

		/// <summary>
		/// Get current actual playback speed
		/// </summary>
		public float CurrentPlaybackSpeed
		{
			get
			{
				// 0 is returned while there is no frame requester.
				return FrameRequester != null ? FrameRequester.CurrentPlaybackSpeed : 0;
			}
		}

		/// <summary>
		/// Get current running time with applied playback speed
		/// </summary>
		public long SynchronizedRunningTime
		{
			get
			{
				return FrameRequester.SynchronizedRunningTimestamp;
			}
		}

		/// <summary>
		/// Get requested playback speed 
		/// </summary>
		public float PlaybackSpeed
		{
			get
			{
				return FrameRequester != null ? FrameRequester.PlaybackSpeed : 0;
			}
		}

		/// <summary>
		/// disable user rights checks in GetUserProfiles
		/// </summary>
		public void SetIgnorUserRightsFlag()
		{
		}

		/// <summary>
		/// Dispose all resources
		/// </summary>
		public void Dispose()
		{
			// Camera agents are stopped before the frame requester and disposed after it. The
			// cache is cleared last, so a second Dispose finds no agents left.
			Stop();
			if (FrameRequester != null)
			{
				FrameRequester.Stop();
				FrameRequester.Dispose();
				FrameRequester = null;
			}
			foreach (var element in CameraAgents.Values)
			{
				element.Dispose();
			}
			CameraAgents.Clear();
		}

		/// <summary>
		/// ID of the Installation
		/// </summary>
		public Guid InstallationID
		{
			get
			{
				// The result follows the camera of the last received frame and changes when
				// playback crosses a selection boundary. Guid.Empty is returned when no camera
				// matches.
				LightweightEntity entity = GetLightweightEntity(LastImageTimeStamp);
				if (entity != null)
				{
					return entity.InstallationID;
				}
				return Guid.Empty;
			}
		}

		/// <summary>
		/// ID of the Entity
		/// </summary>
		public long EntityID
		{
			get
			{
				// -1 is returned when no camera matches the last frame time.
				LightweightEntity entity = GetLightweightEntity(LastImageTimeStamp);
				if (entity != null)
				{
					return entity.ID;
				}
				return -1;
			}
		}

		/// <summary>
		/// Name of the Entity
		/// </summary>
		public string EntityName 
		{
			get { return Name;}
		}

		/// <summary>
		/// Get a set of all available scenarios for the whole trace
		/// </summary>
		/// <returns>IDs of all scenarios</returns>
		public List<long> GetAvailableScenarios()
		{
			// Collects each alarm scenario ID once, in the order first seen across the merged
			// alarm ranges.
			List<long> scenarios = new List<long>();
			List<Range> ranges = GetAlarmRanges();
			foreach (var archiveAlarmRange in ranges)
			{
				foreach (AlarmRecordingInfo alarmRecordingInfo in archiveAlarmRange.AlarmRecordingInfos)
				{
					if (!scenarios.Contains(alarmRecordingInfo.ID))
					{
						scenarios.Add(alarmRecordingInfo.ID);
					}
				}
			}
			return scenarios;
		}

		/// <summary>
		/// get the alarmMediaRanges.
		/// </summary>
		/// <returns></returns>
		public List<Range> GetAlarmRanges()
		{
			List<Range> ranges = new List<Range>();
			foreach (var traceRecordingEntry in SelectedCameras)
			{
				MediaSourceAgent agent = GetMediaSourceAgent(traceRecordingEntry.Entity);
				List<Range> r = agent.GetAlarmRanges();
				if (r != null && r.Count > 0)
				{
					// Only ranges that overlap the entry's selection interval are kept, and
					// touching endpoints do not count. An entry that is still open (StopTime 0)
					// has no upper bound.
					List<Range> filteredRanges = r.FindAll(a=>a.Start < GetEffectiveStopTime(traceRecordingEntry) && a.Stop > traceRecordingEntry.StartTime);
					foreach (var range in filteredRanges)
					{
						// Ranges are clipped to the selection interval in place. With an entry
						// from 1000 to 2000, a range from 500 to 1500 becomes 1000 to 1500.
						if (range.Start < traceRecordingEntry.StartTime)
						{
							range.Start = traceRecordingEntry.StartTime;
						}
						if (range.Stop > GetEffectiveStopTime(traceRecordingEntry))
						{
							range.Stop = GetEffectiveStopTime(traceRecordingEntry);
						}
					}
					ranges.AddRange(filteredRanges);
				}
			}
			// Ranges from different cameras are merged into one list, with overlapping ones
			// joined.
			ranges = Range.Cumulate(ranges);
			return ranges;
		}

		/// <summary>
		/// get the alarmMediaRanges with a certain restrictions.
		/// </summary>
		/// <param name="restrictions">archive restrictions</param>
		/// <returns>list of ranges</returns>
		public List<Range> GetAlarmRanges(IEnumerable<ArchiveRestriction> restrictions)
		{
			List<Range> ranges = new List<Range>();
			foreach (var traceRecordingEntry in SelectedCameras)
			{
				MediaSourceAgent agent = GetMediaSourceAgent(traceRecordingEntry.Entity);
				// The same overlap filter and clipping apply as in the unrestricted overload, but
				// on the restricted ranges.
				List<Range> r = agent.GetAlarmRanges(restrictions);
				if (r != null && r.Count > 0)
				{
					List<Range> filteredRanges = r.FindAll(a=>a.Start < GetEffectiveStopTime(traceRecordingEntry) && a.Stop > traceRecordingEntry.StartTime);
					foreach (var range in filteredRanges)
					{
						if (range.Start < traceRecordingEntry.StartTime)
						{
							range.Start = traceRecordingEntry.StartTime;
						}
						if (range.Stop > GetEffectiveStopTime(traceRecordingEntry))
						{
							range.Stop = GetEffectiveStopTime(traceRecordingEntry);
						}
					}
					ranges.AddRange(filteredRanges);
				}
			}
			ranges = Range.Cumulate(ranges);
			return ranges;
		}

		/// <summary>
		/// Gets the normal ranges. 
		/// </summary>
		/// <returns></returns>
		public List<Range> GetNormalRanges()
		{
			List<Range> ranges = new List<Range>();
			foreach (var traceRecordingEntry in SelectedCameras)
			{
				MediaSourceAgent agent = GetMediaSourceAgent(traceRecordingEntry.Entity);
				List<Range> r = agent.GetNormalRanges();
				if (r != null && r.Count > 0)
				{
					// Same rule as for alarm ranges: strict overlap, and an open entry has no
					// upper bound.
					List<Range> filteredRanges = r.FindAll(a=>a.Start < GetEffectiveStopTime(traceRecordingEntry) && a.Stop > traceRecordingEntry.StartTime);
					foreach (var range in filteredRanges)
					{
						// Clipped in place to the selection interval, as with alarm ranges.
						if (range.Start < traceRecordingEntry.StartTime)
						{
							range.Start = traceRecordingEntry.StartTime;
						}
						if (range.Stop > GetEffectiveStopTime(traceRecordingEntry))
						{
							range.Stop = GetEffectiveStopTime(traceRecordingEntry);
						}
					}
					ranges.AddRange(filteredRanges);
				}
			}
			ranges = Range.Cumulate(ranges);
			return ranges;
		}

		/// <summary>
		/// Gets the normal ranges.
		/// </summary>
		/// <param name="restrictions">archive restrictions</param>
		/// <returns></returns>
		public List<Range> GetNormalRanges(IEnumerable<ArchiveRestriction> restrictions)
		{
			List<Range> ranges = new List<Range>();
			foreach (var traceRecordingEntry in SelectedCameras)
			{
				MediaSourceAgent agent = GetMediaSourceAgent(traceRecordingEntry.Entity);
				List<Range> r = agent.GetNormalRanges(restrictions);
				if (r != null && r.Count > 0)
				{
					List<Range> filteredRanges = r.FindAll(a => a.Start < GetEffectiveStopTime(traceRecordingEntry) && a.Stop > traceRecordingEntry.StartTime);
					foreach (var range in filteredRanges)
					{
						if (range.Start < traceRecordingEntry.StartTime)
						{
							range.Start = traceRecordingEntry.StartTime;
						}
						if (range.Stop > GetEffectiveStopTime(traceRecordingEntry))
						{
							range.Stop = GetEffectiveStopTime(traceRecordingEntry);
						}
					}
					ranges.AddRange(filteredRanges);
				}
			}
			ranges = Range.Cumulate(ranges);
			return ranges;
		}

		/// <summary>
		/// Gets the cumulated ranges of alarm and normal ranges. All overlappng ranges will be merged.
		/// </summary>
		/// <returns></returns>
		public List<Range> GetCumulatedRanges()
		{
			// Normal and alarm ranges are each clipped and merged per trace first, then merged
			// with each other.
			List<Range> ranges = GetNormalRanges();
			List<Range> alarmranges = GetAlarmRanges();
			return Range.Cumulate(ranges, alarmranges);
		}

		/// <summary>
		/// Gets the cumulation of Normal and Alarmranges. All overlappng ranges will be merged.
		/// </summary>
		/// <param name="restrictions">archive restrictions</param>
		/// <returns></returns>
		public List<Range> GetCumulatedRanges(IEnumerable<ArchiveRestriction> restrictions)
		{
			// An empty restriction set is treated like no restrictions. MoveNext on a fresh
			// enumerator only tests for a first element.
			if (restrictions != null && restrictions.GetEnumerator().MoveNext())
			{
				List<Range> ranges = GetNormalRanges(restrictions);
				List<Range> alarmranges = GetAlarmRanges(restrictions);
				return Range.Cumulate(ranges, alarmranges);
			}
			else
			{
				return GetCumulatedRanges();
			}
		}

		/// <summary>
		/// Gets the comments
		/// </summary>
		/// <returns></returns>
		public List<UserComment> Comments 
		{
			get 
			{
				List<UserComment> comments = new List<UserComment>();
				foreach (var traceRecordingEntry in SelectedCameras)
				{
					MediaSourceAgent agent = GetMediaSourceAgent(traceRecordingEntry.Entity);
					List<UserComment> c = agent.Comments;
					if (c != null && c.Count > 0)
					{
						// Both bounds are exclusive, so a comment placed exactly on a selection
						// start or stop is left out. Comments are concatenated per entry and not
						// sorted. An open entry has no upper bound.
						List<UserComment> filteredComments = c.FindAll(a=>a.TimeAsLong < GetEffectiveStopTime(traceRecordingEntry) && a.TimeAsLong > traceRecordingEntry.StartTime);
						comments.AddRange(filteredComments);
					}
				}
				return comments;
			}
		}

		/// <summary>
		/// ArchiveRangesUpdated event
		/// </summary>
		public event Action<ArchiveMediaInfo> OnRangesUpdated;

		private void OnRangesUpdatedFromMediaSourceAgent(ArchiveMediaInfo mediaProxy) 
		{ 
			if (OnRangesUpdated != null)
			{
				OnRangesUpdated(this);
			}
		}

		/// <summary>
		/// Starts the asynchronous loading of all ranges.
		/// </summary>
		public void BeginUpdateRanges()
		{
			// Only media source agents already created, through a range or comment query, are
			// refreshed. Cameras never queried have none yet.
			foreach (MediaSourceAgent agent in MediaSourceAgents.Values)
			{
				agent.BeginUpdateRanges();
			}
		}

		/// <summary>
		/// updated the ranges. 
		/// </summary>
		/// <returns></returns>
		public Error UpdateRanges()
		{
			Error error = Error.OK;
			foreach (MediaSourceAgent agent in MediaSourceAgents.Values)
			{
				Error e = agent.UpdateRanges();
				// Every agent is updated even after a failure. The last error seen is the one
				// returned.
				if (e != Error.OK)
				{
					error = e;
				}
			}
			return error;
		}

		/// <summary>
		/// identify alarm time range for a given timestamp. Timestamp must be somehow in the range.
		/// </summary>
		/// <param name="time">the timestamp which should be in the range.</param>
		/// <param name="timeout">timeout of operation.</param>
		/// <returns>the alarm</returns>
		public MethodResult<Range> GetAlarmRange(long time, VmsTimeout timeout)
		{
			// Only the camera selected at that time is asked, so an alarm range is not clipped to
			// the selection interval here.
			LightweightEntity le = GetLightweightEntity(time);
			if (le != null)
			{
				MediaSourceAgent agent = GetMediaSourceAgent(le);
				return agent.GetAlarmRange(time, timeout);
			}
			// OK with a null range means no camera was selected at that time.
			return new MethodResult<Range>(Error.OK, null);
		}

		/// <summary>
		/// The Presetpositions
		/// </summary>
		public List<PresetPositionEntity> PreSetPositions 
		{
			get
			{
				// A new empty list on every call, since camera control is not supported.
				return new List<PresetPositionEntity>();
			}
		}

		/// <summary>Don't use, only for "media"s
		/// Starts playback according to configured function.
		/// </summary>
		/// <returns>PlaybackResult in current configuration and/or an error.</returns>
		public MediaRequestResult Start()
		{
			// Playback is driven by frame reads. This entry point always reports not implemented.
			return new MediaRequestResult(new Error(ErrorCode.COM_NotImplemented), 1);
		}

		/// <summary>
		/// Triggers a event based record
		/// </summary>
		/// <returns>operation result</returns>
		public Error TriggerRecordOnMotion()
		{
			return Error.OK;
		}

		/// <summary>
		/// Triggers a end of event based record
		/// </summary>
		/// <returns>operation result</returns>
		public Error TriggerRecordOnMotionEnd()
		{
			return Error.OK;
		}

		/// <summary>
		/// Classification getter (not supported) || Setter (set classification for all media agents in the traceplayer, overrides is used for now)
		/// </summary>
		public void SetClassification(int videoClassification)
		{
		}

		/// <summary>
		/// set required video window size (is already done in frame request)
		/// </summary>
		/// <param name="small">is the small window required?</param>
		/// <param name="large">is the large window required?</param>
		public void SetRequiredVideoWindowSize(bool small, bool large)
		{
		}

		/// <summary>
		/// Set classification override for service
		/// </summary>
		/// <param name="videoClassification">new classification</param>
		public void SetClassificationForService(int videoClassification)
		{
		}

		/// <summary>
		/// sets fps (not supported)
		/// </summary>
		/// <param name="newFPS">the desired live fps .e.g. 15, 30</param>
		/// <param name="mpeg">the desired mpeg setting of the other cams e.g. keyframe only, full mpeg stream</param>
		public void SetCamFPSforService(SolneDor.BusinessLogic.Camera.CamSettings<int> newFPS, SolneDor.BusinessLogic.Camera.CamSettings<SolneDor.Base.StreamingMode> mpeg)
		{
		}

		/// <summary>
		/// sets fps (not supported)
		/// </summary>
		/// <param name="newFPS">the desired live fps .e.g. 15, 30</param>
		public void SetCamFPSforService(SolneDor.BusinessLogic.Camera.CamSettings<int> newFPS)
		{
		}

		/// <summary>
		/// GetFPS for current situation (not supported)
		/// </summary>
		/// <returns>GetFPS</returns>
		public int GetCamFPSforService()
		{
			return 0;
		}

		/// <summary>
		/// gets the max iframe distance for a situation
		/// </summary>
		/// <param name="Normal">is the situation normal?</param>
		/// <param name="Selected">is the situation selected?</param>
		/// <param name="Alarm">is the situation alarm?</param>
		/// <returns>the max iframe distance for the situation given</returns>
		public int GetMaxIFrameDistance(bool Normal, bool Selected, bool Alarm)
		{
			return 0;
		}
		
		/// <summary>
		/// Stop all control commands (not supported).
		/// </summary>
		/// <param name="camStopControlCallback">Function called after the command is done.</param>
		/// <returns>Error resulting from sending the command.</returns>
		public Error StopAllControlCommands(Action<Error> camStopControlCallback)
		{
			return Error.OK;
		}

		/// <summary>
		/// Stops all PTZ control commands blocking
		/// </summary>
		/// <param name="camStopControlCallback">CallBack</param>
		/// <returns>returns the error</returns>
		public Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback)
		{
			return Error.OK;
		}

		/// <summary>
		/// move center of cam view to certain point
		/// </summary>
		/// <param name="centerX">x-coordinate</param>
		/// <param name="centerY">y-coordinate</param>
		/// <returns>the erro.res</returns>
		public Error SetCenterPTZ(int centerX, int centerY)
		{
			return Error.OK;
		}

		/// <summary>
		/// sets the absolute Pan and Tilt within a range
		/// </summary>
		/// <param name="pan">value which should be increased</param>
		/// <param name="tilt">value which should be changed</param>
		/// <returns>the operation result</returns>
		public Error SetAbsolutePT(float pan, float tilt)
		{
			return Error.OK;
		}

		/// <summary>
		/// set absolute Zoom
		/// </summary>
		/// <param name="zoom">min=0, max=100. absolute zoom</param>
		/// <returns>the error code</returns>
		public Error SetAbsoluteZ(float zoom)
		{
			return Error.OK;
		}

		/// <summary>
		/// SetRelativePT
		/// </summary>
		/// <param name="pan">pan</param>
		/// <param name="tilt">tilt</param>
		/// <returns>the operation result</returns>
		public Error SetRelativePT(float pan, float tilt)
		{
			return Error.OK;
		}

		/// <summary>
		/// sets the relative z value.
		/// </summary>
		/// <param name="zoom">increases the zoom level by the given value</param>
		/// <returns>the operation result</returns>
		public Error SetRelativeZ(float zoom)
		{
			return Error.OK;
		}

		/// <summary>
		/// Continuous PT with speed variation.
		/// There must be no latency in client to server communication because of device dependent valid zero latency value calculation. 
		/// </summary>
		/// <param name="panSpeed">speed of horizontal move</param>
		/// <param name="tiltSpeed">speed of vertical move</param>
		/// <returns>the operation result</returns>
		public Error SetContinuousPT(float panSpeed, float tiltSpeed)
		{
			return Error.OK;
		}

		/// <summary>
		/// Continuous Z with speed variation.
		/// There must be no latency in client to server communication because of device dependent valid zero latency value calculation.
		/// </summary>
		/// <param name="zoomSpeed">speed of zoom operation</param>
		/// <returns>the operation result</returns>
		public Error SetContinuousZ(float zoomSpeed)
		{
			return Error.OK;
		}

		/// <summary>
		/// set absolute iris
		/// </summary>
		/// <param name="step">absolute iris</param>
		/// <returns>the operation result</returns>
		public Error SetAbsoluteIris(float step)
		{
			return Error.OK;
		}

		/// <summary>
		/// SetRelativeIris
		/// </summary>
		/// <param name="step">SetRelativeIris</param>
		/// <returns>the operation result</returns>
		public Error SetRelativeIris(float step)
		{
			return Error.OK;
		}

		/// <summary>
		/// set continuous iris
		/// </summary>
		/// <param name="speed">speed of continuous iris</param>
		/// <returns>the operation result</returns>
		public Error SetContinuousIris(float speed)
		{
			return Error.OK;
		}

		/// <summary>
		/// set auto iris
		/// </summary>
		/// <param name="active">true for activate false for deactivate auto iris</param>
		/// <returns>the operation result</returns>
		public Error SetAutoIris(bool active)
		{
			return Error.OK;
		}

		/// <summary>
		/// set absolute focus
		/// </summary>
		/// <param name="step">set absolute focus</param>
		/// <returns>the operation result</returns>
		public Error SetAbsoluteFocus(float step)
		{
			return Error.OK;
		}

		/// <summary>
		/// set relative focus
		/// </summary>
		/// <param name="step">set relative focus</param>
		/// <returns>the operation result</returns>
		public Error SetRelativeFocus(float step)
		{
			return Error.OK;
		}

		/// <summary>
		/// set continous focus
		/// </summary>
		/// <param name="speed">set continous focus</param>
		/// <returns>the operation result</returns>
		public Error SetContinuousFocus(float speed)
		{
			return Error.OK;
		}

		/// <summary>
		/// autofocus
		/// </summary>
		/// <param name="active">is active</param>
		/// <returns>the operation result</returns>
		public Error SetAutoFocus(bool active)
		{
			return Error.OK;
		}

		/// <summary>
		/// zero flux
		/// </summary>
		/// <param name="active">is active</param>
		/// <returns>the operation result</returns>
		public Error SetZeroLux(bool active)
		{
			return Error.OK;
		}

		/// <summary>
		/// set auto zero flux
		/// </summary>
		/// <param name="active">is active</param>
		/// <returns>the operation result</returns>
		public Error SetAutoZeroLux(bool active)
		{
			return Error.OK;
		}

		/// <summary>
		/// set alarm mode
		/// </summary>
		/// <param name="alarm">is alarm enabled?</param>
		/// <returns>the operation result</returns>
		public Error SetAlarmMode(bool alarm)
		{
			return Error.OK;
		}

		/// <summary>
		/// set selectedmode
		/// </summary>
		/// <param name="selected">is selectedmode?</param>
		/// <returns>the operation result</returns>
		public Error SetSelectedMode(bool selected)
		{
			return Error.OK;
		}

		/// <summary>
		/// gets a jpg snapshot
		/// </summary>
		/// <param name="camCallback">to execute after the operation has finished</param>
		/// <returns>the operation result</returns>
		public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback)
		{
			return Error.OK;
		}

		/// <summary>
		/// gets a jpg snapshot
		/// </summary>
		/// <param name="camCallback">to execute after the operation has finished</param>
		/// <param name="width">width of the snapshot</param>
		/// <param name="height">height of the snapshot</param>
		/// <returns>the operation result</returns>
		public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height)
		{
			return Error.OK;
		}

		/// <summary>
		/// checks whether a given preset name is valid, synchronous fails if the preset is invalid
		/// </summary>
		/// <param name="presetName">name of the preset to check</param>
		/// <returns>the operation result</returns>
		public Error IsPresetNameValid(string presetName)
		{
			return Error.OK;
		}

		/// <summary>
		/// adds a preset position
		/// </summary>
		/// <param name="presetName">name of the preset position</param>
		/// <param name="isUserDefined">true=user defined preset</param>
		/// <returns>the operation result</returns>
		public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
		{
			return Error.OK;
		}

		/// <summary>
		/// removes a preset position
		/// </summary>
		/// <param name="camCallback">callback to execute when the operation has finished</param>
		/// <param name="position">preset</param>
		/// <returns>the operation result</returns>
		public Error RemovePresetPosition(Action<Error> camCallback, string position)
		{
			return Error.OK;
		}

		/// <summary>
		/// adds the home position
		/// </summary>
		/// <param name="camCallback">to execute after the operation has finished</param>
		/// <returns>the operation result</returns>
		public Error AddHomePosition(Action<Error, byte[]> camCallback)
		{
			return Error.OK;
		}

		/// <summary>
		/// sets the current position as home position
		/// </summary>
		/// <returns>the operation result</returns>
		public Error SetHomePosition()
		{
			return Error.OK;
		}

		/// <summary>
		/// sets a preset position
		/// </summary>
		/// <param name="presetName">preset position</param>
		/// <returns>the operation result</returns>
		public Error SetPresetPosition(string presetName)
		{
			return Error.OK;
		}

		/// <summary>
		/// starts the motion detection configuration
		/// </summary>
		/// <param name="camCallback">to execute after the operation has finished</param>
		/// <param name="configData">configuration data</param>
		/// <returns>the operation result</returns>
		public Error StartMotionDetectionConfiguration(Action<Error> camCallback, byte[] configData)
		{
			return Error.OK;
		}

		/// <summary>
		/// stop the motion detection configuration
		/// </summary>
		/// <param name="camCallback">to execute after the operation has finished</param>
		/// <returns>the operation result</returns>
		public Error StopMotionDetectionConfiguration(Action<Error> camCallback)
		{
			return Error.OK;
		}

		/// <summary>
		/// Starts copying of the important frames of a specified start and end timestamps to edge 
		/// </summary>
		/// <param name="startTime">the start date time for the sync operation</param>
		/// <param name="endTime">the end date time for the sync operation</param>
		public void SynchronizeEdgeStorage(long startTime, long endTime)
		{
		}

		/// <summary>
		/// PTZLockGetMyClientID
		/// </summary>
		/// <returns>ClientID</returns>
		public long PTZLockGetMyClientID()
		{
			return -1;
		}

		/// <summary>
		/// PTZLockGetLockingClientID
		/// </summary>
		/// <returns>PTZLockGetMyClientID</returns>
		public long PTZLockGetLockingClientID()
		{
			return -1;
		}

		/// <summary>
		/// PTZLockGetLockingUserName
		/// </summary>
		/// <returns>PTZLockGetMyClientID</returns>
		public string PTZLockGetLockingUserName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Is the camera locked?
		/// </summary>
		/// <returns>returns whether camera is locked (to me or someone else)</returns>
		public bool PTZLockIsLocked()
		{
			return false;
		}

		/// <summary>
		/// camera locked
		/// </summary>
		/// <param name="timeout">timeout of the lock</param>
		/// <returns>the operation result</returns>
		public Error Lock(long timeout)
		{
			return Error.OK;
		}

		/// <summary>
		/// Releases the camera stream for locking by others
		/// </summary>
		/// <returns>the operation result</returns>
		public Error Unlock()
		{
			return Error.OK;
		}

		/// <summary>
		/// PTZPriorityGetMyEntityID
		/// </summary>
		/// <returns>-1</returns>
		public long PTZPriorityGetMyEntityID()
		{
			return -1;
		}

		/// <summary>
		/// PTZPriorityGetLockingEntityID
		/// </summary>
		/// <returns>-1</returns>
		public long PTZPriorityGetLockingEntityID()
		{
			return -1;
		}

		/// <summary>
		/// PTZLockGetLockingUserName
		/// </summary>
		/// <returns>-1</returns>
		public long PTZPriorityGetMyPriority()
		{
			return -1;
		}

		/// <summary>
		/// PTZPriorityGetLockingPriority
		/// </summary>
		/// <returns>-1</returns>
		public long PTZPriorityGetLockingPriority()
		{
			return -1;
		}

		/// <summary>
		/// PTZPriorityGetLockingEntityName
		/// </summary>
		/// <returns>string.Empty</returns>
		public string PTZPriorityGetLockingEntityName()
		{
			return string.Empty;
		}

		/// <summary>
		/// PTZLockGetLockingUserName
		/// </summary>
		/// <returns>string.Empty</returns>
		public string PTZPriorityGetLockingEntityType()
		{
			return string.Empty;
		}

		/// <summary>
		/// Checks if the camera is locked by another application
		/// </summary>
		/// <returns>result</returns>
		public bool PTZPriorityIsLocked()
		{
			return false;
		}

		/// <summary>
		/// StreamType
		/// </summary>
		public StreamMode StreamType
		{
			get
			{
				return StreamMode.VideoStreamMode;
			}
		}

		/// <summary>
		/// has no effect
		/// </summary>
		/// <param name="userprofile">profile</param>
		public void SetAlternateUserProfile(Profile userprofile)
		{
		}

		/// <summary>
		/// Indicates whether presetpositions (entities) are valid.
		/// </summary>
		public bool PresetsValid { get { return false; } }

		#endregion functions
	}
}
