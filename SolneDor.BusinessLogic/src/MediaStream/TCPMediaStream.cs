/*
 * Receives media frames for one session over a TCP connection shared through a demultiplexer, and
 * delivers them in arrival order on a dedicated thread. Init must run first: it runs the base
 * initialization, gets a demux from the manager, opens this session on it, subscribes to
 * connection-broken events from both the demux and the manager, and then starts ImageStreamThread.
 * The thread drains the base InputQueue under QueueLock and calls ProcessFrame outside the lock.
 * For live streams, a queue spanning more than 250 timestamp units is cut back to its first full
 * frame. Dispose stops the thread before it unregisters the session and the handlers.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using System.Linq;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class TCPMediaStream : MediaStreamBase, IMediaStream, IDisposable, IStreamReceiver<Object>
    {
        /// <summary>
        /// Supplies the demux for an entity and session, and raises a manager-wide
        /// connection-broken event that this stream also forwards.
        /// </summary>
        private readonly ITcpDemuxManager _demuxManager;

        /// <summary>
        /// Is -1 until Init has obtained a demux, and stays -1 when the manager returned null.
        /// TcpDemux.GetReceiver compares this value with its own ID to detect frames arriving from
        /// an unexpected demux.
        /// </summary>
        public long DemuxID =>  TcpDemux != null ? TcpDemux.DemuxID : -1;
        public ITCPDemux TcpDemux { get; private set; }
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TCPMediaStream));
        
        /// <summary>
        /// Only Init takes this lock, so concurrent Init calls on one instance run one after
        /// another.
        /// </summary>
        private object _startStopLock = new object();
        /// <summary>
        /// Resolved once per instance from the service registry. FindNewestFullframe uses it to
        /// limit its Info log to one entry per 60-second window for each session.
        /// </summary>
        private readonly TimeoutService _checkTimeout = CommonServiceRegistry.ResolveService<TimeoutService>("TimeoutService");

        public TCPMediaStream(IInstallationRepository installationRepository, ITcpDemuxManager demuxManager) : base(installationRepository)
        {
           _demuxManager = demuxManager;
        }

        public ServerAddress RemoteHost
        {
            get
            {
                return TcpDemux != null ? TcpDemux.RemoteHost : null;
            }
        }

        /// <summary>
        /// Returns false when the manager yields no demux. In that case the base initialization has
        /// already run, but no session is opened and no thread is started.
        /// </summary>
        public bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive)
        {
            lock (_startStopLock)
            {
                Init(parentEntityType, entityType, sessionID, installationID, entID, multicast, isLive);

                TcpDemux = _demuxManager.GetInstance(entID, sessionID, host, port, installationID);
                if (TcpDemux == null)
                    return false;

                // Registers this stream under sessionID so the shared connection can route that
                // session's frames here.
                TcpDemux.Open(this, sessionID);

                // Removing the handlers before adding them means a repeated Init leaves exactly
                // one subscription per event. Removing a handler that was never added does
                // nothing.
                TcpDemux.OnConnectionBroken -= TcpDemuxConnectionBroken;
                _demuxManager.StaticOnConnectionBroken -= TcpDemuxConnectionBroken;

                TcpDemux.OnConnectionBroken += TcpDemuxConnectionBroken;
                _demuxManager.StaticOnConnectionBroken += TcpDemuxConnectionBroken;
                // The thread starts last, so it never runs before the demux and the handlers are
                // in place.
                StartMediaStreamThread(new ThreadStart(ImageStreamThread), "TCPMediaStream");
                return true;
            }
        }
        
        /// <summary>
        /// Setting Disposed first makes a second call return at once and makes ImageStreamThread
        /// leave its loops. Waiting for that thread before RemoveSession means no frame is
        /// processed after the session has been unregistered.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;

            WaitUntilMediaStreamThreadFinished();

            if(TcpDemux != null)
            {
                try
                {
                    // A failure here is only logged, so unsubscribing and clearing the queue still
                    // happen.
                    TcpDemux.RemoveSession(SessionID);
                }
                catch(Exception ex)
                {
                    Log.Error("Dispose", "Disposing TCPMediaStream TCPDemux.RemoveSession exception: " + ex.Message);
                }
                TcpDemux.OnConnectionBroken -= TcpDemuxConnectionBroken;
            }
            _demuxManager.StaticOnConnectionBroken -= TcpDemuxConnectionBroken;
            ClearQueue();
        }

        /// <summary>
        /// Handles both the per-demux event and the manager-wide event. While OutOfMemory is set
        /// the notification is swallowed; otherwise it is passed on to this stream's own
        /// subscribers.
        /// </summary>
        private void TcpDemuxConnectionBroken(ConnectionBrokenEventArgs myArgs)
        {
            if (OutOfMemory)
            {
                return;
            }
            RaiseOnConnectionBroken(myArgs);
        }

        /// <summary>
        /// The outer loop polls every millisecond until Disposed, and the inner loop drains the
        /// queue. An exception is logged and the outer loop continues, so one bad frame does not
        /// stop the stream. A return from the inner Disposed check skips the final ClearQueue;
        /// Dispose clears the queue itself.
        /// </summary>
        private void ImageStreamThread()
        {
            while (!Disposed)
            {
                try
                {
                    // Count is read without the lock, so the queue is checked again under
                    // QueueLock. There, continue goes back to this condition instead of dequeuing
                    // from an empty queue.
                    while (InputQueue.Count != 0)
                    {
                        if (Disposed)
                        {
                            return;
                        }

                        TcpMediaStreamFrame frameIn;
                        lock (QueueLock)
                        {
                            if (!InputQueue.Any())
                            {
                                continue;
                            }
                            //Check if we are too far back in History, if this is a live stream
                            //Find the first arrived Full-Frame and stop
                            //everything up to that point
                            if(IsLive)
                            {
                                // A multi-content frame counts as timestamp 0 here. With newest
                                // 1300 and oldest 1000 the span is 300, which is over 250, so the
                                // queue is trimmed. If only the newest frame is multi-content, the
                                // span is negative and nothing is trimmed. If only the oldest is
                                // multi-content, the span equals the newest frame's timestamp.
                                var containerNewestElement = (TcpMediaStreamFrame)InputQueue.Last();
                                long containerTimestampNewestElement = 0;
                                if (containerNewestElement.IsMultiContentFrame == false)
                                    containerTimestampNewestElement = containerNewestElement.Timestamp;

                                var containerOldestElement = (TcpMediaStreamFrame)InputQueue.First();
                                long containerTimestampOldestElement = 0;
                                if (containerOldestElement.IsMultiContentFrame == false)
                                    containerTimestampOldestElement = containerOldestElement.Timestamp;

                                //Queue spans more than 250 timestamp units
                                if (containerTimestampNewestElement-containerTimestampOldestElement> 250)
                                   FindNewestFullframe();
                            }
                            //Let's take the oldest place holder
                            frameIn = (TcpMediaStreamFrame) InputQueue.Dequeue();
                            // TrimExcess only shrinks the queue's internal capacity; no frames are
                            // removed here.
                            if (InputQueue.Count > 35)
                            {
                                InputQueue.TrimExcess();
                                Log.Debug("imageStreamThread", "ImageStream: Queue Trimmed to Size");
                            }
                        }

                        // Processing outside QueueLock lets incoming frames keep being enqueued
                        // while this frame is handled.
                        ProcessFrame(frameIn);

                        Thread.Sleep(1);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("imageStreamThread","Exception received: " + ex.Message);
                    Log.Error("imageStreamThread", "Exception received: " + ex.InnerException?.ToString());
                    Log.Error("imageStreamThread", "Exception received: " + ex.Source);
                    Log.Error("imageStreamThread", "Exception received: " + ex.StackTrace);
                }
                Thread.Sleep(1);
            }
            ClearQueue();
        }

        /// <summary>
        /// Called from inside QueueLock on the same thread; the lock is re-entrant, so taking it
        /// again does not block. The scan goes from the head of the queue, finds the first full
        /// frame, and dequeues every frame at the head whose timestamp is older. Example:
        /// timestamps 100 (partial), 140 (partial), 180 (full), 220 (partial) drop two frames, and
        /// 180 becomes the next frame dequeued. A full frame whose timestamp is 0 is treated as not
        /// found.
        /// </summary>
        private void FindNewestFullframe()
        {
            lock (QueueLock)
            {
                long oldestFullFrameWithinContainerTimestamp = 0;
                //Find Full Frame closest to the not-playing end of the queue
                foreach (var element in InputQueue)
                {
                    if (FrameTypeIsFullFrame(((TcpMediaStreamFrame)element).FrameType))
                    {
                        oldestFullFrameWithinContainerTimestamp = ((TcpMediaStreamFrame)element).Timestamp;
                        break;
                    }
                }

                //Found no full frame -> drop no data
                if (oldestFullFrameWithinContainerTimestamp == 0)
                    return;

                //Garbage Collection: Trash everything older than that

                //discard all garbage
                var newesteElement = ((TcpMediaStreamFrame)InputQueue.Peek());
                int cnt = 0;
                while (newesteElement.Timestamp < oldestFullFrameWithinContainerTimestamp)
                {
                    cnt++;
                    InputQueue.Dequeue();
                    // Drops always start at the head, so the frames that went out were the ones
                    // preceding the kept full frame.
                    WaitForNextFullFrame = true;
                    if (InputQueue.Count == 0)
                        break;
                    newesteElement = ((TcpMediaStreamFrame)InputQueue.Peek());
                }

                // Drops add up in DroppedFramesInFindNewestFrame. The Info summary and the reset
                // of that total happen only when the per-session delay key reports that 60000 ms
                // have passed. The Debug line is written on every drop.
                if (cnt > 0)
                {
                    DroppedFramesInFindNewestFrame += cnt;
                    string timeoutKey = "FindNewestFullframe" + SessionID;
                    TimeSpan delayTimespan = new TimeSpan(0,0,0);
                    if (_checkTimeout.IsDelayTimeOver(timeoutKey, ref delayTimespan, 60*1000))
                    {
                        Log.Info("FindNewestFullframe", "Catching up to Live in Session " + SessionID +
                                                        " Dropped " + DroppedFramesInFindNewestFrame +
                                                        " frames. on " + (_checkTimeout.GetDelayTimeCount(timeoutKey) + 1) +
                                                        " occasions in the last " + ((long) delayTimespan.TotalSeconds) +
                                                        " seconds");
                        DroppedFramesInFindNewestFrame = 0;
                    }
                    Log.Debug("FindNewestFullframe", "Catching up to Live in Session " + SessionID +
                                                    " Dropped " + cnt +
                                                    " frames to jump to newest Full Frame");
                }
            }
        }

        /// <summary>
        /// Stamps the stream's TransactionID onto the frame and serializes it with the next
        /// SentFrameNumber; the post-increment uses up one number per call. The bytes are sent
        /// synchronously on the demux's socket, so this relies on Init having obtained a demux.
        /// </summary>
        public Error SendAudioData(MediaFrame audioMediaFrame)
        {
            if (Disposed)
                throw new ObjectDisposedException($"{nameof(TCPMediaStream)}:{EntityID}");

            audioMediaFrame.TransactionID = TransactionID;

            byte[] ha = ImageStreamHelper.CreateImageStreamBytes(audioMediaFrame, SessionID, TransactionID,
                SentFrameNumber++);

            TcpDemux.VideoDataSocket.Send(ha);
            return Error.OK;
        }
    }
}
