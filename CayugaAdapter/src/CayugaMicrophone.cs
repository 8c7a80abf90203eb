/*
 * Exposes a camera's recorded audio as an Ocularis microphone; GetLiveFrame always returns null.
 * StartBrowse creates a camera agent from the parent camera and subscribes to it. StartPlayback or
 * Goto then requests buffered audio from a start time. The frame handler splits received frames
 * into payload slices, queues each slice once the next slice's start is known, and raises
 * OnNewFrame. GetBrowseFrame drains the queue and, after the agent's last frame with fewer than 10
 * queued, opens a new session at the last timestamp seen.
 */
using Ocularis;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using AudioCodec = Ocularis.Codecs.AudioCodec;

namespace CayugaAdapter
{
    [ComVisible(true)]
    public class CayugaMicrophone : IMicrophone
    {
        internal LightweightEntity _lwEntity = null;
        internal CayugaCamera _parentCamera = null;
        CameraAgent _playbackAudioCameraAgent = null;

        /// <summary>
        /// Filled by the agent's frame handler and drained by GetBrowseFrame. StartBrowse and
        /// StartPlayback each replace it with an empty collection.
        /// </summary>
        BlockingCollection<IMediaFrame> _playbackFrames = new BlockingCollection<IMediaFrame>();

        bool _bErrorState = false;

        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }

        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int millisecond)
        {
            return null;
        }

        public AudioCodec GetCodec()
        {
            return AudioCodec.Pcma8000;
        }

        public string GetURL()
        {
            return GetLiveUrl();
        }

        public int LiveVideoFramesIn()
        {
            return 0;
        }

        public int LiveVideoFramesOut()
        {
            return 0;
        }
        public bool HasLive()
        {
            return true;
        }

        public bool HasPlayback()
        {
            return true;
        }

        long _requestedStart;
        public string GetLiveUrl()
        {
            return "cayugamic://" + GetID();
        }

        public string GetPlaybackUrl()
        {
            return "";
        }

        public string GetTimelineUrl()
        {
            //UNSUPPORTED
            return "";
        }

        public string GetDisplayName()
        {
            // Uses the entity's name when an entity was given, otherwise the parent camera's name,
            // each with the microphone suffix.
            return _lwEntity != null ? _lwEntity.Name + " [ Microphone ]" : _parentCamera.GetDisplayName() + " [ Microphone ]";
        }

        public string GetID()
        {
            return _parentCamera._adapter.CreateMicrophoneID(this);
        }

        bool _isStreaming = false;
        bool _bIsLastFrame = false;

        bool _exportMode = false;
        long _lActualStartTime = 0;
        long _lActualEndTime = 0;
        DateTime _exportStartMarker = DateTime.MinValue;
        DateTime _exportStopMarker = DateTime.MaxValue;

        bool _bAlarmExportDone = false;
        bool _bIsAlarmExport = false;
        List<AlarmTimeSpan> _AlarmTimespans = new List<AlarmTimeSpan>();

        public void SetErrorState(bool bState)
        {
            _bErrorState = bState;
        }

        public IMediaFrame GetBrowseFrame()
        {
            IMediaFrame frame = null;
            // Takes at most one frame without waiting, so null is returned when the queue is
            // empty.
            _playbackFrames.TryTake(out frame, 0);

            // Once the agent has sent its last frame, a new session starts at the last accepted
            // timestamp. Setting _continued makes the handler drop frames up to that time so no
            // frame is queued twice.
            if (!_isStreaming)
            {
                if (_playbackFrames.Count < 10)
                {
                    _continued = true;
                    StartNewPlaybackSession(_continueFrameTime);
                }
            }

            return frame;
        }

        public IMediaFrame GetLiveFrame()
        {
            return null;
        }

        public void Goto(DateTime utcTime, int utcMilliseconds)
        {
            StartPlayback(utcTime, utcMilliseconds);
        }

        public bool Init()
        {
            return true;
        }

        public void Next(DateTime utcTime, int utcMilliseconds)
        {

        }

        public event NewFrameReady OnNewFrame;

        public void Prev(DateTime utcTime, int utcMilliseconds)
        {

        }

        bool _continued = false;
        long _continueFrameTime = 0;
        /// <summary>
        /// _sessionTo is the latest timestamp the handler accepts. It is long.MaxValue outside
        /// export mode.
        /// </summary>
        long _sessionTo = 0;
        CayugaMediaFrameBase _prevAudioFrame = null;
        long _prevAudioTimestamp = 0;

        DateTime _sessionStart;
        DateTime _sessionStop;

        public void StartNewPlaybackSession(long start)
        {
            StartNewPlaybackSession(TimeConversion.LongToDateTime(start, TimeZoneInfo.Utc));
        }

        int _frameCount = 0;
        public void StartNewPlaybackSession(DateTime dtStart)
        {
            _isStreaming = true;
            _timestamps = new List<long>();
            // The session starts 500 ms before the requested time. Outside export mode the
            // 2-second stop is only recorded in _sessionStop, because the request itself runs to
            // long.MaxValue. In export mode it runs to 5 s past the export stop marker.
            dtStart -= TimeSpan.FromMilliseconds(500);
            DateTime dtStop = dtStart + TimeSpan.FromSeconds(2);
            if (_exportMode)
            {
                dtStop = _exportStopMarker;
                dtStop += TimeSpan.FromSeconds(5);

            }

            _sessionStart = dtStart;
            _sessionStop = dtStop;

            long lStartTimeAsLong = TimeConversion.DateTimeToLong(dtStart, TimeZoneInfo.Utc);

            if (_exportMode)
                _sessionTo = TimeConversion.DateTimeToLong(dtStop, TimeZoneInfo.Utc);
            else
                _sessionTo = long.MaxValue;

            List<FrameType> frameTypes = new List<FrameType>();
            frameTypes.Add(FrameType.AudioData);

            try
            {
                _isStreaming = true;

                _prevAudioFrame = null;
                _playbackAudioCameraAgent.AudioPermanentOn = true;
                // Audio is forced on and the speed set to the largest float. Then only audio
                // frames from the start time to _sessionTo are requested.
                var result = _playbackAudioCameraAgent.SetPlaybackSpeed(float.MaxValue);

                var requestResult = _playbackAudioCameraAgent.StartBuffered(frameTypes, -1, lStartTimeAsLong, _sessionTo, 8192);
            }
            catch (Exception exc)
            {
                // If the agent throws, streaming is marked off, so the next GetBrowseFrame with
                // fewer than 10 queued frames tries another session.
                _isStreaming = false;
                return;
            }
        }

        public int StartBrowse()
        {
            try
            {
                _playbackFrames = new BlockingCollection<IMediaFrame>();

                // Returns -1 when no agent can be created or setup throws, and 1 otherwise. The
                // handler is attached before the agent is initialised for playback.
                _playbackAudioCameraAgent = _parentCamera.CreateCamAgent();
                if (_playbackAudioCameraAgent == null) return -1;

                _bIsLastFrame = false;

                _playbackAudioCameraAgent.NewMediaFrameEvent += _playbackAudioCameraAgent_NewMediaFrameEvent;

                var result = _playbackAudioCameraAgent.Init(StreamMode.Playback);
            }
            catch (Exception exc)
            {
                return -1;
            }
            return 1;
        }

        List<long> _timestamps = new List<long>();

        private void _playbackAudioCameraAgent_NewMediaFrameEvent(MediaFrame obj)
        {
            // Frames whose header fails to parse are dropped before any other check, including
            // end-of-session detection.
            if (!MediaFrameParser.ParseMediaFrameHeader(ref obj, _parentCamera.GetDisplayName()))
            {
                return;
            }
            _timestamps.Add(obj.TimeStamp);

            // The end-of-session marker stops streaming and stores the timestamp of the last
            // accepted audio frame as the point where GetBrowseFrame resumes.
            if (obj.Result.Code == SolneDor.Base.ErrorCode.LastFrame || obj.LastFrame)
            {
                _continueFrameTime = _prevAudioTimestamp;

                _isStreaming = false;
                _bIsLastFrame = true;
            }
            else
            {
                // Frames are dropped, in this order, for being past the session end, at or before
                // the resume point after a continuation, before the requested start, OSD, or
                // otherwise not audio. The first frame past the resume point clears _continued.
                if (obj.TimeStamp > _sessionTo)
                {
                    return;
                }
                if (_continued)
                {
                    if (obj.TimeStamp > _continueFrameTime)
                    {
                        //first data that is above previous end
                        //this makes sure no dupes occur
                        _continued = false;
                    }
                    else
                    {
                        return;
                    }
                }

                if (obj.TimeStamp < _requestedStart)
                {
                    return;
                }

                if (obj.FrameType == FrameType.OsdData)
                {
                    return;
                }

                if (obj.FrameType != FrameType.AudioData)
                {
                    return;
                }
                // One received frame can carry several length-prefixed payloads, and each becomes
                // its own frame.
                CayugaMediaFrameBase[] frames = CayugaMediaFrameParser.Parse(obj);

                foreach (CayugaMediaFrameBase frame in frames)
                {
                    _frameCount++;
                    //add it so that we have the stop time
                    if (_prevAudioFrame != null)
                    {
                        _prevAudioFrame.SetNextTime(frame.GetStartTimeAsFileTime());

                        // With -1 the add waits without a timeout. The collection was created
                        // without a bound, so the add completes at once.
                        _playbackFrames.TryAdd(_prevAudioFrame, -1);

                        if (OnNewFrame != null)
                            OnNewFrame(_prevAudioFrame);

                    }

                    // This is the timestamp of the received frame containing the slice, not the
                    // slice's own start. It is the resume point used after the last frame.
                    _prevAudioTimestamp = obj.TimeStamp;
                    _prevAudioFrame = frame;
                }

                // While more than 100 frames are queued, this blocks the thread raising the
                // agent's event in 100 ms steps until GetBrowseFrame drains the queue.
                while (_playbackFrames.Count > 100)
                {
                    Console.WriteLine("baaah");
                    System.Threading.Thread.Sleep(100);
                }

            }
        }

        public int StartLive()
        {
            return 1;
        }

        public void StartPlayback(DateTime utcTime, int utcMilliseconds)
        {
            _continued = false;
            // Clears the queue and sets _requestedStart to the UTC time plus milliseconds. Frames
            // before it are therefore dropped even though the session starts 500 ms earlier.
            _playbackFrames = new BlockingCollection<IMediaFrame>();

            DateTime utcNew = new DateTime(utcTime.Ticks, DateTimeKind.Utc);
            utcNew = utcNew.AddMilliseconds(utcMilliseconds);
            _requestedStart = TimeConversion.DateTimeToLong(utcNew, TimeZoneInfo.Utc);

            StartNewPlaybackSession(utcNew);
        }

        public void StopBrowse()
        {
            if (_playbackAudioCameraAgent == null)
                return;

            // Detaches the handler before disposing the agent and clears the field, so a later
            // StopBrowse or StopPlayback returns at once.
            _playbackAudioCameraAgent.NewMediaFrameEvent -= _playbackAudioCameraAgent_NewMediaFrameEvent;
            _playbackAudioCameraAgent.Dispose();
            _playbackAudioCameraAgent = null;
        }

        public void StopLive()
        {
        }

        public void StopPlayback()
        {
            if (_playbackAudioCameraAgent == null)
                return;
            // Only stops the agent. The agent and its handler stay in place for a later
            // StartPlayback.
            var result = _playbackAudioCameraAgent.Stop();

        }

        public bool IsLastFrame()
        {
            return _bIsLastFrame;
        }

        #region IExportFrameProvider Members

        public void PrepareExport(DateTime utcStartTime, int utcStartMilliseconds, DateTime utcStopTime, int utcStopMilliseconds, bool includeAudio)
        {
            // Only stores the markers and turns on export mode, which makes later sessions run to
            // 5 s past the stop marker. SetExportMode reads these markers, so they must be set
            // first.
            _exportMode = true;
            _exportStartMarker = new DateTime(utcStartTime.Ticks, DateTimeKind.Utc);
            _exportStartMarker = _exportStartMarker.AddMilliseconds(utcStartMilliseconds);
            _exportStopMarker = new DateTime(utcStopTime.Ticks, DateTimeKind.Utc);
            _exportStopMarker = _exportStopMarker.AddMilliseconds(utcStopMilliseconds);

        }

        public void SetExportMode(bool bIsAlarmOnlyExport)
        {
            // For an alarm-only export with spans found, the start is the later of the export
            // start and the first span's start, and the end is the earlier of the export stop and
            // the last span's end. For example, export 10:00–11:00 with spans 10:15–10:20 and
            // 10:40–10:50 gives 10:15 to 10:50.
            if (bIsAlarmOnlyExport)
            {
                _AlarmTimespans = _parentCamera.GetAlarmTimeSpans(_exportStartMarker.ToFileTime(), _exportStopMarker.ToFileTime());
                _bIsAlarmExport = bIsAlarmOnlyExport && _AlarmTimespans.Count > 0;
            }

            if (_bIsAlarmExport)
            {
                if(DateTime.Compare(_exportStartMarker, _AlarmTimespans.First()._dtStartTime) > 0)
                {
                    _lActualStartTime = TimeConversion.DateTimeToLong(_exportStartMarker, TimeZoneInfo.Utc);
                }
                else
                {
                    _lActualStartTime = TimeConversion.DateTimeToLong(_AlarmTimespans.First()._dtStartTime, TimeZoneInfo.Utc);
                }

                if(DateTime.Compare(_exportStopMarker, _AlarmTimespans.Last()._dtEndTime) > 0)
                {
                    _lActualEndTime = TimeConversion.DateTimeToLong(_AlarmTimespans.Last()._dtEndTime, TimeZoneInfo.Utc);

                }
                else
                {
                    _lActualEndTime = TimeConversion.DateTimeToLong(_exportStopMarker, TimeZoneInfo.Utc);
                }
            }
            else
            {
                // Without alarm spans the export markers are used unchanged.
                _lActualStartTime = TimeConversion.DateTimeToLong(_exportStartMarker, TimeZoneInfo.Utc);
                _lActualEndTime = TimeConversion.DateTimeToLong(_exportStopMarker, TimeZoneInfo.Utc);
            }
        }

        #endregion
    }
}
