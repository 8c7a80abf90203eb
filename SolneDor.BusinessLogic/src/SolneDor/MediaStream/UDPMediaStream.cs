/*
 * Reassembles media frames from numbered UDP segments and hands them, in frame-number order, to
 * the OnNewImageStream and OnNewMultipleImageStream callbacks. Init records the session, picks the
 * unicast or multicast demux singleton, opens it with this instance and starts a background
 * thread. That thread wakes on DataAvailable, or after one second, and takes byte-array segments
 * from InputQueue under QueueLock. It groups them into ContentFrame objects keyed by the frame
 * number at offset 14 and passes each ready frame in sequence to ProcessFrame. ProcessFrame splits
 * multi-content frames into lists, drops frames by type when the queue is too long or while
 * WaitForNextIFrame is set, strips the 20-byte header and waits for the single-frame callback to
 * finish. Dispose clears RunThread so the loop ends, then closes the demux and the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Net;


namespace SolneDor.MediaStream
{
    /// <summary>
    /// Assembles media frames from the segments of a UDP stream.
    /// </summary>
    public class UDPMediaStream : MediaStream, IDisposable, StreamReceiver
    {
        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Compared in ProcessFrame with the value read from the first three bytes of an assembled
        /// frame; only a match with the first constant enables multi-content parsing, and a match
        /// with neither is logged but still parsed as a single frame.
        /// </summary>
        private const uint FourccStreamDataV60 = 6219756u;
        private const uint FourccStreamDataV50 = 4292524762u;

        /// <summary>
        /// On new image stream
        /// </summary>
        public Action<SolneDor.Base.MediaFrame> OnNewImageStream { get; set; }
        /// <summary>
        /// Invoked to send multiple received frames to the player at once
        /// for frame-synchronous multi camera playback
        /// </summary>
        public Action<List<MediaFrame>> OnNewMultipleImageStream { get; set; }

        /// <summary>
        /// On connection broken
        /// </summary>
        public event OnConnectionBrokenHandler OnConnectionBroken;

        /// <summary>
        /// Set at the end of Dispose; the thread checks it before and after each wait, and
        /// ProcessFrame checks it before invoking the callback.
        /// </summary>
        private bool Disposed; // to detect redundant calls
        /// <summary>
        /// Loop condition of the assembly thread; Dispose clears it, and while it stays set
        /// ProcessFrame keeps waiting for OnNewImageStream to complete.
        /// </summary>
        private bool RunThread = true;

        /// <summary>
        /// Becomes true when an audio frame from a non-recorder installation reaches ProcessFrame;
        /// nothing in this class clears it, and while it is set the queue limits for I-, P-, B- and
        /// audio-only frames are raised by 33 segments.
        /// </summary>
        private bool AnyAudioFrameReceivedProperty;
        public bool AnyAudioFrameReceived
        {
            get { return AnyAudioFrameReceivedProperty; }
        }

        private EntityType EntityTypeProperty;

        private ulong SessionIDProperty;
        public ulong SessionID
        {
            get { return SessionIDProperty; }
        }

        /// <summary>
        /// Holds raw segments as objects; the thread casts each one to byte[], so anything else
        /// placed here ends in the loop's general exception handler.
        /// </summary>
        private Queue<object> InputQueueProperty = new Queue<object>();

        /// <summary>
        /// Created in the private constructor, so it is never null when the queue is locked; the
        /// dequeue, every clear and the count in GetStatistics go through it.
        /// </summary>
        private object QueueLockProperty;
        public object QueueLock
        {
            get { return QueueLockProperty; }
        }

        private Guid InstID;  // Installation ID
        private long EntID;     // Entity ID

        long DemuxIDProperty;
        public long DemuxID
        {
            get { return DemuxIDProperty; }
        }
        
        public long EntityID
        {
            get { return EntID;}
        }

        /// <summary>
        /// Set by Init from the installation type check; when true, JPEG frames whose payload
        /// passes Utils.CheckForMxPEG at offset 36 are retyped before delivery.
        /// </summary>
        private bool Mobotix;

        protected VsMulticast MulticastConf;

        public VsMulticast Multicast
        {
            get { return MulticastConf; }
        }

        private UDPDemux UDPDemux;

        public Queue<object> InputQueue
        {
            get { return InputQueueProperty; }
        }

        /// <summary>
        /// Partly assembled frames keyed by frame number; when the thread sees more than 5 entries,
        /// it deletes the entry with the smallest key before adding the next segment.
        /// </summary>
        Dictionary<uint, ContentFrame> ContentFramesDict = new Dictionary<uint, ContentFrame>(5);
        
        private Thread Thread;
        /// <summary>
        /// Holds the segment being processed; it is only read by the assembly thread after each
        /// dequeue.
        /// </summary>
        private byte[] Data;
        /// <summary>
        /// Replaced with a new event on each Init and closed in Dispose.
        /// </summary>
        private AutoResetEvent DataAvailableProperty;
        /// <summary>
        /// Number of the last frame passed to ProcessFrame; UInt32.MaxValue means none yet, in
        /// which case the next expected number is taken from the smallest key in ContentFramesDict.
        /// </summary>
        private uint LastContentFrameNr = UInt32.MaxValue;
        /// <summary>
        /// Used only for the out-of-order warning; it follows arrival order, not delivery order.
        /// </summary>
        private uint LastReceivedFrameNr = UInt32.MaxValue;

        public AutoResetEvent DataAvailable {
            get {return DataAvailableProperty;}
        }
      
        /// <summary>
        /// Counts consecutive segments for frames at or below LastContentFrameNr; any newer segment
        /// resets it to zero.
        /// </summary>
        private int OldFrameSegmentCounter;
        
        /// <summary>
        /// Number of the last frame that passed the checks in ProcessFrame; while it is 0, the gap
        /// check there is skipped.
        /// </summary>
        private long LastSentFrameNr = 0;
        
        /// <summary>
        /// Gate for dependent frames: while true, P- and B-frames are dropped, and audio frames too
        /// unless AudioOnly is set. Gaps, evictions and dropped I- or P-frames set it; an accepted
        /// I-frame or a multi-content frame clears it.
        /// </summary>
        private bool WaitForNextIFrame = true;

        public bool WaitForNextFullFrame
        {
            get { return WaitForNextIFrame; }
            set { WaitForNextIFrame = value; }
        }

        public bool AudioOnly { get; set; }

        private string Host;
        private int Port;
        /// <summary>
        /// Sequence number passed with each outgoing audio packet; post-incremented, so the first
        /// packet carries 0.
        /// </summary>
        private int SentFrameNumber = 0;

        long ProcessedSegmentCounter = 0;
        long UnprocessedSegmentCounter = 0;
        long InvalidSegmentCounter = 0;
        long CompleteFramesCounter = 0;
        long IncompleteFramesCounter = 0;
        /// <summary>
        /// Only grows: the setter ignores smaller values. JPEG frames feed their segment count into
        /// it, and it scales every queue limit in ProcessFrame.
        /// </summary>
        int MaximumSegmentsPerContentFrameProperty = 1;
        public int MaximumSegmentsPerContentFrame
        {
            get { return MaximumSegmentsPerContentFrameProperty; }
            // Example: after a 4-segment JPEG frame the value is 4, so JPEG frames are dropped
            // above 120 queued segments and I-frames above 260; a later 2-segment frame leaves it
            // at 4.
            set { if (value > MaximumSegmentsPerContentFrameProperty) MaximumSegmentsPerContentFrameProperty = value; }
        }
        
        /// <summary>
        /// Counters and timestamps for the rate-limited warnings; the timestamps start in the past,
        /// so the first call of each helper logs at once.
        /// </summary>
        int LogNotNextContentFrameCounter;
        DateTime LastLogNotNextContentFrameIgnored = new DateTime(2000, 1, 1, 0, 0, 0);

        private IAsyncResult AsyncResult;
        int PFRAMEImagesIgnoredCounter = 0;
        int IFRAMEImagesIgnoredCounter = 0;
        int JPEGImagesIgnoredCounter = 0;
        DateTime LastIFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
        DateTime LastPFRAMEImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);
        DateTime LastJPEGImageIgnored = new DateTime(2000, 1, 1, 0, 0, 0);

        bool RunningProperty;
        public bool Running
        {
            get { return RunningProperty; }
            set
            {
                // A repeated value is ignored. Only a unicast demux is told; for a multicast demux
                // the cast yields null and nothing is forwarded.
                if (RunningProperty == value)
                    return;
                RunningProperty = value;
                if (UDPDemux != null)
                    (UDPDemux as UDPUnicastDemux)?.SetRunning(RunningProperty, SessionIDProperty);
            }
        }

        public ushort TransactionID { get; set; }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the UDPMediaStream
        /// </summary>
        private UDPMediaStream()
        {
            // The lock object must exist before any demux or thread can touch the queue, so it is
            // created here and not in Init.
            QueueLockProperty = new object();
        }

        #endregion

        #region GetInstance
        /// <summary>
        /// Returns a UDPImageStream-instance
        /// </summary>
        public static SolneDor.MediaStream.MediaStream GetInstance()
        {
            // Returns null instead of throwing when construction fails; callers must check the
            // result.
            UDPMediaStream udpimageStream = null;

            try
            {
                udpimageStream = new UDPMediaStream();
            }
            catch ( Exception exp )
            {
                Log.Error("GetInstance", "ImageStream GetInstance: Exception: " + exp.Message);
            }

            return udpimageStream;
        }
        #endregion

        #region IsSessionIDValid
        /// <summary>
        /// Chooses the demux singleton from multicast.Enabled in the same way as Init and asks it
        /// about the session; no state of this instance is read or changed.
        /// </summary>
        public bool IsSessionIDValid(ulong sessionId, VsMulticast multicast)
        {
            UDPDemux udpDemux1;
            if (!multicast.Enabled)
            {
                udpDemux1 = UDPUnicastDemux.GetInstance();
            }
            else
            {
                udpDemux1 = UDPMulticastDemux.GetInstance();
            }
            return udpDemux1.IsSessionIDValid(sessionId);
        }
        #endregion

        #region Init
        /// <summary>
        /// Opens the UDP demux and starts the thread that assembles the frames
        /// </summary>
        public bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive)
        {
            // Parameters are stored before the demux is opened, so the stream already carries its
            // session and entity data when it is registered.
            EntityTypeProperty = entityType;
            SessionIDProperty = sessionID;
            InstID = installationID;
            EntID = entID;
            MulticastConf = multicast;
            Host = host;
            Port = port;

            Log.Debug("[Init]", "UDPImageStream. INIT");
            // The demux ID is the client ID the configuration holds for this installation.
            DemuxIDProperty = ConfigurationManager.Conf.GetClientID(installationID);

            // Sets the flag that enables the CheckForMxPEG retyping in ProcessFrame.
            if (InstallationManager.GetInstance().GetInstallation(InstID).IsEqualOrSubtypeOf(EntityType.Recorder_VS_Mobotix, parentEntityType))
                Mobotix = true;
            else
                Mobotix = false;

            DataAvailableProperty = new AutoResetEvent(false);
            
            if (!multicast.Enabled)
                UDPDemux = UDPUnicastDemux.GetInstance();
            else
                UDPDemux = UDPMulticastDemux.GetInstance();

            // Returning here leaves no thread running, and DataAvailable is created but never
            // signalled by this class.
            if (UDPDemux == null)
                return false;

            // Registers this stream under the session ID; Dispose undoes it with Close using the
            // same ID.
            UDPDemux.Open(this, sessionID);

            // A thread left by an earlier Init is aborted before a new one is started, so only one
            // loop reads the queue and the shared assembly fields.
            if (Thread != null)
            {
                try
                {
                    Thread.Abort();
                }
                catch (Exception e)
                {
                    Log.Error("Init", e.Message + e.StackTrace);
                }
            }
            // Runs as a background thread, so it does not keep the process alive.
            Thread = new Thread(MediaStreamThreadEx);
            Thread.IsBackground = true;
            Thread.Priority = ThreadPriority.Normal;
            Thread.Name = "UDPMediaStream";

            Thread.Start();
            return true;
        }
        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Stops the thread and releases the demux and the queue
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already done the work, so the finalizer is suppressed; it only
            // runs for instances that were never disposed.
            GC.SuppressFinalize(this);
        }
     
        /// <summary>
        /// Clears RunThread on the first call on both paths so the loop stops; managed resources
        /// are released only when disposing. Disposed is set on every call, even a repeated one.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // If you need to support thread safety, use a lock around these  
            // operations, as well as in your methods that use the resource. 
            if (!Disposed)
            {
                RunThread = false;

                if (disposing)
                {
                    // Unsubscribe the ImageStream and clear the InputQueue
                    try
                    {
                        if (UDPDemux != null)
                        {
                            UDPDemux.Close(SessionIDProperty);
                            // Cleared so that SendAudioData and the Running setter no longer reach
                            // the closed demux.
                            UDPDemux = null;
                        }

                        if (InputQueueProperty != null)
                        {
                            lock (QueueLock)
                            {
                                InputQueueProperty.Clear();
                                InputQueueProperty.TrimExcess();
                            }
                        }
                    }
                    catch (Exception udpDemuxFree)
                    {
                        Log.Error("Dispose", "Disposing ImageStream udpDemux.Close exception: " + udpDemuxFree.Message);
                    }

                    try
                    {
                        if (DataAvailableProperty != null)
                        {
                            // After this the event is null; a later Dispose skips this block.
                            DataAvailableProperty.Close();
                            DataAvailableProperty = null;
                        }
                    }
                    catch( Exception exp)
                    {
                        Log.Error("Dispose", "Disposing ImageStream AutoResetEvent Close exception: " + exp.Message);
                    }
                }

                GC.Collect();
            }
            Disposed = true;
        }

     
        ~UDPMediaStream()
        {
            // Reaching the finalizer means Dispose was never called; Dispose(false) only clears
            // RunThread and sets Disposed.
            Log.Error("~UDPImageStream", "Destructor of image stream called: this should not happen!");
            Dispose(false);
        }

        #endregion


        #region MediaStreamThreadEx
        /// <summary>
        /// Imagestream thread to take segments from the input queue and assemble them into frames
        /// </summary>
        void MediaStreamThreadEx()
        {
            // Is looped till RunThread is set to false
            while (RunThread)
            {
                // Each pass through the outer loop is wrapped in its own try, so one bad segment
                // is logged and the loop goes on with the next wait.
                try 
                {
                    if (Disposed) 
                    {
                        Log.Debug("imageStreamThreadEx", "thread finished before WaitOne");
                        break;
                    }

                    // The one-second timeout lets RunThread and Disposed be checked again even
                    // when no segment arrives.
                    DataAvailableProperty.WaitOne(1000, false);

                    if (Disposed) 
                    {
                        Log.Debug("imageStreamThreadEx", "thread finished after WaitOne");
                        break;
                    }

                    // If the stream was stopped during the wait, queued segments and partial
                    // frames are thrown away and numbering restarts, so a restarted stream does
                    // not treat its first frame as old.
                    if (!RunThread)
                    {
                        lock (QueueLock)
                        {
                            InputQueueProperty.Clear();
                            InputQueueProperty.TrimExcess();
                        }
                        
                        ContentFramesDict.Clear();
                        LastContentFrameNr = UInt32.MaxValue;
                        continue;
                    }
                    
                    // Drains the queue in one go and goes back to waiting only when it is empty.
                    while (InputQueueProperty.Count > 0)
                    {
                        if (!RunThread)
                        {
                            lock (QueueLock)
                            {
                                InputQueueProperty.Clear();
                                InputQueueProperty.TrimExcess();
                            }
                            break;
                        }

                        lock (QueueLock)
                        {
                            Data = (byte[])InputQueueProperty.Dequeue();
                            // When more than 70 segments remain after a dequeue, the queue's spare
                            // capacity is released.
                            if (InputQueueProperty.Count > 70)
                            {
                                InputQueueProperty.TrimExcess();
                                Log.Debug("imageStreamThreadEx", "Queue Trimmed to Size");
                            }
                        }

                        ProcessedSegmentCounter++;

                        // The frame number is read from the four bytes at offset 14 of the
                        // segment.
                        uint actFrameNr = (uint)ByteArraySerializer.ReadInt4(Data, 14);
                        if (actFrameNr < LastReceivedFrameNr && LastReceivedFrameNr != UInt32.MaxValue)
                            Log.Warn("imageStreamThreadEx", "Received packets out of order. Packet for frame number: " + actFrameNr + " arrived after one for frame number: " + LastReceivedFrameNr);
                        LastReceivedFrameNr = actFrameNr;

                        // Example: after frame 100 was delivered, segments for 99 or 100 are
                        // dropped. After 20 such segments in a row, all partial frames are deleted
                        // and numbering restarts, so a sender that restarted its count at a lower
                        // number is picked up again.
                        if (actFrameNr <= LastContentFrameNr && LastContentFrameNr != UInt32.MaxValue)
                        {
                            Log.Warn("imageStreamThreadEx", "imageStreamThread: received old frame segment (" + actFrameNr + " CurrentContentFrameNr: " + LastContentFrameNr + ")-> ignore it, EntityID:" + this.EntID + " Session ID:" + SessionIDProperty);

                            InvalidSegmentCounter++;
                            if (++OldFrameSegmentCounter >= 20)
                            {
                                foreach(ContentFrame cf in ContentFramesDict.Values)
                                    cf.Delete();
                                ContentFramesDict.Clear();
                                LastContentFrameNr = UInt32.MaxValue;
                                Log.Error("imageStreamThreadEx", "imageStreamThread: received more than " + 20 + " old frame segments, resetting contentFrames, EntityID:" + this.EntID + " Session ID:" + SessionIDProperty);
                            }
                            continue;
                        }
                        OldFrameSegmentCounter = 0;

                        // Example: partial frames 10 to 15 are held and a segment for 16 arrives.
                        // Frame 10 is deleted and counted as incomplete, the I-frame gate is set,
                        // and LastContentFrameNr becomes 10, so segments for 10 or lower are later
                        // ignored and 11 is the next frame expected.
                        if (ContentFramesDict.Count > 5)
                        {
                            IncompleteFramesCounter++;
                            uint min = UInt32.MaxValue;
                            foreach (uint key in ContentFramesDict.Keys)
                                min = Math.Min(min,key);
                            ContentFramesDict[min].Delete();
                            ContentFramesDict.Remove(min);
                            WaitForNextIFrame = true;
                            Log.Warn("imageStreamThreadEx", "Deleting oldest uncomplete ContentFrame, too many Uncomplete Content Frames (Deleting Nr: " + min + " Received Nr: " + actFrameNr + "), EntityID:" + this.EntID + " Session ID:" + SessionIDProperty);
                            LastContentFrameNr = min;
                        }

                        // The first segment of a frame creates its ContentFrame; later segments
                        // with the same number are added to it.
                        if(!ContentFramesDict.ContainsKey(actFrameNr))
                        {
                            ContentFrame currentFrame = new ContentFrame(actFrameNr);
                            currentFrame.AddContentFrameSegment(Data);
                            ContentFramesDict.Add(actFrameNr,currentFrame);
                        }
                        else
                            ContentFramesDict[actFrameNr].AddContentFrameSegment(Data);
                        
                        // Delivers as many consecutive ready frames as the dictionary holds; it
                        // stops at the first missing or incomplete one.
                        while(true)
                        {
                            // When LastContentFrameNr is UInt32.MaxValue the sum wraps to 0; the
                            // check below replaces that value with the smallest key.
                            uint nextContentFrame = LastContentFrameNr+1;
                            if(ContentFramesDict.Count > 0)
                            { 
                                // The expected frame is missing, or nothing has been delivered
                                // yet, so the smallest and largest held numbers decide where to go
                                // on.
                                if ( (!ContentFramesDict.ContainsKey(nextContentFrame)) || LastContentFrameNr == UInt32.MaxValue)
                                {
                                    uint minKey = UInt32.MaxValue;
                                    uint maxKey = 0;
                                    foreach (uint key in ContentFramesDict.Keys)
                                    {
                                        minKey = Math.Min(minKey, key);
                                        maxKey = Math.Max(maxKey, key);
                                    }

                                    // Example: frame 20 was delivered and 22, 23 and 28 are held;
                                    // 28 - 22 = 6 > 5, so frame 21 is skipped and 22 becomes the
                                    // next expected frame. With a spread of 5 or less, the loop
                                    // keeps waiting for the missing frame.
                                    if (maxKey - minKey > 5)
                                    {
                                        Log.Warn("imageStreamThreadEx", "Next Expected Content Frame (Nr:" + nextContentFrame + ") not found, determining oldest frame we have....Next Content Frame Nr. is " + minKey + ", EntityID:" + this.EntID + " Session ID:" + SessionIDProperty);
                                        nextContentFrame = minKey;
                                        LastContentFrameNr = nextContentFrame - 1;
                                    }
                                    else if(LastContentFrameNr == UInt32.MaxValue)
                                    {
                                        // First delivery: start from the oldest frame held,
                                        // whatever its number.
                                        nextContentFrame = minKey;
                                        LastContentFrameNr = nextContentFrame - 1;
                                    }
                                }
                            }
                            // A frame is delivered only when ContentFrame reports all its segments
                            // present; it is removed after ProcessFrame returns, and its number
                            // becomes the new baseline.
                            if (ContentFramesDict.Count > 0 && ContentFramesDict.ContainsKey(nextContentFrame) && ContentFramesDict[nextContentFrame].IsReady)
                            {
                                CompleteFramesCounter++;
                                ProcessFrame(ContentFramesDict[nextContentFrame]);
                                ContentFramesDict.Remove(nextContentFrame);
                                LastContentFrameNr = nextContentFrame;
                            }
                            else
                                break;
                        }
                    }
                }

                catch (ThreadAbortException exp)
                {
                    Log.Debug("imageStreamThreadEx", "ThreadabortException received: " + exp.Message);
                }
                catch (Exception exp)
                {
                    // Any other exception skips the rest of the current drain; segments still
                    // queued are handled after the next wait.
                    Log.Error("imageStreamThreadEx", "Exception received: " + exp.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Logs at most once per 10 seconds, and only while Running is set. Calls in between
        /// increment the counter, and the next warning reports that count before resetting it.
        /// </summary>
        void LogIgnoreJPEGImage()
        {
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastJPEGImageIgnored)
            {
                if (RunningProperty)
                    Log.Warn("imageStreamThreadEx", "UDP imageStreamThread: max input queue length exceeded -> " + JPEGImagesIgnoredCounter + " JPEG frames ignored, EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                LastJPEGImageIgnored = DateTime.Now;
                JPEGImagesIgnoredCounter = 0;
            }
            else
                JPEGImagesIgnoredCounter++;
        }

        /// <summary>
        /// Same ten-second scheme as LogIgnoreJPEGImage; ProcessFrame also calls it for audio
        /// frames dropped in audio-only mode.
        /// </summary>
        void LogIgnorePFRAMEImage()
        {
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastPFRAMEImageIgnored)
            {
                if (RunningProperty)
                    Log.Warn("LogIgnorePFRAMEImage", "UDP imageStreamThread: max input queue lenght exceeded -> " + PFRAMEImagesIgnoredCounter + " P-frames ignored, EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                LastPFRAMEImageIgnored = DateTime.Now;
                PFRAMEImagesIgnoredCounter = 0;
            }
            else
                PFRAMEImagesIgnoredCounter++;
        }


        void LogIgnoreIFRAMEImage()
        {
            if (DateTime.Now - new TimeSpan(0, 0, 10) > LastIFRAMEImageIgnored)
            {
                if (RunningProperty)
                    Log.Warn("LogIgnoreIFRAMEImage", "UDP imageStreamThread: max input queue length exceeded -> " + IFRAMEImagesIgnoredCounter + " I-frames ignored, EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                LastIFRAMEImageIgnored = DateTime.Now;
                IFRAMEImagesIgnoredCounter = 0;
            }
            else
                IFRAMEImagesIgnoredCounter++;
        }

        /// <summary>
        /// Same scheme as the other log helpers, but with a two-second window and a caller-supplied
        /// message.
        /// </summary>
        void LogNotNextContentFrame(string text)
        {
            if (DateTime.Now - new TimeSpan(0, 0, 2) > LastLogNotNextContentFrameIgnored)
            {
                if (RunningProperty)
                    Log.Warn("LogNotNextContentFrame", LogNotNextContentFrameCounter + " Frames; " + text);
                LastLogNotNextContentFrameIgnored = DateTime.Now;
                LogNotNextContentFrameCounter = 0;
            }
            else
                LogNotNextContentFrameCounter++;
        }

        /// <summary>
        /// Header: two 8-byte timestamps (start, end) and a one-byte last-frame marker from offset
        /// 4, so sub-frames start at 21. Each sub-frame has 3 skipped bytes, a type byte, an 8-byte
        /// timestamp, a 4-byte frame type and a 4-byte size, 20 bytes in all, then the payload; the
        /// reads advance pos.
        /// </summary>
        private void ProcessMultiContentFrame(ContentFrame contentFrame)
        {
            byte[] data = contentFrame.GetContentFrame();

            int pos = 4;
            long timeStampMultiHeaderStart = ByteArraySerializer.ReadIntX(data, 8, ref pos);
            long timeStampMultiHeaderEnd = ByteArraySerializer.ReadIntX(data, 8, ref pos);
            byte segmentCount = (byte)ByteArraySerializer.ReadIntX(data, 1, ref pos);

            List<MediaFrame> frameList = new List<MediaFrame>();

            try
            {
                // Parsing continues while more than four bytes remain after pos.
                while (pos + 4 < data.Length)
                {
                    ByteArraySerializer.ReadIntX(data, 3, ref pos);
                    int protocolType = (int)(ByteArraySerializer.ReadIntX(data, 1, ref pos) & 0xF0) >> 4;
                    // The high nibble of the fourth sub-frame byte is expected to be 3; any other
                    // value is only logged, and the sub-frame is still parsed.
                    if(protocolType != 3)
                    {
                        string errorText = "Received an none v6 content frame within a multicontentframe with wrong header hierarchy, expected 3, received " + protocolType;
                        Log.Error("ProcessMultiContentFrame", errorText);
                    }
                    long timestamp = ByteArraySerializer.ReadIntX(data, 8, ref pos);
                    uint eventType = (uint)ByteArraySerializer.ReadIntX(data, 4, ref pos);
                    uint size = (uint)ByteArraySerializer.ReadIntX(data, 4, ref pos);
                    // A size that runs past the end of the data aborts the whole message: frames
                    // already parsed are not delivered.
                    if (pos < 0 || pos > data.Length || (long)size > (long)data.Length - pos)
                    {
                        Log.Error("ProcessMultiContentFrame", "Content frame size " + size + " at position " + pos + " exceeds multi content frame length " + data.Length + ". Skip.");
                        return;
                    }
                    byte[] frame = new byte[size];
                    Array.Copy(data, pos, frame, 0, size);
                    MediaFrame mediaFrame = new MediaFrame(frame, timestamp, (FrameType)eventType, new SolneDor.Base.Error(SolneDor.Base.ErrorCode.OK), contentFrame.TransactionID);
                    mediaFrame.Continue = true;
                    frameList.Add(mediaFrame);

                    // Example: a 100-byte payload parsed with pos at 41 after its sub-header
                    // leaves pos at 141 for the next sub-frame.
                    pos += (int)size;
                }

                if(frameList.Count > 0)
                {
                    long listStart = frameList[0].TimeStamp;
                    long listStop = frameList[frameList.Count-1].TimeStamp;

                    // A timestamp mismatch with the header is only logged; the frames are
                    // delivered unchanged.
                    if(listStart != timeStampMultiHeaderStart || listStop != timeStampMultiHeaderEnd)
                    {
                        Log.Warn("ProcessMultiContentFrame", "The timestamps from multi content frame header and the start and stop content frame header are not equal!");

                        Log.Info("ProcessMultiContentFrame", "MultiContenHeader Start: " + timeStampMultiHeaderStart + " First ContentFrame Timestamp: " + listStart);
                        Log.Info("ProcessMultiContentFrame", "MultiContenHeader Stop: " + timeStampMultiHeaderEnd + " Last ContentFrame Timestamp: " + listStop);
                    }
                }

                // A non-zero marker byte marks the end of the sequence: the last parsed frame is
                // flagged, or an empty one is added.
                if(segmentCount != 0)
                {
                    if(frameList.Count > 0)
                    {
                        Log.Info("ProcessMultiContentFrame", "LastFrame detected TransactionID:" + contentFrame.TransactionID);
                        MediaFrame lastMediaFrame = frameList[frameList.Count - 1];
                        lastMediaFrame.LastFrame = true;
                        frameList[frameList.Count - 1] = lastMediaFrame;
                    }
                    else
                    {
                        // With no sub-frames, a frame of type None with the header's end timestamp
                        // and the transaction ID still tells the receiver that the sequence ended.
                        Log.Info("ProcessMultiContentFrame", "LastFrame detected");
                        MediaFrame lastMediaFrame = new MediaFrame(new SolneDor.Base.Error(SolneDor.Base.ErrorCode.OK));
                        lastMediaFrame.LastFrame = true;
                        lastMediaFrame.Continue = true;
                        lastMediaFrame.FrameType = FrameType.None;
                        lastMediaFrame.TimeStamp = timeStampMultiHeaderEnd;
                        lastMediaFrame.TransactionID = contentFrame.TransactionID;
                        frameList.Add(lastMediaFrame);
                    }
                }

                // Delivered asynchronously without waiting, unlike single frames; an exception
                // while starting the call is caught below and logged.
                OnNewMultipleImageStream.BeginInvoke(frameList, null, null);
            }
            catch(Exception e)
            {
                Log.Error("ProcessMultiContentFrame", "Exception parsing MultiContentFrames. " + e);
            }
        }

        /// <summary>
        /// Checks sequence and header, sends multi-content frames to ProcessMultiContentFrame,
        /// applies the per-type queue limits and the I-frame gate, then delivers the payload after
        /// the 20-byte header and waits for OnNewImageStream.
        /// </summary>
        private void ProcessFrame(ContentFrame contentFrame)
        {
            bool cont = true;
            // Example: after frame 41, frame 43 is logged, the I-frame gate is set and the frame
            // is marked as not continuing; frame number 0, or a last sent number of 0, skips this
            // check.
            if (contentFrame.Nr != LastSentFrameNr + 1 && contentFrame.Nr != 0 && LastSentFrameNr != 0)
            {
                Log.Warn("sendFrame", "UDP imageStreamThread: contenFrame.Nr(" + contentFrame.Nr + ") not next of last one (" + LastSentFrameNr + "), EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                WaitForNextIFrame = true;
                cont = false;
            }

            byte[] data = contentFrame.GetContentFrame();

            // The first three bytes select the header format; they are compared with the two
            // constants.
            uint fourcc = (uint)ByteArraySerializer.ReadIntX(data, 3, 0);


            if(fourcc != FourccStreamDataV60 && fourcc != FourccStreamDataV50)
            {
                Log.Warn("ProcessFrame", "Received an none v6 and none v5 content frame. Skip.");
            }
            else if(fourcc == FourccStreamDataV60)
            {
                // High nibble of byte 3: 2 is a multi-content frame, which bypasses the queue
                // limits and clears the gate; any value other than 2 or 3 is only logged.
                int protocolType = (int)(ByteArraySerializer.ReadIntX(data, 1, 3) & 0xF0) >> 4;
                if(protocolType == 2)
                {
                    ProcessMultiContentFrame(contentFrame);
                    WaitForNextIFrame = false;
                    LastSentFrameNr = contentFrame.Nr;
                    return;
                }
                else if(protocolType != 3)
                {
                    string errorText = "Received an none v6 content frame with wrong header hierarchy, expected 3, received " + protocolType;
                    Log.Error("ProcessFrame", errorText);
                }
            }

            // Single-frame header: 8-byte timestamp at offset 4 and 4-byte frame type at offset
            // 12; the payload starts at offset 20.
            long timestamp = ByteArraySerializer.ReadInt8(data, 4);

            FrameType eventType = (FrameType)ByteArraySerializer.ReadInt4(data, 12);

            //4. write finished flag, only when content frame nr null start new, indicate previous not finished
            if (contentFrame.Nr == 0)
            {
                // Frame number 0 marks a new start, so it is flagged as not continuing the
                // previous frames.
                cont = false;
            }
            // Updated before the type checks, so a frame dropped below still counts for the next
            // gap check.
            LastSentFrameNr = contentFrame.Nr;

            switch (eventType)
            {
                case FrameType.NET_VS_FRAMETYPE_JEPGIMAGE:
                    // The JPEG limit is 30 times the largest segment count seen, including this
                    // frame's count.
                    MaximumSegmentsPerContentFrame = contentFrame.SegmentCount;

                    if (InputQueueProperty.Count > 30*MaximumSegmentsPerContentFrame)
                    {
                        LogIgnoreJPEGImage();
                        UnprocessedSegmentCounter += contentFrame.SegmentCount;
                        return;
                    }

                    break;
                case FrameType.NET_VS_FRAMETYPE_IFRAME:
                    //To prevent the system from reworking at the end of the video

                    int inputQueueMaximum = 65 * MaximumSegmentsPerContentFrame;
                    // Example: with frames of up to 2 segments and audio seen, I-frames are
                    // dropped above 65 * 2 + 33 = 163 queued segments.
                    if (AnyAudioFrameReceivedProperty)
                        inputQueueMaximum += 33;

                    if (InputQueueProperty.Count > inputQueueMaximum)
                    {
                        LogIgnoreIFRAMEImage();
                        UnprocessedSegmentCounter += contentFrame.SegmentCount;
                        // A dropped I-frame sets the gate, so the P-frames that depend on it are
                        // dropped until an I-frame gets through.
                        WaitForNextIFrame = true;
                        return;
                    }
                    WaitForNextIFrame = false;
                    break;

                case FrameType.NET_VS_FRAMETYPE_BFRAME:
                case FrameType.NET_VS_FRAMETYPE_PFRAME:
                    if (WaitForNextIFrame)
                    {
                        Log.Debug("sendFrame", "UDP imageStreamThread: Waiting for next I-Frame-> P-frame ignored, EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                        return;
                    }

                    //To prevent the system from reworking at the end of the video

                    inputQueueMaximum = 50*MaximumSegmentsPerContentFrame;
                    // P- and B-frames use a lower limit than I-frames (50 times), so the queue is
                    // worked down by dropping them first.
                    if (AnyAudioFrameReceivedProperty)
                        inputQueueMaximum += 33;

                    if (InputQueueProperty.Count > inputQueueMaximum)
                    {
                        LogIgnorePFRAMEImage();
                        UnprocessedSegmentCounter += contentFrame.SegmentCount;
                        WaitForNextIFrame = true;
                        return;
                    }
                    break;

                // Only when the installation is not the recorder type or a subtype is the flag set
                // and the gate and limit applied; for recorder installations audio frames fall
                // through to delivery unchecked.
                case FrameType.NET_VS_FRAMETYPE_AUDIOFRAME:
                    // Ignore audio frame for central recorders
                    if (!InstallationManager.GetInstance().GetInstallation(InstID).IsEqualOrSubtypeOf(EntityType.Base_Recorder, EntityTypeProperty)) //central recorder sends NET_VS_FRAMETYPE_AUDIOFRAME but not supported by the client 
                    {
                        // Ignore audio frames while still waiting for an I - frame
                        AnyAudioFrameReceivedProperty = true;

                        // Without AudioOnly, audio waits for the first I-frame like dependent
                        // video frames.
                        if (WaitForNextIFrame && !AudioOnly)
                        {
                            Log.Debug("", "Audio frame ignored because of waiting for I-frame, EntityID:" + EntID + " Session ID:" + SessionIDProperty);
                            return;
                        }

                        // Audio-only streams have no I-frames, so only the queue limit applies; it
                        // always includes the extra 33, because the audio flag was just set.
                        if (AudioOnly)
                        {
                            inputQueueMaximum = 50*MaximumSegmentsPerContentFrame;
                            if (AnyAudioFrameReceivedProperty)
                                inputQueueMaximum += 33;

                            if (InputQueueProperty.Count > inputQueueMaximum)
                            {
                                LogIgnorePFRAMEImage();
                                UnprocessedSegmentCounter += contentFrame.SegmentCount;
                                return;
                            }
                        }
                    }
                    break;
            }

            try
            {
                // Offset 36 is handed to Utils.CheckForMxPEG to decide whether a JPEG payload gets
                // the other frame type.
                if (Mobotix && eventType == FrameType.NET_VS_FRAMETYPE_JEPGIMAGE && Utils.CheckForMxPEG(data, 36))
                {
                    eventType = FrameType.NET_VS_FRAMETYPE_MOBOTIXPEG;
                }

                // Only the first 20 header bytes are stripped; the payload is copied into a new
                // array for the frame.
                byte[] receiveData = new byte[data.Length - 20];
                System.Array.Copy(data, 20, receiveData, 0, data.Length - 20);
                MediaFrame mediaFrame = new MediaFrame(receiveData, timestamp, eventType, SolneDor.Base.Error.OK, contentFrame.TransactionID);
                mediaFrame.Continue = cont;

                // Checked after the payload copy, so a frame assembled during disposal or without
                // a subscriber is discarded.
                if (Disposed || OnNewImageStream==null)
                    return;

                if (RunThread)
                    AsyncResult = OnNewImageStream.BeginInvoke(mediaFrame, null, null);

                // Wait until this frame is processed fully. If we are in VIEW mode thios ist the central and maybe most blocking view call and we should wait for it.
                // Otherwise the other view calls will get much to fast much later when this is finished
                if (AsyncResult != null)
                {
                    // Waits in one-second steps so that clearing RunThread ends the wait. Frames
                    // are delivered one at a time, and any backlog stays in InputQueue, which is
                    // what the queue limits measure.
                    while (RunThread && !AsyncResult.IsCompleted)
                        AsyncResult.AsyncWaitHandle.WaitOne(1000, false);
                }
            }
            catch (System.Threading.ThreadAbortException exp)
            {
                Log.Debug("sendFrame", "readImage ThreadAbortException: " + exp.Message);
                throw;
            }
            catch (OutOfMemoryException)
            {
                // After running out of memory, the queued segments are dropped and the subscriber
                // gets a frame with no data carrying the insufficient-memory error.
                Log.Error("sendFrame", "OutOfMemoryException while reading image.");
                lock (QueueLock)
                {
                    InputQueueProperty.Clear();
                    InputQueueProperty.TrimExcess();
                }
                OnNewImageStream.BeginInvoke(new MediaFrame(null, timestamp, eventType, new SolneDor.Base.Error(SolneDor.Base.ErrorCode.SORTCLIENT_INSUFFICIENT_MEMORY)), null, null);
            }
            catch (Exception exp)
            {
                // Any other failure sends an empty bitmap frame of JPEG type with an OK error, so
                // the subscriber still gets a frame for this timestamp.
                BitmapImage bitmapImage = new BitmapImage();
                Log.Warn("sendFrame", "readImage exception: " + exp.Message + exp.StackTrace);
                MediaFrame mediaFrame = new MediaFrame(bitmapImage, timestamp, FrameType.NET_VS_FRAMETYPE_JEPGIMAGE, SolneDor.Base.Error.OK);
                OnNewImageStream.BeginInvoke(mediaFrame, null, null);
            }
        }

        /// <summary>
        /// Clears the queue
        /// </summary>
        public void ClearQueue()
        {
            // Resets assembly as a stop does; LastSentFrameNr and the I-frame gate are left
            // unchanged.
            try
            {
                if (InputQueueProperty != null)
                {
                    lock (QueueLock)
                    {
                        InputQueueProperty.Clear();
                        InputQueueProperty.TrimExcess();
                    }
                }
                if (ContentFramesDict != null)
                    ContentFramesDict.Clear();
                LastContentFrameNr = UInt32.MaxValue;
            }
            catch (Exception exp)
            {
                Log.Info("ClearQueue", "Exception: " + exp);
            }
        }

        /// <summary>
        /// Queue length is zero when there is no queue; the counters are returned as they stand and
        /// are cleared only by ResetStatistics.
        /// </summary>
        public void GetStatistics(out int queueLength, out long completeFrames, out long incompleteFrames, out long processedSegments, out long unprocessedSegments, out long invalidSegments)
        {
            if (InputQueueProperty != null)
            {
                lock (QueueLock)
                {
                    queueLength = InputQueueProperty.Count;
                }
            }
            else
                queueLength = 0;
            completeFrames = CompleteFramesCounter;
            incompleteFrames = IncompleteFramesCounter;
            processedSegments = ProcessedSegmentCounter;
            unprocessedSegments = UnprocessedSegmentCounter;
            invalidSegments = InvalidSegmentCounter;
        }

        /// <summary>
        /// Clears only the statistics counters; queue and assembly state are not touched.
        /// </summary>
        public void ResetStatistics()
        {
            CompleteFramesCounter = 0;
            IncompleteFramesCounter = 0;
            ProcessedSegmentCounter = 0;
            UnprocessedSegmentCounter = 0;
            InvalidSegmentCounter = 0;
        }

        /// <summary>
        /// The frame takes this stream's TransactionID. Sending needs an open demux and a Host that
        /// parses as an IP address; otherwise STREAM_REQUEST_TIMED_OUT is returned and nothing is
        /// sent.
        /// </summary>
        public Error SendAudioData(MediaFrame audioMediaFrame)
        {
            audioMediaFrame.TransactionID = TransactionID;

            IPAddress ip;
            if (UDPDemux != null && IPAddress.TryParse(Host, out ip))
            {
                byte[] data = ImageStreamHelper.CreateImageStreamBytes(audioMediaFrame, SessionID, TransactionID, SentFrameNumber++);
                return UDPDemux.SendAudioData(data, new IPEndPoint(ip, Port), SessionID);
            }
            else
                return new Error(SolneDor.Base.ErrorCode.STREAM_REQUEST_TIMED_OUT);
        }
    }
}
