/*
 * Receives media frames for one session from a shared TCP demux and processes them on a background
 * thread. Init obtains the demux for the entity, session, host and port from the demux manager,
 * registers this object for the session ID, subscribes to both connection-broken events and starts
 * ImageStreamThread. Frames enter the base-class InputQueue under QueueLock, from the demux or
 * through EnqueueFrame, and DataAvailable wakes the thread, which dequeues them one by one into
 * ProcessFrame. In live mode it first drops queued frames older than the first full frame when the
 * queue spans more than 250 timestamp units. Dispose shares Init's lock: it unhooks the events,
 * removes the session from the demux and releases the queue and event. SendAudioData writes
 * outgoing audio to the demux's data socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.MediaStream;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class TcpMediaStream : MediaStreamBase, IMediaStream, IDisposable, StreamReceiver, IStreamReceiver<TcpMediaStreamFrame>
    {
        #region constructor, destructor and dispose
        public TcpMediaStream(IInstallationRepository installationRepository, ITcpDemuxManager demuxManager) : base(installationRepository)
        {
            _demuxManager = demuxManager;
        }
        #endregion
        #region Private Access

        static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TcpMediaStream));

		readonly ITcpDemuxManager _demuxManager;

        /// <summary>
        /// Serializes Init and Dispose, so a stream is not torn down while it is being set up.
        /// </summary>
        object _startStopLock = new object();

        /// <summary>
        /// Created in Init, then disposed and set to null in Dispose; it is null before Init.
        /// </summary>
        public AutoResetEvent DataAvailable { get; private set; }

        /// <summary>
        /// The demux of the IStreamReceiver generation hands frames over one by one; they go to
        /// the same InputQueue the stream thread drains.
        /// </summary>
        public void EnqueueFrame(TcpMediaStreamFrame frame)
        {
            // Uses the same lock the stream thread takes when it dequeues.
            lock (QueueLock)
            {
                InputQueue.Enqueue(frame);
            }
            // Set outside the lock. The ?. skips the signal before Init or after Dispose, and the
            // frame stays queued.
            DataAvailable?.Set();
        }

        /// <summary>
        /// Loop condition of ImageStreamThread, cleared by Dispose; it is volatile so the thread
        /// sees the change without a lock.
        /// </summary>
        private volatile bool RunMediaStreamThread;
        #endregion
        #region public Access
        #region Properties

        /// <summary>
        /// DemuxID
        /// </summary>
        public long DemuxID
		{
			get
			{
                if (TcpDemux != null)
                {
                    return TcpDemux.DemuxID;
                }
                // -1 means no demux is attached, before Init or after Dispose.
                return (-1);
			}
		}

        public ITCPDemux TcpDemux
        {
            get; private set;
        }
        #endregion
        #endregion

        #region Init and Destroy methods

		public bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive)
        {
            lock (_startStopLock)
            {
                // Base-class setup for the session comes first, then the event that the demux and
                // the stream thread share.
                Init(parentEntityType, entityType, sessionID, installationID, entID, multicast, isLive);

                DataAvailable = new AutoResetEvent(false);

                
                // A null result makes Init fail without starting the thread.
                TcpDemux = _demuxManager.GetInstance(entID, sessionID, host, port, installationID);
                if (TcpDemux == null)
                {
                    return false;
                }
                // Registers this receiver under the session ID so that the demux routes that
                // session's frames here.
                TcpDemux.Open(this, sessionID);

                //Es müssen immer Beide Abbrüche bearbeitet werden
                TcpDemux.OnConnectionBroken -= TcpDemuxConnectionBroken;
                // Together with the line above, this drops any earlier subscription, so a repeated
                // Init leaves each handler subscribed once; removing an absent handler does
                // nothing.
                _demuxManager.StaticOnConnectionBroken -= TcpDemuxConnectionBroken;

                TcpDemux.OnConnectionBroken += TcpDemuxConnectionBroken;
                _demuxManager.StaticOnConnectionBroken += TcpDemuxConnectionBroken;

                //Start the MediaStreamThread
                if (MediaStreamThread != null)
                {
                    try
                    {
                        // A thread left from an earlier Init is aborted before a new thread
                        // replaces the reference.
                        MediaStreamThread.Abort();
                    }
                    catch (Exception e)
                    {
                        Log.Error("AddContentFrameSegment", e.Message + e.StackTrace);
                    }
                }              
			    // A background thread, so it does not keep the process alive.
			    MediaStreamThread = new Thread(ImageStreamThread);
				MediaStreamThread.IsBackground = true;
				MediaStreamThread.Priority = ThreadPriority.Normal;
				MediaStreamThread.Name = "TCPMediaStream";
				MediaStreamThread.Start();
                return true;
		    }
        }
        #endregion
        #region Dispose and finalize
        /// <summary>
        /// SuppressFinalize keeps the finalizer from running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            lock (_startStopLock)
            {
                // Disposed is set at the end even when disposing is false, so later calls do
                // nothing.
                if (!Disposed)
                {
                    // Stops ImageStreamThread at its next check; the thread also exits when it
                    // sees Disposed.
                    RunMediaStreamThread = false;

                    if (disposing)
                    {
                        // A destructor must not access objects that expire in that order

                        #region Close tcpDemux
                        // Verhindert das Close mehrfach aufgerufen wird - dies verursacht eine Exception

                        try
                        {
                            // Ist tcpDemux nicht auf NULL kann es mehrfach auf eine wiederholte 
                            // Anforderung von tcpDemux.Close geschehen. Deshalb sicherstellen, dass
                            // die Referenz NULL ist beim ersten Mal
                            if (TcpDemux != null)
                            {
                                TcpDemux.OnConnectionBroken -= TcpDemuxConnectionBroken;
                                // Removes this session from the demux, so its frames are no longer
                                // routed here.
                                TcpDemux.RemoveSession(SessionID);
                                TcpDemux = null;
                            }

                            // The manager event is unsubscribed even when no demux was attached.
                            _demuxManager.StaticOnConnectionBroken -= TcpDemuxConnectionBroken;


                            // Frames still queued are discarded, not processed.
                            if (InputQueue != null)
                            {
                                InputQueue.Clear();
                                InputQueue.TrimExcess();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Dispose", "Disposing ImageStream tcpDemux.Close exception: " + ex.Message);
                        }

                        #endregion
                        #region Close ImageqReaderstream

                        try
                        {
                            if (DataAvailable != null)
                            {
                                DataAvailable.Close();
                                DataAvailable.Dispose();
                                DataAvailable = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("[Dispose]", "Disposing ImageStream AutoResetEvent Close exception: " + ex.Message);
                        }
                        #endregion
                    }
                }
                Disposed = true;
            }
        }

        ~TcpMediaStream()
        {
            // Logged as an error because reaching the finalizer means Dispose was not called.
            Log.Error("~TCPImageStream", "Destructor of image stream called: this should not happen!");
            Dispose(false);
        }
		#endregion

        #region Connectionbroken Handling

        /// <summary>
        /// TCPDemux signals connection broken
        /// We need to forward this event
        /// </summary>
        /// <param name="myArgs"></param>
        void TcpDemuxConnectionBroken(ConnectionBrokenEventArgs myArgs)
        {
            // No broken-connection notice is forwarded while OutOfMemory is set.
            if (!OutOfMemory)
            {
                RaiseOnConnectionBroken(myArgs);
            }
        }
        #endregion

        #region ImageStream
        void ImageStreamThread()
        {
            while (RunMediaStreamThread)
            {
                try
                {
                    // Meldung von einem der beiden Ereignisse abwarten
                    if (Disposed)
                    {
                        Log.Debug("imageStreamThread", "ImageStream thread finished before WaitOne");
                        break;
                    }
                    // The 1000 ms timeout lets the loop recheck its stop conditions even when no
                    // data arrives.
                    DataAvailable.WaitOne(1000, false);

                    if (Disposed)
                    {
                        Log.Debug("imageStreamThread", "ImageStream thread finished after WaitOne");
                        break;
                    }
                    // Drains everything queued before waiting again.
                    while (InputQueue.Count != 0)
                    {
                        // Wenn Stream beendet werden soll, Thread auch ordentlich beenden
                        if (!RunMediaStreamThread)
                        {
                            // When stopping, the remaining frames are discarded.
                            InputQueue.Clear();
                            InputQueue.TrimExcess();
                            break;
                        }

                        // Live streams catch up instead of lagging. Example: with a first frame at
                        // timestamp 1000 and a last at 1300, the span is 300, above 250, so older
                        // frames are dropped up to the first full frame. A multi-content frame at
                        // either end counts as timestamp 0.
                        if (IsLive)
                        {
                            lock (QueueLock)
                            {
                                TcpMediaStreamFrame lastFrame =(TcpMediaStreamFrame)InputQueue.Last();
                                long queueEnde = 0;

                                if (!lastFrame.IsMultiContentFrame)
                                    queueEnde = lastFrame.Timestamp;


                                TcpMediaStreamFrame firstFrame = (TcpMediaStreamFrame)InputQueue.First();
                                long queueAnfang = 0;

                                if (!firstFrame.IsMultiContentFrame)
                                    queueAnfang = firstFrame.Timestamp;

                                if ((queueEnde - queueAnfang) > 250)
                                {
                                    FindNewestFullframe();
                                }
                            }
                        }
                        TcpMediaStreamFrame msFrame;
                        lock (QueueLock)
                        {
                            // Rechecked under the lock because FindNewestFullframe may have
                            // emptied the queue.
                            if (InputQueue.Count > 0)
                            {
                                msFrame = (TcpMediaStreamFrame) InputQueue.Dequeue();
                                // test for resize queue
                                if (InputQueue.Count > 35)
                                {
                                    // Shrinks the queue's capacity when more than 35 frames remain
                                    // after the dequeue.
                                    InputQueue.TrimExcess();
                                    Log.Debug("imageStreamThread", "ImageStream: Queue Trimmed to Size");
                                }
                            }
                            else
                            {
                                // Goes back to the inner loop's Count check, which then ends the
                                // loop.
                                continue;
                            }
                        }

                        // Processing happens outside the lock, so producers can keep enqueuing
                        // meanwhile.
                        ProcessFrame(msFrame);

                        System.Threading.Thread.Sleep(1);
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // ThreadAbortException is raised again at the end of this catch, so an abort
                    // from Init ends the thread.
                    Log.Debug("imageStreamThread", "ThreadabortException received: " + ex.Message);
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged, and the outer loop keeps running.
                    Log.Error("imageStreamThread", "Exception received: " + ex.Message);
                    Log.Error("imageStreamThread",  "Exception received: " + ex.InnerException);
                    Log.Error("imageStreamThread",  "Exception received: " + ex.Source);
                    Log.Error("imageStreamThread",  "Exception received: " + ex.StackTrace);
                }
            }
            return;
        }
        #region Find FullFrame Method
        /// <summary>
        /// Runs under QueueLock from ImageStreamThread. It takes the first full frame in queue
        /// order and dequeues frames from the head while their timestamp is older. Example:
        /// timestamps 100, 140, 180 (full), 220 drop 100 and 140. If there is no full frame, or it
        /// has timestamp 0, the queue is left alone.
        /// </summary>
        void FindNewestFullframe()
        {
            long timestamp = 0;

            foreach (TcpMediaStreamFrame frame in InputQueue)
            {
                if (FrameTypeIsFullFrame(frame.FrameType))
                {
                    timestamp = frame.Timestamp;
                    break;
                }
            }

            if (timestamp == 0)
                return;

            TcpMediaStreamFrame oldestFrame = (TcpMediaStreamFrame)InputQueue.Peek();

            int i = 0;
            while (oldestFrame.Timestamp < timestamp)
            {
                i++;
                InputQueue.Dequeue();
                WaitForNextFullFrame = true;
                if (InputQueue.Count <= 0)
                {
                    break;
                }
                oldestFrame = (TcpMediaStreamFrame)InputQueue.Peek();
            }
            if (i > 0)
            {
                // Drops accumulate across calls. They are logged at info level only when
                // CheckTimeout reports the 60000 interval as over, and then reset; each call also
                // logs its own count at debug level.
                DroppedFramesInFindNewestFrame += i;
                string checkName = "FindNewestFullframe" + SessionID;
                TimeSpan delayTime = new TimeSpan(0, 0, 0);
                if (CheckTimeout.IsDelayTimeOver(checkName, ref delayTime, 60000))
                {
                    Log.Info("FindNewestFullframe", "Catching up to Live in Session " + SessionID + " Dropped " + DroppedFramesInFindNewestFrame + " frames. on " + (CheckTimeout.GetDelayTimeCount(checkName) + 1) + " occasions in the last " + delayTime.TotalSeconds + " seconds");
                    DroppedFramesInFindNewestFrame = 0;
                }

                Log.Debug("FindNewestFullframe", "Catching up to Live in Session " + SessionID + " Dropped " + i + " frames to jump to newest Full Frame");
            }
        }

        #endregion

        #region statistics
        /// <summary>
        /// incompleteFrames and invalidSegments are always 0 for this stream.
        /// </summary>
        public void GetStatistics(out int queueLength, out long completeFrames, out long incompleteFrames, out long processedSegments, out long unprocessedSegments, out long invalidSegments)
        {
            queueLength = InputQueue.Count;
            completeFrames = CompleteFramesCounter;
            incompleteFrames = 0;
            processedSegments = ProcessedSegmentCounter;
            unprocessedSegments = UnprocessedSegmentCounter;
            invalidSegments = 0;
        }
        /// <summary>
        /// Resets the three counters that GetStatistics reads.
        /// </summary>
        public void ResetStatistics()
        {
            CompleteFramesCounter = 0;
            ProcessedSegmentCounter = 0;
            UnprocessedSegmentCounter = 0;
        }
        #endregion
        #endregion

	    public Error SendAudioData(MediaFrame audioMediaFrame)
	    {
	        try
	        {
	            // Outgoing audio carries this stream's transaction ID.
	            audioMediaFrame.TransactionID = TransactionID;
	            // Without a demux nothing is sent, and Error.OK is still returned.
	            if (TcpDemux != null)
	            {
	                // SentFrameNumber is post-incremented, so each packet takes the current value
	                // and the next packet gets one more.
	                var data = ImageStreamHelper.CreateImageStreamBytes(audioMediaFrame, SessionID,
	                    TransactionID, SentFrameNumber++);
	                TcpDemux.VideoDataSocket.Send(data);
	            }
	        }
	        catch (Exception ex)
	        {
	            Log.Error("SendAudioData", "Exception occured: " + ex.Message);
	            // Any failure while building or sending maps to this one error code.
	            return new Error(ErrorCode.ContentServiceGetAudioDataError);
	        }
	        return Error.OK;
	    }
    }
}
