using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.Base;
using SolneDor.DataAccess.Cameras;

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// This Agent does not connect to an actual camera, but to a Camera Sequence Item on a Map or Sidebar.
    /// </summary>
    public class OfflineAgent: BaseAgent, IMediaAgent, IDisposable
    {
       private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(OfflineAgent));

        #region members

        private Timer _ptzTimer;
        private bool _ptzTimerStarted;
        private static long SessionIdStatic = 1;

        protected IBufferedFrameRequester FrameRequester;
        private readonly ISequence _sequence;
        private ushort _previousTransactionID;
        private ushort _newestTransactionID;

        public bool WaitForNextFullFrame { get; set; }

        #endregion

        public bool IsTranscodingActive => false;

        public bool HardSynchronization { get; set; }

        #region convenience

        /// <summary>
        /// Every new request overwrites _newestTransactionID, so results that belong to an older
        /// request are dropped. This check runs at delivery and inside the read loops.
        /// </summary>
        private bool ShouldAbortTransaction(ushort transactionID)
        {
            // The IDs are ushort, so an ID reused after wrap-around can match again. Only the most
            // recent ID is compared.
            return _newestTransactionID != transactionID;
        }

        #endregion 

        public OfflineAgent(ISequence sequence): base()
        {
            _maxArchivePacketSize = 8192L;
            _deliverFrameThreadLock = new object();
            _sequence = sequence;

            // The counter is shared by all instances. Reading SessionIdStatic after the increment
            // is a separate step, so two instances built at the same time can get the same
            // SessionID.
            Interlocked.Increment(ref SessionIdStatic);
            SessionID = SessionIdStatic;
            // A PFrameNavigationDecider based on the GOP cache decides in ReadFrameAsync whether a
            // whole GOP is read instead of a single image.
            PFrameNavigationDecider = new PFrameNavigationDecider(GOPCache.ReadNewest);

            // Frames streamed in buffered mode arrive through OnNewMediaFrame, which applies the
            // same transaction check as single reads.
            FrameRequester = new BufferedFrameRequesterEx(this, $"{nameof(OfflineAgent)}"){NewFrameEvent = OnNewMediaFrame,};
            _ptzTimer = new Timer(_ => DoDigitalPTZ(), null, Timeout.Infinite, Timeout.Infinite);
        }

        private readonly long _maxArchivePacketSize;
        private readonly object _deliverFrameThreadLock;

        public HeavyweightEntity Ent => _sequence.ExportedEntity;
        public VideoSourceEntity VideoSourceEntity => _sequence.ExportedEntity;

        protected void OnNewMediaFrame(MediaFrame newMediaFrame)
        {
            try
            {
                if (ShouldAbortTransaction(newMediaFrame.TransactionID))
                    return;

                // The lock keeps frame events in order when the delivery thread and task-pool
                // reads publish frames at the same time.
                lock (_deliverFrameThreadLock)
                {
                    OnNewMediaFrameEvent(newMediaFrame);
                }
            }
            catch (Exception e)
            {
                Log.Warn(nameof(OnNewMediaFrame), "CameraEngine:OnNewMediaFrame exception: " + e.Message);
                Log.Warn(nameof(OnNewMediaFrame), e.StackTrace);
            }
        }

        private void OnNewGroupOfPictures(MediaFrameList newMediaFrames, ServiceState state)
        {
            try
            {
                if (ShouldAbortTransaction(newMediaFrames.TransactionID))
                    return;

                // The GOP must also match the transaction of the ServiceState snapshot it was
                // requested for, not only the newest agent transaction.
                if (newMediaFrames.TransactionID != state.NewestTransactionID)
                    return;

                // Without preroll only the last frame of the group is published. Last() throws on
                // an empty list, and the catch below logs that.
                MediaFrame frameToPublish = newMediaFrames.MediaFrames.Last();

                if (newMediaFrames.IsGop)
                    frameToPublish = GetGopWithPreroll(newMediaFrames.TransactionID, state, newMediaFrames);

                OnNewMediaFrame(frameToPublish);
            }
            catch (Exception e)
            {
                Log.Warn(nameof(OnNewGroupOfPictures), "Exception: " + e.GetType().Name + " " + e.Message);
                Log.Warn(nameof(OnNewGroupOfPictures), e.StackTrace);
            }
        }

        #region implementation of IMediaAgent
        public MediaAgentRights AccessRights => new MediaAgentRights(live: false, archive: true, ptz: true, preset: true, audio: true, privacyZones: false);

        public List<PresetPositionEntity> PreSetPositions => new List<PresetPositionEntity>();

        public bool Connected => true;

        public States State => States.ST_Running;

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

        public Error Init(StreamMode streamType)
        {
            if (streamType == StreamMode.Substream)
                return new Error(ErrorCode.NotSupported);

            return Error.OK;
        }

        public Error Stop()
        {
            RequiredState.BufferedArchiveStreaming = false;
            FrameRequester?.Stop();
            return Error.OK;
        }

        public ushort Pause()
        {
            //for archive service the pause transaction is the same as start transaction.            
            var pauseTransactionID= CreateNewTransactionID();
            _newestTransactionID = pauseTransactionID;

            //stop the buffered reader.
            FrameRequester.Pause();

            return pauseTransactionID;
        }

        public void UpdateCamAuthorization()
        {
            //do nothing
        }

        public MediaRequestResult ReadFrame(GotoMode gotoMode, long timestampPosition, long precision = 1)
        {
            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(false, timestampPosition, precision);
            RequiredState.GotoModeProperty = gotoMode;

            // The task works on this reference. Later requests assign new values to the fields of
            // RequiredState, so the read may see values from a newer request. Those results are
            // then discarded by the transaction check.
            var temp = RequiredState;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadFrameAsync(temp);
                }
                catch (Exception e)
                {
                    Log.Warn(nameof(ReadFrame), $"Exception in {nameof(ReadMultipleFrames)}: {e}");
                }
            });

            return new MediaRequestResult(Error.OK, transactionId);
        }

        private void ReadFrameAsync(ServiceState state)
        {
            // A hit in the GOP cache skips any read from the sequence.
            var gopResult = GOPCache.Read(state.GotoModeProperty, state.ReadFramePosition, (ushort) state.TransactionIDReadFrame);
            if (gopResult != null)
            {
                OnNewGroupOfPictures(gopResult, state);
                return;
            }

            // This decision uses the shared RequiredState, not the state snapshot.
            if (PFrameNavigationDecider.UsePFrameNavigation(GOPCache.MinGopTime, RequiredState.ReadFramePrecision, RequiredState.GotoModeProperty))
            {
                ReadGop(state);
                return;
            }

            // In backward mode only full frames are requested, so stepping back lands on an
            // independently decodable image.
            var newMediaFrame = _sequence.GetImage(state.ReadFramePosition, state.GotoModeProperty, state.GotoModeProperty == GotoMode.Backward);
            // The ushort cast keeps only the low 16 bits of the transaction ID.
            newMediaFrame.TransactionID = (ushort)state.TransactionIDReadFrame;

            OnNewMediaFrame(newMediaFrame);
        }

        public MediaRequestResult StartBuffered(long from)
        {
            //The implemented BufferedArchiveStreaming contains 
            //an elegant and convenient recursive init of frame buffer 
            //that can be started by caling only StartBuffered().
            //Some of the used calls must be issues with
            //the ready-to-use BufferedArchiveStreaming service.
            //This workaround produces a copy of the service command
            //argument list without adding the overload of the StartBuffered.

            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(true, from);

            //All remaining arguments of the service call stay empty 
            //due to forwarding to StartBuffered overload used for **Archive**
            RequiredState.BufferedArchiveStreamingStopPosition = FrameRequester.PlaybackSpeed > 0 ? long.MaxValue - 1 : 0;
            // An empty frame-type list means all frame types are read, as AddFrameToResult shows.
            RequiredState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();
            // A track of -1 is passed on, and ReadFramesAsync ignores the track.
            RequiredState.BufferedArchiveStreamingTrack = -1;
            RequiredState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;

            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;
            var error = FrameRequester.RequestFrames(RequiredState.BufferedArchiveStreamingFrameTypes, RequiredState.BufferedArchiveStreamingTrack, RequiredState.BufferedArchiveStreamingStartPosition, RequiredState.BufferedArchiveStreamingStopPosition, (ushort)RequiredState.TransactionIDBufferedArchive, RequiredState.BufferedArchiveStreamingMilliFPS);
            return new MediaRequestResult(error, transactionId);
        }

        public MediaRequestResult StartBuffered(long from, long to, bool loop)
        {
            //The implemented BufferedArchiveStreaming contains 
            //an elegant and convenient recursive init of frame buffer 
            //that can be started by caling only StartBuffered().
            //Some of the used calls must be issues with
            //the ready-to-use BufferedArchiveStreaming service.
            //This workaround produces a copy of the service command
            //argument list without adding the overload of the StartBuffered.
            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(true, from);

            //All remaining arguments of the service call stay empty 
            //due to forwarding to StartBuffered overload
            RequiredState.BufferedArchiveStreamingStopPosition = to;
            RequiredState.BufferedArchiveStreamingTrack = -1;
            RequiredState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            RequiredState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();

            FrameRequester.Loop = loop;
            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;
            var error = FrameRequester.RequestFrames(RequiredState.BufferedArchiveStreamingFrameTypes, RequiredState.BufferedArchiveStreamingTrack, RequiredState.BufferedArchiveStreamingStartPosition, RequiredState.BufferedArchiveStreamingStopPosition, (ushort)RequiredState.TransactionIDBufferedArchive, RequiredState.BufferedArchiveStreamingMilliFPS);
            return new MediaRequestResult(error, transactionId);
        }

        public MediaRequestResult StartBuffered(long alarmTime, DetailedAlarmviewType detailedAlarmviewElementType)
        {
            //The implemented BufferedArchiveStreaming contains 
            //an elegant and convenient recursive init of frame buffer 
            //that can be started by caling only StartBuffered().
            //Some of the used calls must be issues with
            //the ready-to-use BufferedArchiveStreaming service.
            //This workaround produces a copy of the service command
            //argument list without adding the overload of the StartBuffered.
            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(true, alarmTime);

            //All remaining arguments of the service call stay empty 
            //due to forwarding to StartBuffered overload
            if (detailedAlarmviewElementType == DetailedAlarmviewType.AlarmArchiveLoop)
            {
               // The alarm loop covers 10000 units after the alarm time. The other types cover the
               // 10000 units that lead up to the alarm.
               RequiredState.BufferedArchiveStreamingStopPosition = alarmTime + 10000;
            }
            else
            {
                RequiredState.BufferedArchiveStreamingStartPosition = alarmTime - 10000;
                RequiredState.BufferedArchiveStreamingStopPosition = alarmTime;
            }
            RequiredState.BufferedArchiveStreamingTrack = -1;
            RequiredState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;
            RequiredState.BufferedArchiveStreamingFrameTypes = new List<FrameType>();

            FrameRequester.DetailedAlarmviewType = detailedAlarmviewElementType;
            // Alarm playback always loops.
            FrameRequester.Loop = true;
            var error = FrameRequester.RequestFrames(RequiredState.BufferedArchiveStreamingFrameTypes, RequiredState.BufferedArchiveStreamingTrack, RequiredState.BufferedArchiveStreamingStartPosition, RequiredState.BufferedArchiveStreamingStopPosition, (ushort)RequiredState.TransactionIDBufferedArchive, RequiredState.BufferedArchiveStreamingMilliFPS);
            return new MediaRequestResult(error, transactionId);
        }

        public MediaRequestResult StartBuffered(List<FrameType> mediaTypes, int track, long from, long to, long maxPacketSize)
        {
            //The implemented BufferedArchiveStreaming contains 
            //an elegant and convenient recursive init of frame buffer 
            //that can be started by caling only StartBuffered().
            //Some of the used calls must be issues with
            //the ready-to-use BufferedArchiveStreaming service.
            //This workaround produces a copy of the service command
            //argument list without adding the overload of the StartBuffered.
            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(true, from);

            //All remaining arguments of the service call are provieded with search filter options
            RequiredState.BufferedArchiveStreamingTrack = track;
            RequiredState.BufferedArchiveStreamingStopPosition = to;
            RequiredState.BufferedArchiveStreamingPacketSize = maxPacketSize;
            RequiredState.BufferedArchiveStreamingFrameTypes = mediaTypes;

            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;
            var error = FrameRequester.RequestFrames(RequiredState.BufferedArchiveStreamingFrameTypes, RequiredState.BufferedArchiveStreamingTrack, RequiredState.BufferedArchiveStreamingStartPosition, RequiredState.BufferedArchiveStreamingStopPosition, (ushort)RequiredState.TransactionIDBufferedArchive, RequiredState.BufferedArchiveStreamingMilliFPS);
            return new MediaRequestResult(error, transactionId);
        }

        public MediaRequestResult StartPrivacyWarmup(long from, long to, long requiredMilliFps)
        {
            // The speed is set before the transaction is created, so this request is not affected
            // by the milliFPS that SetPlaybackSpeed might calculate.
            SetPlaybackSpeed(float.MaxValue);
            var transactionId = CreateTransactionIdAndSetServiceStateCommonValues(true, from);

            RequiredState.BufferedArchiveStreamingStopPosition = to;
            RequiredState.BufferedArchiveStreamingFrameTypes = BackwardFrameTypes;
            RequiredState.BufferedArchiveStreamingMilliFPS = requiredMilliFps;
            RequiredState.BufferedArchiveStreamingTrack = -1;
            RequiredState.BufferedArchiveStreamingPacketSize = _maxArchivePacketSize;

            FrameRequester.DetailedAlarmviewType = DetailedAlarmviewType.None;
            // The old stream is stopped first, so that RequestFrames starts again with the warmup
            // frame types and rate.
            FrameRequester.Stop();
            var error = FrameRequester.RequestFrames(RequiredState.BufferedArchiveStreamingFrameTypes, RequiredState.BufferedArchiveStreamingTrack, RequiredState.BufferedArchiveStreamingStartPosition, RequiredState.BufferedArchiveStreamingStopPosition, (ushort)RequiredState.TransactionIDBufferedArchive, RequiredState.BufferedArchiveStreamingMilliFPS);
            return new MediaRequestResult(error, transactionId);
        }

        /// <summary>
        /// The newest ID is recorded before the state is filled in. From that point, deliveries
        /// that are still running for earlier requests get discarded.
        /// </summary>
        private ushort CreateTransactionIdAndSetServiceStateCommonValues(bool streaming, long timestamp, long precision = 1)
        {
            var transactionId = CreateNewTransactionID();
            _newestTransactionID = transactionId;
            RequiredState.LiveStreaming = false;
            RequiredState.BufferedArchiveStreaming = streaming;

            if (streaming)
            {
                RequiredState.TransactionIDBufferedArchive = transactionId;
                RequiredState.BufferedArchiveStreamingStartPosition = timestamp;
            }
            else
            {
                RequiredState.TransactionIDReadFrame = transactionId;
                RequiredState.ReadFramePosition = timestamp;
                RequiredState.ReadFramePrecision = precision;
            }
            return transactionId;
        }

        /// <summary>
        /// Read multiple frames from an Archive or Alarm
        /// </summary>
        /// <param name="mediaTypes">the media types we like to receive. If you are only interested in one type then add only one to the list. An empty list will read all types.</param>
        /// <param name="track"></param>
        /// <param name="from">start reading at this position</param>
        /// <param name="to">stop reading at this position</param>
        /// <param name="maxVolume">try to put no more than this volume in one delivery (in bytes). This is an optimization as it will lead to better device performance.
        /// The DAL can not guarantee it will adhere to this value.</param>
        /// <param name="transactionID"></param>
        /// <param name="milliFPS">milliFPS=1000 will read 1 frame per second with milliFPS = 1000 * fps </param>
        /// <returns></returns>
        public MediaRequestResult ReadMultipleFrames(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, ushort transactionID, long milliFPS)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadFramesAsync(mediaTypes, track, from, to, maxVolume, transactionID, milliFPS);
                }
                catch (Exception e)
                {
                    Log.Warn(nameof(ReadMultipleFrames), $"Exception in {nameof(ReadMultipleFrames)}: {e}");
                }
            });
            return new MediaRequestResult(Error.OK, transactionID);
        }

        //ReSharper disable once UnusedParameter.Local
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "The use case of OfflineAgent is to always read all media types and all tracks.")]
        private void ReadFramesAsync(List<FrameType> mediaTypes, int track, long from, long to, long maxVolume, ushort transactionID, long milliFPS)
        {
            var multipleFrames = new List<MediaFrame>();
            long volume = 0;
            long tempFrom = from;
            // With a positive milliFPS only full frames are collected and the timestamp advances
            // by the frame interval. Otherwise every frame is collected and the position moves one
            // tick at a time.
            var fullFramesOnly = milliFPS > 0;

            // ReSharper disable once InconsistentNaming
            long directionsSign = 1;
            var gotoMode = GotoMode.Forward;

            //Veldezo receives actively a PDAL service call with 
            //<from, to> arguments corresponding to backward search, 
            //so from is greater then to.
            //Now forwarding to establish arguments needed 
            //by subsequent service method GetImage(timestampPosition, gotoMode, fullFramesOnly)
            if (to < from)
            {
                directionsSign = -1;
                gotoMode = GotoMode.Backward;
            }

            // Only the first forward batch of a transaction starts with an I-frame. Later batches
            // of the same transaction continue where the last one stopped.
            if (gotoMode == GotoMode.Forward && transactionID != _previousTransactionID)
            {
                var firstFrame = GetFirstIFrame(transactionID, ref tempFrom);
                tempFrom = AdvanceTimestamp(tempFrom, milliFPS, directionsSign);
                firstFrame.LastFrame = LastRequestedFrameReached(tempFrom, to, directionsSign);
                multipleFrames.Add(firstFrame);
            }

            _previousTransactionID = transactionID;

            // A newer request ends the loop at its next iteration, and the partial batch is then
            // dropped below.
            while (!ShouldAbortTransaction(transactionID))
            {
                MediaFrame newFrame = _sequence.GetImage(tempFrom, gotoMode, fullFramesOnly);

                // A read error from the sequence ends the batch, and whatever has been collected
                // so far is still delivered.
                if (newFrame.Result != Error.OK)
                    break;

                // The volume limit is checked only when a full frame is reached. This keeps the
                // group before that frame whole, so a batch can exceed maxVolume.
                if (volume >= maxVolume && newFrame.IsFullFrame)
                {
                    // Forward, the full frame is left for the next batch. Backward, with
                    // fullFramesOnly false, it is sent so the caller learns where to continue.
                    if (directionsSign > 0 || fullFramesOnly)
                        //we sent enough frames, lets return
                        break;

                    //only in backward mode, we need to send the frame to learn the timestamp of the previous frame
                    tempFrom = AdvanceTimestamp(tempFrom, milliFPS, directionsSign);
                    var paddedFrame = LastRequestedFrameReached(tempFrom, to, directionsSign);
                    newFrame = PopulateMediaFrame(newFrame, paddedFrame, (milliFPS <= 0), transactionID);
                    // The volume returned here is dropped, because the loop ends right after.
                    AddFrameToResult(mediaTypes, false, newFrame, multipleFrames, volume);
                    break;
                }

                // The position restarts from the timestamp of the frame found. A gap in the
                // recording is jumped over, not stepped through.
                tempFrom = newFrame.TimeStamp;

                tempFrom = AdvanceTimestamp(tempFrom, milliFPS, directionsSign);
                bool lastFrameFlag = LastRequestedFrameReached(tempFrom, to, directionsSign);
                newFrame = PopulateMediaFrame(newFrame, lastFrameFlag, (milliFPS <= 0), transactionID);
                volume = AddFrameToResult(mediaTypes, fullFramesOnly, newFrame, multipleFrames, volume);

                if (newFrame.LastFrame)
                    break;
            }

            if (ShouldAbortTransaction(transactionID))
                return;

            // Frames that were collected backward are in descending order, so reversing them gives
            // ascending order.
            if (directionsSign <= 0)
                multipleFrames.Reverse();

            AddLastPseudoFrameAsNeeded(to, transactionID, multipleFrames);
            DeliverFrames(multipleFrames);
        }

        private long AddFrameToResult(List<FrameType> mediaTypes, bool fullFramesOnly, MediaFrame newFrame, List<MediaFrame> multipleFrames, long volume)
        {
            if (fullFramesOnly && !newFrame.IsFullFrame)
                return volume;

            // An empty mediaTypes list accepts every frame type. A null list throws here.
            if (mediaTypes.Count == 0 || mediaTypes.Contains(newFrame.FrameType))
            {
                multipleFrames.Add(newFrame);
                volume += newFrame.DataLength;
            }
            return volume;
        }

        private MediaFrame PopulateMediaFrame(MediaFrame newFrame, bool lastFrameFlag, bool continueFlag, ushort transactionID)
        {
            newFrame.LastFrame = lastFrameFlag;
            newFrame.Continue = continueFlag;
            newFrame.TransactionID = transactionID;
            return newFrame;
        }

        private void AddLastPseudoFrameAsNeeded(long to, ushort transactionID, List<MediaFrame> multipleFrames)
        {
            //if there is no frame at all (at the to position), then send a
            //pseudo frame which has nothing but the last frame flag
            if (multipleFrames.Count == 0)
            {
                var lastFrameHelper = new MediaFrame(Error.OK)
                {
                    FrameType = FrameType.ANY_FRAME,
                    LastFrame = true,
                    Continue = true,
                    TimeStamp = to,
                    TransactionID = transactionID
                };
                multipleFrames.Add(lastFrameHelper);
            }
        }

        private void DeliverFrames(List<MediaFrame> multipleFrames)
        {
            // After Dispose, FrameRequester is null and the batch is discarded.
            FrameRequester?.ReceiveFramePacket(new MediaFrameList(multipleFrames));
        }

        private MediaFrame GetFirstIFrame(ushort transactionID, ref long tempFrom)
        {
            var firstFrame = _sequence.GetImage(tempFrom, GotoMode.Forward, true);

            // The forward search went past tempFrom, so the I-frame before it is looked up. The
            // caller's position moves back to that frame so playback starts at a decodable image.
            if (firstFrame.TimeStamp > tempFrom)
            {
                // Searching from TimeStamp - 1 avoids returning the same frame again.
                firstFrame = _sequence.GetImage(firstFrame.TimeStamp - 1, GotoMode.Backward, true);
                tempFrom = firstFrame.TimeStamp;
            }
            firstFrame.Continue = false;
            firstFrame.TransactionID = transactionID;
            return firstFrame;
        }

        private static long AdvanceTimestamp(long from, long milliFPS, long directionsSign)
        {
            if (milliFPS > 0)
            {
                //advance by milliFps
                var increment = (long)((1000 / (double) milliFPS) * 1000 * directionsSign);
                // Example with milliFPS = 1000 and a forward direction: the step is 1000 / 1000 *
                // 1000 = 1000 timestamp units. With milliFPS = 500 it is 2000, and backward
                // reading negates the step.
                return from += increment;
            }

            //advance by one tick
            return from += directionsSign;
        }

        private static bool LastRequestedFrameReached(long from, long to, long directionsSign)
        {
            // Backward, the end is reached when the position is at or below to. Forward, it is
            // reached when the position is at or above to. Equality counts as reached in both
            // cases.
            if (directionsSign < 0)
            {
                if (from <= to)
                {
                    return true;
                }
            }
            else if (from >= to)
            {
                return true;
            }

            return false;
        }

        private void ReadGop(ServiceState state)
        {
            var gopResult = new List<MediaFrame>();

            var tempFrom = state.ReadFramePosition;

            // The GOP begins with the full frame at or before the requested position. Without one,
            // only the following P-frames are collected.
            var previousFrame = _sequence.GetImage(tempFrom, GotoMode.Backward, true);
            if (previousFrame.Result == Error.OK)
            {
                // The forward scan starts one tick after that frame, so the frame is not added
                // twice.
                tempFrom = previousFrame.TimeStamp + 1;
                previousFrame.TransactionID = (ushort)state.TransactionIDReadFrame;
                gopResult.Add(previousFrame);
            }

            while (!ShouldAbortTransaction((ushort) state.TransactionIDReadFrame))
            {
                var newFrame = _sequence.GetImage(tempFrom, GotoMode.Forward, false);
                
                if (newFrame.Result != Error.OK)
                    break;

                if (newFrame.IsFullFrame)
                {
                    // The next full frame is not added. Its timestamp becomes the timestamp of the
                    // closing pseudo frame.
                    tempFrom = newFrame.TimeStamp;
                    break; // the gop is finished with this frame
                }

                tempFrom = newFrame.TimeStamp + 1;
                newFrame.TransactionID = (ushort)state.TransactionIDReadFrame;
                gopResult.Add(newFrame);
            }

            if (ShouldAbortTransaction((ushort)state.TransactionIDReadFrame))
                return;

            //adding helper pseudo frame
            var lastFrameHelper = new MediaFrame(Error.OK)
            {
                FrameType = FrameType.PSEUDO_FRAME,
                Continue = true,
                LastFrame = true,
                TimeStamp = tempFrom,
                TransactionID = (ushort)state.TransactionIDReadFrame
            };
            gopResult.Add(lastFrameHelper);

            var newMediaFrameList = new MediaFrameList(gopResult);
            // The group is cached before publishing, so a later ReadFrame nearby can be served
            // from GOPCache.
            GOPCache.Add(newMediaFrameList);

            OnNewGroupOfPictures(newMediaFrameList, state);
        }
        #endregion

        #region playback service commands

        public float CurrentPlaybackSpeed => FrameRequester?.CurrentPlaybackSpeed ?? 0;

        public long SynchronizedRunningTime => FrameRequester.SynchronizedRunningTimestamp;

        /// <summary>
        /// Current playback speed, defaults to 0. Read only property, use SetPlaybackSpeed() instead.
        /// </summary>
        public float PlaybackSpeed => FrameRequester?.PlaybackSpeed ?? 0;

        public bool DirectDelivery
        {
            get => FrameRequester.DirectDelivery;
            set => FrameRequester.DirectDelivery = value;
        }

        /// <summary>
        /// Sets the playback speed of the frame requester. At high speeds a reduced frame rate is requested.
        /// </summary>
        public MediaRequestResult SetPlaybackSpeed(float speed)
        {
            Log.Info(nameof(SetPlaybackSpeed), "Playback Speed: " + speed);
            // When the speed does not change, the milliFPS is not recomputed. The call still
            // reports OK.
            if (FrameRequester != null && speed != FrameRequester.PlaybackSpeed)
            {
                // float.MaxValue and float.MinValue leave the milliFPS in RequiredState untouched.
                // StartPrivacyWarmup uses float.MaxValue and then sets its own milliFPS.
                if (speed != float.MaxValue && speed != float.MinValue)
                {
                    if (Math.Abs(speed) >= 8 && speed != float.MaxValue)
                    {
                        const int frameDistanceMilliseconds = 25000;

                        // Example: at speed 8 the rate becomes 25000 / 8 = 3125 milliFPS, about 3
                        // frames per second. At speed -16 it becomes 1562, because the absolute
                        // value is used and the fraction is truncated by the cast.
                        var disOverSpeed = Math.Abs(frameDistanceMilliseconds / speed);
                        var millifps = (long)disOverSpeed;

                        RequiredState.BufferedArchiveStreamingMilliFPS = millifps;
                    }
                    else
                    {
                        // Below a speed of 8 in either direction, -1 requests all frames without
                        // reducing the rate.
                        RequiredState.BufferedArchiveStreamingMilliFPS = -1;
                    }
                }

                FrameRequester.PlaybackSpeed = speed;
            }

            return new MediaRequestResult(Error.OK, 0);
        }
        #endregion

        #region pan, tilt and zoom
        public Error SetContinuousPanTilt(float panSpeed, float tiltSpeed)
        {
            RequiredPTZState.PanSpeed = CameraAgent.FtoI(panSpeed);
            RequiredPTZState.TiltSpeed = CameraAgent.FtoI(tiltSpeed);

            DoTimedPTZ();

            return Error.OK;
        }

        public Error SetContinuousZoom(float zoomSpeed)
        {
            RequiredPTZState.ZoomSpeed = CameraAgent.FtoI(zoomSpeed);

            DoTimedPTZ();

            return Error.OK;
        }

        protected void DoTimedPTZ()
        {
            if(!_ptzTimerStarted)
            {
                var isDone = DoDigitalPTZ();
              
                if (isDone)
                {
                    _ptzTimerStarted = true;
                    // The timer is started only when DoDigitalPTZ reports true.
                    _ptzTimer.Change(100, 100);
                }
            }
        }
        #endregion

        public string CamName => _sequence?.ExportedEntity?.Name ?? string.Empty;

        #region not supported

        public void SetZoomArea(int x, int y, int width, int height)
        {
            throw new NotSupportedException("Zoom area cannot be set for offline agent");
        }

        public StreamMode StreamType => StreamMode.QueryStream;
        public CamSettingsClassification<int> CamClassifications
        {
            get => new CamSettingsClassification<int>(-1, -1, -1, -1, -1, -1, -1, -1, -1);
            set
            {
                
            }
        }

       #endregion

        #region Clean Up 

        public void Dispose()
        {
            // Stop runs even when the agent is already disposed. After the first Dispose,
            // FrameRequester is null and Stop only clears the streaming flag.
            Stop();

            if (IsDisposed)
                return;
            try
            {
                if (_ptzTimer != null)
                {
                    _ptzTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    _ptzTimer.Dispose();
                    _ptzTimer = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Dispose", "Error while Disposing Camera " + ex.Message);
            }

            // The flag is set before the frame requester is released. A second call then returns
            // early, after Stop.
            IsDisposed = true;

            if (FrameRequester != null)
            {
                //just to be sure
                FrameRequester.Stop();
                
                FrameRequester.Dispose();
                FrameRequester = null;
            }

            GOPCache.Dispose();
        }
        #endregion


        public void SetCamFpsforService(CamSettings<int> newFPS)
        {
            //do nothing
        }

        public CameraProxy GetProxy()
        {
            //do nothing
            return null;
        }

        public void SetClassification(int videoClassification)
        {
            //do nothing
        }

        public void SetRequiredVideoWindowSize(SolneDor.Base.Configuration.TileDimensionType type)
        {
            //do nothing
        }

        public int GetCamFpsforService()
        {
            return 1;
        }

        public Base.Error TriggerRecordOnMotion()
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Base.Error TriggerRecordOnMotionEnd()
        {
            return new Error(ErrorCode.NotSupported);
        }

        /// <summary>
        /// Triggers the underlying driver impl or library to check the authorization and ignore the user rights
        /// </summary>
        public void SetIgnoreUserRightsFlag()
        {
            //do nothing
        }

        /// <summary>
        /// Starts the underlying driver impl or library without starting the effective live stream
        /// </summary>
        /// <returns>not supporterd</returns>
        public MediaRequestResult Start()
        {
            return new MediaRequestResult(new Error(ErrorCode.NotSupported), 1);
        }

        /// <summary>
        /// not supported
        /// </summary>
        /// <param name="videoClassification"></param>
        public void SetClassificationForService(int videoClassification)
        {
            //not supported
        }

        /// <summary>
        ///  not supported
        /// </summary>
        /// <param name="newFPS"></param>
        /// <param name="mpeg"></param>
        public void SetCamFpsforService(CamSettings<int> newFPS, CamSettings<StreamingMode> mpeg)
        {
            //not supported
        }

        #region BaseAgent Service Commands

        public Error StopAllControlCommands(Action<Error> camStopControlCallback)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error StopAllControlCommandsBlocking(Action<Error> camStopControlCallback)
        {
            return new Error(ErrorCode.NotSupported);
        }

        /// <summary>
        /// Not supported
        /// </summary>
        public Error SetCenterPTZ(int centerX, int centerY)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAbsolutePanTilt(float pan, float tilt)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAbsoluteZoom(float zoom)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetRelativePanTilt(float pan, float tilt)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetRelativeZoom(float zoom)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAbsoluteIris(float step)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetRelativeIris(float step)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetContinuousIris(float speed)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAutoIris(bool active)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAbsoluteFocus(float step)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetRelativeFocus(float step)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetContinuousFocus(float speed)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAutoFocus(bool active)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetZeroLux(bool active)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAutoZeroLux(bool active)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetAlarmMode(bool alarm)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetSelectedMode(bool selected)
        {
            return new Error(ErrorCode.NotSupported);
        }

        /// <summary>
        /// Not yet supported.
        /// </summary>
        /// <param name="camCallback">callback receiving the snapshot</param>
        /// <returns></returns>
        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error GetJpegSnapshot(Action<JpegSnapshot> camCallback, int width, int height)
        {
            return new Error(ErrorCode.NotSupported);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="presetName">Name to be checked.</param>
        /// <param name="entityToExclude">The entity which is used for edit - the entity will be ignored.</param>
        public Error IsPresetNameValid(string presetName, LightweightEntity entityToExclude = null)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public List<CameraPreset> GetExistingPresetsFromCamera()
        {
            // In the offline agent, Presets are not supported, so returning an empty list wont cause problems
            return new List<CameraPreset>();
        }
        public Task<List<CameraPreset>> GetExistingPresetsFromCameraAsync()
        {
            // In the offline agent, Presets are not supported, so returning an empty list wont cause problems
            return Task.Run(new Func<List<CameraPreset>>(GetExistingPresetsFromCamera));
        }

        public Task BulkAddPresetEntityAsync(List<CameraPreset> names)
        {
            return Task.CompletedTask;
        }

        public Error AddPresetPositionAndEntity(string presetName, bool isUserDefined)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error RemovePresetPosition(LightweightEntity presetEntity)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error ChangePresetPositionAndEntity(long entityID, string newName, bool isUserDefined)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error AddHomePosition(Action<Error, byte[]> camCallback)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetHomePosition()
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error SetPresetPosition(string presetName)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error StartMotionDetectionConfiguration(Action<Error> camCallback, byte[] configData)
        {
            return new Error(ErrorCode.NotSupported);
        }

        public Error StopMotionDetectionConfiguration(Action<Error> camCallback)
        {
            return new Error(ErrorCode.NotSupported);
        }

        #region PTZLock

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
        #endregion

        #region PTZPriority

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
        #endregion

        #endregion

        /// <summary>
        /// When a camera is viewed in alarmview and the alarm profile is different from the profile of the logged in user
        /// we set the alarm profile as alternate userprofile to check user rights with
        /// </summary>
        /// <param name="userprofile"></param>
        public void SetAlternateUserProfile(Profile userprofile)
        {
            //do nothing;
        }


        public void FireErrorEvent(Error error)
        {
            //This method allows IMediaAgentPriva.FrameRequester to forward errors  to IMediaAgent.
            //The IMediaAgentPriv interface is used by both media agents, the live agent and this archive agent.
            throw new NotSupportedException("This method is used in FrameRequest to forward errors. OfflineAgent does not use a FrameRequester.");
        }

        public bool PresetsValid => false;

        public MediaRequestResult ReadGroupOfPictures(long timestamp)
        {
            //This method is in a specific place of implementation
            //and is verfy problematic if this method i.e. Gop logic is relevant.
            //The method was created for ZaldaLia devices, who do not use our OfflineAgent.
            throw new NotSupportedException("This method was implemented for ZaldaLia, who do not use OfflineAgent in Veldezo.");
        }

        /// <summary>
        /// Requests a more limited set of frames - used for the PRIVACY-WARMUP-seek client side algorithm
        /// Internally calls RequiredState
        /// </summary>
        public long RequiredBufferedStreamingMilliFps
        {
            get => RequiredState.BufferedArchiveStreamingMilliFPS;
            set => RequiredState.BufferedArchiveStreamingMilliFPS = value;
        }

        /// <summary>
        /// Analog to Axis.CheckForSpecialCameraFrameRequests, but for the bosch cameras 201719 and 201718.
        ///     If PDAL requests a iframe backwards to establish a timestamp conversion then a is-full-frame iframe
        ///     is searched as may be seen in RequestFrameThread(new.Gregorian.Exactfollowingtimestamp).
        ///     Cameras of type 201718 and 201719 can devilver P-Frames instead of I-Frames.
        ///     Solution: We simply force a second GOP request.
        /// </summary>
        /// <param name="newFrame"></param>
        /// <returns>true: force a second GOP request</returns>
        public bool CheckForSpecialBoschCameraFrameRequests(MediaFrame newFrame)
        {
            // Only backward single-frame reads for the current read transaction that return an
            // MPEG-2 I-frame can require a second GOP request.
            if (RequiredState.TransactionIDReadFrame != newFrame.TransactionID ||
                RequiredState.GotoModeProperty != GotoMode.Backward || 
                newFrame.FrameType != FrameType.MPEG2_VIDEO_I)
            {
                return false;
            }

            return IsSpecialBoschCamera();
        }

        /// <summary>
        /// Detects camera type bosch.flexidome.ip.7000i.outdoor (201719) and newer, or bosch.autodome.ip.5000i.hd (201718).
        /// </summary>
        public bool IsSpecialBoschCamera()
        {
            return (long)_sequence.ServerType == 201719 || (long)_sequence.ServerType == 201718;
        }

        /// <summary>
        /// Usually only the live agents require Gops with prerolls.
        /// We do not know if we are a live agent, and which version of the logic we require.
        /// The union agent provides no extension methods, OfflineAgent chooses the less elaborated implementation.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckIfPreRollIsRequired()
        {
            //This method is relevant (to be called) only in the case:
            //Client request for GOP from Archive Service command with received PTransID
            //and with the particular timesamp (current timestamp) at the top of P frames package lately sent, 
            //i.e. Gop was empty but following P frames with current timestamp were received and deliverd to Viewer.
            //From CameraEngine: bool LastRecordingPacketNotEmpty() 
            //is required to check for the call to establish Preroll.
            //...although in offline case an extra call to us is not necessary in this specific case
            //and is not that much overhead as for instance in case of livestream, while we do not
            //have the network and a camera in between, only local files.
            //For offline case the Gop Cache is empty and actual implementation should not converge erroneously.
            return MediaStream == null || MediaStream.WaitForNextFullFrame;

        }
    }
}
