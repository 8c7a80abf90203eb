/*
 * Adapts one camera's agent to the host's frame-provider interfaces. It serves live frames, browse
 * and playback frames, exports (optionally limited to alarm time spans), tracking-metadata
 * overlays and stream statistics. Media frames arrive through NewMediaFrameEvent and are routed by
 * _cameraState. Live frames go onto _liveFrames. Playback frames collect in _tempPlaybackFrames
 * until ComposeFrames merges them into one CayugaMediaFrame on _playbackFrames, and GetLiveFrame
 * and GetBrowseFrame drain those queues. Goto, Next, Prev and StartPlayback send a
 * ReadGroupOfPictures request only while _requestInFlight is clear; composing a group, a NoImage
 * result, StopAgent, SetErrorState or a 20-second timeout clear it. For exports, PrepareExport and
 * then SetExportMode must run before Goto so the export range exists.
 */
using Ocularis;
using Lanratra.Export;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess.Cameras;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

using ErrorCode = SolneDor.Base.ErrorCode;
using MediaCodec = Ocularis.MediaCodec;
using MediaType = Ocularis.MediaType;

namespace CayugaAdapter
{
    /// <summary>
    /// Exposed to COM. An instance drives at most one agent at a time, in live or browse mode as
    /// recorded in _cameraState.
    /// </summary>
    [ComVisible(true)]
    class CayugaFrameProvider : IFrameProvider, IExportFrameProvider, IAlarmExportProvider, IMetaDataProvider, IVideoStatisticsProvider
    {
        /// <summary>
        /// Raised for each frame queued by the live and playback paths, and with null when a frame
        /// header cannot be parsed or yields no frames, so subscribers must accept null.
        /// </summary>
        public event NewFrameReady OnNewFrame;

        /// <summary>
        /// Sentinel meaning no agent error is pending; it matches none of the codes tested in
        /// IsNetworkError.
        /// </summary>
        private const ErrorCode NoErrorCode = (ErrorCode)(-1);

        // -----------------------------
        // Newer interface objects
        // -----------------------------
        BlockingCollection<IMediaFrame> _liveFrames = new BlockingCollection<IMediaFrame>();
        /// <summary>
        /// Frame ID given to each live frame, and incremented for audio and video alike.
        /// </summary>
        int _liveFrameCounter = 0;
        int _numberOfIFrames = 0;
        /// <summary>
        /// Counts only video frames queued; together with _liveVideoFramesOut it shows the live
        /// backlog.
        /// </summary>
        int _liveVideoFramesIn = 0;
        int _liveVideoFramesOut = 0;

        /// <summary>
        /// Timestamp of the last group composed in export, used to avoid composing the same marker
        /// twice; StartBrowse resets it to 0.
        /// </summary>
        long _lastExportTimeStamp = 0;
        /// <summary>
        /// Frames of the group being built; ComposeFrames merges them and then replaces the
        /// collection with an empty one.
        /// </summary>
        BlockingCollection<IMediaFrame> _tempPlaybackFrames = new BlockingCollection<IMediaFrame>();
        /// <summary>
        /// Finished frames waiting to be taken by GetBrowseFrame.
        /// </summary>
        BlockingCollection<IMediaFrame> _playbackFrames = new BlockingCollection<IMediaFrame>();
        int _playbackFrameCounter = 0;
        /// <summary>
        /// Export marker: NewMediaFrameEvent copies each frame's type here and turns it into
        /// IEX8FrameEx with a timestamp when a group boundary is reached, which ProcessExportFrame
        /// then acts on.
        /// </summary>
        SolneDor.Base.MediaFrame _tempMediaFrame;
        MediaRequestResult res;
        /// <summary>
        /// Allows only one outstanding group-of-pictures request at a time.
        /// </summary>
        bool _requestInFlight = false;
        /// <summary>
        /// Set from outside through SetErrorState; the next Goto, Next or Prev clears it together
        /// with _requestInFlight so a new request can be sent.
        /// </summary>
        bool _errorState = false;
        /// <summary>
        /// The export Goto sets this to DateTime.MaxValue, which makes the elapsed time in
        /// GetBrowseFrame negative, so the 20-second timeout never fires during export.
        /// </summary>
        DateTime _requestStartTime = DateTime.UtcNow;

        internal CayugaCamera _parent = null;
        /// <summary>
        /// Decides whether NewMediaFrameEvent passes frames to the live path, the playback path or
        /// neither (NONE).
        /// </summary>
        internal CameraStateType _cameraState = CameraStateType.NONE;
        internal CameraAgent _camAgent = null;

        bool _exportMode = false;
        DateTime _exportStartMarker = DateTime.MinValue;
        DateTime _exportStopMarker = DateTime.MaxValue;
        /// <summary>
        /// Ends the wait loop in NewLiveVideoFrame; StopLive sets it and StartLive clears it.
        /// </summary>
        bool _stop = false;
        // Alarm Export
        bool _canDoAlarmExport = false;
        /// <summary>
        /// Set after the second I-frame at or past the end of the last alarm strip; from then on
        /// IsLastFrame returns true and further frames are dropped.
        /// </summary>
        bool _alarmExportDone = false;

        /// <summary>
        /// Export range in TimeConversion's long form. SetExportMode sets both values, which are 0
        /// when an alarm-only export finds no spans.
        /// </summary>
        long _actualStartTime = 0;
        long _actualEndTime = 0;
        /// <summary>
        /// Text in the form "fps = 25" built from statistics frames and attached to each live frame
        /// taken.
        /// </summary>
        string _currentMessage;
        /// <summary>
        /// Index into _alarmTimespans of the strip being exported.
        /// </summary>
        int _alarmStipIndex = 0;
        /// <summary>
        /// Timestamp of the last export frame; used to drop repeated frames in alarm export and as
        /// the restart point after a network-type error.
        /// </summary>
        long _prevTimestamp = 0;

        ErrorCode _lastErrorCode = NoErrorCode;
        /// <summary>
        /// Alarm spans from the parent, ordered as returned; cleared by StopAgent.
        /// </summary>
        List<AlarmTimeSpan> _alarmTimespans = new List<AlarmTimeSpan>();

        /// <summary>
        /// Live overlay boxes. Both NewMediaFrameEvent and GetLiveMetaData use them under a lock.
        /// MetadataBox has no equality override, so every Add inserts a new box.
        /// </summary>
        HashSet<MetadataBox> _metadataBoxes = new HashSet<MetadataBox>();

