/*
 * Takes raw stream frames, decides frame by frame whether to keep or drop them, and hands the kept
 * ones to the OnNewImageStream callback as MediaFrameList objects. ProcessFrame is the entry
 * point: multi-content frames go straight to MediaStreamParser, while single frames pass through
 * ParseToSingleFrame. That method checks frame-number continuity, compares the InputQueue backlog
 * with a per-type limit, and strips the 20-byte content header. Init must run first, because
 * parsing reads IsMobotix, IsVoip and Multicast, which Init sets. WaitForNextFullFrame is shared
 * by all frame types: once a gap or a drop sets it, P-frames and most audio are discarded until an
 * I-frame is accepted. SendFrames ends each asynchronous callback before it begins the next, so at
 * most one delivery is pending at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class MediaStreamBase
    {
        /// <summary>
        /// Used only by Init, to look up the installation that classifies the parent and streamed
        /// entity types.
        /// </summary>
        private readonly IInstallationRepository _installationRepository;

        /// <summary>
        /// High-water mark of segments per frame, starting at 1; every queue limit in
        /// ParseToSingleFrame is a multiple of it.
        /// </summary>
        private int _maximumSegmentsPerContentFrameProperty = 1;
        /// <summary>
        /// These per-type counters are incremented only while info logging is enabled, and are
        /// reported and reset by the 60-second debug statistics in ParseToSingleFrame.
        /// </summary>
        private int _pFrameCounter;
        private int _iFrameCounter;
        private int _audioFrameCounter;
        private int _frameCounter;
        private DateTime _lastStatistic = DateTime.Now;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MediaStreamBase));
        /// <summary>
        /// Handle of the one OnNewImageStream invocation that may still be pending; SendFrames ends
        /// it before starting another.
        /// </summary>
        private IAsyncResult _asyncResult;

        /// <summary>
        /// Invoked through BeginInvoke, so the consumer runs off the stream thread.
        /// </summary>
        public Action<MediaFrameList> OnNewImageStream { get; set; }
        protected bool IsLive = true;
        /// <summary>
        /// Starts true so that decoding begins at an I-frame; any P-frame arriving before the first
        /// accepted I-frame is dropped.
        /// </summary>
        public bool WaitForNextFullFrame { get; set; } = true;
        protected bool OutOfMemory;
        /// <summary>
        /// Backlog that drives the drop decisions in ParseToSingleFrame; EnqueueFrame and
        /// ClearQueue change it only while holding QueueLock.
        /// </summary>
        public Queue<object> InputQueue { get; } = new Queue<object>();

        public object QueueLock { get; } = new object();

        protected TimeoutService CheckTimeout = CommonServiceRegistry.ResolveService<TimeoutService>("TimeoutService");

        protected bool Disposed;
        protected Guid InstallationID;
        protected bool IsMobotix;
        protected EntityType EntityTypeProperty;
        protected Thread MediaStreamThread;
        /// <summary>
        /// Number of the last handled frame; ParseToSingleFrame expects the next frame to carry
        /// this value plus one.
        /// </summary>
        protected long LastSentFrameNr = 0;
        protected bool IsVoip;

        public event OnConnectionBrokenHandler OnConnectionBroken;

        /// <summary>
        /// The timestamps start far in the past, so the first ignored frame of each kind is logged
        /// at once.
        /// </summary>
        protected DateTime LastIFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
        protected DateTime LastPFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
        protected DateTime LastJpegImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);

        /// <summary>
        /// Ignored frames counted since the last warning of each kind; reset each time a warning is
        /// written.
        /// </summary>
        protected int PFRAMEImagesIgnoredCounter = 0;
        protected int IFRAMEImagesIgnoredCounter = 0;
        protected int JPEGImagesIgnoredCounter = 0;

        /// <summary>
        /// Snapshot by GetStatistics and zeroed by ResetStatistics.
        /// </summary>
        protected long CompleteFramesCounter;
        protected long ProcessedSegmentCounter;
        protected long UnprocessedSegmentCounter;
        protected long IncompleteFramesCounter;
        protected long InvalidSegmentCounter;
        protected long DroppedFramesInFindNewestFrame;

        protected int SentFrameNumber;
        protected readonly ManualResetEvent ShutdownProcessing = new ManualResetEvent(initialState: false);

        /// <summary>
        /// Waits up to five seconds for the worker thread and aborts it if it has not ended by
        /// then; if called on the worker itself it returns at once, because a thread joining itself
        /// would never return.
        /// </summary>
        protected void WaitUntilMediaStreamThreadFinished()
        {
            if (Thread.CurrentThread == MediaStreamThread)
            {
                Log.Info(nameof(WaitUntilMediaStreamThreadFinished),
                    $"Called in {nameof(MediaStreamThread)} ({Thread.CurrentThread.Name}), do nothing");
                return;
            }
            try
            {
                {
                    // Join throws on a thread that was never started, so only started threads are
                    // joined.
                    if (MediaStreamThread != null && (MediaStreamThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
                    {
                        if (!MediaStreamThread.Join(TimeSpan.FromSeconds(5)))
                        {
                            MediaStreamThread.Abort();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures from Join or Abort are logged and not rethrown, so shutdown continues.
                Log.Warn(nameof(WaitUntilMediaStreamThreadFinished), $"{e.GetType().Name}: {e.Message} {e.StackTrace}");
            }
        }

        /// <summary>
        /// Set by the first audio frame on a non-VoIP stream and not cleared here; once set, it
        /// raises the I- and P-frame queue limits by 33.
        /// </summary>
        public bool AnyAudioFrameReceived { get; protected set; }

        /// <summary>
        /// Gets the SessionID.
        /// </summary>
        public UInt64 SessionID { get; protected set; }

        /// <summary>
        /// Gets the EntityID.
        /// </summary>
        public long EntityID { get; protected set; }

        public VsMulticast Multicast { get; protected set; }

        public MediaStreamBase(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// Init the member variables to create a media stream.
        /// </summary>
        /// <param name="parentEntityType">Entity type of the entity will be shown on this view (camera, directory, join, layout)</param>
        /// <param name="entityType">Entity type of the entity will be streamed and incomming frames</param>
        /// <param name="sessionID">The session ID to handle conncetion oriented multimedia data.</param>
        /// <param name="installationID">GUID of installation in this client as long as it is connected to.</param>
        /// <param name="entID">The media source ID (camera id etc.).</param>
        /// <param name="multicast">Multicast Object. Enabled if not null and cast ID > 0.</param>
        protected void Init(EntityType parentEntityType, EntityType entityType, UInt64 sessionID, Guid installationID, long entID, VsMulticast multicast, bool isLive)
        {
            // Must run before any frame is parsed; it sets every flag that ParseToSingleFrame
            // reads.
            EntityTypeProperty = entityType;
            SessionID = sessionID;
            InstallationID = installationID;
            EntityID = entID;
            Multicast = multicast;

            IsLive = isLive;

            InstallationFacade installation = _installationRepository.GetInstallation(InstallationID);

            // The Mobotix test uses the parent entity type, while the VoIP test below uses the
            // streamed entity type.
            if (installation.IsEqualOrSubtypeOf(EntityType.VS_MX_CAM, parentEntityType))
            {
                IsMobotix = true;
            }
            else
            {
                IsMobotix = false;
            }

            if (installation.IsEqualOrSubtypeOf(EntityType.VS_VOIP_CLIENT, EntityTypeProperty))
            {
                IsVoip = true;
            }
        }

        /// <summary>
        /// When true, audio passes even while the stream is waiting for a full frame, and it gets
        /// its own queue limit.
        /// </summary>
        public bool AudioOnly { get; set; } = false;

        /// <summary>
        /// Copied into every parsed single frame when multicast is enabled.
        /// </summary>
        public ushort TransactionID { get; set; }

        /// <summary>
        /// The setter only raises the value: setting 3 and then 2 leaves it at 3, so the queue
        /// limits follow the largest frame seen so far.
        /// </summary>
        public int MaximumSegmentsPerContentFrame
        {
            set
            {
                if (value > _maximumSegmentsPerContentFrameProperty)
                {
                    _maximumSegmentsPerContentFrameProperty = value;
                }
            }
            get { return _maximumSegmentsPerContentFrameProperty; }
        }

        /// <summary>
        /// Counts every call but writes a warning at most once per 10 seconds. For example, 40
        /// drops within that window produce a single "40 Frames" message, and the count then starts
        /// again from zero.
        /// </summary>
        protected void LogIgnoreJpegImage(string text)
        {
            JPEGImagesIgnoredCounter++;
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastJpegImageIgnored)
            {
                Log.Warn(nameof(LogIgnoreJpegImage), $"{JPEGImagesIgnoredCounter} Frames; {text}");
                LastJpegImageIgnored = DateTime.Now;
                JPEGImagesIgnoredCounter = 0;
            }
        }

        /// <summary>
        /// Uses the same throttling scheme as LogIgnoreJpegImage; audio drops in audio-only mode
        /// are also counted here.
        /// </summary>
        protected void LogIgnorePFRAMEImage(string text)
        {
            PFRAMEImagesIgnoredCounter++;
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastPFRAMEImageIgnored)
            {
                Log.Warn(nameof(LogIgnorePFRAMEImage), $"{PFRAMEImagesIgnoredCounter} Frames; {text}");
                LastPFRAMEImageIgnored = DateTime.Now;
                PFRAMEImagesIgnoredCounter = 0;
            }
        }

        /// <summary>
        /// Uses the same 10-second throttling, with its own timestamp and counter.
        /// </summary>
        protected void LogIgnoreIFRAMEImage(string text)
        {
            IFRAMEImagesIgnoredCounter++;
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastIFRAMEImageIgnored)
            {
                Log.Warn(nameof(LogIgnoreIFRAMEImage), $"{IFRAMEImagesIgnoredCounter} Frames; {text}");
                LastIFRAMEImageIgnored = DateTime.Now;
                IFRAMEImagesIgnoredCounter = 0;
            }
        }

        /// <summary>
        /// Returns MediaFrame.Invalid for each frame dropped by the queue or I-frame rules;
        /// otherwise it returns a MediaFrame built from the payload. A parsing failure yields a
        /// blank raw-image frame instead.
        /// </summary>
        private MediaFrame ParseToSingleFrame(MediaStreamFrame frame)
        {
            MediaFrame mediaFrame;
            var data = frame.FrameData;


            bool continueFlag = true;

            // Gap check: if the last frame was 41 and this one is 43, the stream waits for an
            // I-frame and the frame is marked Continue = false. Frame number 0 skips this check
            // but is still marked non-continuing.
            if (frame.FrameNr != LastSentFrameNr + 1 && frame.FrameNr != 0)
            {
                Log.Debug(nameof(ParseToSingleFrame), $"contenFrame.Nr({frame.FrameNr}) not next of last one ({LastSentFrameNr}), EntityID:{EntityID} Session ID:{SessionID}");
                WaitForNextFullFrame = true;
                continueFlag = false;
            }

            if (frame.FrameNr == 0)
            {
                continueFlag = false;
            }

            // Updated even after a gap, so the next frame is compared with this one.
            LastSentFrameNr = frame.FrameNr;

            CompleteFramesCounter++;

            if (Log.IsInfoEnabled())
            {
                _frameCounter++;
            }

            // Passes this frame's segment count to the setter, which ignores values below the
            // current maximum.
            MaximumSegmentsPerContentFrame = frame.SegmentCount;

            switch (frame.FrameType)
            {
                // JPEG and MxPEG limit: 30 times the maximum segment count. With a maximum of 2, a
                // frame is dropped once more than 60 items are queued, and all of its segments
                // count as unprocessed.
                case FrameType.CONTENTV7_JPEG:
                case FrameType.CONTENTV7_MXPEG:
                    //unicast jpeg (mjpeg)
                    if (InputQueue.Count > 30 * MaximumSegmentsPerContentFrame)
                    {
                        LogIgnoreJpegImage($"max input queue length exceeded -> JPEG frame ignored in Session {SessionID} with Entity {EntityID}");
                        UnprocessedSegmentCounter += frame.SegmentCount;
                        return MediaFrame.Invalid;
                    }
                    break;

                // I-frame limit: 65 times the maximum, plus 33 once audio has been seen (98 with a
                // maximum of 1). A dropped I-frame keeps the stream waiting; an accepted one
                // clears the wait, so P-frames pass again.
                case FrameType.CONTENTV7_H264_IFRAME:
                    if (Log.IsInfoEnabled())
                    {
                        _iFrameCounter++;
                    }
                    var allowedMaxQueueLengthIFrame = 65 * MaximumSegmentsPerContentFrame;
                    if (AnyAudioFrameReceived)
                    {
                        allowedMaxQueueLengthIFrame += 33;
                    }
                    if (InputQueue.Count > allowedMaxQueueLengthIFrame)
                    {
                        LogIgnoreIFRAMEImage($"max input queue length exceed -> I-frame ignored in Session {SessionID} with Entity {EntityID}");
                        UnprocessedSegmentCounter += frame.SegmentCount;
                        WaitForNextFullFrame = true;
                        return MediaFrame.Invalid;
                    }
                    WaitForNextFullFrame = false;
                    break;

                // P-frames depend on earlier frames, so they are dropped silently while waiting.
                // Above 50 times the maximum (plus 33 once audio has been seen) a P-frame is
                // dropped and the stream waits for the next I-frame.
                case FrameType.CONTENTV7_H264_PFRAME:
                    if (Log.IsInfoEnabled())
                    {
                        _pFrameCounter++;
                    }
                    if (WaitForNextFullFrame)
                    {
                        return MediaFrame.Invalid;
                    }
                    var allowedMaxQueueLength = 50 * MaximumSegmentsPerContentFrame;
                    if (AnyAudioFrameReceived)
                    {
                        allowedMaxQueueLength += 33;
                    }
                    if (InputQueue.Count > allowedMaxQueueLength)
                    {
                        LogIgnorePFRAMEImage($"max input queue length exceeded -> P-frame ignored in Session {SessionID} with Entity {EntityID}");
                        UnprocessedSegmentCounter += 1;
                        WaitForNextFullFrame = true;
                        return MediaFrame.Invalid;
                    }
                    break;

                // Only non-VoIP audio is checked; VoIP audio passes unfiltered. Other audio is
                // dropped while waiting for an I-frame unless AudioOnly is set. In audio-only mode
                // the limit is 99 times the maximum.
                case FrameType.CONTENTV7_AUDIO_SPEEX:
                case FrameType.CONTENTV7_AUDIO_AMR:
                    if (!IsVoip)
                    {
                        if (Log.IsInfoEnabled())
                        {
                            _audioFrameCounter++;
                        }
                        AnyAudioFrameReceived = true;
                        if (WaitForNextFullFrame && !AudioOnly)
                        {
                            Log.Debug(nameof(ParseToSingleFrame), $"Audio frame ignored because of waiting for I-frame in Session {SessionID} for Entity {EntityID}");
                            return MediaFrame.Invalid;
                        }
                        else if (AudioOnly)
                        {
                            var allowedMaxQueueLengthP = 99 * MaximumSegmentsPerContentFrame;
                            if (InputQueue.Count > allowedMaxQueueLengthP)
                            {
                                LogIgnorePFRAMEImage("max input queue length exceed -> Audioframe ignored");
                                UnprocessedSegmentCounter += 1;
                                return MediaFrame.Invalid;
                            }
                        }
                    }
                    break;
            }

            if (Log.IsDebugEnabled())
            {
                // The statistics window closes after at least 60 s. The rate is frames per
                // millisecond times 1000, so 1500 frames in 60000 ms gives 25 fps.
                var diff = (DateTime.Now - _lastStatistic).TotalMilliseconds;
                if (diff >= 60000)
                {
                    var receivedFPS = _frameCounter / diff * 1000;
                    Log.Debug(nameof(ParseToSingleFrame), "####################TCPImageStream Frame Statistic:################################");
                    Log.Debug(nameof(ParseToSingleFrame), $"Frames received: {_frameCounter} in {(int)diff}ms => {receivedFPS}fps");
                    Log.Debug(nameof(ParseToSingleFrame), $"IFrames received: {_iFrameCounter} in {(int)diff}ms");
                    Log.Debug(nameof(ParseToSingleFrame), $"PFrames received: {_pFrameCounter} in {(int)diff}ms");
                    Log.Debug(nameof(ParseToSingleFrame), $"AudioFrames received: {_audioFrameCounter} in {(int)diff}ms");
                    Log.Debug(nameof(ParseToSingleFrame), "");
                    _lastStatistic = DateTime.Now;
                    _frameCounter = 0;
                    _iFrameCounter = 0;
                    _pFrameCounter = 0;
                    _audioFrameCounter = 0;
                }
            }

            try
            {
                // A Mobotix JPEG frame is relabelled as MxPEG when Utils.CheckForMxPEG detects
                // that format in the data.
                if (IsMobotix && frame.FrameType == FrameType.CONTENTV7_JPEG)
                {
                    //Detect Mobotix Jpeg with wrong type
                    if (Utils.CheckForMxPEG(data, 36))
                    {
                        frame.FrameType = FrameType.CONTENTV7_MXPEG;
                    }
                }

                // The 20-byte content header ends with a 4-byte length at offset 16. A mismatch is
                // only logged, and the payload copy uses the actual array length: 1020 bytes of
                // data give a 1000-byte payload.
                int dataSize = (int)ByteArraySerializer.ReadIntX(data, 4, 16);
                if (dataSize != (data.Length - 20))
                {
                    Log.Error(nameof(ParseToSingleFrame), $"DataSize from header ({dataSize}) does not match actual received amount of data ({data.Length - 20})");
                }

                var frameData = new byte[data.Length - 20];
                Array.Copy(data, 20, frameData, 0, data.Length - 20);
                mediaFrame = new MediaFrame(frameData, frame.Timestamp, frame.FrameType, Error.OK, frame.TransactionID)
                {
                    ReceiveTime = frame.ReceiveTime,
                    Continue = continueFlag
                };

                // With multicast, the stream's own transaction ID replaces the one received.
                if (Multicast != null && Multicast.Enabled)
                {
                    mediaFrame.TransactionID = TransactionID;
                }
                // The header parser takes the frame by ref and may replace it.
                MediaFrameParser.ParseMediaFrameHeader(ref mediaFrame);
            }
            catch (Exception exc)
            {
                // Any exception here, including data shorter than 20 bytes, turns into a blank
                // raw-image frame with an OK error, so the consumer still receives a frame.
                Log.Warn(nameof(ParseToSingleFrame), "readImage exception: " + exc.Message + exc.StackTrace);
                mediaFrame = new MediaFrame(new BitmapImage(), frame.Timestamp, FrameType.CONTENTV7_RAWIMAGE, Error.OK); //Black Image
            }
            return mediaFrame;
        }

        /// <summary>
        /// Multi-content frames skip the gap check, the queue limits and the I-frame wait; the
        /// parser returns them already split into a list.
        /// </summary>
        private MediaFrameList ProcessMultiContentFrame(MediaStreamFrame frame)
        {
            var frameData = frame.FrameData;
            var result = MediaStreamParser.ParseMultiContentFrame(frame.TransactionID, frameData);
            return result;
        }

        /// <summary>
        /// Frames dropped by ParseToSingleFrame return before SendFrames, so they do not count as
        /// processed segments.
        /// </summary>
        protected void ProcessFrame(MediaStreamFrame frame)
        {
            try
            {
                MediaFrameList newMediaFrameList;

                if (frame.IsMultiContentFrame)
                {
                    // Multi-content frames still advance the frame number, so continuity checks on
                    // later single frames stay correct.
                    LastSentFrameNr = frame.FrameNr;
                    CompleteFramesCounter += 1;
                    newMediaFrameList = ProcessMultiContentFrame(frame);
                }
                else
                {
                    var ms = ParseToSingleFrame(frame);
                    // A result with the INVALIDARG code is discarded without being sent.
                    if (ms.Result.Code == ErrorCode.INVALIDARG)
                    {
                        return;
                    }
                    newMediaFrameList = new MediaFrameList(new List<MediaFrame> { ms });
                }

                SendFrames(newMediaFrameList);

                ProcessedSegmentCounter += 1;
            }
            catch (OutOfMemoryException ex)
            {
                // On out of memory, the backlog is discarded and OutOfMemory is set. The pending
                // handle is dropped without EndInvoke, and a single IMAGEERROR frame is begun
                // directly. SendFrames clears OutOfMemory after it next ends a callback.
                Log.Error("sendFrame", $"OutOfMemoryException while reading image. [{ex}]");
                _asyncResult = null;
                OutOfMemory = true;
                ClearQueue();

                if (OnNewImageStream != null)
                {
                    var oomError = new List<MediaFrame>
                    {
                        new MediaFrame(null, TimeConversion.NowAsLong, FrameType.CONTENTV7_IMAGEERROR,
                            new Error(ErrorCode.OUTOFMEMORY))
                    };
                    _asyncResult =
                        OnNewImageStream.BeginInvoke(new MediaFrameList(oomError), null, null);
                }
            }
        }

        /// <summary>
        /// Sends a list of <see cref="MediaFrame"/> to the media stream callback.
        /// </summary>
        /// <param name="newMediaFrames">List of new <see cref="MediaFrame"/>.</param>
        private void SendFrames(MediaFrameList newMediaFrames)
        {
            // EndInvoke blocks until the previous callback finishes and rethrows any exception
            // from it. Exceptions reach the handlers below: OutOfMemoryException goes up to
            // ProcessFrame's handler, and other exceptions are logged.
            try
            {
                if (_asyncResult != null)
                {
                    // The handle is cleared before EndInvoke, so a throwing EndInvoke does not
                    // leave it to be ended a second time, which the delegate pattern forbids.
                    var pendingResult = _asyncResult;
                    _asyncResult = null;
                    OnNewImageStream?.EndInvoke(pendingResult);
                    OutOfMemory = false;
                }

                // When no callback is attached, the handle becomes null and the next call skips
                // EndInvoke.
                _asyncResult = OnNewImageStream?.BeginInvoke(newMediaFrames, null, null);
            }
            catch (ThreadAbortException ex)
            {
                Log.Debug(nameof(ProcessFrame), $"readImage {nameof(ThreadAbortException)}: {ex.Message}");
                throw;
            }
            catch (OutOfMemoryException ex)
            {
                // MemoryError could be thrown here as well and must be handled by
                // the thread these functins are running in
                throw ex;
            }
            catch (Exception exc)
            {
                Log.Warn(nameof(ProcessFrame), "readImage exception: " + exc.Message + exc.StackTrace);
            }
        }

        /// <summary>
        /// TrimExcess also frees the queue's spare capacity; the lock stops a concurrent
        /// EnqueueFrame from interleaving.
        /// </summary>
        public virtual void ClearQueue()
        {
            try
            {
                if (InputQueue != null)
                {
                    lock (QueueLock)
                    {
                        InputQueue.Clear();
                        InputQueue.TrimExcess();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(nameof(ClearQueue), $"Exception clearing queue: {e} {e.StackTrace}");
            }
        }

        /// <summary>
        /// Producer side of InputQueue; it throws once the stream is disposed.
        /// </summary>
        public virtual void EnqueueFrame(object frame)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException($"{nameof(TCPMediaStream)}:{EntityID}");
            }

            lock (QueueLock)
            {
                InputQueue.Enqueue(frame);
            }
        }

        protected void RaiseOnConnectionBroken(ConnectionBrokenEventArgs myArgs)
        {
            OnConnectionBroken?.Invoke(myArgs);
        }

        /// <summary>
        /// Returns true only for the six listed types; P-frames, Speex and AMR audio, and any
        /// unlisted type return false.
        /// </summary>
        protected bool FrameTypeIsFullFrame(FrameType frameType)
        {
            if (frameType == FrameType.CONTENTV7_RAWIMAGE ||
                frameType == FrameType.CONTENTV7_MXPEG ||
                frameType == FrameType.CONTENTV7_JPEG ||
                frameType == FrameType.CONTENTV7_H264_KEYFRAME ||
                frameType == FrameType.CONTENTV7_H264_IFRAME ||
                frameType == FrameType.CONTENTV7_AUDIO_PCM)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any previous worker is aborted without waiting for it. The new thread is a background
        /// thread, so it does not keep the process alive.
        /// </summary>
        protected void StartMediaStreamThread(ThreadStart threadStart, string name)
        {
            if (MediaStreamThread != null)
            {
                try
                {
                    MediaStreamThread.Abort();
                }
                catch (Exception e)
                {
                    Log.Error(nameof(StartMediaStreamThread), $"{e.Message}{e.StackTrace}");
                }
            }

            MediaStreamThread = new Thread(threadStart)
            {
                IsBackground = true,
                Priority = ThreadPriority.Normal,
                Name = name
            };

            MediaStreamThread.Start();
        }

        /// <summary>
        /// Values are read one by one without locking, so they may come from slightly different
        /// moments.
        /// </summary>
        public void GetStatistics(out int queueLength, out long completeFrames, out long incompleteFrames,
            out long processedSegments, out long unprocessedSegments, out long invalidSegments)
        {
            queueLength = InputQueue.Count;
            completeFrames = CompleteFramesCounter;
            incompleteFrames = IncompleteFramesCounter;
            processedSegments = ProcessedSegmentCounter;
            unprocessedSegments = UnprocessedSegmentCounter;
            invalidSegments = InvalidSegmentCounter;
        }

        /// <summary>
        /// Leaves the queue, the per-type fps counters and the log-throttle counters unchanged.
        /// </summary>
        public void ResetStatistics()
        {
            CompleteFramesCounter = 0;
            ProcessedSegmentCounter = 0;
            UnprocessedSegmentCounter = 0;
            IncompleteFramesCounter = 0;
            InvalidSegmentCounter = 0;
        }
    }
}
