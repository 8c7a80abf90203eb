/*
 * Plays back a stored Sequence through the media agent interface, so viewer code can treat
 * recorded material like a camera. Single-frame reads and packet reads call Sequence.GetImage on
 * thread-pool tasks. Buffered playback is handed to a BufferedFrameRequesterEx, which receives
 * packets through ReceiveFramePacket and has its NewFrameEvent wired to OnNewImageStream, the
 * common exit that raises NewMediaFrameEvent. The shared ServiceState records the parameters of
 * the latest request, and every request gets a fresh id from a process-wide counter. Continuous
 * pan, tilt and zoom are emulated for dewarping through a 100 ms timer and the
 * DewarpingPositionChanged callback, while many other control, preset and lock members return
 * fixed values or CAM_ARGUMENT_OUT_OF_RANGE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.Exceptions;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Members with no offline counterpart return fixed values or errors instead of throwing; the
    /// exceptions are SetZoomArea, FireErrorEvent and ReadGroupOfPictures, which throw
    /// NotSupportedException.
    /// </summary>
    public class OfflineAgent : MediaAgent, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Packet size written into ServiceState by StartPrivacyWarmup and by every StartBuffered
        /// overload except the one that takes maxPacketSize; it is recorded there but not passed to
        /// RequestFrames.
        /// </summary>
        private long _maxArchivePacketSize = 8192;

        /// <summary>
        /// Backing field for Sequence; it stays null until a sequence whose PassHashValid is true
        /// is assigned, and most members that read it dereference it without a null check.
        /// </summary>
        private Sequence _sequenceProperty;

        /// <summary>
        /// Holds the parameters of the most recent request only; each Start or Read call overwrites
        /// the fields it uses, so it is not a per-transaction record.
        /// </summary>
        protected ServiceState ServiceState = new ServiceState(0);
        /// <summary>
        /// Process-wide counter starting at 1; it is incremented before it is read, so the first id
        /// handed out is 2.
        /// </summary>
        private static long TransactionIDProperty = 1;
        private static object TransactionIDLock = new object();
        /// <summary>
        /// Process-wide counter for SessionID; like the transaction counter it is incremented
        /// before use, so the first agent gets session 2.
        /// </summary>
        private static long SessionIDstatic = 1;

        /// <summary>
        /// Speeds most recently asked for by SetContinuousPT and SetContinuousZ.
        /// </summary>
        protected PTZState RequiredPTZState;
        /// <summary>
        /// Speeds last reported through DewarpingPositionChanged; DoDigitalPTZ compares them with
        /// RequiredPTZState to decide whether a new callback is due.
        /// </summary>
        protected PTZState RequestedPTZState;

        protected bool Disposing;

        protected bool IsDisposed;

        /// <summary>
        /// Created disarmed in the constructor; DoTimedPTZ arms it at a 100 ms period, and only
        /// Dispose disarms and releases it.
        /// </summary>
        private Timer _ptzTimer;

        /// <summary>
        /// Set once, when the timer is first armed; after that, PTZ calls only update
        /// RequiredPTZState and the next tick picks up the change.
        /// </summary>
        private bool _ptzTimerStarted;

        private Action<PTZState> _dewarpingPositionChangedProperty;

        // Uses buffered frame requester instead of direct requesting of frames
        protected BufferedFrameRequesterInterface FrameRequester;

        /// <summary>
        /// Serializes NewMediaFrameEvent handlers, so they never run concurrently even though
        /// frames are delivered from thread-pool tasks.
        /// </summary>
        private object _debuggingThreadLock = new object();

        /// <summary>
        /// ThreadSafe Operation to create TransactionID for use in MediaAgents
        /// </summary>
        public static ushort CreateNewTransactionID()
        {
            // The lock makes the increment and the read one step, so two callers cannot return the
            // same counter value. The cast keeps the low 16 bits, so ids wrap: counter 65536
            // yields 0 and 65537 yields 1.
            lock (TransactionIDLock)
            {
                Interlocked.Increment(ref TransactionIDProperty);
                return (ushort) TransactionIDProperty;
            }
        }

        public long SessionID { get; set; }

        public bool WaitForNextFullFrame { get; set; }

        public bool HardSynchronization { get; set; }

        /// <summary>
        /// The requester is built with this agent, and its NewFrameEvent is routed to
        /// OnNewImageStream, so any frames it releases leave through NewMediaFrameEvent. If the
        /// sequence fails the PassHashValid check, Sequence remains null.
        /// </summary>
        public OfflineAgent(Sequence sequence)
        {
            Sequence = sequence;
            // Each construction advances the shared session counter, and the agent takes the
            // counter value as it is after that increment.
            Interlocked.Increment(ref SessionIDstatic);
            SessionID = SessionIDstatic;
            FrameRequester = new BufferedFrameRequesterEx(this, "OfflineAgent");
            FrameRequester.NewFrameEvent = OnNewImageStream;
            // A due time and period of Timeout.Infinite create the timer disarmed; the callback
            // ignores its state argument and runs DoDigitalPTZ on each tick.
            _ptzTimer = new Timer(_ => DoDigitalPTZ(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public Sequence Sequence
        {
            get { return _sequenceProperty; }
            // The assignment is ignored when PassHashValid is false, which keeps the previous
            // sequence (null right after construction). A null value throws NullReferenceException
            // at the check.
            set
            {
                if (!value.PassHashValid)
                    return;

                _sequenceProperty = value;
            }
        }

        /// <summary>
        /// Ent and VideoSourceEntity both return the same ExportedEntity under different types, and
        /// both throw if no sequence has been accepted.
        /// </summary>
        public HeavyweightEntity Ent => _sequenceProperty.ExportedEntity;

        public VideoSourceEntity VideoSourceEntity => _sequenceProperty.ExportedEntity;

        public void ConfigureTimestampNormalizerBuffer(int bufferSize)
        {
            // Offline mode doesn't need a timestamp normalizer buffer
        }

        /// <summary>
        /// ReadFrame calls this directly, and the frame requester reaches it through NewFrameEvent.
        /// Handler exceptions are logged and swallowed, so a failing subscriber does not end the
        /// task that is delivering frames.
        /// </summary>
        protected void OnNewImageStream(MediaFrame newMediaFrame)
        {
            Log.Debug("OnNewImageStream", "camera: new image received");

            if (NewMediaFrameEvent != null)
            {
                try
                {
                    lock (_debuggingThreadLock)
                        NewMediaFrameEvent(newMediaFrame);
                }
                catch (Exception ex)
                {
                    Log.Warn("OnNewImageStream", "CameraEngine:OnNewImageStream exception: " + ex.Message);
                    Log.Warn("OnNewImageStream", ex.StackTrace);
                }
            }
        }


        #region not needed
        /// <summary>
        /// A new MediaAgentRights with the same six flags is built on every get.
        /// </summary>
        public MediaAgentRights AccessRights
        {
            get { return new MediaAgentRights(false, true, true, true, true, false); }
        }

        /// <summary>
        /// Returns a fresh empty list on each access, so anything a caller adds to it is lost.
        /// </summary>
        public List<PresetPositionEntity> PreSetPositions => new List<PresetPositionEntity>();
        #endregion

        /// <summary>
        /// Connected and State are constants, so this agent never reports a lost connection or any
        /// state other than running.
        /// </summary>
        public bool Connected => true;

        public States State => States.ST_Running;

        /// <summary>
        /// This is the only event this class raises; the others are declared for the interface and
        /// are only read into discards in Start.
        /// </summary>
        public event Action<MediaFrame> NewMediaFrameEvent;

        public event Action<ErrorState> ErrorEvent;

        public event Action<HeavyweightEvent> EntityChangedEvent;

        public event Action<State> NewStateEvent;

        public event Action<PreSetPositions> NewPresetPositionsEvent;

        public event Action<ContentInfo> ContentStreamEvent;

        public event Action<RecordingState> RecordingEvent;

        public event Action<Service> ServiceEvent;
        public event Action<StatusControlLock> StatusControlLockEvent;
        public event Action<StatusControlPriority> StatusControlPriorityEvent;
        public event Action<CamLock> CamLockEvent;
        public event Action<CamPriority> CamPriorityEvent;
        public event Action<AuthChanged> AuthChangedEvent;
        public event Action<VideoClassificationBandwidthOptimization> CurrentVideoClassificationBandwidthOptimizationEvent;

        /// <summary>
        /// Dewarping callback that receives the required PTZ state. While it is null, DoDigitalPTZ
        /// returns false and the PTZ timer is never armed.
        /// </summary>
        public Action<PTZState> DewarpingPositionChanged
        {
            get { return _dewarpingPositionChangedProperty; }
            set { _dewarpingPositionChangedProperty = value; }
        }

        /// <summary>
        /// Audio sending and talk-back calls accept any input and report success without doing any
        /// work.
        /// </summary>
        public Error SendAudioData(MediaFrame mediaFrame, MediaCodec targetMediaCodec)
        {
            return Error.OK;
        }

        public Error SendAudioData(byte[] pcmAudioData, MediaCodec targetMediaCodec)
        {
            return Error.OK;
        }

        public Error StartTalking(Action<Error> camServiceCallback)
        {
            return Error.OK;
        }

        public Error StopTalking(Action<Error> camServiceCallback)
        {
            return Error.OK;
        }

        /// <summary>
        /// Secondary is rejected with CAM_ARGUMENT_OUT_OF_RANGE; every other mode succeeds with no
        /// setup.
        /// </summary>
        public Error Init(StreamMode streamType)
        {
            if (streamType == StreamMode.Secondary)
                return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);

            return Error.OK;
        }

        /// <summary>
        /// Uses ?. because Dispose calls Stop on every call, including a second Dispose after
        /// FrameRequester has already been set to null.
        /// </summary>
        public Error Stop()
        {
            ServiceState.BufferedArchiveStreaming = false;
            FrameRequester?.Stop();
            return Error.OK;
        }

        /// <summary>
        /// Dereferences FrameRequester directly, which Dispose clears, so this must be called
        /// before disposal.
        /// </summary>
        public void Pause()
        {
            FrameRequester.Pause();
        }

        /// <summary>
        /// Returns at once with the new transaction id; the frame arrives later through
        /// NewMediaFrameEvent, stamped with that id. The live and buffered flags in the shared
        /// ServiceState are cleared so that it describes a single-frame read.
        /// </summary>
        public MediaRequestResult ReadFrame(GotoMode gotoMode, long timestampPosition, long precision = 1)
        {
            ushort transactionID = CreateNewTransactionID();
            Log.Debug("ReadFrame", gotoMode + " " + timestampPosition);
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = false;
            ServiceState.TransactionIDReadFrame = transactionID;
            ServiceState.ReadFramePosition = timestampPosition;
            ServiceState.ReadFramePrecision = precision;
            ServiceState.GotoModeProperty = gotoMode;
            // The background task gets this separate snapshot instead of the shared ServiceState,
            // so a later request that overwrites the shared fields cannot change what this read
            // fetches.
            var state = new ServiceState(0)
            {
                TransactionIDReadFrame = transactionID,
                ReadFramePosition = timestampPosition,
                ReadFramePrecision = precision,
                GotoModeProperty = gotoMode
            };

            // An exception from the read is logged here, and no frame is sent for it.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadFrameAsync(state);
                }
                catch (Exception ex)
                {
                    Log.Warn("ReadMultipleFrames", "Exception in ReadMultipleFrames: " + ex);
                }
            });

            return new MediaRequestResult(Error.OK, transactionID);
        }

        private void ReadFrameAsync(ServiceState state)
        {
            ServiceState stateArgument = state;
            // Whatever GetImage returns, including a frame whose Result is an error, is stamped
            // and delivered. ReadFramePrecision is carried in the state but is not passed to
            // GetImage.
            MediaFrame mediaFrame = _sequenceProperty.GetImage(stateArgument.ReadFramePosition, stateArgument.GotoModeProperty);
            mediaFrame.TransactionID = stateArgument.TransactionIDReadFrame;
            OnNewImageStream(mediaFrame);
        }

        /// <summary>
        /// Starts open-ended playback from 'from' in the direction given by the requester's current
        /// PlaybackSpeed. This overload does not set FrameRequester.Loop.
        /// </summary>
        public MediaRequestResult StartBuffered(long from)
        {
            Log.Debug("RequestFrames", from.ToString());
            ushort transactionID = CreateNewTransactionID();
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = true;
            ServiceState.BufferedArchiveStreamingReadOcularisGOP = false;
            ServiceState.TransactionIDBufferedArchive = transactionID;

            // Set the speed before calling. A speed above 0 gives stop Int64.MaxValue - 1 with an
            // empty frame-type list. A speed of 0 or below gives stop 0 with BackwardFrameTypes,
            // for example speed -2 walks backwards from 'from' towards 0.
            if (FrameRequester.PlaybackSpeed > 0.0f)
            {
                ServiceState.BufferedArchiveStreamingStartPosition = from;
                ServiceState.BufferedArchiveStreamingStopPosition = Int64.MaxValue - 1;
                ServiceState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();
            }
            else
            {
                ServiceState.BufferedArchiveStreamingStartPosition = from;
                ServiceState.BufferedArchiveStreamingStopPosition = 0;
                ServiceState.BufferedArchiveStreamingFrameTypes = BufferedFrameRequester.BackwardFrameTypes;
            }

            ServiceState.BufferedArchiveStreamingTrack = -1;
            ServiceState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;
            // The transaction id goes to the requester and is also returned, so callers can match
            // frames to this request. The milli-FPS passed is whatever SetPlaybackSpeed or
            // StartPrivacyWarmup last stored.
            return new MediaRequestResult(FrameRequester.RequestFrames(
                ServiceState.BufferedArchiveStreamingFrameTypes, ServiceState.BufferedArchiveStreamingTrack,
                ServiceState.BufferedArchiveStreamingStartPosition, ServiceState.BufferedArchiveStreamingStopPosition,
                ServiceState.TransactionIDBufferedArchive, ServiceState.BufferedArchiveStreamingMilliFPS), transactionID);
        }

        /// <summary>
        /// Ocularis Function. StartBuffered starts the video loop in the archive view. A Start, a Stop and loop boolean are
        /// requested.
        /// </summary>
        /// <param name="from">Start position from where playback should be display in loop</param>
        /// <param name="to">Stop position when playback should be display in loop</param>
        public MediaRequestResult StartBuffered(long from, long to, bool loop)
        {
            Log.Debug("RequestFrames", from.ToString());
            ushort transactionID = CreateNewTransactionID();
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = true;
            ServiceState.BufferedArchiveStreamingReadOcularisGOP = false;
            ServiceState.TransactionIDBufferedArchive = transactionID;
            ServiceState.BufferedArchiveStreamingStartPosition = from;
            ServiceState.BufferedArchiveStreamingStopPosition = to;
            ServiceState.BufferedArchiveStreamingTrack = -1;
            ServiceState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            ServiceState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();
            // Loop comes from the argument, and the frame-type list is empty whichever way from
            // and to point.
            FrameRequester.Loop = loop;
            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;

            return new MediaRequestResult(FrameRequester.RequestFrames(
                ServiceState.BufferedArchiveStreamingFrameTypes, ServiceState.BufferedArchiveStreamingTrack,
                ServiceState.BufferedArchiveStreamingStartPosition, ServiceState.BufferedArchiveStreamingStopPosition,
                ServiceState.TransactionIDBufferedArchive, ServiceState.BufferedArchiveStreamingMilliFPS), transactionID);
        }

        /// <summary>
        /// Plays a fixed 10000-wide timestamp window tied to an alarm and always loops.
        /// AlarmArchiveLoop plays the window that starts at the alarm; any other type plays the
        /// window that ends at it. For example, alarmTime 50000 gives 50000..60000 for
        /// AlarmArchiveLoop and 40000..50000 otherwise.
        /// </summary>
        public MediaRequestResult StartBuffered(long alarmTime, DetailedAlarmviewType detailedAlarmviewElementType)
        {
            Log.Debug("RequestFrames", alarmTime.ToString());
            ushort transactionID = CreateNewTransactionID();
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = true;
            ServiceState.BufferedArchiveStreamingReadOcularisGOP = false;
            ServiceState.TransactionIDBufferedArchive = transactionID;
            if(detailedAlarmviewElementType == DetailedAlarmviewType.AlarmArchiveLoop)
            {
                ServiceState.BufferedArchiveStreamingStartPosition = alarmTime;
                ServiceState.BufferedArchiveStreamingStopPosition = alarmTime + 10000;
            }
            else
            {
                ServiceState.BufferedArchiveStreamingStartPosition = alarmTime - 10000;
                ServiceState.BufferedArchiveStreamingStopPosition = alarmTime;
            }
            ServiceState.BufferedArchiveStreamingTrack = -1;
            ServiceState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            ServiceState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();
            FrameRequester.DetailedAlarmviewType = detailedAlarmviewElementType;
            FrameRequester.Loop = true;

            return new MediaRequestResult(FrameRequester.RequestFrames(
                ServiceState.BufferedArchiveStreamingFrameTypes, ServiceState.BufferedArchiveStreamingTrack,
                ServiceState.BufferedArchiveStreamingStartPosition, ServiceState.BufferedArchiveStreamingStopPosition,
                ServiceState.TransactionIDBufferedArchive, ServiceState.BufferedArchiveStreamingMilliFPS), transactionID);
        }

        /// <summary>
        /// The caller supplies every parameter, including track and packet size. Loop is left as it
        /// is, and mediaTypes is stored by reference in ServiceState.
        /// </summary>
        public MediaRequestResult StartBuffered(List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize)
        {
            Log.Debug("RequestFrames", from.ToString());
            ushort transactionID = CreateNewTransactionID();
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = true;
            ServiceState.BufferedArchiveStreamingReadOcularisGOP = false;
            ServiceState.TransactionIDBufferedArchive = transactionID;
            ServiceState.BufferedArchiveStreamingTrack = track;
            ServiceState.BufferedArchiveStreamingStartPosition = from;
            ServiceState.BufferedArchiveStreamingStopPosition = to;
            ServiceState.BufferedArchiveStreamingPacketSize = maxPacketSize;
            ServiceState.BufferedArchiveStreamingFrameTypes = mediaTypes;
            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;

            return new MediaRequestResult(FrameRequester.RequestFrames(
                ServiceState.BufferedArchiveStreamingFrameTypes, ServiceState.BufferedArchiveStreamingTrack,
                ServiceState.BufferedArchiveStreamingStartPosition, ServiceState.BufferedArchiveStreamingStopPosition,
                ServiceState.TransactionIDBufferedArchive, ServiceState.BufferedArchiveStreamingMilliFPS), transactionID);
        }

        /// <summary>
        /// PrivacyWarmup starts the playback with maximum playback speed for a given duration.
        /// </summary>
        /// <param name="from">Start position from where playback should be display in loop</param>
        /// <param name="to">Stop position when playback should be display in loop</param>
        public MediaRequestResult StartPrivacyWarmup(long from, long to)
        {
            ushort transactionID = CreateNewTransactionID();
            // This goes through SetPlaybackSpeed, whose float.MaxValue path does not touch
            // MilliFPS; the explicit value of 30 set below is what RequestFrames receives.
            SetPlaybackSpeed(float.MaxValue);
            ServiceState.LiveStreaming = false;
            ServiceState.BufferedArchiveStreaming = true;
            ServiceState.BufferedArchiveStreamingReadOcularisGOP = false;
            ServiceState.TransactionIDBufferedArchive = transactionID;
            ServiceState.BufferedArchiveStreamingStartPosition = from;
            ServiceState.BufferedArchiveStreamingStopPosition = to;
            // BackwardFrameTypes are requested even when from..to runs forward.
            ServiceState.BufferedArchiveStreamingFrameTypes = BufferedFrameRequester.BackwardFrameTypes;
            ServiceState.BufferedArchiveStreamingMilliFPS = 30;
            ServiceState.BufferedArchiveStreamingTrack = -1;
            ServiceState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;

            return new MediaRequestResult(FrameRequester.RequestFrames(
                ServiceState.BufferedArchiveStreamingFrameTypes, ServiceState.BufferedArchiveStreamingTrack,
                ServiceState.BufferedArchiveStreamingStartPosition, ServiceState.BufferedArchiveStreamingStopPosition,
                ServiceState.TransactionIDBufferedArchive, ServiceState.BufferedArchiveStreamingMilliFPS), transactionID);
        }

        /// <summary>
        /// Fills one packet asynchronously and returns at once with the caller's own transaction id
        /// instead of creating a new one.
        /// </summary>
        public MediaRequestResult ReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, ushort transactionID, long milliFPS, long playbackSpeed)
        {
            Log.Debug("ReadMultipleFrames", "track: " + track + " from: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(from)) + " to: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(to)) + " maxVolume: " + maxVolume + " TransactionID: " + transactionID
                );

            Task.Factory.StartNew(() =>
            {
                try
                {
                    Log.Debug("ReadMultipleFrames", "From: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(from)));
                    Log.Debug("ReadMultipleFrames", "To: " + TimeConversion.DateTimeToStringWithMillisec(TimeConversion.LongToDateTime(to)));
                    ReadFramesAsync(mediaTypes, track, from, to, maxVolume, transactionID, milliFPS);
                }
                catch (Exception ex)
                {
                    // An exception is logged and nothing is sent to the requester for this packet.
                    Log.Warn("ReadMultipleFrames", "Exception in ReadMultipleFrames: " + ex);
                }
            });

            return new MediaRequestResult(Error.OK, transactionID);
        }

        /// <summary>
        /// Walks the sequence from 'from' with GetImage, collecting frames until their summed
        /// DataLength reaches maxVolume or GetImage returns an error. When to &lt; from it reads
        /// backwards with SameOrPrevious. The loop is limited by volume, not by 'to', so frames
        /// beyond 'to' can be collected before the end check below.
        /// </summary>
        private void ReadFramesAsync(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume,
            ushort transactionID, long milliFPS)
        {
            List<MediaFrame> listMediaFrames = new List<MediaFrame>();
            long dataSum = 0;
            long actualFramePosition = from;
            long playDirection = 1;
            GotoMode gotoMode = GotoMode.SameOrNext;
            if (to < from)
            {
                playDirection = -1;
                gotoMode = GotoMode.SameOrPrevious;
            }

            // If maxVolume is 0 or negative the loop never runs and the list stays empty.
            while (dataSum < maxVolume)
            {
                MediaFrame image = _sequenceProperty.GetImage(actualFramePosition, gotoMode);
                if (image.Result == Error.OK)
                {
                    // The next search starts one step past this frame in the play direction, plus
                    // a gap when milliFPS > 0. With integer division, milliFPS 30 gives 1000/30 =
                    // 33, times 1000 = 33000, so going forward the next position is TimeStamp + 1
                    // + 33000. Any milliFPS above 1000 gives a gap of 0.
                    if (milliFPS > 0)
                        actualFramePosition = image.TimeStamp + playDirection + (1000 / milliFPS * 1000 * playDirection);
                    else
                        actualFramePosition = image.TimeStamp + playDirection;

                    dataSum += image.DataLength;
                    image.TransactionID = transactionID;
                    listMediaFrames.Add(image);

                    // The check comes after the add, so a single frame larger than the limit is
                    // still sent: with maxVolume 1000 and a 1500-byte first frame, the packet
                    // holds that one frame.
                    if (dataSum >= maxVolume)
                        break;
                }
                else
                    break;
            }

            bool endOfTimelineReached = false;
            // Compares the last computed position, or 'from' itself if nothing was read. For
            // example, with from 0, to 100, one frame at 90, milliFPS 0 and GetImage failing at
            // 91, the position is 91, so no End frame is added and the packet holds just that
            // frame.
            if (to < from)
            {
                if (actualFramePosition <= to)
                    endOfTimelineReached = true;
            }
            else
            {
                if (actualFramePosition >= to)
                    endOfTimelineReached = true;
            }

            if (endOfTimelineReached)
            {
                // Add empty media frame to signalize End Of Timeline
                MediaFrame eofFrame = new MediaFrame(Error.OK)
                {
                    FrameType = FrameType.End,
                    Continue = true,
                    LastFrame = true,
                    TimeStamp = actualFramePosition,
                    TransactionID = transactionID
                };

                listMediaFrames.Add(eofFrame);
            }

            // Reachable only when no End frame was added above, because that frame already makes
            // the count 1; the requester therefore always receives at least one frame.
            if (listMediaFrames.Count == 0)
            {
                // Add empty media frame to signalize End Of Timeline
                MediaFrame eofFrame = new MediaFrame(Error.OK)
                {
                    FrameType = FrameType.End,
                    LastFrame = true,
                    Continue = true,
                    TimeStamp = actualFramePosition,
                    TransactionID = transactionID
                };
                listMediaFrames.Add(eofFrame);
            }

            // Uses ?. because this task can finish after Dispose has set FrameRequester to null,
            // in which case the packet is dropped.
            FrameRequester?.ReceiveFramePacket(new MediaFrameList(listMediaFrames));
        }

        /// <summary>
        /// Both speed properties return 0 once Dispose has cleared the requester.
        /// </summary>
        public float CurrentPlaybackSpeed
        {
            get
            {
                if (FrameRequester != null)
                    return FrameRequester.CurrentPlaybackSpeed;
                return 0;
            }
        }

        /// <summary>
        /// Unlike the speed properties, this has no null check, so read it only before Dispose.
        /// </summary>
        public long SynchronizedRunningTime
        {
            get { return FrameRequester.SynchronizedRunningTimestamp; }
        }

        public float PlaybackSpeed
        {
            get
            {
                if (FrameRequester != null)
                    return FrameRequester.PlaybackSpeed;
                return 0;
            }
        }

        /// <summary>
        /// Does nothing if the requester is gone or the speed matches the current one. Otherwise,
        /// for |speed| &gt;= 8, MilliFPS becomes |25000 / speed| truncated: 16 gives 1562 and -10
        /// gives 2500. Below 8 it is -1, and float.MaxValue leaves it as it was. The new MilliFPS
        /// reaches the requester only at the next StartBuffered or StartPrivacyWarmup, while the
        /// speed takes effect at once.
        /// </summary>
        public MediaRequestResult SetPlaybackSpeed(float speed)
        {
            Log.Info("SetPlaybackSpeed", "Playback Speed: " + speed);
            if (FrameRequester != null && speed != FrameRequester.PlaybackSpeed)
            {
                if (speed != Single.MaxValue)
                {
                    if (Math.Abs(speed) >= 8.0f && speed != Single.MaxValue)
                    {
                        long interval = Math.Abs((long)(25000 / speed));
                        ServiceState.BufferedArchiveStreamingMilliFPS = interval;
                    }
                    else
                    {
                        ServiceState.BufferedArchiveStreamingMilliFPS = -1;
                    }
                }

                FrameRequester.PlaybackSpeed = speed;
            }
            return new MediaRequestResult(Error.OK, 0);
        }

        public Error SetContinuousPT(float panSpeed, float tiltSpeed)
        {
            // Calling again with the same speeds produces no new callback, because DoDigitalPTZ
            // only reports a difference from RequestedPTZState.
            RequiredPTZState.PanSpeed = CameraAgent.FtoI(panSpeed);
            RequiredPTZState.TiltSpeed = CameraAgent.FtoI(tiltSpeed);
            DoTimedPTZ();
            return Error.OK;
        }

        public Error SetContinuousZ(float zoomSpeed)
        {
            RequiredPTZState.ZoomSpeed = CameraAgent.FtoI(zoomSpeed);
            DoTimedPTZ();
            return Error.OK;
        }

        /// <summary>
        /// Reports the change at once. The first call that reports successfully arms the 100 ms
        /// timer, and after that a change waits for the next tick. If DoDigitalPTZ returns false
        /// because no callback is set or nothing changed, the timer stays off until a later call
        /// succeeds.
        /// </summary>
        protected void DoTimedPTZ()
        {
            if (!_ptzTimerStarted && DoDigitalPTZ())
            {
                Log.Debug("doTimedPTZ", "Start PTZ Timer");
                _ptzTimerStarted = true;
                _ptzTimer.Change(100, 100);
            }
        }

        // Returns true if a new Dewarping position is computed
        private bool DoDigitalPTZ()
        {
            if (DewarpingPositionChanged == null)
                return false;

            if (RequiredPTZState.PanSpeed != RequestedPTZState.PanSpeed
                || RequiredPTZState.TiltSpeed != RequestedPTZState.TiltSpeed
                || RequiredPTZState.ZoomSpeed != RequestedPTZState.ZoomSpeed)
            {
                RequestedPTZState.PanSpeed = RequiredPTZState.PanSpeed;
                RequestedPTZState.TiltSpeed = RequiredPTZState.TiltSpeed;
                RequestedPTZState.ZoomSpeed = RequiredPTZState.ZoomSpeed;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        DewarpingPositionChanged(RequiredPTZState);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("DoDewarpingPTZ", "Exception in DoDewarpingPTZ: " + ex);
                    }
                });

                return true;
            }

            return false;
        }

        public bool AudioPermanentOn { get; set; }

        /// <summary>
        /// Returns the Camera name.
        /// </summary>
        public string CamName
        {
            get
            {
                if (_sequenceProperty != null && _sequenceProperty.ExportedEntity != null)
                    return _sequenceProperty.ExportedEntity.Name;
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Throws instead of returning an error code like the other control calls.
        /// </summary>
        public void SetZoomArea(int x, int y, int width, int height)
        {
            throw new NotSupportedException("Zoom area cannot be set for offline agent");
        }

        public StreamMode StreamType
        {
            get { return StreamMode.Primary; }
        }

        public IDecodedCacheController DecodedCacheController { get; set; }

        /// <summary>
        /// The getter returns a new object with all nine values set to -1, and assignments are
        /// discarded.
        /// </summary>
        public CamSettingsClassification<int> CamClassifications
        {
            get { return new CamSettingsClassification<int>(-1, -1, -1, -1, -1, -1, -1, -1, -1); }
            set { }
        }

        /// <summary>
        /// Important Notes about calling this Dispose method:
        /// 1) Dispose calls Stop to ensure that all timer which are calling to server or to update the ui are properly deleted
        /// 2) But Stop does not guarantee that all events to update the ui are stopped, meaning that the MediaAgent may still notify ui updates even
        ///    after the Dispose method has finished. Use an await(.WaitOne(...)) for a sythronisation event which is set in the updating method after the
        ///    ui was properly updated. This ensures that no new notification events are send to the UI if the mediaagent get's disposed.
        /// </summary>
        public void Dispose()
        {
            // Stop runs on every call, including repeated ones, before the IsDisposed guard; it
            // copes with a null FrameRequester.
            Stop();

            if (IsDisposed)
                return;

            Disposing = true;

            if (_sequenceProperty?.ExportedEntity == null)
                Log.Debug("Dispose", "Disposing Camera");
            else
                Log.Debug("Dispose", "Disposing Camera " + CamName + "[ID: " + _sequenceProperty.ExportedEntity.ID + "]");
            try
            {
                // The timer is disarmed before it is disposed, so no new tick starts. The try
                // keeps a timer failure from skipping the requester cleanup below.
                if (_ptzTimer != null)
                {
                    _ptzTimer.Change(-1, -1);
                    _ptzTimer.Dispose();
                    _ptzTimer = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Dispose", "Error while Disposing Camera " + ex.Message);
            }

            // Set IsDisposed and stop all timers before requesting the connection to be closed.
            // We need to stop the timer before we deleted the frame requester because the frame requester
            // contains all timers which we want to delete.
            IsDisposed = true;

            // The requester is stopped, disposed and set to null; the ?. and null checks in Stop,
            // ReadFramesAsync and the speed properties rely on this null.
            if (FrameRequester != null)
            {
                FrameRequester.Stop();
                FrameRequester.Dispose();
                FrameRequester = null;
            }
        }

        public void SetCamFpsforService(CamSettings<int> newFPS)
        {
        }

        public CameraProxy GetProxy()
        {
            return null;
        }

        public void SetClassification(int videoClassification)
        {
        }

        public void SetRequiredVideoWindowSize(bool small, bool large)
        {
        }

        /// <summary>
        /// Returns a fixed value, because there is no camera frame rate to report.
        /// </summary>
        public int GetCamFpsforService()
        {
            return 1;
        }

        /// <summary>
        /// Both motion-record triggers return CAM_ARGUMENT_OUT_OF_RANGE and do nothing.
        /// </summary>
        public Error TriggerRecordOnMotion()
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error TriggerRecordOnMotionEnd()
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public void SetIgnorUserRightsFlag()
        {
        }

        public int GetMaxIFrameDistance(bool normal, bool selected, bool alarm)
        {
            return 1;
        }

        /// <summary>
        /// Start is refused with CAM_ARGUMENT_OUT_OF_RANGE and transaction id 1. Playback begins
        /// through StartBuffered, ReadFrame or StartPrivacyWarmup instead.
        /// </summary>
        public MediaRequestResult Start()
        {
            // unused events to implement the interface in a consistent way.
            _ = NewMediaFrameEvent;
            _ = ErrorEvent;
            _ = EntityChangedEvent;
            _ = NewStateEvent;
            _ = NewPresetPositionsEvent;
            _ = ContentStreamEvent;
            _ = RecordingEvent;
            _ = ServiceEvent;
            _ = StatusControlLockEvent;
            _ = StatusControlPriorityEvent;
            _ = AuthChangedEvent;
            _ = CamLockEvent;
            _ = CamPriorityEvent;
            _ = CurrentVideoClassificationBandwidthOptimizationEvent;

            return new MediaRequestResult(new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE), 1);
        }

        public void SetClassificationForService(int videoClassification)
        {
        }

        public void SetCamFpsforService(CamSettings<int> newFPS, CamSettings<StreamingMode> mpeg)
        {
        }

        /// <summary>
        /// Both control-stop calls return the error at once and never invoke the callback.
        /// </summary>
        public Error StopAllControlCommands(Action<Error> camStopControlCallback)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// This and every absolute, relative and continuous PTZ, iris, focus, zero-lux, alarm and
        /// selected-mode setter below return CAM_ARGUMENT_OUT_OF_RANGE. Only continuous pan/tilt
        /// and zoom are emulated, through dewarping.
        /// </summary>
        public Error SetCenterPTZ(int centerX, int centerY)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAbsolutePT(float pan, float tilt)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAbsoluteZ(float zoom)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetRelativePT(float pan, float tilt)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetRelativeZ(float zoom)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAbsoluteIris(float step)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetRelativeIris(float step)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetContinuousIris(float speed)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAutoIris(bool active)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAbsoluteFocus(float step)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetRelativeFocus(float step)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetContinuousFocus(float speed)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAutoFocus(bool active)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetZeroLux(bool active)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAutoZeroLux(bool active)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetAlarmMode(bool alarm)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetSelectedMode(bool selected)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// No snapshot is produced, and neither overload calls the callback.
        /// </summary>
        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// Returns the error for every name, so no preset name is ever reported as valid.
        /// </summary>
        public Error IsPresetNameValid(string presetName, LightweightEntity entityToExclude = null)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// Always returns an empty list; the async form runs this same call on the thread pool.
        /// </summary>
        public List<CameraPreset> GetExistingPresetsFromCamera()
        {
            return new List<CameraPreset>();
        }

        public Task<List<CameraPreset>> GetExistingPresetsFromCameraAsync()
        {
            return Task.Run(() => GetExistingPresetsFromCamera());
        }

        /// <summary>
        /// Completes immediately without storing anything.
        /// </summary>
        public Task BulkAddPresetEntityAsync(List<CameraPreset> names)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adding, removing or renaming presets returns the error, and no entity is touched.
        /// </summary>
        public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error RemovePresetPosition(LightweightEntity presetEntity)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// The callback is never invoked.
        /// </summary>
        public Error AddHomePosition(Action<Error, byte[]> camCallback)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetHomePosition()
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error SetPresetPosition(string presetName)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error StartMotionDetectionConfiguration(Action<Error> camCallback, byte[] configData)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        public Error StopMotionDetectionConfiguration(Action<Error> camCallback)
        {
            return new Error(ErrorCode.CAM_ARGUMENT_OUT_OF_RANGE);
        }

        /// <summary>
        /// PTZ lock queries report -1 ids, empty names and no lock, while Lock and Unlock succeed
        /// with no effect, so callers always see a free agent.
        /// </summary>
        public long PTZLockGetMyClientID()
        {
            return -1;
        }

        public long PTZLockGetLockingClientID()
        {
            return -1;
        }

        public string PTZLockGetLockingUserName()
        {
            return string.Empty;
        }

        public bool PTZLockIsLocked()
        {
            return false;
        }

        public Error Lock(long timeout)
        {
            return Error.OK;
        }

        public Error Unlock()
        {
            return Error.OK;
        }

        /// <summary>
        /// Priority queries likewise return -1 or empty names and report no lock held.
        /// </summary>
        public long PTZPriorityGetMyEntityID()
        {
            return -1;
        }

        public long PTZPriorityGetLockingEntityID()
        {
            return -1;
        }

        public long PTZPriorityGetMyPriority()
        {
            return -1;
        }

        public long PTZPriorityGetLockingPriority()
        {
            return -1;
        }

        public string PTZPriorityGetLockingEntityName()
        {
            return string.Empty;
        }

        public string PTZPriorityGetLockingEntityType()
        {
            return string.Empty;
        }

        public bool PTZPriorityIsLocked()
        {
            return false;
        }

        public void SetAlternateUserProfile(Profile userprofile)
        {
        }

        /// <summary>
        /// Throws NotSupportedException instead of raising ErrorEvent.
        /// </summary>
        public void FireErrorEvent(Error error)
        {
            throw new NotSupportedException("This method is used in FrameRequest to forward errors. OfflineAgent does not use a FrameRequester.");
        }

        /// <summary>
        /// Always false, which matches the empty PreSetPositions list.
        /// </summary>
        public bool PresetsValid { get { return false; } }

        /// <summary>
        /// Throws NotSupportedException; group-of-pictures reads are not offered by this agent.
        /// </summary>
        public MediaRequestResult ReadGroupOfPictures(long timestamp)
        {
            throw new NotSupportedException("This method was implemented for ZaldaLia, who do not use OfflineAgent in Ocularis.");
        }

        /// <summary>
        /// Ignores its argument; buffered milli-FPS comes only from SetPlaybackSpeed and
        /// StartPrivacyWarmup.
        /// </summary>
        public void SetRequiredBufferedStreamingMilliFps(long milliFps)
        {
        }

        /// <summary>
        /// Both vendor-specific checks return false, so no frame or camera is treated specially.
        /// </summary>
        public bool CheckForSpecialBoschCameraFrameRequests(MediaFrame newFrame)
        {
            return false;
        }

        public bool IsSpecialBoschCamera()
        {
            return false;
        }
    }
}