        MetaDatabase _metadataBase = null;

        /// <summary>
        /// Set by the first Goto of an export; after that, Next calls are ignored while buffered
        /// streaming feeds frames.
        /// </summary>
        bool _gotoIssued = false;
        /// <summary>
        /// Whether buffered streaming has started for the current export strip; it is cleared at
        /// each strip boundary so the next frame restarts streaming at the new start.
        /// </summary>
        bool _streamingStarted = false;
        /// <summary>
        /// Cleared when a strip jump leaves the current frame before the new start;
        /// ProcessExportFrame then skips composing.
        /// </summary>
        bool _validFrame = true;

        /// <summary>
        /// These three flags let exactly one extra I-frame past the end through before streaming is
        /// paused or the alarm export is marked done.
        /// </summary>
        bool _streamingPaused = false;
        bool _extraFrameSent = false;
        bool _alarmExtraFrameSent = false;

        /// <summary>
        /// Values from the latest StatisticalData frame, reported as strings by GetLatency,
        /// GetFramePerSecond and GetPacketLossRatio.
        /// </summary>
        int _videoLatency = 0;
        double _videoFPS = 0.0f;
        float _videoPacketLossRatio = 0.0f;


        /// <summary>
        /// One live overlay rectangle with the time it arrived. An id of 0 marks a box already
        /// reported as expired. isDrawn is set once GetLiveMetaData has reported it, and boxes with
        /// both are removed when the next TFrame arrives.
        /// </summary>
        internal class MetadataBox
        {
            public MetadataBox(Rect boundingBox, long id, long timeStamp, bool isAlertMetadata)
            {
                box = boundingBox;
                this.id = id;
                this.timeStamp = timeStamp;
                isDrawn = false;
                this.isAlertMetadata = isAlertMetadata;
            }

            public Rect box { get; set; }
            public long id { get; set; }
            public long timeStamp { get; set; }
            public bool isDrawn { get; set; }
            public bool isAlertMetadata { get; set; }
        }

        /// <summary>
        /// Mode of the agent currently driven by this provider.
        /// </summary>
        internal enum CameraStateType
        {
            NONE = 0,
            LIVE = 1,
            PLAYBACK = 2
        }

        /// <summary constructor
        public CayugaFrameProvider(CayugaCamera parent)
        {
            _parent = parent;
            // The metadata store is tied to the parent camera; StartBrowse starts it and
            // StopBrowse stops it.
            _metadataBase = new MetaDatabase(parent);
        }

        /// <summary>
        /// Leaves _parent and _metadataBase null, so the streaming and metadata methods need the
        /// other constructor.
        /// </summary>
        public CayugaFrameProvider()
        {
            /* Purely for serializing messages */
        }
        
        /// <summary LiveVideoFramesIn
        public int LiveVideoFramesIn()
        {
            return _liveVideoFramesIn;
        }

        /// <summary>
        /// Counts only video frames taken by GetLiveFrame.
        /// </summary>
        public int LiveVideoFramesOut()
        {
            return _liveVideoFramesOut;
        }

        
        /// <summary GetMetaData
        public string GetMetaData(long startTime, long stopTime)
        {
            // Finds the stored sequence for startTime, then the frame nearest to it, with no
            // distance limit. Each target becomes one line "id:metadata: left, top, right, bottom,
            // 1"; for example X=10, Y=20, width 30, height 40 gives "7:metadata: 10, 20, 40, 60,
            // 1". A "metadataDuration: start, stop" line comes first, and the result is empty when
            // no sequence or frame exists.
            MetaDataSequence metaDataSequence = _metadataBase.GetSequence(startTime);
            if (metaDataSequence == null)
            {
                return "";
            }

            string retval = "";

            TrackingDataContainer best = null;
            // Starting at long.MaxValue lets any frame win, so best stays null only when the
            // sequence holds no frames.
            long bestDiff = long.MaxValue;
            foreach (TrackingDataContainer frame in metaDataSequence._metaFrames)
            {
                long diff = Math.Abs(frame.TimeStamp - startTime);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    best = frame;
                }
            }
            if (best == null)
            {
                return "";
            }

            retval += "metadataDuration: " + metaDataSequence._start.ToString() + ", " + metaDataSequence._stop.ToString() + "\r\n";

            foreach (TrackingDataTarget target in best.Targets)
            {
                Rect targetBox = target.BoundingBox;
                retval += target.Id.ToString() + ":metadata: " + targetBox.X + ", " + targetBox.Y + ", " + (targetBox.X + targetBox.Size.Width) + ", " + (targetBox.Y + targetBox.Size.Height) + ", 1\r\n";
            }

            // Alert targets use the same trailing field as normal ones, so this output does not
            // tell them apart.
            foreach (TrackingDataTarget target in best.AlertTargets)
            {
                Rect targetBox = target.BoundingBox;
                retval += target.Id.ToString() + ":metadata: " + targetBox.X + ", " + targetBox.Y + ", " + (targetBox.X + targetBox.Size.Width) + ", " + (targetBox.Y + targetBox.Size.Height) + ", 1\r\n";
            }

            return retval;
        }

        public string GetMetaDataDuration(DateTime utcTime, int utcMilliseconds)
        {
            // Treats the ticks as UTC whatever the Kind of utcTime is, adds the extra milliseconds
            // and converts to Unix milliseconds; for example 00:00:00 on 1 January 1970 plus 250
            // gives 250.
            DateTimeOffset doff = new DateTimeOffset(utcTime.Ticks, TimeSpan.Zero);
            doff = doff.AddMilliseconds(utcMilliseconds);
            long startTime = doff.ToUnixTimeMilliseconds();
            MetaDataSequence metaDataSequence = _metadataBase.GetSequence(startTime);
            if (metaDataSequence == null)
            {
                return "";
            }

            string retval = "";

            TrackingDataContainer best = null;
            // With a 1000 ms starting limit, a frame exactly 1000 ms away is not chosen because
            // the test is strictly less than; one 600 ms away is.
            long bestDiff = 1000;               //  don't want to show metaframes that are more than 1 second apart in time from the video, so use 1s as first bestDiff value
            foreach (TrackingDataContainer frame in metaDataSequence._metaFrames)
            {
                // Empty frames are skipped so that an empty frame closer in time does not hide one
                // that has boxes.
                if (frame.Targets.Count == 0 && frame.AlertTargets.Count == 0)
                {
                    continue;
                }
                long diff = Math.Abs(frame.TimeStamp - startTime);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    best = frame;
                }
            }
            if (best == null)
            {
                return "";
            }

