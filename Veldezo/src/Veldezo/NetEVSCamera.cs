/*
 * Represents one camera of a recorder, built from the recorder's camera XML node, and answers the
 * viewer's camera, PTZ, stream and URL interfaces. Parse keeps that node and the namespace
 * manager, reads the name, ID and PTZ permissions, and then fills the presets and streams. Most
 * capability checks query the kept node again on every call, and most PTZ ones also require the
 * manual PTZ permission. The owner adds microphones, speakers and alerts through the internal Add
 * methods. SetStatus turns repeated status reports into single error and error-cleared alert
 * firings. Live and playback URLs are plain strings built from the recorder address and camera ID,
 * and the PTZ move methods throw instead of acting.
 */
using NetDVMSLayoutParser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using NetDVMSLayoutParser.Model.Streams;
using System.Linq;
using Ocularis;

namespace Veldezo
{
    [ComVisible(true)]
    public class NetEVSCamera : ICamera, IStreamer, IBrowseable, IDevice, IPTZDevice, IPrivilegeProvider, IDynamicURLProvider, IFailOverURLProvider, IVideoMask, IMultiStreamCamera, IMultiStreamCamera3
    {
        private List<IMicrophone> m_mics = new List<IMicrophone>();
        private List<ISpeaker> m_speakers = new List<ISpeaker>();
        /// <summary>
        /// Keyed by alert ID with culture-aware, case-insensitive matching, so two IDs that differ
        /// only in case collide and AddAlert throws ArgumentException.
        /// </summary>
        private Dictionary<string, IAlert> m_alerts = new Dictionary<string, IAlert>(StringComparer.CurrentCultureIgnoreCase);
        private List<ITrigger> m_triggers = new List<ITrigger>();
        private List<IInput> m_inputs = new List<IInput>();
        private List<IRelay> m_relays = new List<IRelay>();

        private DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetEVSAdapter", false);

        /// <summary>
        /// Remembers whether the last status seen was an error, so that alerts fire only on a
        /// change.
        /// </summary>
        internal bool _statusInErrorState = false;
        internal NetEVSAlert _errorAlert = null;
        internal NetEVSAlert _errorClearedAlert = null;

        /// <summary>
        /// Example: the reports Error, Error, OK, OK fire the error alert once, on the first
        /// report, and the cleared alert once, on the third. The flag changes even when the
        /// matching alert is null, so the cleared alert still fires after an error that fired
        /// nothing.
        /// </summary>
        internal void SetStatus(Veldezo.EVSStatus.CameraDeviceStatus camStatus)
        {
            if (camStatus.Error)
            {
                if (!_statusInErrorState && _errorAlert != null)
                {
                    _errorAlert.FireAlert();
                }
                _statusInErrorState = true;
            }
            else
            {
                if (_statusInErrorState)
                {
                    if (_errorClearedAlert != null)
                    {
                        _errorClearedAlert.FireAlert();
                    }
                    _statusInErrorState = false;
                }
            }
        }

        /// <summary>
        /// Kept after Parse because the capability methods query it again each time they run.
        /// </summary>
        private XmlNode m_camNode;
        private string m_strGuid;
        private string m_strDisplayName;
        private XmlNamespaceManager m_nsMgr;
        /// <summary>
        /// Counts the StreamInfo nodes found, which can be more than the streams actually added if
        /// parsing stops partway.
        /// </summary>
        private int _streamCount;


        private System.Timers.Timer m_StopPatrollingTimer;
        private NetEVSRecorder m_parentRecorder;
        private bool m_bAllowPTZManual = false;
        private bool m_bAllowPTZPresets = false;

        private List<IPTZPreset> m_presets = new List<IPTZPreset>();

        /// <summary>
        /// Presets whose own Parse returns false are left out without any report.
        /// </summary>
        private void ParsePresets()
        {
            foreach (XmlNode node in m_camNode.SelectNodes("server:PtzSettings/server:Presets/server:PresetInfo", m_nsMgr))
            {
                NetEVSPreset preset = new NetEVSPreset();
                if (preset.Parse(node, this, m_nsMgr))
                {
                    m_presets.Add(preset);
                }
            }
        }

