using System;
using System.Collections.Generic;
using System.Linq;
using Ocularis;
using System.Diagnostics;
using System.Runtime.InteropServices;
using VAPIXDriver;
using System.Threading;

namespace ACCAdapter
{
    [ComVisible(true)]
    public class ACCCamera : Ocularis.ICamera2, Ocularis.ICamera, Ocularis.IStreamer, Ocularis.IDevice, Ocularis.IBrowseable, Ocularis.IPTZDevice, Ocularis.IDynamicURLProvider, Ocularis.IDynamicURLProvider2, Ocularis.IMultiStreamCamera, Ocularis.ITimelineInfoProvider
    {
        /// <summary>
        /// Reference point for hour IDs: an hour ID is the count of whole hours since midnight UTC
        /// on 1970-01-01, and hour N spans _dtEpoch+N hours to _dtEpoch+N+1 hours.
        /// </summary>
        static internal DateTime _dtEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Connection outcome: null until the driver's callback runs, then true or false.
        /// </summary>
        Nullable<Boolean> _connectOK = null;
        /// <summary>
        /// Signalled by ConnectDone so Connect can block with a timeout instead of polling
        /// _connectOK.
        /// </summary>
        AutoResetEvent _connectDone = new AutoResetEvent(false);
        List<IPTZPreset> _ptzPresets = new List<IPTZPreset>();
        List<IRelay> _relays = new List<IRelay>();

        /// <summary>
        /// Timeline segments keyed by hour ID; GetClosestDumbStyle treats an hour missing from this
        /// map as unknown.
        /// </summary>
        Dictionary<Int64, ACCTimeLineSegment> _segmentMap = new Dictionary<long,ACCTimeLineSegment>();
        /// <summary>
        /// Searched with List.BinarySearch, so it must stay ordered by the comparison ACCClip
        /// implements, or lookups return arbitrary positions.
        /// </summary>
        List<ACCClip> _allClips = new List<ACCClip>();

        /// <summary>
        /// Pending clip-list requests keyed by the GetTimeHash string; every read and write happens
        /// under lock on this dictionary because the driver completes requests on its own callback.
        /// </summary>
        Dictionary<String, ExportClipListQuery> _exportQueries = new Dictionary<string,ExportClipListQuery>();

        /// <summary>
        /// Stays null until Connect runs; most public methods check for null and return a neutral
        /// value so they can be called before connecting.
        /// </summary>
        internal VAPIXDriver.VapixCamera _cam;
        internal ACCAdapterImpl _parent;

        /// <summary>
        /// Countdown timer for StartRecordingSimple; it and _recordTimeout are only changed under
        /// lock(this).
        /// </summary>
        Timer _recordingTimer;
        /// <summary>
        /// Seconds left before the manual recording is stopped; IsRecording treats any value above
        /// zero as recording.
        /// </summary>
        int _recordTimeout;

        /// <summary>
        /// Background thread that polls the camera's recording status once a second while live
        /// monitoring is on.
        /// </summary>
        Thread _recordingStatusThread;

        public event CameraStatusChange OnCameraStatusChanged;

        /// <summary>
        /// Driver callback for Connect. The result is stored before the event is set so the waiting
        /// thread reads a non-null value once WaitOne returns.
        /// </summary>
        private void ConnectDone(Boolean res)
        {
            _connectOK = res;
            _connectDone.Set();
        }

        /// <summary>
        /// Returns true both while no result has arrived and after a failed connect, so a false
        /// result means only that the connect succeeded.
        /// </summary>
        public bool IsConnecting()
        {
            return(_connectOK == null || !_connectOK.Value);
        }

        public void CancelConnect()
        {
            _cam.CancelConnect();
        }

        /// <summary>
        /// Smallest change in joystick x or y, and in z for zoom speed, that SetPanTiltJoystick
        /// forwards to the camera.
        /// </summary>
        const float MIN_JOYSTICK_DELTA = 0.01f;
        const float MIN_JOYSTICK_Z_DELTA = 0.1f;


        /// <summary>
        /// Set by StopLiveStatusMonitoring to end the polling loop in CheckRecordingStatusThread.
        /// </summary>
        ManualResetEvent _stopLiveMonitoring = new ManualResetEvent(false);
        
        List<ACCStream> _streams = new List<ACCStream>();

        /// <summary>
        /// Creates the driver from the adapter's host and credentials, starts the asynchronous
        /// connect, and waits up to timeout for ConnectDone. _parent must be set here because
        /// UrlPrefix and the playback URL builders read credentials from it.
        /// </summary>
        internal Boolean Connect(ACCAdapterImpl adapter, TimeSpan timeout)
        {
            _cam = new VAPIXDriver.VapixCamera(adapter.Host, adapter.Username, adapter.Password);
            _parent = adapter;

            _cam.Connect(ConnectDone);
            // WaitOne returns false on timeout; in that case the pending connect is cancelled
            // below and _connectOK may still be null.
            if (_connectDone.WaitOne(timeout))
            {
                if (!_connectOK.Value)
                {
                    // Copies the driver's error to the adapter so callers of a failed Connect can
                    // read why.
                    _parent.LastError = _cam.LastError;
                }
                else
                {
                    // These read preset, I/O and stream-profile data from the connected driver, so
                    // they run only after a successful connect.
                    CreatePresetList();
                    CreateRelayList();
                    LoadStreams();
                    StartTimelineFetcher();
                }
                return _connectOK.Value;
            }

            _cam.CancelConnect();
            return false;
        }