            retval += "metadataDuration: " + metaDataSequence._start.ToString() + ", " + metaDataSequence._stop.ToString() + "\r\n";

            foreach (TrackingDataTarget target in best.Targets)
            {
                // Zero-height boxes are left out of the output.
                if (target.BoundingBox.Height == 0.0)
                {
                    continue;
                }
                Rect targetBox = target.BoundingBox;
                // The fifth field is the target's colour. Alert lines below write "1, 1" instead,
                // so a reader can tell alert boxes apart.
                retval += target.Id.ToString() + ":metadata: " + targetBox.X + ", " + targetBox.Y + ", " + (targetBox.X + targetBox.Size.Width) + ", " + (targetBox.Y + targetBox.Size.Height) + ", " + target.Color.ToString() + ", 1\r\n";
            }

            foreach (TrackingDataTarget target in best.AlertTargets)
            {
                if (target.BoundingBox.Height == 0.0)
                {
                    continue;
                }
                Rect targetBox = target.BoundingBox;
                retval += target.Id.ToString() + ":metadata: " + targetBox.X + ", " + targetBox.Y + ", " + (targetBox.X + targetBox.Size.Width) + ", " + (targetBox.Y + targetBox.Size.Height) + ", 1, 1\r\n";
            }

            return retval;
        }

        
        /// <summary>
        /// Always reports that metadata is available.
        /// </summary>
        public bool hasMetadata()
        {
            return true;
        }

        public string GetLiveMetaData()
        {

            // Boxes older than 1500 ms are written as "id:" with no coordinates, which tells the
            // viewer to drop that id, and their id is then set to 0. Newer boxes are written with
            // coordinates and an alert flag of 1 or 0. For example, a box that arrived 2000 ms ago
            // with id 5 yields "5:" on this call.
            if (_metadataBoxes.Count > 0)
            {
                String metaData = "";
                lock (_metadataBoxes)
                foreach (MetadataBox md in _metadataBoxes)
                {
                    if ((DateTimeOffset.Now.ToUnixTimeMilliseconds() - md.timeStamp) > 1500)
                    {
                        metaData += md.id.ToString() + ":\r\n";
                        md.id = 0;
                    }
                    else
                    {
                        int alertValue = md.isAlertMetadata ? 1 : 0;
                        metaData += md.id.ToString() + ":metadata: " + md.box.X + ", " + md.box.Y + ", " + (md.box.X + md.box.Width) + ", " + (md.box.Y + md.box.Height) + ", " + alertValue + ", 1\r\n";
                    }
                    // Every reported box is marked drawn, but only those whose id was set to 0 are
                    // removed, by the TFrame handler.
                    md.isDrawn = true;
                }

                return metaData;
            }
            else 
                return "";
        }

        /// <summary Init
        public bool Init()
        {
            // Nothing to set up; always succeeds.
            return true;
        }

        /// <summary GetLiveFrame
        public IMediaFrame GetLiveFrame()
        {
            IMediaFrame retval;
            // A zero timeout returns at once, leaving retval null when the queue is empty.
            _liveFrames.TryTake(out retval, 0);

            if (retval != null)
            {
                if (retval.MediaType == MediaType.MediaTypeVideo)
                    _liveVideoFramesOut++;
                ((CayugaMediaFrameBase)retval)._message = _currentMessage;
            }


            return retval;
        }


        /// <summary>
        /// Outside export, when no request is pending and nothing is queued, returns a placeholder
        /// frame with start and end set to -1 instead of null.
        /// </summary>
        public IMediaFrame GetBrowseFrame()
        {
            IMediaFrame retval;

            // if in case of acknowledge from cayuga server lost by connection interruption 
            // recover by sending request after a timeout and flag to true 
            if (!_exportMode)
            {
                if (!_requestInFlight)
                {
                    if (_playbackFrames.Count == 0)
                    {
                        // No message for some time, send a message as a place holder.
                        CayugaMediaFrame cmf = new CayugaMediaFrame();
                        cmf._startTime = -1;
                        cmf._endTime = -1;
                        return cmf;
                    }
                }
            }
            if (_requestInFlight)
            {
                // Recovers from a reply that never arrives. For example, a request sent at
                // 10:00:00 and polled at 10:00:21 is 21 s old, which is over 20, so the flag
                // clears and the next Goto, Next or Prev can request again.
                if ((DateTime.UtcNow - _requestStartTime).TotalSeconds > 20)
                {
                    _requestInFlight = false;
                }
            }
            // Without a timeout, TryTake returns at once and leaves null when the queue is empty.
            _playbackFrames.TryTake(out retval);

            return retval;
        }

        /// <summary>
        /// Order matters: the agent must exist before the parent is told and events are hooked, and
        /// Init must succeed before classification, frame rate and audio are set and Start is
        /// called. The method returns 1 on success and 0 at the first failure.
        /// </summary>
        public int StartLive()
        {
            if (!CreateCamAgent())
                return 0;
            _parent.StartLive(this);
            RegisterEvents();

            Error error = _camAgent.Init(StreamMode.Live);
            if (error.Code != ErrorCode.OK)
                return 0;

            if (_parent._activeStream != null)
            {
                if (_parent._activeStream.ClassificationMatches.Count > 0)
                {
                    // Only the first classification match of the active stream is applied.
                    _camAgent.SetClassificationForService(_parent._activeStream.ClassificationMatches.First());
                }
            }

            SetFrameRate();

            _camAgent.AudioPermanentOn = true;
            if (_camAgent.Start().Error != Error.OK)
                return 0;

            _cameraState = CameraStateType.LIVE;

            // Re-arms the back-pressure wait in NewLiveVideoFrame after an earlier StopLive.
            _stop = false;
            
            return 1;
        }

        #region Event registration

        /// <summary>
        /// StopAgent removes exactly these three handlers.
        /// </summary>
        private void RegisterEvents()
        {
            if (_camAgent != null)
            {
                _camAgent.NewMediaFrameEvent += NewMediaFrameEvent;
                _camAgent.EntityChangedEvent += EntityChangedEvent;
                _camAgent.ErrorEvent += camAgent_ErrorEvent;
            }
        }

        private void SetFrameRate()
        {
            if (_parent._activeStream == null)
                return;
            // The same frame rate fills all three CamSettings values; for example 15 gives (15,
            // 15, 15). Nothing is set when no stream is active.
            int frameRate = _parent._activeStream.Framerate;
            CamSettings<int> fps = new CamSettings<int>(frameRate, frameRate, frameRate);
            _camAgent.SetCamFpsforService(fps);
        }

        /// <summary GetMiscInfo
        private void GetMiscInfo()
        {
            // The parent takes its rotation angle from the video source only when the device can
            // rotate neither JPEG nor MPEG images; this runs again on every EntityChangedEvent.
            VideoSourceEntity VideoSourceEntity = _camAgent.VideoSourceEntity;
            DeviceDefinition devDef = _parent.GetDeviceDefinition();
            if (devDef == null)
                return;

            if (!devDef.ImageRotationCapabilities.CanRotateJPEGImage && !devDef.ImageRotationCapabilities.CanRotateMPEGImage)
            {
                _parent._iRotationAngle = VideoSourceEntity.ImageRotation;
            }
        }
        #endregion

        /// <summary StopLive
        public void StopLive()
        {
            // Replacing the queue drops any live frames not yet taken, and setting _stop releases
            // a callback blocked in NewLiveVideoFrame.
            _parent.StopLive(this);
            _liveFrames = new BlockingCollection<IMediaFrame>();
            _stop = true;
            StopAgent();
        }

        public void SetErrorState(bool state)
        {
            _errorState = state;
        }

        /// <summary Goto
        public void Goto(DateTime utcTime, int utcMilliseconds)
        {
            // In export, the first Goto ignores its arguments and asks for the group at
            // _actualStartTime. The first frame that arrives then starts buffered streaming in
            // NewMediaFrameEvent. Later calls use the normal path.
            if (_camAgent == null)
                return;
            try
            {
                if (_exportMode && !_gotoIssued )
                {
                    res = _camAgent.ReadGroupOfPictures(_actualStartTime);
                    _requestStartTime = DateTime.MaxValue;
                    _gotoIssued = true;
                    return;
                }
                if (_errorState)
                {
                    _requestInFlight = false;
                    _errorState = false;
                }

                // Adds the millisecond part to the UTC time before converting it; for example
                // 12:00:00 plus 500 gives 12:00:00.500.
                DateTime utcTime2 = new DateTime(utcTime.Ticks, DateTimeKind.Utc);
                utcTime2 = utcTime2.AddMilliseconds(utcMilliseconds);

                long lTimeStamp = TimeConversion.DateTimeToLong(utcTime2, TimeZoneInfo.Utc);


                MetaDataSequence metaDataSeq = _metadataBase.GetSequence(lTimeStamp);

                // A second call while a request is pending only updates state; no new request is
                // sent.
                if (!_requestInFlight)
                {
                    _requestInFlight = true;

                    _camAgent.ReadGroupOfPictures(lTimeStamp);

                    _requestStartTime = DateTime.UtcNow;

                }
            }
            catch (Exception)
            {
            }

        }

        

        /// <summary>
        /// Asks for the group just after the given time. For example, 12:00:00.500 becomes
        /// 12:00:00.501 before conversion.
        /// </summary>
        public void Next(DateTime utcTime, int utcMilliseconds)
        {
            if (_camAgent == null)
                return;

            // Once an export has started streaming, stepping is ignored.
            if(_exportMode && _gotoIssued)
                return;

            if (_errorState)
            {
                _requestInFlight = false;
                _errorState = false;
            }

            if (!_requestInFlight)
            {
                DateTime utcTime2 = new DateTime(utcTime.Ticks, DateTimeKind.Utc);
                utcTime2 = utcTime2.AddMilliseconds(utcMilliseconds + 1);

                long lTimeStamp = TimeConversion.DateTimeToLong(utcTime2, TimeZoneInfo.Utc);

                _requestInFlight = true;
                _camAgent.ReadGroupOfPictures(lTimeStamp);

                _requestStartTime = DateTime.UtcNow;

            }
        }

        /// <summary>
        /// Asks for the group just before the given time. With 0 ms, AddMilliseconds(-1) moves back
        /// into the previous second, for example 12:00:00.000 to 11:59:59.999.
        /// </summary>
        public void Prev(DateTime utcTime, int utcMilliseconds)
        {
            if (_camAgent == null)
                return;


            if (_errorState)
            {
                _requestInFlight = false;
                _errorState = false;
            }

            if (!_requestInFlight)
            {
                DateTime utcTime2 = new DateTime(utcTime.Ticks, DateTimeKind.Utc);
                utcTime2 = utcTime2.AddMilliseconds(utcMilliseconds - 1);

                long lTimeStamp = TimeConversion.DateTimeToLong(utcTime2, TimeZoneInfo.Utc);

                _requestInFlight = true;
                _camAgent.ReadGroupOfPictures(lTimeStamp);

                _requestStartTime = DateTime.UtcNow;

            }
        }

        /// StartBrowse
        public int StartBrowse()
        {
            if (!CreateCamAgent())
                return 0;
            RegisterEvents();

            // Unlike StartLive, the parent is not told about browse sessions.
            Error error = _camAgent.Init(StreamMode.Browse);
            if (error.Code != ErrorCode.OK)
                return 0;
            _cameraState = CameraStateType.PLAYBACK;
            _camAgent.AudioPermanentOn = true;

            // Starting from IFrameEx means ProcessExportFrame does not compose until
            // NewMediaFrameEvent marks a group boundary.
            _tempMediaFrame.FrameType = FrameType.IFrameEx;
            _metadataBase.Start();

            _lastExportTimeStamp = 0;
            return 1;
        }

        /// <summary StopBrowse
        public void StopBrowse()
        {
            // Tears down the agent and metadata store and empties both playback queues, so a later
            // StartBrowse begins with fresh collections and counter.
            StopAgent();
            _metadataBase.Stop();
            _tempPlaybackFrames = new BlockingCollection<IMediaFrame>();
            _playbackFrames = new BlockingCollection<IMediaFrame>();
            _playbackFrameCounter = 0;
        }

        /// <summary>
        /// Sends the request only while none is pending, like Goto.
        /// </summary>
        public void StartPlayback(DateTime utcTime, int utcMilliseconds)
        {
            if (!_requestInFlight)
            {
                DateTime utcTime2 = new DateTime(utcTime.Ticks, DateTimeKind.Utc);
                utcTime2 = utcTime2.AddMilliseconds(utcMilliseconds);

                long lTimeStamp = TimeConversion.DateTimeToLong(utcTime2, TimeZoneInfo.Utc);

                _camAgent.ReadGroupOfPictures(lTimeStamp);
                _requestInFlight = true;
                _requestStartTime = DateTime.UtcNow;

            }
        }

        public void StopPlayback()
        {
        }

        #region Start/Stop Audio
        /// <summary StartLiveAudio
        internal void StartLiveAudio()
        {
        }

        /// <summary StopLiveAudio
        internal void StopLiveAudio()
        {
        }
        #endregion

        #region Agent methods

        /// <summary>
        /// Reuses an existing agent. Otherwise it gets one from the parent and reads rotation info,
        /// and returns false when the parent provides none.
        /// </summary>
        internal bool CreateCamAgent()
        {
            if (_camAgent != null)
                return true;

            _camAgent = _parent.CreateCamAgent();
            if(_camAgent != null)
                GetMiscInfo();

            return _camAgent != null;
        }

        /// <summary>
        /// Clears alarm-export state, unhooks the handlers, stops and disposes the agent, and also
        /// stops and disposes the parent's own agent if one exists. It then resets the mode to NONE
        /// and clears the pending-request flag.
        /// </summary>
        internal void StopAgent()
        {
            if (_camAgent == null)
            {
                return;
            }
            _alarmTimespans.Clear();
            _canDoAlarmExport = false;

            if (_camAgent != null)
            {
                _camAgent.NewMediaFrameEvent -= NewMediaFrameEvent;
                _camAgent.EntityChangedEvent -= EntityChangedEvent;
                _camAgent.ErrorEvent -= camAgent_ErrorEvent;
            }

            _camAgent.Stop();

            _camAgent.Dispose();
            _camAgent = null;

            if (_parent._ownCameraAgent != null)
            {
                _parent._ownCameraAgent.Stop();
                _parent._ownCameraAgent.Dispose();
                _parent._ownCameraAgent = null;
            }

            _cameraState = CameraStateType.NONE;
            _requestInFlight = false;

        }
        #endregion

        #region Media Frame checks

        /// <summary>
        /// IEX8FrameEx counts as video so that end-of-group markers reach ProcessPlaybackFrame,
        /// which composes on them.
        /// </summary>
        private bool IsVideoMedia(MediaFrame frame)
        {
            return frame.IsVideoFrame || frame.FrameType == FrameType.IEX8FrameEx;
        }

        private bool IsAudioMedia(MediaFrame frame)
        {
            return frame.FrameType == FrameType.AudioFrame;
        }

        #endregion

        /// <summary>
        /// Device entity changes can alter rotation, so the rotation settings are read again.
        /// </summary>
        private void EntityChangedEvent(HeavyweightEvent heavyweightEvent)
        {
            GetMiscInfo();
        }

        /// <summary>
        /// These codes make the export path restart buffered streaming at _prevTimestamp on the
        /// next frame.
        /// </summary>
        private bool IsNetworkError()
        {
            return (_lastErrorCode == ErrorCode.NoFrameInRange ||
                  _lastErrorCode == ErrorCode.DataNotFoundInRange ||
                  _lastErrorCode == ErrorCode.LastFrame || _lastErrorCode == ErrorCode.ServiceDisconnected);
        }

        #region new media frames

        private void NewMediaFrameEvent(MediaFrame obj)
        {
            try
            {
                // Export-only steps run before the common routing below and may pause, restart or
                // reposition the agent.
                if (_exportMode)
                {
                    // The first I-frame past the export end only sets _extraFrameSent and the
                    // second pauses the agent once. For example, with the end at T and I-frames at
                    // T+1 s and T+2 s, the group from T+1 s still gets through.
                    if (obj.FrameType == FrameType.IFrame && obj.TimeStamp > _actualEndTime)
                    {
                        if (_extraFrameSent)
                        {
                            if (!_streamingPaused)
                            {
                                _camAgent.Pause();
                                _streamingPaused = true;
                            }
                        }
                        else
                            _extraFrameSent = true;
                    }

                    // The error code is cleared after restarting, so each recorded error causes
                    // one restart.
                    if (IsNetworkError())
                    {
                        _camAgent.StartBuffered(_prevTimestamp);
                        _lastErrorCode = NoErrorCode;
                    }
                    _tempMediaFrame.FrameType = obj.FrameType;
                    // The first frame after the export Goto switches to maximum speed and starts
                    // buffered streaming. Outside alarm export, the start moves forward to the
                    // first frame's time when that is later; for example, a request for 12:00:00
                    // answered at 12:00:03 starts at 12:00:03. The frame itself is not queued.
                    if (_gotoIssued && !_streamingStarted)
                    {
                        MediaRequestResult res = _camAgent.SetPlaybackSpeed(float.MaxValue);
                        if (!_canDoAlarmExport)
                        {
                            if (_actualStartTime < obj.TimeStamp)
                            {
                                _actualStartTime = obj.TimeStamp;
                            }
                        }

                        _camAgent.StartBuffered(_actualStartTime);
                        _streamingStarted = true;
                        return;
                    }

                    if (_canDoAlarmExport)
                    {
                        if (_alarmExportDone)
                            return;

                        // Repeated timestamps in alarm export are dropped before _prevTimestamp is
                        // updated.
                        if (obj.TimeStamp == _prevTimestamp)
                            return;

                        long alarmSplitTime = TimeConversion.DateTimeToLong(_alarmTimespans.ElementAt(_alarmStipIndex)._dtEndTime, TimeZoneInfo.Utc);
                        if (!IsLastAlarmStrip())
                        {
                            // At the first I-frame at or past the current strip's end, the agent
                            // pauses and the next strip's start becomes the target. The frame is
                            // marked invalid if it comes before that start, and _streamingStarted
                            // is cleared so the next frame restarts buffered streaming there.
                            if (obj.TimeStamp >= alarmSplitTime && obj.FrameType == FrameType.IFrame)
                            {
                                _camAgent.Pause();
                                _alarmStipIndex++;
                                if (_alarmStipIndex < _alarmTimespans.Count)
                                    _actualStartTime = TimeConversion.DateTimeToLong(_alarmTimespans.ElementAt(_alarmStipIndex)._dtStartTime, TimeZoneInfo.Utc);

                                if (_actualStartTime > obj.TimeStamp)
                                    _validFrame = false;

                                _streamingStarted = false;
                            }
                        }
                        else
                        {
                            // On the last strip, the first I-frame at or past the end only sets
                            // _alarmExtraFrameSent and the second marks the export done.
                            if (obj.TimeStamp >= _actualEndTime && obj.FrameType == FrameType.IFrame)
                            {
                                if (_alarmExtraFrameSent)
                                    _alarmExportDone = true;
                                else
                                    _alarmExtraFrameSent = true;
                            }
                        }
                    }

                   
                    _prevTimestamp = obj.TimeStamp;
                    if (obj.FrameType == FrameType.IFrame || obj.FrameType == FrameType.PFrame)
                    {
                        _numberOfIFrames++;
                    }
                    bool bSendExportFrame = _numberOfIFrames > 1 && (obj.FrameType == FrameType.IFrame || obj.FrameType == FrameType.PFrame);
                    if (bSendExportFrame)
                    {
                        _tempMediaFrame.FrameType = FrameType.IEX8FrameEx;
                        _tempMediaFrame.TimeStamp = obj.TimeStamp;
                    }
                    // An MJPEG frame flushes the collected frames at once. It then queues a frame
                    // from 1000 to 1100 ms past the export end, with times as FILETIMEs; for
                    // example, an end of T gives [T+1 s, T+1.1 s].
                    if (obj.FrameType == FrameType.MJpegFrame)
                    {
                        ComposeFrames(obj);
                        CayugaMediaFrame cmf = new CayugaMediaFrame();
                        long ts = _actualEndTime + 1000;
                        cmf._startTime = TimeConversion.LongToDateTime(ts, TimeZoneInfo.Utc).ToFileTime();
                        cmf._endTime = TimeConversion.LongToDateTime(ts + 100, TimeZoneInfo.Utc).ToFileTime();
                        _playbackFrames.Add(cmf); // CMF contains any IMediaFrame
                    }
                }

                // MJepg or no video available in the duration
                if (obj.Result.Code == ErrorCode.NoImage && obj.FrameType != FrameType.IEX8FrameEx)
                {
                    // The last frame of an empty range queues a frame with zero times. In every
                    // NoImage case the pending request clears so a new one can be sent.
                    if (obj.LastFrame)
                    {
                        CayugaMediaFrame cmf = new CayugaMediaFrame();
                        cmf._startTime = 0;
                        cmf._endTime = 0;
                        _playbackFrames.Add(cmf);
                    }
                    _requestInFlight = false;
                    return;
                }

                // In NONE mode media frames are dropped.
                if (IsVideoMedia(obj) || IsAudioMedia(obj))
                {
                    if (_cameraState == CameraStateType.LIVE)
                    {
                        NewLiveFrame(obj);
                    }
                    else if (_cameraState == CameraStateType.PLAYBACK)
                    {
                        NewPlaybackFrame(obj);
                    }
                }

                else
                {
                    if (obj.FrameType == FrameType.TFrame)
                    {
                        // Tracking frames replace the live overlay: boxes already reported as
                        // expired are removed, then a new box with the current time is added for
                        // each target of nonzero width.
                        if (MediaFrameParser.ParseMediaFrameHeader(ref obj, ""))
                        {
                            TrackingDataContainer container = TrackingData.CreateContainerFromTFrame(obj.FrameData as byte[]);

                            lock (_metadataBoxes)
                            {
                                // forget the previous metadata when drawn on the screen
                                List<MetadataBox> removeMetabox = new List<MetadataBox>();
                                foreach (MetadataBox metabox in _metadataBoxes)
                                {
                                    if(metabox.id == 0 && metabox.isDrawn)
                                    {
                                        removeMetabox.Add(metabox);
                                    }
                                }
                                foreach (MetadataBox metabox in removeMetabox)
                                {
                                    _metadataBoxes.Remove(metabox);
                                }

                                foreach (TrackingDataTarget target in container.Targets)
                                {
                                    if (target.BoundingBox.Width == 0)
                                    {
                                        continue;
                                    }
                                    _metadataBoxes.Add(new MetadataBox(target.BoundingBox, target.Id, DateTimeOffset.Now.ToUnixTimeMilliseconds(), false));
                                }

                                foreach (TrackingDataTarget target in container.AlertTargets)
                                {
                                    if (target.BoundingBox.Width == 0)
                                    {
                                        continue;
                                    }
                                    _metadataBoxes.Add(new MetadataBox(target.BoundingBox, target.Id, DateTimeOffset.Now.ToUnixTimeMilliseconds(), true));
                                }
                            }
                            

                        }
                    }
                    else if (obj.FrameType == FrameType.StatisticalData)
                    {
                        if (MediaFrameParser.ParseMediaFrameHeader(ref obj, ""))
                        {
                            // deserialize the media frame bytes
                            MemoryStream serializationStream = new MemoryStream((byte[])obj.FrameData);
                            // Statistics arrive as XML. FpsVideo is divided by 1000, so 25000
                            // gives 25, and PaketLossRatio likewise, so 50 gives 0.05. MaxJitter
                            // is kept as the latency.
                            XmlSerializer StatsCaptureSerializer = new XmlSerializer(typeof(StatisticalData));
                            StatisticalData captureFrameStat = (StatisticalData)StatsCaptureSerializer.Deserialize(serializationStream);

                            double fps = (double) captureFrameStat.FpsVideo / 1000;
                            _currentMessage = "fps = " + fps.ToString();
                            _videoFPS = fps;
                            _videoLatency = captureFrameStat.MaxJitter;
                            _videoPacketLossRatio = (float)captureFrameStat.PaketLossRatio / 1000;
                        }
                    }

                }
                // Any false value set earlier in this event has already been used by
                // ProcessExportFrame, so the next event starts from true.
                _validFrame = true;
             
            }
            catch (Exception)
            {
            }
        }

        private bool IsLastAlarmStrip()
        {
            // For example, with three spans this is true at index 2.
            return _alarmStipIndex == (_alarmTimespans.Count - 1);
        }

        private void camAgent_ErrorEvent(ErrorState obj)
        {
            // Kept until the next frame, where IsNetworkError may act on it in export.
            _lastErrorCode = obj.Result.Code;
        }

        #region LIVE FRAME

        /// <summary NewLiveVideoFrame
        /// Receives both JPEG and MPEG frames from the camera.
        private void NewLiveVideoFrame(MediaFrame obj)
        {
            // Several parsed parts are merged into the first and queued as one frame even when the
            // queue is full. A single part is queued only while fewer than 3 frames wait;
            // otherwise the event thread sleeps in 5 ms steps until the queue drops below 3 or
            // _stop is set.
            CayugaMediaFrameBase[] mediaFrames = CayugaMediaFrameParser.Parse(obj);
            if (mediaFrames.Length > 1)
            {
                CayugaMediaFrameBase liveFrame = null;
                foreach (CayugaMediaFrameBase mFrame in mediaFrames)
                {
                    if (liveFrame == null)
                    {
                        liveFrame = mFrame;
                        continue;
                    }
                    byte[] data = mFrame.GetMediaData();
                    liveFrame.Append(mFrame);
                }

                // The merged frame takes one ID and counts as one frame in.
                liveFrame.SetFrameID(_liveFrameCounter);

                _liveFrames.Add(liveFrame);
                _liveFrameCounter++;
                _liveVideoFramesIn++;
                if (OnNewFrame != null)
                    OnNewFrame(liveFrame);
            }
            else if (_liveFrames.Count < 3)
            {
                foreach (CayugaMediaFrameBase mFrame in mediaFrames)
                {
                    mFrame.SetFrameID(_liveFrameCounter);
                    _liveFrames.Add(mFrame);
                    _liveFrameCounter++;
                    _liveVideoFramesIn++;
                    if (OnNewFrame != null)
                        OnNewFrame(mFrame);
                }
            }
            else
            {
                while (!_stop)
                {
                    Thread.Sleep(5);
                    if (_liveFrames != null)
                    {
                        if (_liveFrames.Count < 3)
                        {
                            foreach (CayugaMediaFrameBase mFrame in mediaFrames)
                            {
                                _liveFrames.Add(mFrame);
                                _liveFrameCounter++;
                                _liveVideoFramesIn++;
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void NewLiveAudioFrame(MediaFrame obj)
        {
            // Audio frames are always queued, whatever the backlog; they take IDs from the live
            // counter but are not counted as video frames in.
            CayugaMediaFrameBase[] mediaFrames = CayugaMediaFrameParser.Parse(obj);

            foreach (CayugaMediaFrameBase mFrame in mediaFrames)
            {
                mFrame.SetFrameID(_liveFrameCounter);
                _liveFrames.Add(mFrame);
                _liveFrameCounter++;
                if (OnNewFrame != null)
                    OnNewFrame(mFrame);
            }
        }

        /// <summary NewLiveFrame
        private void NewLiveFrame(MediaFrame obj)
        {
            // A header that fails to parse produces no frame, only a null notification.
            if(MediaFrameParser.ParseMediaFrameHeader(ref obj, _camAgent.CamName))
            {
                if (IsAudioMedia(obj))
                {
                    NewLiveAudioFrame(obj);
                }
                else
                {
                    NewLiveVideoFrame(obj);
                }
            }
            else
            {
                if (OnNewFrame != null)
                    OnNewFrame(null);
            }
            
        }
        #endregion

        #region Playback Frame
        
        // BROWSER MODE - VIDEO
        // Called from Browse in to frameProvider that needs an video frame.
        private void NewVideoPlaybackFrame(MediaFrame obj)
        {
            // FrameType.IEx8FrameEx shows the end of video previously has another video chunk being composed  

            if(_exportMode)
                ProcessExportFrame(obj);
            else
                ProcessPlaybackFrame(obj);
        }

        private void ProcessExportFrame(MediaFrame obj)
        {
            // FrameType.IEx8Frame shows end of video and video end indicator  

            if (_tempMediaFrame.FrameType == FrameType.IEX8FrameEx  && _validFrame)
            {
                // A marker already composed is skipped while it is still before the export end;
                // duplicates at or past the end pass through.
                if (_lastExportTimeStamp == _tempMediaFrame.TimeStamp && _lastExportTimeStamp < _actualEndTime)
                {
                    return;
                }
                _lastExportTimeStamp = _tempMediaFrame.TimeStamp;
                ComposeFrames(_tempMediaFrame);
                ProcessFrame(obj);
            }
            else
            {
                ProcessFrame(obj);
            }
            // The agent's last frame flushes whatever remains.
            if (obj.LastFrame)
            {
                ComposeFrames(obj);
            }
        }

        private void ProcessFrame(MediaFrame obj)
        {
            if (MediaFrameParser.ParseMediaFrameHeader(ref obj, _camAgent.CamName))
            {
                // Several parts become one CayugaMediaFrame that keeps the first part's start time
                // and codec, with the last part's start as its next time. A single part is
                // collected as it is. The counter advances whenever the header parses, even with
                // no parts.
                CayugaMediaFrameBase[] mfbArr = CayugaMediaFrameParser.Parse(obj);
                int iLength = mfbArr.Count();
                //Altered to MJPEG
                if (iLength > 1)
                {
                    CayugaMediaFrame cmf = new CayugaMediaFrame();
                    foreach (CayugaMediaFrameBase mfb in mfbArr)
                    {
                        cmf.Compose(mfb);
                    }
                    cmf._startTime = mfbArr[0].GetStartTimeAsFileTime();
                    cmf._nextTime = mfbArr[mfbArr.Count() - 1].GetStartTimeAsFileTime();
                    cmf.MediaCodec = mfbArr[0].MediaCodec;
                    cmf.MediaFrameID = _playbackFrameCounter;
                    _tempPlaybackFrames.Add(cmf); // CMF contains any IMediaFrame

                    // Subscribers receive the first part, not the combined frame.
                    if (OnNewFrame != null)
                        OnNewFrame(mfbArr[0]);
                }
                else if (iLength == 1)
                {
                    mfbArr[0].SetFrameID(_playbackFrameCounter);
                    _tempPlaybackFrames.Add(mfbArr[0]);

                    if (OnNewFrame != null)
                        OnNewFrame(mfbArr[0]);
                }
                else
                {
                    if (OnNewFrame != null)
                        OnNewFrame(null);
                }

                _playbackFrameCounter++;
            }
            else
            {
                if (OnNewFrame != null)
                    OnNewFrame(null);
            }
        }

        private void ComposeFrames(MediaFrame obj)
        {
            CayugaMediaFrame cmf = new CayugaMediaFrame();

            // Merges every collected frame into one. A timestamp of -1 ends it with no next time;
            // any other timestamp becomes its end as a FILETIME.
            foreach (IMediaFrame imf in _tempPlaybackFrames)
            {
                cmf.Compose(imf);
            }

            if (obj.TimeStamp == -1)
                cmf.EndComposeNoNext(obj.TimeStamp);
            else
                cmf.EndCompose(TimeConversion.LongToDateTime(obj.TimeStamp, TimeZoneInfo.Utc).ToFileTime());

			cmf.MediaFrameID = _playbackFrameCounter;
            DateTime startTime = DateTime.FromFileTime(cmf.GetStartTimeAsFileTime());
            DateTime endTime = DateTime.FromFileTime(cmf.GetStopTimeAsFileTime());
            // A lone MJPEG frame with equal start and end gets an end time from its next frame
            // when that is under 2000 ms away, otherwise start plus 1 s. For example, start
            // 12:00:00 with next at 12:00:01.5 ends at 12:00:01.5, and with next at 12:00:03 ends
            // at 12:00:01.
            if (cmf.MediaCodec == MediaCodec.MediaCodecMJpeg && _tempPlaybackFrames.Count == 1)
            {
                if (startTime == endTime)
                {
                    DateTime nextTime = DateTime.FromFileTime(cmf.GetNextTimeAsFileTime());

                    if ((nextTime - startTime).TotalMilliseconds < 2000)
                    {
                        endTime = nextTime;
                    }
                    else
                    {
                        endTime = startTime.AddMilliseconds(1000);
                    }

                }
                cmf._endTime = endTime.ToFileTimeUtc();
            }
            // After queuing, the collection starts empty for the next group, and the pending
            // request clears so Goto, Next or Prev can request again.
            _playbackFrames.Add(cmf);
            _playbackFrameCounter++;
            _tempPlaybackFrames = new BlockingCollection<IMediaFrame>();

            // allow the next video
            _requestInFlight = false;

            
        }
        
        /// <summary ProcessPlaybackFrame
        private void ProcessPlaybackFrame(MediaFrame obj)
        {
            // In browse, the agent's IEX8FrameEx marks the end of a group; other frames are
            // collected.
            if (obj.FrameType == FrameType.IEX8FrameEx)
            {
                ComposeFrames(obj);
            }
            else
            {
                ProcessFrame(obj);
            }
        }
        #endregion

        /// <summary NewPlaybackFrame
        private void NewPlaybackFrame(MediaFrame obj)
        {
            // Audio frames in playback are dropped.
            if (IsAudioMedia(obj))
            {
                // audio frames are ignored in playback
            }
            else
            {
                NewVideoPlaybackFrame(obj);
            }
        }

        public bool IsLastFrame()
        {
            // Only an alarm export that has passed its last strip reports an end here.
            if (_canDoAlarmExport && _alarmExportDone)
                return true;
            return false;
        }

        #endregion
        public void PrepareExport(DateTime utcStartTime, int utcStartMilliseconds, DateTime utcStopTime, int utcStopMilliseconds, bool includeAudio)
        {
            // Markers combine the date with the extra milliseconds as UTC. SetExportMode reads
            // them, so this must run first; it also re-arms the one-extra-frame rule.
            _exportMode = true;
            _exportStartMarker = new DateTime(utcStartTime.Ticks, DateTimeKind.Utc);
            _exportStartMarker = _exportStartMarker.AddMilliseconds(utcStartMilliseconds);
            _exportStopMarker = new DateTime(utcStopTime.Ticks, DateTimeKind.Utc);
            _exportStopMarker = _exportStopMarker.AddMilliseconds(utcStopMilliseconds);
            _extraFrameSent = false;
        }

        /** Fetch the actual start and end times of the export.  When CanDoAlarmExport()
         ** is true, these may differ from the start/stop times for the export.
         */
        public void SetExportMode(bool isAlarmOnlyExport)
        {
            // For an alarm export, the range is the overlap of the requested window with the first
            // span's start and the last span's end; gaps between spans are skipped by strip jumps
            // in NewMediaFrameEvent. For example, with a window of 10:00–11:00 and spans
            // 10:15–10:20 and 10:40–10:45, the range is 10:15–10:45; a window starting at 10:17
            // gives 10:17–10:45.
            if (isAlarmOnlyExport)
            {
                _alarmTimespans = _parent.GetAlarmTimeSpans(_exportStartMarker.ToFileTime(), _exportStopMarker.ToFileTime());
                _canDoAlarmExport = isAlarmOnlyExport && _alarmTimespans.Count > 0;
            }

            if (_canDoAlarmExport)
            {
                if (DateTime.Compare(_exportStartMarker, _alarmTimespans.First()._dtStartTime) > 0)
                    _actualStartTime = TimeConversion.DateTimeToLong(_exportStartMarker, TimeZoneInfo.Utc);
                else
                    _actualStartTime = TimeConversion.DateTimeToLong(_alarmTimespans.First()._dtStartTime, TimeZoneInfo.Utc);

                if (DateTime.Compare(_exportStopMarker, _alarmTimespans.Last()._dtEndTime) > 0)
                    _actualEndTime = TimeConversion.DateTimeToLong(_alarmTimespans.Last()._dtEndTime, TimeZoneInfo.Utc);
                else
                    _actualEndTime = TimeConversion.DateTimeToLong(_exportStopMarker, TimeZoneInfo.Utc);
            }
            else if(isAlarmOnlyExport && !_canDoAlarmExport)
            {
                // An alarm-only export with no spans gets an empty range of 0 to 0.
                _actualStartTime = 0;
                _actualEndTime = 0;
            }
            else
            {
                // A normal export uses the requested window unchanged.
                _actualStartTime = TimeConversion.DateTimeToLong(_exportStartMarker, TimeZoneInfo.Utc);
                _actualEndTime = TimeConversion.DateTimeToLong(_exportStopMarker, TimeZoneInfo.Utc);
            }
        }

        /// <summary>
        /// Both getters return TimeConversion's long form as set by SetExportMode.
        /// </summary>
        public long GetExportStartTime()
        {
            return _actualStartTime;
        }

        public long GetExportStopTime()
        {
            return _actualEndTime;
        }

        public string GetLatency()
        {
            // The three statistics getters return the latest values as strings, and "0" before any
            // statistics frame has arrived.
            return _videoLatency.ToString();

        }

        public string GetFramePerSecond()
        {
            return _videoFPS.ToString();
        }

        public string GetPacketLossRatio()
        {
            return _videoPacketLossRatio.ToString();
        }

    }
}
