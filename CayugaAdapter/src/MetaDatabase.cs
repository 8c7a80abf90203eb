using System;
using System.Collections.Generic;
using Ocularis;
using DortaVo;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;

namespace CayugaAdapter
{
    class MetaDataSequence
    {
        internal long _start;
        internal long _stop;
        internal DateTimeOffset _timeOfLastUpdate;
        internal List<TrackingDataContainer> _metaFrames = new List<TrackingDataContainer>();
    }
    class MetaDatabase
    {
        CayugaCamera _camera;
        internal CameraAgent _camAgent = null;
        /// <summary>
        /// Keyed by Unix minute; each sequence covers [minute*60000, (minute+1)*60000)
        /// milliseconds, e.g. minute 2 spans 120000 to 180000.
        /// </summary>
        internal Dictionary<long, MetaDataSequence> _sequences = new Dictionary<long, MetaDataSequence>();
        // Each realtime media frame (T-FRAME) is parsed and the contained meta data are stored in a data base per video sequence. The date base key is the 
        // minute (Unix time) when the meta data has been recorded.
        private Dictionary<ushort, long> _taskToKey = new Dictionary<ushort, long>();
        /// <summary>
        /// Allows only one fetch at a time; lookups for other missing minutes return null until the
        /// current request finishes.
        /// </summary>
        bool _requestInFlight = false;
        private static readonly long OneMinuteMilliseconds = 60 * 1000;

        public MetaDatabase(CayugaCamera camera)
        {
            _camera = camera;
        }
        internal void Start()
        {
            _camAgent = _camera.CreateCamAgent();

            // Register for the events of received media data
            _camAgent.NewMediaFrameEvent += NewMediaFrameEvent;

            // Maximum speed so the recorded minute is delivered as fast as possible rather than in
            // real time.
            _camAgent.SetPlaybackSpeed(float.MaxValue);

            // Init the camera agent to subscribe to the events
            Error err = _camAgent.Init(SolneDor.Base.StreamMode.Receive);
        }
        
        internal void Stop()
        {
            if (_camAgent != null)
            {
                _camAgent.Dispose();
                _camAgent = null;
            }
        }

        /// <summary>
        /// New frame has arrived. If it's T-FRAME, store its meta data in the meta data base
        /// </summary>
        /// <param name="obj"></param>
        private void NewMediaFrameEvent(MediaFrame obj)
        {
            // Frames with type 0x104 end a transaction alongside the TFrameV500 data frames; other
            // frame types are ignored.
            if (obj.FrameType == SolneDor.Base.FrameType.TFrameV500 || obj.FrameType == SolneDor.Base.FrameType.LAST_FRAME_PSEUDO_FRAME)
            {
                lock (_taskToKey)
                {
                    // Frames from unknown transactions are dropped, as no minute is mapped for
                    // them.
                    if (_taskToKey.ContainsKey(obj.TransactionID))
                    {
                        Int64 key = _taskToKey[obj.TransactionID];
                        if (obj.FrameType == SolneDor.Base.FrameType.LAST_FRAME_PSEUDO_FRAME || obj.LastFrame)
                        {
                            _requestInFlight = false;
                            // Creates an empty sequence if no frames arrived, so the minute is
                            // cached and not requested again.
                            DoneInserting(key);
                        }
                        else
                        {
                            InsertMetaDataFrame(key, obj);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Done inserting after the last frame got received. Make sure the sequence is created, in case there we no T-frames in it
        /// </summary>
        /// <param name="unixMinute"></param>
        private void DoneInserting(long unixMinute)
        {
            if (!_sequences.ContainsKey(unixMinute))
            {
                _sequences[unixMinute] = new MetaDataSequence { _start = unixMinute * OneMinuteMilliseconds, _stop = (unixMinute + 1) * OneMinuteMilliseconds };
            }
        }

        /// <summary>
        /// Extract the meta data from the received T-frame and store it in the meta data base 
        /// </summary>
        /// <param name="frame"></param>
        private void InsertMetaDataFrame(long unixMinute, MediaFrame frame)
        {
            // Frames whose header fails to parse are dropped without creating the sequence.
            if (MediaFrameParser.ParseMediaFrameHeader(ref frame, ""))
            {
                if (!_sequences.ContainsKey(unixMinute))
                {
                    _sequences[unixMinute] = new MetaDataSequence { _start = unixMinute * OneMinuteMilliseconds, _stop = (unixMinute + 1) * OneMinuteMilliseconds };
                }
                _sequences[unixMinute]._metaFrames.Add(TrackingData.CreateContainerFromTFrame(frame.FrameData as byte[]));
            }
        }

        /// <summary>
        /// Get a list of cached meta data frames for a particular point in time
        /// </summary>
        /// <param name="when"></param>
        /// <returns></returns>
        internal MetaDataSequence GetSequence(long when)
        {
            // Integer division truncates to the containing minute, e.g. 125000 ms gives minute 2.
            long unixMinute = when / OneMinuteMilliseconds;
            // First check the sequence of frames for the containing sessions
            lock (_taskToKey)
            {
                if (_sequences.ContainsKey(unixMinute))
                {
                    return _sequences[unixMinute];
                }
                else if (_requestInFlight)
                    return null;
            }

            // The data for this sequence are not there. Start a request to fetch the data.
            List<SolneDor.Base.FrameType> frameType = new List<SolneDor.Base.FrameType> { SolneDor.Base.FrameType.TFrameV500 };
            lock (_taskToKey)
            {
                // Requests T-frames for exactly one minute; callers get null now and must ask
                // again once the data has arrived.
                var mrr = _camAgent.StartBuffered(frameType, -1, (unixMinute * OneMinuteMilliseconds), (unixMinute + 1) * OneMinuteMilliseconds, 1048576L);
                _taskToKey[mrr.TransactionID] = unixMinute;
                _requestInFlight = true;
            }
            return null;
        }
    }
}
