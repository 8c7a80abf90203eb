/*
 * Reassembles media frames from raw UDP segments delivered by a shared UDP demux (multicast or
 * not). EnqueueFrame caps the segment queue. The media thread reads each segment's frame number,
 * groups segments by number into UdpMediaStreamFrame objects in _contentFramesDict, and passes
 * finished frames to ProcessFrame strictly in number order through ProcessCompleteFrames.
 * _lastContentFrameNr is the number of the last frame delivered, with uint.MaxValue meaning none
 * yet. Old segments are discarded, excess partial frames are evicted, and live streams whose
 * buffered frames span more than 250 timestamp units jump ahead to the newest complete full frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic.MediaStream
{
    public class UDPMediaStream : MediaStreamBase, IMediaStream, IDisposable, IStreamReceiver<Object>
    {
        private readonly IUDPDemuxManager _udpDemuxManager;

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(UDPMediaStream));

        public IUDPDemux UdpDemux { get; private set; } = null;

        /// <summary>
        /// Comes from the configured client ID for the installation, not from the demux.
        /// </summary>
        public long DemuxID => SolneDor.Base.Configuration.ConfigurationManager.Conf.GetClientID(InstallationID);

        /// <summary>
        /// uint.MaxValue marks "nothing seen yet" for both counters and is checked explicitly
        /// before any comparison.
        /// </summary>
        private uint _lastContentFrameNr = uint.MaxValue;
        private uint _lastReceivedFrameNr = uint.MaxValue;
        /// <summary>
        /// Keyed by frame number and guarded by _contentFramesDictLock. A dictionary passed to the
        /// constructor replaces this one.
        /// </summary>
        private readonly Dictionary<uint, UdpMediaStreamFrame> _contentFramesDict = new Dictionary<uint, UdpMediaStreamFrame>(5);
        private readonly object _contentFramesDictLock = new object();
        /// <summary>
        /// Counts consecutive discarded old segments; any accepted segment resets it to 0.
        /// </summary>
        private int _oldFrameSegmentCounter = 0;
        private string _host;
        private int _port;

        public UDPMediaStream(IInstallationRepository installationRepository, IUDPDemuxManager udpDemuxManager, Dictionary<uint, UdpMediaStreamFrame> contentFramesDict = null) : base(installationRepository)
        {
            if (contentFramesDict != null)
            {
                _contentFramesDict = contentFramesDict;
            }
            _udpDemuxManager = udpDemuxManager;
        }

        /// <summary>
        /// Uses the same demux that Init would pick for this multicast setting. For
        /// UDPMulticastDemux, an ID is valid when no stream is registered under it.
        /// </summary>
        public bool IsSessionIDValid(ulong sessionId, VsMulticast multicast)
        {
            var demux = _udpDemuxManager.GetInstance(multicast.Enabled);
            return demux.IsSessionIDValid(sessionId);
        }

        /// <summary>
        /// Unlike the TCP stream, this takes no lock and always returns true. Host and port are
        /// kept only as the destination for SendAudioData.
        /// </summary>
        public bool Init(EntityType parentEntityType, EntityType entityType, ulong sessionID, Guid installationID, long entID, string host, int port, VsMulticast multicast, bool isLive)
        {
            if (Disposed)
                throw new ObjectDisposedException($"{nameof(UDPMediaStream)}:{EntityID}");
            Init(parentEntityType, entityType, sessionID, installationID, entID, multicast, isLive);

            _host = host;
            _port = port;
            Log.Debug("[Init]", "UDPImageStream.Init");
            UdpDemux = _udpDemuxManager.GetInstance(multicast.Enabled);
            UdpDemux.Open(this, sessionID);
            StartMediaStreamThread(new ThreadStart(MediaStreamThreadEx), "UDPMediaStream");
            return true;
        }

        /// <summary>
        /// Same order as the TCP stream: set Disposed, wait for the thread, close the session on
        /// the demux (errors are only logged), then clear the queue and the partial frames.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;

            WaitUntilMediaStreamThreadFinished();

            if (UdpDemux != null)
            {
                try
                {
                    UdpDemux.Close(SessionID);
                }
                catch (Exception ex)
                {
                    Log.Error("Dispose", "Disposing ImageStream udpDemux.Close exception: " + ex.Message);
                }
            }
            ClearQueue();
        }

        private void MediaStreamThreadEx()
        {
            while (!Disposed)
            {
                try
                {
                    while (InputQueue.Count > 0)
                    {
                        if (Disposed)
                        {
                            return;
                        }

                        byte[] segment;
                        lock (QueueLock)
                        {
                            segment = (byte[])InputQueue.Dequeue();
                        }

                        if (segment != null)
                        {
                            ProcessedSegmentCounter++;
                            // The frame number is a 4-byte integer at byte offset 14 of the
                            // segment, reinterpreted as uint.
                            var frameNr = (uint)ByteArraySerializer.ReadInt4(segment, 14);
                            // This check only logs; the segment continues to the old-frame test
                            // below.
                            if (frameNr < _lastReceivedFrameNr
                                        && _lastReceivedFrameNr != uint.MaxValue)
                            {
                                Log.Warn("imageStreamThreadEx", "Received packets out of order. Packet for frame number: " + frameNr + " arrived after one for frame number: " + _lastReceivedFrameNr);
                            }
                            _lastReceivedFrameNr = frameNr;

                            // first test if this is an old frame!
                            if (frameNr <= _lastContentFrameNr
                                && _lastContentFrameNr != uint.MaxValue)
                            {
                                // A segment at or below the last delivered frame number is
                                // discarded. Example: with 100 delivered, a segment for 98 is
                                // dropped. After 20 such segments in a row, all partial frames are
                                // deleted and the cursor is reset to uint.MaxValue, so the next
                                // accepted segment starts a new sequence.
                                Log.Warn("imageStreamThreadEx", "imageStreamThread: received old frame segment (" + frameNr + " CurrentContentFrameNr: " + _lastContentFrameNr + ")-> ignore it, EntityID:" + EntityID + " Session ID:" + SessionID);
                                InvalidSegmentCounter++;
                                if (++_oldFrameSegmentCounter >= 20)
                                {
                                    // okay, we probably got back into old frame reception -> reset content frames
                                    lock (_contentFramesDictLock)
                                    {
                                        foreach (var contentFrame in _contentFramesDict.Values)
                                        {
                                            contentFrame.Delete();
                                        }
                                        _contentFramesDict.Clear();
                                        _lastContentFrameNr = uint.MaxValue;
                                    }
                                    _oldFrameSegmentCounter = 0;
                                    Log.Error("imageStreamThreadEx", "imageStreamThread: received more than " + 20 + " old frame segments, resetting contentFrames, EntityID:" + EntityID + " Session ID:" + SessionID);
                                }
                                continue;
                            }
                            _oldFrameSegmentCounter = 0;

                            lock (_contentFramesDictLock)
                            {
                                // Eviction happens before the new segment is added, so the
                                // dictionary never holds more than six frames. Example: keys 10
                                // through 15 and a segment for 16 evict frame 10 and set the
                                // cursor to 10, then add 16. Later segments for 10 are then
                                // treated as old.
                                var contentFramesDictCount = _contentFramesDict.Count;
                                if (contentFramesDictCount > 5)
                                {
                                    IncompleteFramesCounter++;
                                    var minContentFrameNr = uint.MaxValue;
                                    foreach (var contentFrameNr in _contentFramesDict.Keys)
                                    {
                                        minContentFrameNr = Math.Min(minContentFrameNr, contentFrameNr);
                                    }
                                    _contentFramesDict[minContentFrameNr].Delete();
                                    _contentFramesDict.Remove(minContentFrameNr);
                                    WaitForNextFullFrame = true;
                                    Log.Warn("imageStreamThreadEx", "Deleting oldest uncomplete ContentFrame, too many Uncomplete Content Frames (Deleting Nr: " + minContentFrameNr + " Received Nr: " + frameNr + "), EntityID:" + EntityID + " Session ID:" + SessionID);
                                    _lastContentFrameNr = minContentFrameNr;
                                }
                                // The first segment of a frame creates it; later segments with the
                                // same number are appended to it.
                                if (!_contentFramesDict.ContainsKey(frameNr))
                                {
                                    var newContentFrame = new UdpMediaStreamFrame(segment, frameNr);
                                    _contentFramesDict.Add(frameNr, newContentFrame);
                                }
                                else
                                {
                                    _contentFramesDict[frameNr].AddContentFrameSegment(segment);
                                }
                            }

                            //Check if we are too far back in History, if this is a live stream
                            //Find the first arrived Full-Frame and stop
                            //everything up to that point
                            if (IsLive)
                            {
                                lock (_contentFramesDictLock)
                                {
                                    // The queue may have been cleared meanwhile, so Keys.Max and
                                    // Keys.Min are only used when the dictionary is non-empty.
                                    if (_contentFramesDict.Count > 0)
                                    {
                                        // Min and max here are frame numbers, and their timestamps
                                        // are compared. Example: frame 40 at timestamp 1000 and
                                        // frame 45 at 1300 span 300, so FindNewestFullframe runs;
                                        // it requires the dictionary lock held here.
                                        var containerTimestampMax = _contentFramesDict[_contentFramesDict.Keys.Max()].Timestamp;
                                        var containerTimestampMin = _contentFramesDict[_contentFramesDict.Keys.Min()].Timestamp;

                                        //Content frames span more than 250 timestamp units
                                        if ((containerTimestampMax - containerTimestampMin) > 250)
                                            FindNewestFullframe();
                                    }
                                }
                            }

                            // Runs after every accepted segment, so a frame is delivered as soon
                            // as its last segment arrives.
                            ProcessCompleteFrames();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("imageStreamThreadEx", "Exception received: " + ex.Message);
                }
                Thread.Sleep(1);
            }
            ClearQueue();
        }

        /// <summary>
        /// Besides the base queue, this drops all partial frames and forgets the cursor, so the
        /// next accepted segment starts a fresh sequence.
        /// </summary>
        public override void ClearQueue()
        {
            base.ClearQueue();
            lock (_contentFramesDictLock)
            {
                _contentFramesDict.Clear();
                _lastContentFrameNr = uint.MaxValue;
            }
        }


        /// <summary>
        /// Delivers ready frames in a row until the next expected number is missing or incomplete.
        /// When the expected frame is absent, or no cursor exists yet, it resynchronizes. If the
        /// buffered numbers span more than 5, it skips to the lowest one. With no cursor, it starts
        /// at the lowest. Otherwise it keeps waiting. Example: cursor 20 with keys 22, 23 and 28
        /// gives a span of 6, so frame 21 is given up and 22 is next. With keys 22 and 23 only, it
        /// waits for 21.
        /// </summary>
        private void ProcessCompleteFrames()
        {
            while (true)
            {
                var nextContentFrameNr = (_lastContentFrameNr + 1);
                bool frameProcessed = false;

                lock (_contentFramesDictLock)
                {
                    if (_contentFramesDict.Count > 0)
                    {
                        if (!_contentFramesDict.ContainsKey(nextContentFrameNr)
                                    || _lastContentFrameNr == uint.MaxValue)
                        {
                            // next content frame should be the earliest one we have!
                            var minContentFrameNr = uint.MaxValue;
                            var maxContentFrameNr = UInt32.MinValue;

                            foreach (var contentFrameNr in _contentFramesDict.Keys)
                            {
                                minContentFrameNr = Math.Min(minContentFrameNr, contentFrameNr);
                                maxContentFrameNr = Math.Max(maxContentFrameNr, contentFrameNr);
                            }
                            if (maxContentFrameNr - minContentFrameNr > 5)
                            {
                                Log.Warn("imageStreamThreadEx", "Next Expected Content Frame (Nr:" + nextContentFrameNr +
                                         ") not found, determining oldest frame we have...." +
                                         "Next Content Frame Nr. is " + minContentFrameNr + ", EntityID:" + EntityID + " Session ID:" + SessionID);
                                nextContentFrameNr = minContentFrameNr;
                                _lastContentFrameNr = (nextContentFrameNr - 1);
                            }
                            else if (_lastContentFrameNr == uint.MaxValue)
                            {
                                // start with the content frame
                                nextContentFrameNr = minContentFrameNr;
                                _lastContentFrameNr = (nextContentFrameNr - 1);
                            }
                        }
                    }
                    if ((_contentFramesDict.Count > 0)
                        && _contentFramesDict.ContainsKey(nextContentFrameNr)
                        && _contentFramesDict[nextContentFrameNr].IsReady)
                    {
                        CompleteFramesCounter++;
                        // ProcessFrame runs while _contentFramesDictLock is held. The frame is
                        // removed and the cursor advanced only after it returns.
                        ProcessFrame(_contentFramesDict[nextContentFrameNr]);

                        _contentFramesDict.Remove(nextContentFrameNr);

                        _lastContentFrameNr = nextContentFrameNr;
                        frameProcessed = true;
                    }
                }

                if (!frameProcessed)
                {
                    break;
                }

                // Yields for a millisecond between delivered frames.
                Thread.Sleep(1);

            } // while( true)
        }




        /// <summary>
        /// Moves the cursor to just before the newest complete full frame and drops older partial
        /// frames; runs on the media thread while the caller holds the dictionary lock.
        /// </summary>
        private void FindNewestFullframe()
        {
            // A key of 0 doubles as "no full frame found", so a ready full frame numbered 0 is
            // never jumped to.
            uint newestFullFrameKey = 0;

            // Descending order makes the scan stop at the highest-numbered full frame that is
            // ready; incomplete frames are skipped.
            var keys = _contentFramesDict.Keys.ToList();
            keys.Sort();
            keys.Reverse();
            //Find Full Frame closest to the newest segment in the queue
            foreach (var keyInt in keys)
            {
                var element = _contentFramesDict[keyInt];
                if (element.IsReady == false)
                    continue;
                if (FrameTypeIsFullFrame(element.FrameType))
                {
                    newestFullFrameKey = keyInt;
                    break;
                }
            }

            //Check for 0 elements within dict and prevent uint overflow
            if (newestFullFrameKey == 0)
                return;

           // Setting the cursor just below the chosen frame makes ProcessCompleteFrames deliver it
           // next. Example: keys 50, 51 (ready, full), 52, 53 (ready, full) and 54 select 53, set
           // the cursor to 52, and remove 50, 51 and 52; 54 stays.
           _lastContentFrameNr = newestFullFrameKey - 1;
           var keysToBeDeleted = keys.FindAll(a => a < newestFullFrameKey);
           if (keysToBeDeleted.Count > 0)
            {   
                WaitForNextFullFrame = true;
                foreach (var key in keysToBeDeleted)
                {
                    _contentFramesDict.Remove(key);
                }
                DroppedFramesInFindNewestFrame += keysToBeDeleted.Count;
                string timeoutKey = "FindNewestFullframe" + SessionID;
                TimeSpan delayTimespan = new TimeSpan(0,0,0);
                // Drops add up across calls; the Info summary and the reset of the total happen
                // only once the 60000 ms window for this session's key has passed.
                if (CheckTimeout.IsDelayTimeOver(timeoutKey, ref delayTimespan, 60*1000))
                {
                    Log.Info("FindNewestFullframe", "Catching up to Live in Session " + SessionID +
                                                    " Dropped " + DroppedFramesInFindNewestFrame +
                                                    " frames. on " + (CheckTimeout.GetDelayTimeCount(timeoutKey) + 1) +
                                                    " occasions in the last " + ((long) delayTimespan.TotalSeconds) +
                                                    " seconds");
                    DroppedFramesInFindNewestFrame = 0;
                }
                Log.Debug("FindNewestFullframe", "Catching up to Live in Session " + SessionID +
                                                " Dropped " + keysToBeDeleted.Count +
                                                " frames to jump to newest Full Frame");
            }
        }

        /// <summary>
        /// At 1400 or more queued segments, the whole queue and all partial frames are cleared and
        /// the incoming segment is dropped. The stream then resynchronizes from later segments.
        /// </summary>
        public override void EnqueueFrame(object frame)
        {
           lock (QueueLock)
            {
                if (InputQueue.Count >= 1400)
                {
                    ClearQueue();
                    Log.Warn("receivedData", "Too many segments in input queue. Max Queue Length: " + 1400 + " Session: " + SessionID + " Queue cleared.");
                    return;
                }
                base.EnqueueFrame(frame);
            }
        }

        /// <summary>
        /// Sends only when a demux exists and _host parses as a literal IP address; a host name
        /// fails TryParse. Otherwise it returns an error without sending. TransactionID is stamped
        /// in both cases, but SentFrameNumber advances only when data is sent. There is no Disposed
        /// check here.
        /// </summary>
        public Error SendAudioData(MediaFrame audioMediaFrame)
        {
            audioMediaFrame.TransactionID = TransactionID;
            IPAddress ip;
            if (UdpDemux != null && IPAddress.TryParse(_host, out ip))
            {
                var buf = ImageStreamHelper.CreateImageStreamBytes(audioMediaFrame, SessionID, TransactionID,
                    SentFrameNumber++);
                return UdpDemux.SendAudioData(buf, new IPEndPoint(ip, _port), SessionID);
            }

            return new Error(ErrorCode.ONVIF_SHUTTLE_CONTROL_FUNCTIONALITY_REMOVED);
        }
    }
}
