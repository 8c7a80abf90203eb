using System;
using System.Collections.Generic;
using System.Linq;
using Ocularis;

namespace OCAdapter
{
    /// <summary>
    /// A camera of the site as the base describes it. Its recorder is connected on demand: the live
    /// URL and the timeline are known once the recorder is connected and the base has answered.
    /// Commands (presets, PTZ, recording) go to the base, which hands them to the recorder.
    /// Members the callers do not use throw NotSupportedException.
    /// </summary>
    public class OCCamera : ICamera, IDynamicURLProvider, ITimelineInfoProvider
    {
        private readonly BaseCamera _camera;
        private readonly Dictionary<long, ITimelineInfo> _timelines = new Dictionary<long, ITimelineInfo>();

        public event CameraStatusChange OnCameraStatusChanged;

        internal OCCamera(OCNVRWrapper driver, BaseCamera camera)
        {
            AdapterDriver = driver;
            _camera = camera;
            driver.OnConnectionStatusChanged += (w, s) => OnCameraStatusChanged?.Invoke(this,
                s == OCNVRWrapper.DRIVER_STATE.CONNECTED ? CAMERA_STATUS.ONLINE : CAMERA_STATUS.OFFLINE);
        }

        /// <summary>The recorder the camera belongs to.</summary>
        public OCNVRWrapper AdapterDriver { get; }

        public string GetID() { return _camera.ID; }
        public string GetDisplayName() { return _camera.Name; }

        public bool IsConnectedToNVR() { return AdapterDriver.State == OCNVRWrapper.DRIVER_STATE.CONNECTED; }
        public void AsyncConnect() { AdapterDriver.Connect(); }

        /// <summary>
        /// The live URL once the recorder is connected; before that, null, and the connection is started.
        /// </summary>
        public string GetDynamicLiveURL()
        {
            if (IsConnectedToNVR())
                return _camera.LiveUrl;
            AsyncConnect();
            return null;
        }

        public string GetLiveUrl() { return _camera.LiveUrl; }

        /// <summary>
        /// The clips of an hour (hours since 1970 UTC) once the base has sent them; null until then,
        /// after asking the base for them.
        /// </summary>
        public ITimelineInfo GetTimelineInfo(long hourID)
        {
            lock (_timelines)
            {
                if (_timelines.TryGetValue(hourID, out ITimelineInfo info))
                    return info;
            }
            AdapterDriver.Owner.Send(new TimelineRequest { CameraID = GetID(), HourID = hourID });
            return null;
        }

        internal void SetTimeline(TimelineAnswer answer)
        {
            lock (_timelines)
                _timelines[answer.HourID] = new Timeline(answer);
        }

        private void Command(string command, int value)
        {
            AdapterDriver.Owner.Send(new CameraCommand { CameraID = GetID(), Command = command, Value = value });
        }

        public bool CanStartRecording() { return _camera.CanRecord; }
        public void StartRecordingSimple(int seconds) { Command("record", seconds); }
        public void StartRecording(TimeSpan ts) { StartRecordingSimple((int)ts.TotalSeconds); }

        public bool CanPTZ() { return _camera.Presets.Count > 0; }
        public bool CanPTZPresets() { return _camera.Presets.Count > 0; }
        public int GetPTZPresetCount() { return _camera.Presets.Count; }
        public string GetPTZPresetName(int offset) { return _camera.Presets[offset]; }
        public void InvokePreset(int offset) { Command("preset", offset); }
        public IEnumerable<IPTZPreset> PTZPresets() { return _camera.Presets.Select((name, i) => (IPTZPreset)new Preset(this, i)); }
        public bool HasPanTiltRelative() { return CanPTZ(); }
        public void SetPanTiltRelative(PTZRelativeDirection dir) { Command("ptz", (int)dir); }

        private class Preset : IPTZPreset
        {
            private readonly OCCamera _camera;
            private readonly int _offset;
            public Preset(OCCamera camera, int offset) { _camera = camera; _offset = offset; }
            public string GetID() { return _offset.ToString(); }
            public string GetDisplayName() { return _camera.GetPTZPresetName(_offset); }
            public void Select() { _camera.InvokePreset(_offset); }
        }