        /// <summary>
        /// Makes one relay per output port, numbered 0 to OPorts-1; a camera reporting zero output
        /// ports yields an empty list.
        /// </summary>
        private void CreateRelayList()
        {
            int iPort;
            for (iPort = 0; iPort < _cam.IO.OPorts; iPort++)
            {
                ACCRelay r = new ACCRelay();
                r._cam = _cam;
                r._vapixPort = iPort;
                _relays.Add(r);
            }
        }

        /// <summary>
        /// Wraps each driver preset in driver order; that order is the offset used by
        /// GetPTZPresetName and InvokePreset.
        /// </summary>
        private void CreatePresetList()
        {
            foreach (VAPIXDriver.PTZPreset p in _cam.PTZ.Presets)
            {
                ACCPTZPreset p1 = new ACCPTZPreset(_cam, p);
                _ptzPresets.Add(p1);
            }
        }

        public bool CanStartRecording()
        {
            return true;
        }

        DateTime _lastExaminationOfNow = DateTime.MinValue;

        /// <summary>
        /// Timer callback, run once a second on a thread-pool thread. It counts down _recordTimeout
        /// under the same lock StartRecordingSimple uses, so a restart cannot interleave with a
        /// stop.
        /// </summary>
        private void OnRecordTick(object me)
        {
            lock (this)
            {
                _recordTimeout--;
                // The stop fires once the countdown reaches zero. A starting value of zero or
                // less stops at the first tick; a tick that comes after the timer's disposal does
                // nothing.
                if (_recordTimeout <= 0 && _recordingTimer != null)
                {
                    _cam.Recordings.StopRecording();
                    _recordingTimer.Dispose();
                    _recordingTimer = null;
                }
            }
        }

        /// <summary>
        /// Fractional seconds are truncated by the int cast: a span of 2.9 seconds records for 2.
        /// </summary>
        public void StartRecording(TimeSpan ts)
        {
            StartRecordingSimple((int)ts.TotalSeconds);
        }

        /// <summary>
        /// Start recording
        /// </summary>
        /// <param name="seconds">Seconds before recording stops</param>
        public void StartRecordingSimple(int seconds)
        {
            // Before Connect there is no driver, so the request is dropped silently.
            if (_cam == null)
            {
                return;
            }
            
            lock (this)
            {
                // Resetting the countdown on an active recording extends it: with 5 seconds left,
                // a call with 30 lets it run 30 more seconds on the same timer.
                _recordTimeout = seconds;
                if (_recordingTimer == null)
                {
                    // The first tick arrives after one second, so a request for N seconds stops
                    // N seconds after start.
                    _recordingTimer = new Timer(
                        new TimerCallback(OnRecordTick), this, 1000, 1000);
                }
                // Sent on every call, including calls that only extend a recording already
                // running.
                _cam.Recordings.StartRecording();
            }
        }

        public bool IsEnabled()
        {
            return true;
        }

        public bool HasMulticastEnabled()
        {
            return false;
        }

        /// <summary>
        /// Reports the driver's iris capability; false before Connect.
        /// </summary>
        public bool HasIrisAdjust()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasIrisAdjust;
        }
        /// <summary>
        /// Set iris value. Input will be between 0 and 1000 inclusize
        /// 
        /// -1 indicates AUTO iris, where the camera automatically detects 
        /// the required iris value
        /// </summary>
        /// <param name="iris">iris value from 0 to 1000. -1 = AUTO</param>
        public void SetIris(int iris)
        {
            if (_cam == null)
            {
                return;
            }
            // -1 selects automatic iris; other values are taken as manual settings.
            if (iris == -1)
            {
                _cam.PTZ.SetAutoIris(true);
            }
            else
            {
                // Scales 0..1000 onto the driver's range: 0 gives 1, 500 gives 5001, and 1000
                // gives 10001, which the cap below lowers to 9999.
                int _iris = iris * 10 + 1;

                // cap at 9999
                if (_iris > 9999) _iris = 9999;

                _cam.PTZ.SetIris(_iris);
            }
        }

        public bool HasFocusAdjust()
        {
            return false;
        }

        public void SetFocus(int focus)
        {
            throw new NotImplementedException();
        }