        /// <summary>
        /// m_camNode and m_nsMgr must be set before the GetStringValue and GetBoolCap helpers run.
        /// ParseStreams has to come after the ID and recorder are set, because stream IDs and
        /// parent URLs are built from them. ParseStreams catches its own errors, so a stream
        /// failure does not make this return false.
        /// </summary>
        internal bool Parse(XmlNode node, NetEVSRecorder recorder, XmlNamespaceManager nsMgr)
        {
            try
            {

                m_nsMgr = nsMgr;
                m_parentRecorder = recorder;

                m_camNode = node;
                m_strDisplayName = GetStringValue("server:Name");
                m_strGuid = GetStringValue("server:DeviceId");
                m_bAllowPTZManual = GetBoolCap("server:CameraSecurity/server:PtzSecurity/server:ManualControl");
                m_bAllowPTZPresets = GetBoolCap("server:CameraSecurity/server:PtzSecurity/server:PresetControl");
                if (m_bAllowPTZPresets)
                {
                    ParsePresets();
                }
                ParseStreams();
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
            return true;
        }

        internal void AddMic(IMicrophone mic)
        {
            m_mics.Add(mic);
        }

        internal void AddSpeaker(ISpeaker speaker)
        {
            m_speakers.Add(speaker);
        }

        internal void AddAlert(IAlert alert)
        {
            m_alerts.Add(alert.GetID(), alert);
        }

        /// <summary>
        /// The capability XPath queries below repeat these same literal values inline.
        /// </summary>
        private const string m_strPanCapId = "a7c77dac-a453-49b9-8b5b-f62032f68889";
        private const string m_strTiltCapId = "3df02e10-0e76-4861-bcb2-bf6e4a9852d0";
        private const string m_strZoomCapId = "c8dba1db-f29b-414e-b4ca-b0d24b63e17e";

        private string GetStringValue(string strNode)
        {
            return XmlUtil.GetStringValue(m_camNode, strNode, m_nsMgr);
        }

        private bool GetBoolCap(string strCap)
        {
            return XmlUtil.GetBoolCap(m_camNode, strCap, m_nsMgr);
        }

        public event CameraStatusChange OnCameraStatusChanged;

        public bool CanStartRecording()
        {
            return false;
        }

        public void StartRecordingSimple(int seconds)
        {
        }

        [ComVisible(false)]
        public void StartRecording(TimeSpan ts)
        {
        }

        /// <summary>
        /// Each of these PTZ checks is true only when the manual-control permission read in Parse
        /// is set and the camera node, queried again now, reports the feature.
        /// </summary>
        public bool HasPanTiltRelative()
        {
            return m_bAllowPTZManual && GetBoolCap("server:PtzSettings/server:PtzEnabled");
        }

        public bool HasPanTiltZoomBox()
        {
            return m_bAllowPTZManual && GetBoolCap("server:PtzSettings/server:IsPtzCenterAndZoomToRectangleSupported");
        }

        /// <summary>
        /// Needs absolute support on both the pan and the tilt capability. A query that throws is
        /// logged and treated as unsupported.
        /// </summary>
        public bool HasPanTiltDirect()
        {
            try
            {
                bool bPan = GetBoolCap("server:PtzSettings/server:Capabilities/server:CapabilityInfo[server:CapabilityId='a7c77dac-a453-49b9-8b5b-f62032f68889']/server:Absolute");
                bool bTilt = GetBoolCap("server:PtzSettings/server:Capabilities/server:CapabilityInfo[server:CapabilityId='3df02e10-0e76-4861-bcb2-bf6e4a9852d0']/server:Absolute");

                return m_bAllowPTZManual && bPan && bTilt;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public bool HasPanTiltCenter()
        {
            return m_bAllowPTZManual && GetBoolCap("server:PtzSettings/server:IsCenterOnPositionInViewSupported");
        }

        public bool HasZoomDirect()
        {
            return m_bAllowPTZManual && GetBoolCap("server:PtzSettings/server:Capabilities/server:CapabilityInfo[server:CapabilityId='c8dba1db-f29b-414e-b4ca-b0d24b63e17e']/server:Absolute");
        }

        public bool HasMulticastEnabled()
        {
            return GetBoolCap("server:MulticastEnabled");
        }

        public bool HasPTZPatrol()
        {
            return m_bAllowPTZPresets;
        }

        private void Patrolling_Tick(object sender, System.EventArgs e)
        {
            m_parentRecorder.StopPTZPatrol(m_strGuid);
        }

        /// <summary>
        /// Asks the recorder to stop patrolling now, then repeats that request every five seconds,
        /// on a thread-pool thread, until ResumePatrol disposes the timer. Any earlier timer is
        /// disposed first, so only one timer runs at a time.
        /// </summary>
        private void StopPatrol()
        {
            ResumePatrol();
            m_parentRecorder.StopPTZPatrol(m_strGuid);
            m_StopPatrollingTimer = new System.Timers.Timer();
            m_StopPatrollingTimer.AutoReset = true;
            m_StopPatrollingTimer.Interval = 5000;
            m_StopPatrollingTimer.Elapsed += Patrolling_Tick;
            m_StopPatrollingTimer.Start();
        }

        private void ResumePatrol()
        {
            if (m_StopPatrollingTimer != null)
            {
                m_StopPatrollingTimer.Stop();
                m_StopPatrollingTimer.Dispose();
                m_StopPatrollingTimer = null;
            }
        }

        /// <summary>
        /// true ends the repeated stop requests; false stops the patrol and keeps it stopped.
        /// </summary>
        public void TogglePTZPatrol(bool bOnOff)
        {
            if (bOnOff)
            {
                ResumePatrol();
            }
            else
            {
                StopPatrol();
            }
        }

        public bool HasIrisAdjust()
        {
            return false;
        }

        public bool HasFocusAdjust()
        {
            return false;
        }

        public bool HasShutterAdjust()
        {
            return false;
        }

        public IEnumerable<ShutterSpeed> GetShutterSpeeds()
        {
            return null;
        }

        public bool HasLive()
        {
            return GetBoolCap("server:CameraSecurity/server:Live");
        }

        /// <summary>
        /// Returns -1 when the browse permission is set and 0 otherwise.
        /// </summary>
        public int PlaybackLimit()
        {
            if (GetBoolCap("server:CameraSecurity/server:Browse"))
            {
                return -1;
            }
            return 0;
        }

        public bool CanAudio()
        {
            return true;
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
            return m_bAllowPTZManual;
        }

        public bool CanPTZPresets()
        {
            return m_bAllowPTZPresets;
        }

        public IEnumerable<IRelay> Relays()
        {
            return m_relays;
        }

        public IEnumerable<IInput> Inputs()
        {
            return m_inputs;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID rather than returning null.
        /// </summary>
        internal IAlert FindAlert(string id)
        {
            return m_alerts[id];
        }

        public IEnumerable<IAlert> Alerts()
        {
            return m_alerts.Values;
        }

        public IEnumerable<IMicrophone> Mics()
        {
            return m_mics;
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return m_speakers;
        }

        public IEnumerable<IPTZPreset> PTZPresets()
        {
            return m_presets;
        }

        public bool HasPanTiltJoystick()
        {

            bool bPan = GetBoolCap("server:PtzSettings/server:Capabilities/server:CapabilityInfo[server:CapabilityId='a7c77dac-a453-49b9-8b5b-f62032f68889']/server:Speed");
            bool bTilt = GetBoolCap("server:PtzSettings/server:Capabilities/server:CapabilityInfo[server:CapabilityId='3df02e10-0e76-4861-bcb2-bf6e4a9852d0']/server:Speed");

            return m_bAllowPTZManual && bPan && bTilt;
        }

        public int GetPTZPresetCount()
        {
            return m_presets.Count;
        }

        public string GetPTZPresetName(int offset)
        {
            return m_presets[offset].GetDisplayName();
        }

        public void InvokePreset(int offset)
        {
            m_presets[offset].Select();
        }

        public bool IsEnabled()
        {
            return true;
        }

        /// <summary>
        /// Returns the first speaker's ID, or an empty string when no speaker was added.
        /// </summary>
        public string GetSpeakerGuid()
        {
            foreach (ISpeaker speaker in m_speakers)
            {
                return speaker.GetID();
            }
            return "";
        }

        /// <summary>
        /// Returns the first microphone's ID, or an empty string when no microphone was added.
        /// </summary>
        public string GetMicrophoneGuid()
        {
            foreach (IMicrophone mic in m_mics)
            {
                return mic.GetID();
            }
            return "";
        }

        /// <summary>
        /// The live and playback URLs are the same string. $user$ stays in it literally, and the
        /// address, ID and name are inserted as they are.
        /// </summary>
        public string GetLiveUrl()
        {
            return "NetEVSCam://$user$@" + m_parentRecorder.GetAddress() + "/guid=" + m_strGuid + "&label=" + m_strDisplayName;
        }

        public string GetPlaybackUrl()
        {
            return "NetEVSCam://$user$@" + m_parentRecorder.GetAddress() + "/guid=" + m_strGuid + "&label=" + m_strDisplayName;
        }

        public string GetOcsUrl()
        {
            return "ocsguid://" + m_strGuid;
        }

        public string GetTimelineUrl()
        {
            return GetPlaybackUrl();
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// Only the AuthTokens key gives a value, taken from the adapter's token string. Any other
        /// key, or a camera with no recorder, gives null.
        /// </summary>
        public string GetString(string key)
        {
            string retVal = null;
            if (key == "AuthTokens" && m_parentRecorder != null)
            {
                retVal = m_parentRecorder.ParentAdapter.GetTokenString();
            }

            return retVal;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match: only the key anyPTZ gives 1.
        /// </summary>
        public int GetValue(string key)
        {
            if (key == "anyPTZ")
            {
                return 1;
            }
            else
                return 0;
        }

        internal void InvokePTZPreset(NetEVSPreset preset)
        {
            m_parentRecorder.InvokePTZPreset(preset);
        }

        public override string ToString()
        {
            return GetDisplayName();
        }

        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }

        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int millisecond)
        {
            return null;
        }

        public void CheckFailoverHost()
        {
            m_parentRecorder.ParentAdapter.CheckEVSFailoverHost();
        }

        public string GetPrivacyMask()
        {
            return "";
        }

        private List<EVSStream> _streams = new List<EVSStream>();

        /// <summary>
        /// Example: camera ID abc and StreamId 2 give the stream ID abc_2. A missing child node, or
        /// Default text that Convert.ToBoolean rejects, throws and stops the loop. Streams added
        /// before that stay, and the failure is only traced.
        /// </summary>
        private void ParseStreams()
        {
            try
            {
                var streamNodes = m_camNode.SelectNodes("server:Streams/server:StreamInfo", m_nsMgr);

                if (streamNodes == null)
                    return;

                _streamCount = streamNodes.Count;
                foreach (var streamNode in streamNodes.Cast<XmlNode>())
                {
                    var sID = streamNode.SelectSingleNode("server:StreamId", m_nsMgr).InnerText;
                    var sName = streamNode.SelectSingleNode("server:Name", m_nsMgr).InnerText;
                    bool isDefault = Convert.ToBoolean(streamNode.SelectSingleNode("server:Default", m_nsMgr).InnerText);

                    var stream = new EVSStream();
                    stream.ID = m_strGuid + "_" + sID;
                    stream.Name = sName;
                    stream.ParentUrl = GetLiveUrl();
                    stream.IsDefault = isDefault;
                    stream.Classifications = new List<IStreamClassification>();
                    // Each stream gets exactly one classification, obtained from the adapter by
                    // the stream's name.
                    stream.Classifications.Add(m_parentRecorder.ParentAdapter.AddStreamClassification(sName));
                    _streams.Add(stream);
                }
            }
            catch (Exception)
            {
                Trace.WriteLine("Failed to parse streams");
            }
        }

        /// <summary>
        /// Indexes by position in the list, not by the server's StreamId. Values out of range throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public IMultistream GetStream(int streamID)
        {
            return _streams[streamID];
        }

        public int StreamCount
        {
            get { return _streams.Count; }
        }

        public List<IMultistream> Streams
        {
            // Returns a new list on each call, so changing that list does not change the camera's
            // streams.
            get { return _streams.ToList<IMultistream>(); }
        }

        /// <summary>
        /// Returns the first stream, in parse order, that has a classification whose ID exactly
        /// equals classID, or null if none does. Each classification is cast to
        /// NetEVSStreamClassification, so a classification of another type throws
        /// InvalidCastException.
        /// </summary>
        public IMultistream GetStreamByClassification(string classID)
        {
            IMultistream foundstream = null;
            foreach(var stream in _streams)
            {
                if (stream.Classifications != null)
                {
                    foreach (var classification in stream.Classifications)
                    {
                        if (((NetEVSStreamClassification)classification).GetID().Equals(classID))
                        {
                            foundstream = stream;
                            break;
                        }
                    }
                }
                if (foundstream != null)
                {
                    break;
                }
            }
            return foundstream;
        }

        public void StartStream(IFrameProvider provider, IMultistream stream)
        {
            //No streaming. Only supplies urls.
        }

        // PTZ moves, lens settings and tokens of these cameras are the viewer's work; the client
        // tells the user so when it catches the exception.
        public void SetPanTiltRelative(PTZRelativeDirection dir) { throw new NotImplementedException(); }
        public void SetPanTiltDirect(int x, int y) { throw new NotImplementedException(); }
        public void SetPanTiltJoystick(float x, float y, float z) { throw new NotImplementedException(); }
        public void SetPanTiltZoomBox(float x, float y, float x2, float y2) { throw new NotImplementedException(); }
        public void SetPanTiltCenter(float x, float y) { throw new NotImplementedException(); }
        public void SetZoomDirect(int zoom) { throw new NotImplementedException(); }
        public void SetFocus(int focus) { throw new NotImplementedException(); }
        public void SetIris(int iris) { throw new NotImplementedException(); }
        public void SetShutterSpeed(ShutterSpeed shutterspeed) { throw new NotImplementedException(); }
        public void ForceTokenUpdate() { throw new NotImplementedException(); }
    }
}