        private class Timeline : ITimelineInfo
        {
            private readonly TimelineAnswer _answer;
            public Timeline(TimelineAnswer answer) { _answer = answer; }
            public int ClipCount() { return _answer.Clips.Count; }
            public ITimelineClip GetClip(int clipOffset) { return new Clip(_answer.Clips[clipOffset]); }
            public long Validity_Start() { return _answer.HourID * 3600000; }
            public long Validity_End() { return (_answer.HourID + 1) * 3600000; }
        }

        private class Clip : ITimelineClip
        {
            private readonly long[] _span;
            public Clip(long[] span) { _span = span; }
            public int Mode() { return 0; }
            public string MetaData() { return ""; }
            public long Start() { return _span[0]; }
            public long Stop() { return _span[1]; }
        }

        public string GetPlaybackUrl() { throw new NotSupportedException(); }
        public string GetTimelineUrl() { throw new NotSupportedException(); }
        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int milliseconds) { throw new NotSupportedException(); }
        public void Shutdown() { }
        public bool IsEnabled() { throw new NotSupportedException(); }
        public bool HasMulticastEnabled() { throw new NotSupportedException(); }
        public bool HasIrisAdjust() { throw new NotSupportedException(); }
        public void SetIris(int iris) { throw new NotSupportedException(); }
        public bool HasFocusAdjust() { throw new NotSupportedException(); }
        public void SetFocus(int focus) { throw new NotSupportedException(); }
        public bool HasShutterAdjust() { throw new NotSupportedException(); }
        public IEnumerable<ShutterSpeed> GetShutterSpeeds() { throw new NotSupportedException(); }
        public void SetShutterSpeed(ShutterSpeed shutterspeed) { throw new NotSupportedException(); }
        public bool HasLive() { throw new NotSupportedException(); }
        public int PlaybackLimit() { throw new NotSupportedException(); }
        public bool CanAudio() { throw new NotSupportedException(); }
        public bool CanExportFrames() { throw new NotSupportedException(); }
        public bool CanExportVideo() { throw new NotSupportedException(); }
        public bool CanExportBookmarks() { throw new NotSupportedException(); }
        public IEnumerable<IRelay> Relays() { throw new NotSupportedException(); }
        public IEnumerable<IInput> Inputs() { throw new NotSupportedException(); }
        public IEnumerable<IAlert> Alerts() { throw new NotSupportedException(); }
        public IEnumerable<IMicrophone> Mics() { throw new NotSupportedException(); }
        public IEnumerable<ISpeaker> Speakers() { throw new NotSupportedException(); }
        public string GetSpeakerGuid() { throw new NotSupportedException(); }
        public string GetMicrophoneGuid() { throw new NotSupportedException(); }
        public void ForceTokenUpdate() { throw new NotSupportedException(); }
        public bool BufferedLive() { throw new NotSupportedException(); }
        public string CameraDesc() { throw new NotSupportedException(); }
        public bool UseCorridorFormat() { throw new NotSupportedException(); }
        public bool CanBrowseVideo() { throw new NotSupportedException(); }
        public int GetOCCameraID() { throw new NotSupportedException(); }
        public string GetOCCameraValue(string key) { throw new NotSupportedException(); }
        public bool SetOCCameraValue(string key, string value) { throw new NotSupportedException(); }
        public IEnumerable<ICameraEvent> Events() { throw new NotSupportedException(); }
        public bool CanOnlyStreamAudio() { throw new NotSupportedException(); }
        public bool HasPTZPatrol() { throw new NotSupportedException(); }
        public void TogglePTZPatrol(bool bOnOff) { throw new NotSupportedException(); }
        public bool HasPanTiltZoomBox() { throw new NotSupportedException(); }
        public void SetPanTiltZoomBox(float x, float y, float x2, float y2) { throw new NotSupportedException(); }
        public bool HasPanTiltDirect() { throw new NotSupportedException(); }
        public void SetPanTiltDirect(int x, int y) { throw new NotSupportedException(); }
        public bool HasPanTiltCenter() { throw new NotSupportedException(); }
        public void SetPanTiltCenter(float x, float y) { throw new NotSupportedException(); }
        public bool HasPanTiltJoystick() { throw new NotSupportedException(); }
        public void SetPanTiltJoystick(float x, float y, float z) { throw new NotSupportedException(); }
        public bool HasZoomDirect() { throw new NotSupportedException(); }
        public void SetZoomDirect(int zoom) { throw new NotSupportedException(); }
    }
}
