/*
 * Buffers encoded video frames from a producer and hands them one at a time to a DirectShow graph
 * that pulls samples through SampleCallback. PushNewSample enqueues frames into SampleQueue,
 * blocking while the queued time span is too large. SampleCallback peeks at the head and returns
 * either an empty sample, a stop result, or the real frame via PopulateMediaSample and GetImage,
 * which is where the frame is dequeued. Tracking-data frames go into a separate queue and can hold
 * video back until matching tracking data arrives, bounded by MaximumSampleQueueRange. Clearing is
 * requested by a flag and carried out under the queue lock on the next push or callback. Decoded
 * images come back through OnNewYUVSample and OnRGBSample, which forward Y planes or apply image
 * effects in place.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using SolneDor.Base;
using SolneDor.Media.GSSFClasses;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.Media
{
    public class ImageHandler : SampleHandler, GenericSampleCB, FilterImport.IRGBCallback, FilterImport.IYUVCallback
    {
        /// <summary>
        /// Separate logger used for the repeated tracking-data wait messages in
        /// IsWaitingForTrackingDataNeeded.
        /// </summary>
        private readonly ILogger _cumulatedLog = LoggerFactory.GetCumulatedLogger(typeof(ImageHandler));

        /// <summary>
        /// Milliseconds of sleeping, counted in 12 ms steps, after which CheckQueueOverflow rejects
        /// the frame.
        /// </summary>
        private int _pushSampleTimeout = 10000;
        /// <summary>
        /// Milliseconds of blocking after which CheckQueueOverflow logs one info message per call.
        /// </summary>
        private int _pushSampleTimeoutLog = 2000;
        private ImageProcessorApplicator _imageProcessorApplicator;
        /// <summary>
        /// Set when a clear empties the queue; later frames are dropped until a full frame arrives,
        /// so delivery restarts on a complete image.
        /// </summary>
        private bool _waitForNextFullFrame;
        /// <summary>
        /// Written by ClearBuffers without a lock; the clear itself happens under
        /// SampleQueue.SyncRoot at the start of the next SampleCallback or PushNewSample.
        /// </summary>
        private bool _clearBuffersOnNextSample;
        /// <summary>
        /// Until the first tracking sample is queued, IsWaitingForTrackingDataNeeded never holds
        /// video back.
        /// </summary>
        private bool _anyTrackingDataReceived;
        private DateTime _thisSample;
        private SolneDor.Base.FrameType _previousFrameType = FrameType.NotDefined;

        /// <summary>
        /// Filled by PushNewTrackingDataSample, trimmed against the head video timestamp, searched
        /// by GetCorrespondingTrackingData and emptied by InternalClearBuffers.
        /// </summary>
        internal BlockingQueue<MediaFrame> TrackingDataQueue = new BlockingQueue<MediaFrame>();
        public int GSSFInputBufferSizeFactor = 2;
        /// <summary>
        /// Recomputed after every accepted push by AdjustMaximumSampleQueueRange, giving 200, 1000
        /// or 2000 ms.
        /// </summary>
        protected long MaximumSampleQueueRange = 200; // time in ms up tp while new video data is waited before displaying anyway
        /// <summary>
        /// Timestamp of the last enqueued video frame; only used in the debug message of
        /// PushNewTrackingDataSample.
        /// </summary>
        private long _previousImageTimestamp;
        private DateTime _previousSample = DateTime.Now;
        /// <summary>
        /// Created on first need as a DeltaTimeNormalizerRtp by AdjustFrameTiming, and reset
        /// whenever the head frame does not continue the previous one.
        /// </summary>
        public DeltaTimeNormalizer MyDeltaTimeNormalizer;
        /// <summary>
        /// Called with every delivered non-RTP timestamp in TrackTimestamp.
        /// </summary>
        public TranscodingStream.UpdateTimeStampDelegate MyTimeStampUpdate;
        private readonly FrameTimeAdjustmentCheck _frameTimeAdjustmentCheck = new FrameTimeAdjustmentCheck();

        /// <summary>
        /// Gets the last delivered transaction identifier.
        /// </summary>
        public ushort LastDeliveredTransactionID { get; private set; }

        /// <summary>
        /// Counts everything still queued, including preroll and pseudo frames.
        /// </summary>
        public int BufferedSamples => SampleQueue.Count;

        internal VideoGraphSetupData VideoGraphSetupData;
        private GraphAgent _graphAgent;

        public bool IsRgbCallbackRegistered { get; set; }

        /// <summary>
        /// The queue is created before the ImageProcessorApplicator, which receives this handler
        /// and the graph agent.
        /// </summary>
        public ImageHandler(VideoGraphSetupData videoGraphSetupData, GraphAgent graphAgent)
        {
            Log = LoggerFactory.GetLogger(typeof(ImageHandler));
            SampleQueue= new BlockingQueue<MediaFrame>();
            this.VideoGraphSetupData = videoGraphSetupData;
            _graphAgent = graphAgent;
            _imageProcessorApplicator = new ImageProcessorApplicator(this, graphAgent);
        }

        /// <summary>
        /// Also disposes the graph agent passed to the constructor, so that agent must not be used
        /// after this handler is disposed.
        /// </summary>
        public override void Dispose()
        {
            _imageProcessorApplicator = null;
            _graphAgent.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Builds a 24-bit video type from the setup data's codec and size, records the buffer size
        /// in DataBufferSize, and hands both to the sample config. A failing HRESULT is logged and
        /// returned; 0 means success.
        /// </summary>
        public virtual int SetMediaType(GenericSampleConfig psc, int bufferSize)
        {
            // The sample height is passed twice: once as the frame height and once as the bitmap
            // header height.
            AMMediaType mediaType = GetVideoMediaType(VideoGraphSetupData.VideoCodec.MediaSubTypeGuid, 24, VideoGraphSetupData.SampleWidth, VideoGraphSetupData.SampleHeight, VideoGraphSetupData.SampleHeight);
            DataBufferSize = bufferSize;

            int hr = psc.SetMediaTypeEx(mediaType, bufferSize);
            CheckForError(hr, "SetMediaType,Error Setting Media Type");

            if (hr < 0)
            {
                return hr;
            }
            // The format block allocated in GetVideoMediaType is released once SetMediaTypeEx has
            // accepted the type.
            DsUtils.FreeAMMediaType(mediaType);
            return 0;
        }

        /// <summary>
        /// The source and target rectangles cover the whole frame, and the header is copied into
        /// CoTaskMem memory that the caller must free with DsUtils.FreeAMMediaType.
        /// </summary>
        protected virtual AMMediaType GetVideoMediaType(Guid mediaSubType, short bitCount, int width, int height, int bmiHeaderHeight)
        {
            AMMediaType mediaType = new AMMediaType
            {
                majorType = MediaType.Video,
                subType = mediaSubType,
                formatType = FormatType.VideoInfo,
                fixedSizeSamples = false,
                formatSize = Marshal.SizeOf(typeof(VideoInfoHeader))
            };

            VideoInfoHeader v = new VideoInfoHeader
            {
                SrcRect = new DsRect(0, 0, width, height),
                TargetRect = new DsRect(0, 0, width, height),
                BmiHeader = new BitmapInfoHeader
                {
                    Size = Marshal.SizeOf(typeof(BitmapInfoHeader)),
                    Compression = GetBmiHeaderCompression(mediaType.subType),
                    BitCount = bitCount,
                    Width = width,
                    Height = bmiHeaderHeight,
                    Planes = 1
                }
            };

            // Integer division of BitCount by 8 gives bytes per pixel; for example 640x480 at 24
            // bits gives 640 * 480 * 3 = 921600.
            var imageSize = v.BmiHeader.Width * height * (v.BmiHeader.BitCount / 8);
            v.BmiHeader.ImageSize = imageSize;

            // A sample size of 0 together with fixedSizeSamples = false marks variable-size
            // samples, which the encoded frames need.
            mediaType.sampleSize = 0;
            mediaType.formatPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(v));
            Marshal.StructureToPtr(v, mediaType.formatPtr, false);

            return mediaType;
        }

        protected virtual int GetBmiHeaderCompression(Guid mediaSubType)
        {
            // The first eight hex digits of the subtype GUID's string form are parsed as an int
            // for BitmapInfoHeader.Compression.
            return int.Parse(mediaSubType.ToString().Substring(0, 8), NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Called by the graph for each output sample. It returns 0 to deliver the sample, which
        /// may be empty, and 1 to end the stream. The sample is released and
        /// FramesDeliveredProperty is incremented on every path, including early returns, because
        /// the finally block runs on return.
        /// </summary>
        public virtual int SampleCallback(IMediaSample mediaSample)
        {
            int result;
            try
            {
                // Before Ready, the graph gets empty samples, so it keeps pulling without
                // blocking.
                if (!Ready)
                {
                    return PrepareDummyMediaSample(mediaSample);
                }

                // A pending clear is applied before the queue is inspected, so a cleared frame is
                // never delivered.
                lock (SampleQueue.SyncRoot)
                {
                    if (_clearBuffersOnNextSample)
                    {
                        InternalClearBuffers();
                        _clearBuffersOnNextSample = false;
                    }
                }

                // An empty queue yields an empty sample after the 4 ms pause in
                // PrepareDummyMediaSample, instead of blocking the graph thread.
                if (SampleQueue.Count < 1 && !Stop)
                {
                    return PrepareDummyMediaSample(mediaSample);
                }

                if (Stop)
                {
                    return PrepareStopMediaSample(mediaSample);
                }

                MediaFrame peekEntry;
                MediaFrame newestEntry;
                int sampleQueueCount;
                // Head, tail and count are read together under the lock so that AdjustFrameTiming
                // sees one consistent snapshot.
                lock (SampleQueue.SyncRoot)
                {
                    peekEntry = SampleQueue.Peek();
                    newestEntry = SampleQueue.Last();
                    sampleQueueCount = SampleQueue.Count;
                }

                // While DecodeToCacheRunning is set, a head frame with more than one byte of data
                // is held back and left in the queue.
                if (DecodeToCacheRunning && peekEntry.DataLength > 1)
                {
                    Log.Error("SampleCallback",
                        "Concurrent use of DecodeToCache for Backward Playback and normal Decoding. " +
                        "Ignoring normal decoding till DecodeToCache is finished");
                    return PrepareDummyMediaSample(mediaSample);
                }

                // Preroll frames skip the last-frame check, timing adjustment, tracking wait and
                // timestamp tracking, and go straight to PopulateMediaSample.
                if (!peekEntry.IsPreRoll)
                {
                    
                        // Ends the stream once every handler that shares the export graph agent
                        // has delivered its last frame.
                        if (CheckForLastPseudoFrame(peekEntry)){
                            return PrepareStopMediaSample(mediaSample);
                        }

                        // True means the normalizer judged the head frame too early; it stays
                        // queued and is checked again on the next callback.
                        if (AdjustFrameTiming(peekEntry, newestEntry, sampleQueueCount))
                        {
                            return PrepareDummyMediaSample(mediaSample);
                        }
                    

                    if (IsWaitingForTrackingDataNeeded())
                    {
                        return PrepareDummyMediaSample(mediaSample);
                    }

                    TrackTimestamp(mediaSample, peekEntry);
                }
                // Only this path removes the head frame, inside GetImage.
                result = PopulateMediaSample(mediaSample, peekEntry);
            }
            catch (Exception e)
            {
                // On an exception the sample goes out empty and as a non-sync point, and the
                // result becomes the HRESULT of SetActualDataLength.
                Log.Error("SampleCallback", VideoGraphSetupData.LogString,
                    string.Format("{0}: {1}", e.GetType().Name, e));
                mediaSample.SetSyncPoint(false);
                result = mediaSample.SetActualDataLength(0);
            }
            finally
            {
                Marshal.ReleaseComObject(mediaSample);
                FramesDeliveredProperty++;
            }

            if (result == 1)
            {
                Log.Debug("SampleCallback", VideoGraphSetupData.LogString, "VideoGraph returned 1 (Completed)");
            }
            // Stop turns any result into 1, even after a real frame was delivered.
            if (Stop) // Abort the graph because of State change
            {
                result = 1;
            }

            // The first callback that returns 0 triggers ShowVideoWindow. Initialized is then set
            // whatever the result, so the window is never shown if the first callback fails.
            if (result == 0 && !Initialized && VideoGraphSetupData.ShowVideoWindow != null)
            {
                VideoGraphSetupData.ShowVideoWindow.Invoke();
            }

            Initialized = true;
            return result;
        }

        /// <summary>
        /// Gets the sample's buffer, sets the sync point from the frame type, copies the frame in
        /// through GetImage, marks a discontinuity when the frame does not continue the previous
        /// one, and sets the preroll flag. A failing GetPointer or SetSyncPoint skips all later
        /// steps. Otherwise the HRESULT returned is the one from SetPreroll.
        /// </summary>
        private int PopulateMediaSample(IMediaSample mediaSample, MediaFrame peekEntry)
        {
            var result = mediaSample.GetPointer(out DataPointer);
            CheckForError(result, "ImageHandler SampleCallback.GetPointer");

            if (result >= 0)
            {
                // GetSyncFrame records the frame type in _previousFrameType, so it must run
                // exactly once for each delivered frame.
                bool @continue = GetSyncFrame(peekEntry);

                result = mediaSample.SetSyncPoint(@continue);
                CheckForError(result, "ImageHandler SampleCallback.SetSyncPoint");

                if (result >= 0)
                {
                    // GetImage refuses frames that are larger than this allocated size.
                    DataBufferSize = mediaSample.GetSize();
                    // Read from the head before GetImage dequeues it.
                    LastFrameDelivered = peekEntry.LastFrame;
                    int actualLength;
                    long timestamp;

                    result = GetImage(DataPointer, DataBufferSize, out actualLength, out @continue, out timestamp);

                    if (!@continue)
                    {
                        mediaSample.SetDiscontinuity(true);
                        Log.Debug("PopulateMediaSample", VideoGraphSetupData.LogString, "Setting Discontinuity Flag");
                    }

                    // The actual length is set only when GetImage returns 0. Since GetImage always
                    // returns 0, an unusable frame goes out with length 0.
                    if (result == 0)
                    {
                        result = mediaSample.SetActualDataLength(actualLength);
                        CheckForError(result, "ImageHandler SampleCallback.SetActualDataLength");
                    }

                    result = mediaSample.SetPreroll(peekEntry.IsPreRoll);
                    CheckForError(result, "ImageHandler SampleCallback.SetPreroll");
                }
            }

            return result;
        }

        /// <summary>
        /// For an ExportGraphAgent, this is true only when the main handler and every additional
        /// handler have flagged their last frame. For any other agent it is this handler's own
        /// flag.
        /// </summary>
        private bool AllImageHandlersLastFrameDelivered
        {
            get
            {
                var graphAgent = _graphAgent as ExportGraphAgent;
                if (graphAgent == null)
                {
                   return LastFrameDelivered;
                }

                return graphAgent.AdditionalImageHandlers.All(i => i.LastFrameDelivered) && graphAgent.MyImageHandler.LastFrameDelivered;
            }
        }

        /// <summary>
        /// When the head is the last pseudo frame, marks this handler finished, passes the frame
        /// and its time to the callbacks, and removes it without copying. The combined flag is
        /// returned on every call, not only when the pseudo frame was found.
        /// </summary>
        protected bool CheckForLastPseudoFrame(MediaFrame peekEntry)
        {
            if (peekEntry.LastFrame && peekEntry.FrameType == FrameType.Pseudo)
            {
                LastFrameDelivered = true;

                VideoGraphSetupData.NewDecodedImageCallback?.Invoke(peekEntry);

                VideoGraphSetupData.UpdateDecodedFrameTime?.Invoke(peekEntry.TimeStamp);

                SampleQueue.Dequeue();
            }

            return AllImageHandlersLastFrameDelivered;
        }

        /// <summary>
        /// Creates the TimeStampTracker from the first non-preroll frame. For every non-RTP frame,
        /// it records the timestamp, transaction ID and warmup flag, notifies listeners, and stamps
        /// the sample with start time timestamp * MediaConstants.MillisecondTicks and a stop time
        /// one unit later.
        /// </summary>
        internal virtual void TrackTimestamp(IMediaSample mediaSample, MediaFrame peekEntry)
        {
            if (peekEntry.IsPreRoll)
            {
                return;
            }

            if (TimestampTracker == null)
            {
                // The configured culture is applied to the graph's callback thread before the
                // tracker is created.
                if (ConfigurationManager.Conf.CurrentCulture != null)
                {
                    Thread.CurrentThread.CurrentCulture = ConfigurationManager.Conf.CurrentCulture;
                }
                TimestampTracker = new TimeStampTracker(peekEntry.TimeStamp);
            }

            if (peekEntry.FrameType != FrameType.RTP)
            {
                TimestampTracker.LastDeliveredTimestamp = peekEntry.TimeStamp;
                LastDeliveredTransactionID = peekEntry.TransactionID;
                TimestampTracker.IsWarmupFrame = peekEntry.IsPrivacyWarmupFrame;
                MyTimeStampUpdate?.Invoke(TimestampTracker.LastDeliveredTimestamp);
                mediaSample?.SetTime(peekEntry.TimeStamp * MediaConstants.MillisecondTicks,
                    peekEntry.TimeStamp * MediaConstants.MillisecondTicks + 1);

                // Warmup frames update the tracker but not the decoded frame time.
                if (VideoGraphSetupData.UpdateDecodedFrameTime != null && !TimestampTracker.IsWarmupFrame) {
                    VideoGraphSetupData.UpdateDecodedFrameTime(TimestampTracker.LastDeliveredTimestamp);
                }
            }
        }


        /// <summary>
        /// Returns true to hold the head frame back. A frame without Continue resets the normalizer
        /// first. The normalizer is consulted only when FrameTimeAdjustmentCheck applies and the
        /// frame is neither RTP nor a privacy warmup frame.
        /// </summary>
        private bool AdjustFrameTiming(MediaFrame peekEntry, MediaFrame newestEntry, int sampleQueueCount)
        {
            if (!peekEntry.Continue)
            {
                MyDeltaTimeNormalizer?.Reset();
            }
            if (_frameTimeAdjustmentCheck.ShouldBeApplied(VideoGraphSetupData)
                && peekEntry.FrameType != FrameType.RTP
                && !peekEntry.IsPrivacyWarmupFrame)
            {
                if (MyDeltaTimeNormalizer == null)
                {
                    MyDeltaTimeNormalizer = new DeltaTimeNormalizerRtp(50, VideoGraphSetupData.LogString);
                }
                if (MyDeltaTimeNormalizer.CheckIfFrameTimeNeedsToWait(peekEntry, newestEntry, sampleQueueCount))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Producer entry point, serialized by SampleHandlerLock. The order is: apply any pending
        /// clear and the full-frame wait, drop stale live frames before initialization, block while
        /// the queue spans too much time, then enqueue and recompute the range. It returns 0 when
        /// the frame is dropped or Stop is set, VFW_E_BUFFER_OVERFLOW on timeout, and
        /// ERROR_DX_NO_INTERFACE for live video before the first callback, even though that frame
        /// was queued.
        /// </summary>
        public virtual ErrorCode PushNewSample(MediaFrame newFrame, ImageEffectsFlags myImageEffects)
        {
            lock (SampleHandlerLock)
            {
                _imageProcessorApplicator.SequenceID = newFrame.SequenceId;
                VideoGraphSetupData.MyImageEffects = myImageEffects;

                if(CheckSampleQueue(newFrame))
                {
                    return 0;
                }

                SkipLiveFramesBeforeInit(newFrame);

                if (Ready)
                {
                    HandleFrameForDebugging(newFrame);

                    // This may sleep for several seconds while SampleHandlerLock is held, so other
                    // pushes wait too.
                    ErrorCode ret = CheckQueueOverflow();
                    if (ret != ErrorCode.OK)
                    {
                        return ret;
                    }

                    if(Stop)
                    {
                        return 0;
                    }
                    lock (SampleQueue.SyncRoot)
                    {
                        // Checked again because a clear run by SampleCallback during the overflow
                        // wait can set _waitForNextFullFrame.
                        if (_waitForNextFullFrame && !newFrame.IsFullFrame)
                        {
                            return 0;
                        }

                        _waitForNextFullFrame = false;
                        EnqueueMediaFrame(newFrame);
                    }

                    // Counts accepted frames only; AdjustMaximumSampleQueueRange then applies the
                    // new limit to the next push.
                    FramesReceivedProperty++;
                    AdjustMaximumSampleQueueRange();
                }
                else
                {
                    Log.Error("PushNewSample",VideoGraphSetupData.LogString, string.Format("Init not yet complete, discarded Frame {0}", newFrame.DataLength));
                }

                return (!Initialized && !VideoGraphSetupData.IsArchiveVideo) ? ErrorCode.ERROR_DX_NO_INTERFACE : ErrorCode.OK;
            } 
        }

        /// <summary>
        /// Returns true when the frame must be dropped because a clear is waiting for the next full
        /// frame.
        /// </summary>
        private bool CheckSampleQueue(MediaFrame newFrame)
        {
            lock (SampleQueue.SyncRoot)
            {
                if (_clearBuffersOnNextSample)
                {
                    InternalClearBuffers();
                    _clearBuffersOnNextSample = false;
                }

                if (_waitForNextFullFrame && !newFrame.IsFullFrame)
                {
                    return true;
                }

                _waitForNextFullFrame = false;
            }

            return false;
        }

        private void EnqueueMediaFrame(MediaFrame newFrame)
        {
            // A frame set is unpacked, and each of its Preroll entries is queued on its own; the
            // container itself is not queued.
            if (newFrame.FrameType == FrameType.RTP_FrameSet)
            {
                newFrame.Preroll.ForEach(EnqueueSample);
            }
            else
            {
                SampleQueue.Enqueue(newFrame);
            }
            _previousImageTimestamp = newFrame.TimeStamp;
        }

        /// <summary>
        /// For live video shown on screen, until the graph's first callback, every push that is not
        /// a preroll RTP frame empties the queue first, so only the newest frame waits.
        /// </summary>
        private void SkipLiveFramesBeforeInit(MediaFrame newFrame)
        {
            if (!Initialized && !VideoGraphSetupData.IsArchiveVideo && VideoGraphSetupData.VideoDestination == VideoDestination.Screen &&
                newFrame.FrameType != FrameType.PreRollRTP)
            {
                SampleQueue.Clear();
            }
        }

        /// <summary>
        /// Polls every 12 ms while the queued time span is at or above MaximumSampleQueueRange and
        /// Stop is not set. With the defaults, the info message appears at sleepCount 2004 (167
        /// sleeps), and the frame is rejected at sleepCount 10008 (834 sleeps). It returns OK as
        /// soon as the span drops or Stop is set.
        /// </summary>
        private ErrorCode CheckQueueOverflow()
        {
            var ret = ErrorCode.OK;

            if (SampleQueueTimeRange >= MaximumSampleQueueRange)
            {
                int sleepCount = 0;
                bool loggedCumulated = false;
                while (SampleQueueTimeRange >= MaximumSampleQueueRange & !Stop)
                {
                    if (sleepCount > _pushSampleTimeoutLog && !loggedCumulated)
                    {
                        loggedCumulated = true;
                        Log.Info("CheckQueueOverflow", VideoGraphSetupData.LogString, string.Format("[Renderer.ImageHandler] PushSample blocks for waitTime {0} ms.", sleepCount));
                    }
                    if (sleepCount > _pushSampleTimeout)
                    {
                        Log.Warn("CheckQueueOverflow", VideoGraphSetupData.LogString, "[Renderer.ImageHandler] Timeout in PushSample, frame discarded");
                        return ErrorCode.VFW_E_BUFFER_OVERFLOW;
                    }

                    sleepCount += 12;
                    Thread.Sleep(12);
                }
            }

            return ret;
        }

        /// <summary>
        /// Logs the first frame and, at debug level, the size, type, timestamp and time since the
        /// previous log for the first ten frames.
        /// </summary>
        private void HandleFrameForDebugging(MediaFrame newFrame)
        {
            if (FramesReceivedProperty == 0)
            {
                Log.Debug("HandleFrameForDebugging","First Frame recognized in Graph #" + VideoGraphSetupData.LogString);
            }

            if (Log.IsDebugEnabled() && FramesReceivedProperty < 10)
            {
                _thisSample = DateTime.Now;
                string msg = string.Format("[Renderer.ImageHandler] Buffer Length: {0}, Size: {1}x{2}, ",
                    newFrame.DataLength, newFrame.Width, newFrame.Height) +
                             string.Format("Time: {0}, FrameType: {1}, Timestamp: {2}",
                                 _thisSample - _previousSample, newFrame.FrameType,
                                 newFrame.TimeStamp);
                Log.Debug("HandleFrameForDebugging", VideoGraphSetupData.LogString, msg);
                _previousSample = _thisSample;
            }
        }

        /// <summary>
        /// MJPEG, JPEG, NAL and JPEG_RE frames are sync points; all other types are not. When the
        /// setup data flags the camera as problematic, JPEG_RE is not a sync point, but a
        /// continuing frame right after a JPEG_RE frame is forced to be one.
        /// </summary>
        public bool GetSyncFrame(MediaFrame newFrame)
        {
            bool syncPoint;
            switch (newFrame.FrameType)
            {
                case FrameType.MJPEG:
                case FrameType.JPEG:
                case FrameType.NAL:
                case FrameType.JPEG_RE:
                    syncPoint = true;
                    break;
                default:
                    syncPoint = false;
                    break;
            }
            if (VideoGraphSetupData.IsProblematicBoschCamera())
            {
                if (newFrame.FrameType == FrameType.JPEG_RE)
                {
                    syncPoint = false;
                }

                if (_previousFrameType == FrameType.JPEG_RE && newFrame.Continue)
                {
                    syncPoint = true; //prevent endless loop
                }
            }

            _previousFrameType = newFrame.FrameType;
            return syncPoint;
        }

        private void AdjustMaximumSampleQueueRange()
        {
            // The default is 200 ms. Live video with tracking data raises it to 2000 ms, and an
            // RTP normalizer raises it to at least 1000 ms. For example, live video with tracking
            // and an RTP normalizer gives max(2000, 1000) = 2000.
            long queueRange = 200;

            // wait for trackingData
            if (VideoGraphSetupData.IsShowTrackingData() || ProcessTrackingData)
            {
                if (!VideoGraphSetupData.IsArchiveVideo)
                {
                    queueRange = Math.Max(queueRange, 2000); // time in ms up tp while new video data is waited before displaying anyway
                }
            }

            if (MyDeltaTimeNormalizer is DeltaTimeNormalizerRtp)
            {
                queueRange = Math.Max(queueRange, 1000);
            }

            MaximumSampleQueueRange = queueRange;
        }

        /// <summary>
        /// Push pseudo sample to characterize last frame of stream
        /// </summary>
        internal virtual void PushLastVideoSample()
        {
            // Bypasses the overflow and full-frame checks of PushNewSample. Once it reaches the
            // head, CheckForLastPseudoFrame ends the stream if it carries LastFrame and the Pseudo
            // type.
            SampleQueue.Enqueue(new MediaFrame(true));
        }

        /// <summary>
        /// Queues tracking data only when Ready and tracking data is shown or processed; otherwise
        /// it is dropped. It always returns OK.
        /// </summary>
        public virtual ErrorCode PushNewTrackingDataSample(MediaFrame newSample)
        {
            if (Log.IsDebugEnabled())
            {
                string msg = string.Format("Received Tracking Frame : {0}"
                    + "Last Image Time : {1}"
                    + "Difference in ms : {2}",
                    TimeConversion.LongToDateTimeStringWithMillisec(newSample.TimeStamp),
                    TimeConversion.LongToDateTimeStringWithMillisec(_previousImageTimestamp),
                    newSample.TimeStamp - _previousImageTimestamp);
                Log.Debug("PushNewTrackingDataSample", VideoGraphSetupData.LogString, msg);
            }

            if (Ready)
            {
                if (VideoGraphSetupData.IsShowTrackingData() || ProcessTrackingData)
                {
                    _anyTrackingDataReceived = true;
                    TrackingDataQueue.Enqueue(newSample);
                }
            }
            return ErrorCode.OK;
        }

        internal void ClearBuffers()
        {
            // Only sets a flag; the clear runs on the next push or callback under the queue lock.
            _clearBuffersOnNextSample = true;
        }

        /// <summary>
        /// Callers already hold SyncRoot, and Monitor lets the same thread lock it again. When the
        /// head is a preroll frame that is not full, the leading run of preroll frames plus the
        /// first non-preroll frame after them are kept. For example, P1, P2, N1, N2 keeps P1, P2,
        /// N1. Otherwise the queue is emptied and the next full frame is awaited. An empty queue
        /// sets no wait, and tracking data is always cleared.
        /// </summary>
        private void InternalClearBuffers()
        {
            lock (SampleQueue.SyncRoot)
            {
                DecodeToCacheRunning = false;
                if (SampleQueue.Count > 0)
                {
                    var oldestEntry = SampleQueue.Peek();
                    if (oldestEntry.IsPreRoll && !oldestEntry.IsFullFrame)
                    {
                        var copy = new List<MediaFrame>();
                        while (SampleQueue.Count > 0)
                        {
                            var sample = SampleQueue.Dequeue();
                            copy.Add(sample);
                            if (!sample.IsPreRoll)
                            {
                                break;
                            }
                        }

                        // Discards whatever remained after the loop stopped, before the kept
                        // frames are queued again in their order.
                        SampleQueue.Clear();
                        copy.ForEach(sample => SampleQueue.Enqueue(sample));
                    }
                    else
                    {
                        _waitForNextFullFrame = true;
                        SampleQueue.Clear();
                    }
                }
            }

            if (TrackingDataQueue != null) TrackingDataQueue.Clear();
        }

        /// <summary>
        /// Dequeues the head frame and copies its one or two array segments back to back into the
        /// sample buffer. For example, segments of 1000 and 200 bytes need a buffer of at least
        /// 1200; the second copy starts 1000 bytes in, and readLength becomes 1200. The result is
        /// always 0; failure shows as readLength 0, and an oversized frame is still removed from
        /// the queue.
        /// </summary>
        protected virtual int GetImage(IntPtr dataPointer, int dataBufferSize, out int readLength, out bool @continue, out long timestamp)
        {
            MediaFrame mediaFrame;
            SampleQueue.Dequeue(200, out mediaFrame);
            timestamp = mediaFrame.TimeStamp;
            @continue = mediaFrame.Continue;

            if (mediaFrame.FrameData == null)
            {
                Log.Error("GetImage",VideoGraphSetupData.LogString, "SampleQueue returns null");
                readLength = 0;
                return 0;
            }

            Log.Debug("GetImage","Frame Timestamp: " + TimeConversion.LongToDateTimeStringWithMillisec(mediaFrame.TimeStamp) + "");

            try
            {
                if (dataBufferSize < mediaFrame.MediaFrameDataArraySegment.Count + mediaFrame.MediaFrameDataArraySegment2.Count)
                {
                    Log.Error("GetImage",VideoGraphSetupData.LogString, "Buffer length longer than expected");
                    readLength = 0;
                    return 0;
                }
                Marshal.Copy((byte[]) mediaFrame.FrameData, mediaFrame.MediaFrameDataArraySegment.Offset, dataPointer,
                    mediaFrame.MediaFrameDataArraySegment.Count);

                readLength = mediaFrame.MediaFrameDataArraySegment.Count;

                // Advancing past the first segment places the second segment directly after it.
                dataPointer = IntPtr.Add(dataPointer, mediaFrame.MediaFrameDataArraySegment.Count);
                if (mediaFrame.MediaFrameDataArraySegment2.Count > 0)
                {
                    Marshal.Copy((byte[]) mediaFrame.FrameData, mediaFrame.MediaFrameDataArraySegment2.Offset, dataPointer,
                        mediaFrame.MediaFrameDataArraySegment2.Count);

                    readLength += mediaFrame.MediaFrameDataArraySegment2.Count;
                }
            }
            catch (Exception e)
            {
                Log.Warn("GetImage", e.GetType().Name + ": " + e);
                readLength = 0;
            }
            return 0;
        }

        /// <summary>
        /// Process TrackingData if video should not be decoded and displayed <see cref="ChangeDecodedImageCallback"/>
        /// </summary>
        public virtual bool ProcessTrackingData => VideoGraphSetupData.ChangeDecodedImageCallback != null;

        /// <summary>
        /// Set from outside; InternalClearBuffers resets it. While it is set, SampleCallback holds
        /// back head frames that carry data.
        /// </summary>
        public bool DecodeToCacheRunning { get; set; }

        /// <summary>
        /// Sleeps 4 ms so the graph's polling does not spin, then makes the sample an empty
        /// non-sync sample and returns 0 so the graph keeps running.
        /// </summary>
        private int PrepareDummyMediaSample(IMediaSample mediaSample)
        {
            Thread.Sleep(4);

            CheckForError(mediaSample.SetSyncPoint(false), "ImageHandler PrepareDummyMediaSample.SetSyncPoint");
            CheckForError(mediaSample.SetActualDataLength(0), "ImageHandler PrepareDummyMediaSample.SetActualDataLength");

            return 0;
        }

        private int PrepareStopMediaSample(IMediaSample mediaSample)
        {
            PrepareDummyMediaSample(mediaSample);
            // SampleCallback returns this 1 to the graph to end the stream.
            return 1; // abort the graph due to length of streaming
        }

        /// <summary>
        /// Holds live video only. It waits when the newest tracking timestamp plus the mean
        /// tracking spacing is still before the head frame's timestamp, until the queue span
        /// reaches MaximumSampleQueueRange. For example, tracking at 1000, 1040 and 1080 gives a
        /// mean of 39, so 1119; a head at 1150 waits, while a head at 1100 is delivered.
        /// </summary>
        protected bool IsWaitingForTrackingDataNeeded()
        {
            if (SampleQueue.Count > 0)
            {
                MediaFrame peekEntry = SampleQueue.Peek();
                if (VideoGraphSetupData.IsShowTrackingData() || ProcessTrackingData)
                {
                    if (_anyTrackingDataReceived && !peekEntry.IsPrivacyWarmupFrame && TrackingDataQueue.Count > 0)
                    {
                        TrimTrackingDataQueue(peekEntry.TimeStamp);
                        long trackingDataTimestampDistanceMean = CalculateMeanTrackingDataTimestampDistance();
                        MediaFrame newestData = TrackingDataQueue.Last();

                        if (!VideoGraphSetupData.IsArchiveVideo && newestData.TimeStamp + trackingDataTimestampDistanceMean < peekEntry.TimeStamp)
                        {
                            if (SampleQueueTimeRange < MaximumSampleQueueRange)
                            {
                                _cumulatedLog.Debug("IsWaitingForTrackingDataNeeded", "TrackingData" + " in SampleHandler does not match Video timestamp, waiting for new TrackingData " +
                                                   VideoGraphSetupData.LogString);
                                return true;
                            }

                            _cumulatedLog.Info("IsWaitingForTrackingDataNeeded", string.Format("TrackingData in SampleHandler does not match Video timestamp, but Maximum wait time is elapsed  {0}, ", MaximumSampleQueueRange)
                                                                                  + "display VideoData anyway " + VideoGraphSetupData.LogString + " " +
                                                                                  string.Format("TrackingDataQueue.Count: {0} ", TrackingDataQueue.Count) +
                                                                                  string.Format("Newest TrackingData Timestamp: {0} ", newestData.TimeStamp));
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Drops tracking entries older than the timestamp, but only while more than 25 remain. For
        /// example, 30 entries with the first 10 too old lose 5 and stop at 25.
        /// </summary>
        protected void TrimTrackingDataQueue(long timestamp)
        {
            while (TrackingDataQueue.Count > 25)
            {
                MediaFrame oldestTrackingData = TrackingDataQueue.Peek();

                if (oldestTrackingData.TimeStamp >= timestamp)
                {
                    break;
                }
                TrackingDataQueue.Dequeue();
            }
        }

        /// <summary>
        /// Spacing is (newest - oldest) / (count - 1) minus 1 ms, using integer division and
        /// clamped at 0. For example, 1000 to 1080 over 3 entries gives 80 / 2 - 1 = 39. It is 0
        /// with fewer than two entries or a zero span.
        /// </summary>
        protected long CalculateMeanTrackingDataTimestampDistance()
        {
            long meanTrackingDataTimestampDistance = 0;
            short addedLatency = 1;
            if (TrackingDataQueue.Count > 1)
            {
                long trackingDataTimestampDistance = TrackingDataQueue.Last().TimeStamp - TrackingDataQueue.Peek().TimeStamp;
                if (trackingDataTimestampDistance != 0)
                {
                    meanTrackingDataTimestampDistance = trackingDataTimestampDistance / (TrackingDataQueue.Count - 1) - addedLatency;
                }
            }

            return meanTrackingDataTimestampDistance >= 0 ? meanTrackingDataTimestampDistance : 0;
        }

        /// <summary>
        /// Returns the first tracking entry later than the timestamp minus the mean spacing. For
        /// example, a mean of 39 and timestamp 1100 search above 1061, which finds 1080 among 1000,
        /// 1040 and 1080. A result with TimeStamp 0 counts as no match: the newest entry is
        /// returned, unless the newest entry is more than 2000 ms older than the timestamp.
        /// </summary>
        internal MediaFrame GetCorrespondingTrackingData(long timestamp)
        {
            var list = TrackingDataQueue.GetList();
            long searchTimestamp = timestamp - CalculateMeanTrackingDataTimestampDistance();
            MediaFrame correspondingTrackingData;

            try
            {
                correspondingTrackingData = list.FirstOrDefault(t => t.TimeStamp > searchTimestamp);
                if (correspondingTrackingData.TimeStamp == 0)
                {
                    return IsTrackingDataTooOld(timestamp) ? correspondingTrackingData : list.Last();
                }
            }
            catch (InvalidOperationException)
            {
                return list.Last();
            }
            return correspondingTrackingData;
        }

        /// <summary>
        /// True when the newest tracking data is more than 2000 ms older than the given timestamp.
        /// </summary>
        private bool IsTrackingDataTooOld(long timestamp)
        {
            return timestamp - TrackingDataQueue.Last().TimeStamp > 2000;
        }

        /// <summary>
        /// Decoded-frame callback. When the output is set to Y-plane and the RGB grabber is not
        /// used, the Y plane goes to NewDecodedImageCallback. Otherwise, if a
        /// ChangeDecodedImageCallback exists, the plane is stored on the applicator for effect
        /// processing. It always returns 0, and exceptions are only logged.
        /// </summary>
        public virtual int OnNewYUVSample(IntPtr videoFrame, int sizeInBytes)
        {
            try
            {
                if (VideoGraphSetupData.NewDecodedImageCallback != null && !VideoGraphSetupData.UseRgbVideoSampleGrabber && VideoGraphSetupData.TargetFormat.TargetFormatFrameType == FrameType.YPlane)
                {
                    VideoFrame myVideoFrameLivePlayback = (VideoFrame)Marshal.PtrToStructure(videoFrame, typeof(VideoFrame));
                    MediaFrame newMediaFrame;

                    ExtractYPlaneFromImage(out newMediaFrame, ref myVideoFrameLivePlayback);

                    newMediaFrame.TransactionID = LastDeliveredTransactionID;

                    VideoGraphSetupData.NewDecodedImageCallback?.Invoke(newMediaFrame);
                }
                else
                {
                    if (VideoGraphSetupData.ChangeDecodedImageCallback != null)
                    {
                        VideoFrame myVideoFrameLivePlayback = (VideoFrame)Marshal.PtrToStructure(videoFrame, typeof(VideoFrame));
                        MediaFrame newMediaFrame;

                        ExtractYPlaneFromImage(out newMediaFrame, ref myVideoFrameLivePlayback);

                        newMediaFrame.TransactionID = LastDeliveredTransactionID;
                        _imageProcessorApplicator.YPlaneMediaFrame = newMediaFrame;
                    }
                }

                return 0;
            }
            catch (Exception e)
            {
                Log.Error("OnNewYUVSample", VideoGraphSetupData.LogString, string.Format("{0}: {1}", e.GetType().Name, e));
            }
            return 0;
        }

        /// <summary>
        /// Copies Height rows of Width bytes from Plane0, dropping stride padding. For example,
        /// 1280x720 with stride 1344 reads 967680 bytes into a 921600-byte array. The frame is
        /// stamped with the tracker's last delivered timestamp, so TrackTimestamp must have run
        /// first.
        /// </summary>
        private void ExtractYPlaneFromImage(out MediaFrame newMediaFrame, ref VideoFrame frameheader)
        {
            byte[] yPlane = new byte[frameheader.Width * frameheader.Height];
            ImageProcessing.CopyPointerToArrayWithoutStridePadding(frameheader.Plane0,
                frameheader.Stride0 * frameheader.Height, ref yPlane, frameheader.Height, frameheader.Width, frameheader.Stride0);

            newMediaFrame = new MediaFrame(yPlane, TimestampTracker.LastDeliveredTimestamp, FrameType.YPlane,
                frameheader.Width,
                frameheader.Height)
            {
                PrivacyMask = VideoGraphSetupData.PrivacyMask,
                TransactionID = LastDeliveredTransactionID,
                Continue = true,
                MediaCodec = MediaCodec.YOnly
            };
        }
        
        /// <summary>
        /// Reads the native frame header, skips work while closing, for zero-size buffers or when
        /// FilterJpegFrame says so, and otherwise applies image effects to the pixels in place. It
        /// always returns 0.
        /// </summary>
        public int OnRGBSample(IntPtr videoFrame, int sizeInBytes)
        {
            try
            {
               
                VideoFrame myVideoFrameGrabberPlayback = (VideoFrame)Marshal.PtrToStructure(videoFrame, typeof(VideoFrame));

                if (_graphAgent.IsClosing)
                {
                    return 0;
                }

                if (sizeInBytes == 0)
                {
                    Log.Error("OnRGBSample", VideoGraphSetupData.LogString, "Buffer length is 0, not able to process Image Effect");
                    return 0;
                }

                if (_imageProcessorApplicator.FilterJpegFrame())
                {
                    return 0;
                }

                _imageProcessorApplicator.ApplyImageEffectsOnVideo(myVideoFrameGrabberPlayback.Plane0, sizeInBytes,
                    ref myVideoFrameGrabberPlayback.Width, ref myVideoFrameGrabberPlayback.Height,
                    ref myVideoFrameGrabberPlayback.Stride0);

                // Writes the header back so that any Width, Height or Stride0 changed by the
                // effects reaches the native caller.
                Marshal.StructureToPtr(myVideoFrameGrabberPlayback, videoFrame, false);
                return 0;
            }
            catch (Exception e)
            {
                Log.Error("OnRGBSample", VideoGraphSetupData.LogString, string.Format("{0}: {1}", e.GetType().Name, e));
                return 0;
            }
        }

        /// <summary>
        /// Used as the ForEach target when a frame set is unpacked in EnqueueMediaFrame.
        /// </summary>
        private void EnqueueSample(MediaFrame sample)
        {
            SampleQueue.Enqueue(sample);
        }
    }
}