        public bool HasShutterAdjust()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasIrisAdjust;
        }

        public IEnumerable<ShutterSpeed> GetShutterSpeeds()
        {
            throw new NotImplementedException();
        }

        public void SetShutterSpeed(ShutterSpeed shutterspeed)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Live video is offered whenever a driver exists; no stream check is made here.
        /// </summary>
        public bool HasLive()
        {
            if (_cam == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns 0 before Connect or when the camera reports no disk, and -1 when it has one.
        /// </summary>
        public int PlaybackLimit()
        {
            if (_cam == null)
            {
                return 0;
            }

            if (!_cam.Recordings.HasDisk)
            {
                return 0;
            }

            return -1;
        }
        public bool CanAudio()
        {
            return false;
        }
        public bool CanExportFrames()
        {
            return true;
        }
        public bool CanExportVideo()
        {
            return true;
        }
        public bool CanExportBookmarks()
        {
            return true;
        }
        public bool CanPTZ()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.AnyPTZ;
        }

        public bool CanPTZPresets()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasPresets;
        }

        public IEnumerable<IPTZPreset> PTZPresets()
        {
            return _ptzPresets;
        }

        public IEnumerable<IRelay> Relays()
        {
            return _relays;
        }

        public IEnumerable<IInput> Inputs()
        {
            return new List<IInput>();
        }

        public IEnumerable<IAlert> Alerts()
        {
            return new List<IAlert>();
        }

        public IEnumerable<IMicrophone> Mics()
        {
            return new List<IMicrophone>();
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return new List<ISpeaker>();
        }

        public string GetSpeakerGuid()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Mics returns a new empty list, so this returns the empty string.
        /// </summary>
        public string GetMicrophoneGuid()
        {
            if (Mics().Count() > 0)
            {
                return Mics().First().GetID();
            }
            return "";
        }

        public void ForceTokenUpdate()
        {
        }

        private string UrlPrefix
        {
            get
            {
                return "accrtsphttp://" + _parent.Username + ":" + _parent.Password + "@" + _parent.Host;
            }
        }

        /// <summary>
        /// Default live stream, with no stream profile selected.
        /// </summary>
        public string GetLiveUrl()
        {
            return UrlPrefix + "/axis-media/media.amp";
        }
        public string GetPlaybackUrl()
        {
            return null;
        }
        public string GetTimelineUrl()
        {
            return null;
        }

        /// <summary>
        /// Uses the camera's description with each colon replaced by a space, so "A:B" becomes "A
        /// B". Requires a connected driver.
        /// </summary>
        public string GetID()
        {
            return _cam.DeviceInfo.DeviceDesc.Replace(':', ' ');
        }

        public string GetDisplayName()
        {
            return GetID();
        }


        public int GetPTZPresetCount()
        {
            return _ptzPresets.Count;
        }

        /// <summary>
        /// offset indexes the list built in CreatePresetList; a value outside
        /// 0..GetPTZPresetCount()-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetPTZPresetName(int offset)
        {
            return _ptzPresets[offset].GetDisplayName();
        }

        public void InvokePreset(int offset)
        {
            _ptzPresets[offset].Select();
        }

        /// <summary>
        /// Both relative pan and relative tilt must be supported.
        /// </summary>
        public bool HasPanTiltRelative()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasRelPan && _cam.PTZ.HasRelTilt;
        }

        /// <summary>
        /// Maps each Ocularis direction onto the matching driver direction; ZoomIn and ZoomOut go
        /// to the driver's zoom calls, and any other value does nothing.
        /// </summary>
        public void SetPanTiltRelative(PTZRelativeDirection dir)
        {
            if (_cam == null)
            {
                return;
            }

            switch (dir)
            {
                case PTZRelativeDirection.Left:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.Left);
                    break;
                case PTZRelativeDirection.Right:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.Right);
                    break;
                case PTZRelativeDirection.Up:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.Up);
                    break;
                case PTZRelativeDirection.Down:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.Down);
                    break;
                case PTZRelativeDirection.UpLeft:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.UpLeft);
                    break;
                case PTZRelativeDirection.UpRight:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.UpRight);
                    break;

                case PTZRelativeDirection.DownLeft:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.DownLeft);
                    break;

                case PTZRelativeDirection.DownRight:
                    _cam.PTZ.Direction(VAPIXDriver.PTZ.Directions.DownRight);
                    break;

                case PTZRelativeDirection.ZoomIn:
                    _cam.PTZ.ZoomIn();
                    break;

                case PTZRelativeDirection.ZoomOut:
                    _cam.PTZ.ZoomOut();
                    break;
            }
     
        }

        public bool HasPanTiltZoomBox()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasZoomBox;
        }
        /// <summary>
        /// Zooms into a box by sending its centre and a magnification to the driver. The
        /// magnification is the reciprocal of the larger of the box's width and height, so the
        /// whole box stays in view.
        /// </summary>
        public void SetPanTiltZoomBox(float x, float y, float x2, float y2)
        {
            if (_cam == null)
            {
                return;
            }
            // Example: x=0.2, x2=0.6 gives f1=2.5; y=0.7, y2=0.2 gives f2=2. mul is then 2 and the
            // centre is (0.4, 0.45).
            float f1 = Math.Abs(1 / (x2 - x));
            float f2 = Math.Abs(1 / (y - y2));

            float mul = Math.Min(f1, f2);
            // If both sides are under 1/1000, including a zero-size box where float division gives
            // infinity, the magnification falls back to 1.
            if (mul > 1000) mul = 1;

            _cam.PTZ.AreaZoom(
                (x + x2) / 2,
                (y + y2) / 2,
                mul
                );
            return;
        }
        /// <summary>
        /// Both absolute pan and absolute tilt must be supported.
        /// </summary>
        public bool HasPanTiltDirect()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasAbsPan && _cam.PTZ.HasAbsTilt;
        }

        /// <summary>
        /// Scales the incoming integers before the driver call.
        /// </summary>
        public void SetPanTiltDirect(int pan, int tilt)
        {
            if (_cam == null)
            {
                return;
            }
            // pan is scaled by 180/10000: 5000 gives 90 and -10000 gives -180.
            float fPan = (180.0f * (float)pan / 10000.0f);
            // tilt is shifted and negated: -10000 gives 0, 0 gives -90, and 10000 gives -180.
            float fTilt = -((180.0f * (((float)tilt + 10000.0f))) / 20000.0f);

            _cam.PTZ.SetAbsPanTilt(fPan, fTilt);

            return;
        }
        /// <summary>
        /// Reports the driver's click-to-centre capability.
        /// </summary>
        public bool HasPanTiltCenter()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasCenter;
        }

        public void SetPanTiltCenter(float x, float y)
        {
            if (_cam == null)
            {
                return;
            }

            _cam.PTZ.Center(x, y);
            return;
        }
        public bool HasPanTiltJoystick()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasJoystick;
        }

        /// <summary>
        /// Values from the previous SetPanTiltJoystick call, used to skip updates that barely
        /// differ.
        /// </summary>
        float _lastJoyX;
        float _lastJoyY;
        float _lastJoyZ;
        /// <summary>
        /// True once a stop has been sent, so repeated calls at rest do not resend it.
        /// </summary>
        bool _stopSent;

        /// <summary>
        /// Forwards joystick input with filtering. A stop is sent once when x and y are both near
        /// zero. A move is sent only when x or y changed by more than MIN_JOYSTICK_DELTA since the
        /// last call, and y is negated for the driver. Example: going from (0.5, 0) to (0.505, 0)
        /// sends nothing.
        /// </summary>
        public void SetPanTiltJoystick(float x, float y, float z)
        {
            if (_cam == null)
            {
                return;
            }

            bool joyMoved = false;

            if (Math.Abs(_lastJoyX - x) > MIN_JOYSTICK_DELTA)
            {
                joyMoved = true;
            }
            if (Math.Abs(_lastJoyY - y) > MIN_JOYSTICK_DELTA)
            {
                joyMoved = true;
            }

            if (Math.Abs(x) < MIN_JOYSTICK_DELTA && Math.Abs(y) < MIN_JOYSTICK_DELTA && !_stopSent) // do not repeat 
            {
                Trace.WriteLine("joystick stop");
                _cam.PTZ.SetJoystickPos(0, 0);
                _stopSent = true;
            }
            else
            {
                if (joyMoved)
                {
                    Trace.WriteLine("joystick " + x.ToString() + "," + y.ToString());
                    _cam.PTZ.SetJoystickPos(x, -y);
                }
            }

            // Zoom speed is sent only when the camera supports it and z moved by more than
            // MIN_JOYSTICK_Z_DELTA.
            if (_cam.PTZ.HasZoomSpeed)
            {
                if (Math.Abs(_lastJoyZ - z) > MIN_JOYSTICK_Z_DELTA)
                {
                    Trace.WriteLine("zoomspeed");
                    _cam.PTZ.SetZoomSpeed(z);
                }
            }

            // These are updated on every call, even when nothing was sent, so each comparison is
            // against the previous call rather than against the last value sent.
            _lastJoyX = x;
            _lastJoyY = y;
            _lastJoyZ = z;


            return;
        }
        public bool HasZoomDirect()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.PTZ.HasAbsZoom;
        }

        /// <summary>
        /// Scales the zoom and clamps it to 1..9999 for the driver.
        /// </summary>
        public void SetZoomDirect(int zoom)
        {
            if (_cam == null)
            {
                return;
            }

            // Example: 1 gives 9, 1000 gives 9999, 0 gives -1 and is raised to 1, and 1001 gives
            // 10009 and is lowered to 9999.
            int deviceZoom = zoom * 10 - 1;
            if (deviceZoom < 0) deviceZoom = 1;
            if (deviceZoom > 9999) deviceZoom = 9999;

            _cam.PTZ.ZoomTo(deviceZoom);
        }

        /// <summary>
        /// Reports patrol support when the driver lists at least one guard tour; requires the
        /// guard-tour list to be loaded.
        /// </summary>
        public bool HasPTZPatrol()
        {
            if (_cam == null)
            {
                return false;
            }
            return _cam.GuardTour.Tours.Count > 0;
        }

        /// <summary>
        /// Only the first guard tour is ever started or stopped.
        /// </summary>
        public void TogglePTZPatrol(bool bOnOff)
        {
            if (!HasPTZPatrol())
            {
                return;
            }

            if (bOnOff)
            {
                _cam.GuardTour.StartTour(_cam.GuardTour.Tours[0]);
            }
            else
            {
                _cam.GuardTour.StopTour(_cam.GuardTour.Tours[0]);
            }
        }

        public bool BufferedLive()
        {
            return false;
        }


        public string CameraDesc()
        {
            return _cam.DeviceInfo.DeviceDesc;
        }

        public bool UseCorridorFormat()
        {
            return false;
        }

        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }

        /// <summary>
        /// Instance shortcut for the static builder below.
        /// </summary>
        internal ACCDynamicPlaybackURL GetLiveURLFromClip(ACCClip cl)
        {
            return GetLiveURLFromClip(cl, this);
        }

        /// <summary>
        /// Builds a recorded-playback URL for one clip: start and stop come from the clip's
        /// FILETIME values, and the URL carries the driver clip's recording ID plus the adapter's
        /// credentials and host.
        /// </summary>
        internal static ACCDynamicPlaybackURL GetLiveURLFromClip(ACCClip cl, ACCCamera cam)
        {
            ACCDynamicPlaybackURL url = new ACCDynamicPlaybackURL();

            url._start = DateTime.FromFileTimeUtc(cl.Start());
            url._stop = DateTime.FromFileTimeUtc(cl.Stop());
            url.URL = "axrtsphttp://" +
                cam._parent.Username + ":" + cam._parent.Password +
                "@" + cam._parent.Host + "/axis-media/media.amp?recordingid=" + cl.VapixClip.ID +
                "&pull=1";
            url._clip = cl;
            return url;
        }

        private ACCDynamicPlaybackURL GetLiveURLFromTimeline(ACCTimeLineSegment tls, DateTime dtWhenInUTC)
        {
            long hourid = GetHourID(dtWhenInUTC);
            // A segment without clips gives a gap that covers the whole hour.
            if (tls._clips.Count == 0)
            {
                // this is the 1 hour period that is completely unknown
                ACCDynamicPlaybackURL url = new ACCDynamicPlaybackURL();
                url._start = _dtEpoch.AddHours(hourid);
                url._stop = _dtEpoch.AddHours(hourid + 1);
                url.URL = "nomedia://";

                return url;
            }

            // Clip times are FILETIME values, so the instant is converted to match before the
            // comparisons.
            long ft = dtWhenInUTC.ToFileTime();

            // segment has clips.
            ITimelineClip prevClip = null;

            foreach (ITimelineClip _cl in tls._clips)
            {
                if (_cl.Start() < ft && _cl.Stop() > ft)
                {
                    Trace.WriteLine("found video clip");
                    ACCDynamicPlaybackURL url = GetLiveURLFromClip(_cl as ACCClip);
                    // Links the clip back to the segment it was found in.
                    url._clip._parentSegment = tls;
                    return url;
                }
                else if (prevClip == null)
                {
                    // When the first clip starts after the instant, the gap runs from the hour's
                    // start to that clip's start.
                    if (_cl.Start() > ft)
                    {
                        // we are before the first clip
                        ACCDynamicPlaybackURL url = new ACCDynamicPlaybackURL();
                        url._start = _dtEpoch.AddHours(hourid);
                        url._stop = DateTime.FromFileTimeUtc(_cl.Start());
                        url.URL = "nomedia://";

                        return url;
                    }
                }
                else
                {
                    if (prevClip.Stop() > ft && _cl.Start() < ft)
                    {
                        // we are after the previous clip
                        ACCDynamicPlaybackURL url = new ACCDynamicPlaybackURL();
                        url._start = DateTime.FromFileTimeUtc(prevClip.Stop());
                        url._stop = DateTime.FromFileTimeUtc(_cl.Start());
                        url.URL = "nomedia://";

                        return url;
                    }
                }
                prevClip = _cl;
            }

            // we are after the last clip.
            ACCDynamicPlaybackURL url1 = new ACCDynamicPlaybackURL();
            // When no earlier case returned, the gap runs from the last clip's stop to the end of
            // the hour.
            url1._start = DateTime.FromFileTimeUtc(prevClip.Stop());
            url1._stop = _dtEpoch.AddHours(hourid + 1);
            url1.URL = "nomedia://";

            return url1;
        }
        
        private DynamicPlaybackURL GetNonVideoUrl(long from, long to)
        {
            ACCDynamicPlaybackURL url = new ACCDynamicPlaybackURL();
            url._start = DateTime.FromFileTimeUtc(from);
            url._stop = DateTime.FromFileTimeUtc(to);
            url.URL = "nomedia://";

            return url;

        }

        /// <summary>
        /// Placeholder covering all of hour hourID, used whenever the driver has no clip for an
        /// instant.
        /// </summary>
        internal static DynamicPlaybackURL GetUnknownUrlByHourID(long hourID)
        {
            ACCDynamicPlaybackURL url1 = new ACCDynamicPlaybackURL();
            url1._start = _dtEpoch.AddHours(hourID);
            url1._stop = _dtEpoch.AddHours(hourID + 1);
            url1.URL = "unknown://";

            return url1;

        }

        /// <summary>
        /// Truncates toward zero, so 05:59 UTC on 1970-01-01 is hour 5, and any instant less than
        /// an hour before the epoch is also hour 0.
        /// </summary>
        internal static long GetHourID(DateTime dtUtc)
        {
            return (long)(dtUtc - _dtEpoch).TotalHours;
        }

        /// <summary>
        /// Start of the hour as a FILETIME value (100-nanosecond ticks since 1601 UTC), the unit
        /// clip times use.
        /// </summary>
        private long HourIDToFileTime(long hourID)
        {
            return _dtEpoch.AddHours(hourID).ToFileTime();
        }

        private DynamicPlaybackURL GetClosestDumbStyle(DateTime dtWhenUTC)
        {
            long hourID = GetHourID(dtWhenUTC);
            if (_allClips.Count == 0)
            {
                return GetNonVideoUrl(HourIDToFileTime(hourID),HourIDToFileTime(hourID + 1));
            }

            if (!_segmentMap.ContainsKey(hourID))
            {
                return GetUnknownUrlByHourID(hourID);
            }

            long ft = dtWhenUTC.ToFileTime();

            // A probe clip carrying only the start time, so BinarySearch can compare it against
            // real clips.
            ACCClip findMe = new ACCClip();
            findMe._start = ft;
            
            int result = _allClips.BinarySearch(findMe);
            if (result >= 0)
            {
                return GetUnknownUrlByHourID(GetHourID(dtWhenUTC));
            }

            // The complement of a negative result is the insertion point. Stepping back one picks
            // the last clip that sorts before the instant. At insertion point 0 the first clip is
            // kept, and it starts after the instant.
            int index = ~result;
            if (index > 0)
            {
                index -= 1; // because index is set to the location it *should* be
            }

            ACCClip _cl = _allClips[index];


            // Example: for clips 10:00-10:20 and 10:40-11:00, an instant of 10:30 lands on the
            // first clip and its stop is before the instant, so the above-gap branch runs.
            if (_cl._start <= ft && _cl._stop >= ft)
            {
                // seeking within clip
                return GetLiveURLFromClip(_cl);
            }
            else if (ft <= _cl._start)
            {
                return GetNoVideoUrlBelow(_cl, index, hourID);

            }
            else if (ft >= _cl._stop)
            {
                return GetNoVideoUrlAbove(_cl, index, hourID);
            }

            return GetUnknownUrlByHourID(hourID);
        }

        /// <summary>
        /// The gap before a clip starts at the previous clip's stop when that clip begins in the
        /// same hour, otherwise at the start of the hour.
        /// </summary>
        private DynamicPlaybackURL GetNoVideoUrlBelow(ACCClip clip, int index, long hourID)
        {
            if (index > 0)
            {
                ACCClip prevClip = _allClips[index - 1];
                long prevID = GetHourID(DateTime.FromFileTimeUtc(prevClip._start));
                if (prevID == hourID)
                {
                    return GetNonVideoUrl(prevClip._stop, clip._start);
                }
            }

            return GetNonVideoUrl(HourIDToFileTime(hourID), clip._start);
        }

        /// <summary>
        /// The gap after a clip ends at the next clip's start when that clip begins in the same
        /// hour, otherwise at the end of the hour.
        /// </summary>
        private DynamicPlaybackURL GetNoVideoUrlAbove(ACCClip clip, int index, long hourID)
        {
            if (index < (_allClips.Count - 2))
            {
                ACCClip nextClip = _allClips[index + 1];
                long nextID = GetHourID(DateTime.FromFileTimeUtc(nextClip._start));
                if (nextID == hourID)
                {
                    return GetNonVideoUrl(clip._stop, nextClip._start);
                }
            }
            return GetNonVideoUrl(clip._stop, HourIDToFileTime(hourID + 1));
        }

        /// <summary>
        /// Asks the driver for the clip closest to the instant. The incoming ticks are relabelled
        /// as UTC without conversion, so callers must pass UTC. The extra milliseconds are added
        /// before the lookup.
        /// </summary>
        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime indtWhenInUTC, Int32 millisecond)
        {
            DateTime dtWhenInUTC = new DateTime(indtWhenInUTC.Ticks,DateTimeKind.Utc);
            dtWhenInUTC = dtWhenInUTC.AddMilliseconds(millisecond);

            Clip c = _cam.Clips.GetClosestClip(dtWhenInUTC);
            if (c == null || c.ClipType == Clip.ClipTypeEnum.None)
            {
                // No clip, or a clip of type None, gives the unknown placeholder for the requested
                // hour.
                return GetUnknownUrlByHourID(GetHourID(indtWhenInUTC));
            }

            return new ACCDynamicPlaybackURL(c, _parent);
        }

        public string GetTimelineString(DateTime dtStart, DateTime dtStop)
        {
            return "";
        }

        enum LOOKUP_DIR { NEXT, PREV };

        /// <summary>
        /// Shared body of GetNextSeq and GetPrevSeq: treats the ticks as UTC, adds the
        /// milliseconds, asks the driver for the adjacent clip in the chosen direction, and wraps
        /// it as a playback URL.
        /// </summary>
        private IDynamicPlaybackURL GetSeq(DateTime dt, Int32 millisecond, LOOKUP_DIR dir)
        {
            DateTime dtWhenInUTC = new DateTime(dt.Ticks, DateTimeKind.Utc);
            dtWhenInUTC = dtWhenInUTC.AddMilliseconds(millisecond);

            Clip c = null;
            if (dir == LOOKUP_DIR.NEXT)
            {
                c = _cam.Clips.GetNextClip(dtWhenInUTC);
            }
            else
            {
                c = _cam.Clips.GetPrevClip(dtWhenInUTC);
            }
            if (c == null)
            {
                // With no adjacent clip, the unknown placeholder for the hour is returned.
                return GetUnknownUrlByHourID(GetHourID(dtWhenInUTC));
            }

            return GetLiveURLFromClip(new ACCClip(c));
        }

        public IDynamicPlaybackURL GetNextSeq(DateTime dt, Int32 millisecond)
        {
            return GetSeq(dt, millisecond, LOOKUP_DIR.NEXT);
        }
        public IDynamicPlaybackURL GetPrevSeq(DateTime dt, Int32 millisecond)
        {
            return GetSeq(dt, millisecond, LOOKUP_DIR.PREV);
        }


        /// <summary>
        /// Results delivered by the driver's first-clip and last-clip callbacks, held until the
        /// next GetFirstURL or GetLastURL call takes them.
        /// </summary>
        DynamicPlaybackURL _firstURL = null;
        DynamicPlaybackURL _lastURL = null;

        /// <summary>
        /// True while a first-clip or last-clip request is outstanding, so only one request of each
        /// kind runs at a time.
        /// </summary>
        Boolean _firstURLInProgress = false;
        Boolean _lastURLInProgress = false;

        /// <summary>
        /// Driver callback: stores the result before clearing the in-progress flag so the next poll
        /// finds it.
        /// </summary>
        private void onGotFirstClip(VAPIXDriver.Clip clip)
        {
            _firstURL = new ACCDynamicPlaybackURL(clip, _parent);
            _firstURLInProgress = false;
        }
        private void onGotLastClip(VAPIXDriver.Clip clip)
        {
            _lastURL = new ACCDynamicPlaybackURL(clip, _parent);
            _lastURLInProgress = false;
        }
        /// <summary>
        /// Polled lookup. The first call starts the driver request and returns a placeholder
        /// spanning the epoch to one minute past now. Calls while the request is pending return the
        /// same placeholder. The first call after the callback returns the result once and clears
        /// it, so the call after that starts a new request.
        /// </summary>
        public IDynamicPlaybackURL GetFirstURL()
        {
            ACCDynamicPlaybackURL notYet = new ACCDynamicPlaybackURL();
            notYet.URL = "unknown://";
            notYet._start = _dtEpoch;
            notYet._stop = DateTime.UtcNow + TimeSpan.FromMinutes(1);

            if (_firstURLInProgress)
            {
                return notYet;
            }
            if (_firstURL != null)
            {
                IDynamicPlaybackURL ret = _firstURL;
                _firstURL = null;

                return ret;
            }

            _firstURLInProgress = true;
            _cam.Clips.GetFirstClip(onGotFirstClip);

            return notYet;
        }
        /// <summary>
        /// Same polling pattern as GetFirstURL, for the most recent clip.
        /// </summary>
        public IDynamicPlaybackURL GetLastURL()
        {
            ACCDynamicPlaybackURL notYet = new ACCDynamicPlaybackURL();
            notYet.URL = "unknown://";
            notYet._start = _dtEpoch;
            notYet._stop = DateTime.UtcNow  + TimeSpan.FromMinutes(1);

            if (_lastURLInProgress)
            {
                return notYet;
            }
            if (_lastURL != null)
            {
                IDynamicPlaybackURL ret = _lastURL;
                _lastURL = null;

                return ret;
            }

            _lastURLInProgress = true;
            _cam.Clips.GetLastClip(onGotLastClip);

            return notYet;
        }

        /// <summary>
        /// Stops the recording only when the given URL carries a clip that is still recording; the
        /// argument is expected to be an ACCDynamicPlaybackURL.
        /// </summary>
        public void StopRecording(IDynamicPlaybackURL oldUrl)
        {
            // attempt to stop recording, assuming someone started it
            ACCDynamicPlaybackURL ac = oldUrl as ACCDynamicPlaybackURL;

            if (ac._clip != null && ac._clip.IsRecording)
            {
                _cam.Recordings.StopRecording(ac._clip.VapixClip);
            }
        }
        /// <summary>
        /// Key for a clip-list request, built from the hash codes of both range ends, so repeated
        /// calls with the same range find the same pending entry.
        /// </summary>
        private String GetTimeHash(DateTimeOffset dtStart, DateTimeOffset dtStop)
        {
            return dtStart.GetHashCode().ToString() + "," + dtStop.GetHashCode().ToString();
        }

        /// <summary>
        /// Driver callback for GetClips; marks the query as finished under the same lock GetClips
        /// reads it with.
        /// </summary>
        public void onGotExportClips(Clip[] clips, object context)
        {
            lock (_exportQueries)    
            {
                ExportClipListQuery cq = context as ExportClipListQuery;
                cq._done = true;
                cq._result = clips;
            }
        }

        /// <summary>
        /// State of one asynchronous clip-list request: _done turns true in the callback and
        /// _result then holds the driver's clip array.
        /// </summary>
        class ExportClipListQuery
        {
            public string _hash;
            public Boolean _done;
            public Object _result;
        }

        /// <summary>
        /// Polled clip listing. The first call for a range registers a query, starts the driver
        /// fetch, and returns null. Calls while it is pending also return null. The first call
        /// after completion builds the list, removes the entry, and returns it, so the next call
        /// for the same range starts over.
        /// </summary>
        public IClipList GetClips(DateTime tStart, Int32 msStart, DateTime tStop, Int32 msStop)
        {
            // The offset is zero, so tStart and tStop must be Utc or Unspecified; a Local value in
            // a zone with a nonzero offset makes the DateTimeOffset constructor throw
            // ArgumentException.
            DateTimeOffset dtStart = new DateTimeOffset(tStart,TimeSpan.FromHours(0));
            dtStart = dtStart.AddMilliseconds(msStart);

            DateTimeOffset dtStop = new DateTimeOffset(tStop,TimeSpan.FromHours(0));
            dtStop = dtStop.AddMilliseconds(msStop);

            string hash = GetTimeHash(dtStart, dtStop);

            lock (_exportQueries)
            {
                if (_exportQueries.ContainsKey(hash))
                {
                    // re-running
                    ExportClipListQuery res = _exportQueries[hash];
                    if (!res._done)
                    {
                        return null;
                    }
                    Clip[] clips = res._result as Clip[];
                    ACCClipList acl = new ACCClipList();

                    foreach (Clip cl in clips)
                    {
                        acl.AddClip(cl, this);
                    }

                    // Removing the entry means each completed result is handed out only once.
                    _exportQueries.Remove(hash);
                    return acl;
                }
                else
                {
                    ExportClipListQuery ret = new ExportClipListQuery();
                    ret._done = false;
                    ret._hash = hash; 
                    ret._result = null;
                    _exportQueries[hash] = ret;


                    // The request is started while the lock is held, and onGotExportClips takes
                    // the same lock to mark the query done.
                    _cam.Clips._recorder.GetClips(dtStart, dtStop, onGotExportClips, ret);

                }
            }
            return null;
        }

        /// <summary>
        /// True while the manual countdown is running or the last status poll found an in-progress
        /// clip.
        /// </summary>
        public Boolean IsRecording()
        {
            if (_recordTimeout > 0 || _isInternalRecording)
            {
                return true;
            }
            return false;
        }
        // Monitoring

        public void StartLiveStatusMonitoring()
        {
            Trace.WriteLine("Started live status monitoring");
            // Clears a stop signal left by an earlier StopLiveStatusMonitoring; otherwise the new
            // thread's first wait would return at once and the thread would exit.
            _stopLiveMonitoring.Reset();
            _recordingStatusThread = new Thread(new ThreadStart(CheckRecordingStatusThread));
            _recordingStatusThread.Start();
        }

        /// <summary>
        /// Signals the polling thread and waits for it to exit, which can take up to one poll
        /// interval.
        /// </summary>
        public void StopLiveStatusMonitoring()
        {
            Trace.WriteLine("Stopped live status monitoring");
            if (_recordingStatusThread == null)
            {
                return; // not started..
            }

            _stopLiveMonitoring.Set();
            _recordingStatusThread.Join();

            _recordingStatusThread = null;
        }

        /// <summary>
        /// Status callback: sets _isInternalRecording when any returned clip is in progress, then
        /// clears the pending flag so the next poll can be sent.
        /// </summary>
        private void onGotRecordingStatus(Clip[] clips, object context)
        {
            if (clips == null)
            {
                return;
            }
            
            int run = 0;

            foreach (Clip c in clips)
            {
                if (c.InProgress)
                {
                    run++;
                }
            }

            _isInternalRecording = run > 0;
            _recStatusPending = false;
        }

        Boolean _isInternalRecording = false;

        /// <summary>
        /// WaitOne(1000) returns true once the stop event is set, which ends the loop. Otherwise
        /// each second sends a status request, unless the previous one has not answered yet, so at
        /// most one request is outstanding.
        /// </summary>
        private void CheckRecordingStatusThread()
        {
            while (!_stopLiveMonitoring.WaitOne(1000))
            {
                if (!_recStatusPending)
                {
                    _recStatusPending = true;
                    _cam.Recordings.IsRecording(onGotRecordingStatus, this);
                }
            }
        }

        Boolean _recStatusPending = false;

        /// <summary>
        /// Creates one stream per camera stream profile. Each ID is the stream's list position as a
        /// string ("0", "1", ...), and its live URL selects the profile by name.
        /// </summary>
        private void LoadStreams()
        {
            foreach (StreamProfile p in _cam.LiveFeed.Profiles)
            {
                string opts = "streamprofile=" + p.Name;
                ACCStream ss = new ACCStream();
                ss._id = _streams.Count.ToString();                

                ss._liveUrl = UrlPrefix + "/axis-media/media.amp?" + opts;
                ss._timelineUrl = "";
                ss._playbackUrl = "";
                ss._name = p.Name;

                _streams.Add(ss);
            }
        }

        public int StreamCount
        {
            get
            {
                return _streams.Count;
            }
        }

        /// <summary>
        /// streamID is a list index; a value outside 0..StreamCount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IMultistream GetStream(int streamID)
        {
            return _streams[streamID];
        }

        public List<IMultistream> Streams
        {
            // Returns a new list each time, so callers cannot add to or remove from the internal
            // stream list.
            get { return _streams.ToList<IMultistream>(); }
        }

        /// <summary>
        /// Clip array stored by OnGotTimeline; _gotTimeline is set after it is stored.
        /// </summary>
        VAPIXDriver.Clip[] _clips;
        AutoResetEvent _fetchTimelineSegment = new AutoResetEvent(false);
        AutoResetEvent _gotTimeline = new AutoResetEvent(false);


        private void StartTimelineFetcher()
        {
        }

        /// <summary>
        /// Sets both timeline events so any thread waiting on either one is released.
        /// </summary>
        public void Shutdown()
        {
            _fetchTimelineSegment.Set();
            _gotTimeline.Set();
        }

        /// <summary>
        /// Builds a timeline segment from the driver's clip collection for the hour, or returns
        /// null when the driver has none for that hour.
        /// </summary>
        public ITimelineInfo GetTimelineInfo(long hourID)
        {

            ClipLibrary.ClipCollection cc = _cam.Clips.GetClipsAt(hourID);
            if (cc == null)
            {
                return null;
            }
            ACCTimeLineSegment tls = new ACCTimeLineSegment(cc);
            return tls;
        }

        /// <summary>
        /// Stores the clips before setting the event, so a thread woken by _gotTimeline sees the
        /// new array.
        /// </summary>
        public void OnGotTimeline(VAPIXDriver.Clip[] clips, object context)
        {
            _clips = clips;
            _gotTimeline.Set();
        }

        public void TimelineFetcher()
        {
          
        }
    }
}
