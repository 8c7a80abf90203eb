/*
 * Represents one camera from the server's XML camera list and exposes it to the host through a set
 * of device, streaming, PTZ, output and trigger interfaces. Parse reads the camera node once and
 * fills capability flags, user-right flags and collections of relays, alerts, presets, output
 * alerts and triggers. Most interface methods then either answer from those flags or forward
 * commands to the parent adapter. PTZ commands are built as XML fragments and sent through
 * PostSoapRequest, and recording calls pass a TimeSpan to the adapter's StartRecording. Parse must
 * run before other members, since it sets m_parentAdapter, m_strGUID and m_strServer.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Ocularis;
using System.Threading;
using System.Diagnostics;
using System.Timers;
using DortaVo;
using System.Linq;

namespace NetDVMSAdapter
{
    /// <summary>
    /// COM visibility exposes the public members to COM clients; the TimeSpan overload of
    /// StartRecording opts out on its own.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class NetDVMSCamera : ICamera,
                            IStreamer,
                            IDevice,
                            IBrowseable,
                            IPTZDevice,
                            IQueryDefRecordingSettings,
                            IPrivilegeProvider,
                            IDynamicURLProvider,
                            IVideoMask,
                            IOutputDesc,
                            ITriggerHost
    {
        LoggerWrapper Logger = LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        /// <summary>
        /// Holds "hostname:port" from the camera node. GetLiveUrl embeds it, so it must be set by
        /// Parse before any URL is requested.
        /// </summary>
        internal string m_strServer;

        /// <summary>
        /// Upper-cased camera GUID. It is the deviceId in every PTZ request and the prefix of the
        /// synthetic alert and preset IDs.
        /// </summary>
        string m_strGUID;
        string m_strDisplayName;

        /// <summary>
        /// All of these maps compare keys with current-culture, case-insensitive rules, and Add
        /// throws on a duplicate ID. During Parse such an exception is caught, so the camera
        /// reports failure with its collections only partly filled.
        /// </summary>
        Dictionary<string, IRelay> m_relays = new Dictionary<string, IRelay>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IInput> m_inputs = new Dictionary<string, IInput>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IAlert> m_alerts = new Dictionary<string, IAlert>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Microphones and speakers come only from AddMic and AddSpeaker, not from Parse.
        /// </summary>
        Dictionary<string, IMicrophone> m_mics = new Dictionary<string, IMicrophone>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, ISpeaker> m_speakers = new Dictionary<string, ISpeaker>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// The dictionary gives lookup by preset ID, and the list keeps parse order for the
        /// offset-based calls. Both are filled together, so their counts match.
        /// </summary>
        Dictionary<string, IPTZPreset> m_presets = new Dictionary<string, IPTZPreset>(StringComparer.CurrentCultureIgnoreCase);
        List<IPTZPreset> m_presetList = new List<IPTZPreset>();

        /// <summary>
        /// Exists only while patrol is stopped. StopPatrol creates it and ResumePatrol disposes it.
        /// </summary>
        System.Timers.Timer m_StopPatrollingTimer;

        /// <summary>
        /// Counts every preset node, including ones whose Parse fails, so ID suffixes follow node
        /// position. If the second node fails, the third preset gets "_preset_2".
        /// </summary>
        int m_iPresetCount;

        bool m_bAllowRecording;
        bool m_bAllowPTZ;
        bool m_bAllowPresets;
        bool m_bAllowLive;
        bool m_bAllowBrowse;
        bool m_bAllowFrameExport;
        bool m_bAllowAVIExport;

        /// <summary>
        /// Output alerts are kept in parse order for GetAlert offsets. Unlike the other maps,
        /// triggers are keyed with the default case-sensitive comparer.
        /// </summary>
        List<IOutputAlert> _outputAlerts = new List<IOutputAlert>();
        Dictionary<string, ITrigger> _triggers = new Dictionary<string, ITrigger>();

        /// <summary>
        /// These defaults are replaced in Parse by the adapter's configured values. 86400 seconds
        /// is one day.
        /// </summary>
        System.TimeSpan _defaultRecordingTime = System.TimeSpan.FromSeconds(30);
        int             _maxRecordingTime = 86400;

        /// <summary>
        /// Device capabilities read from the ptz node. Every Has* PTZ query ANDs one of these with
        /// m_bAllowPTZ.
        /// </summary>
        bool m_bCanPTZRelative;
        bool m_bCanPTZCenter;
        bool m_bCanPTZBox;
        bool m_bCanPTZDirect;
        bool m_bCanZoomDirect;
        bool m_bCanJoystick;

        /// <summary>
        /// Set at the start of Parse. Recording, PTZ, URL and token calls all forward to it.
        /// </summary>
        NetDVMSAdapterImpl m_parentAdapter;

        /// <summary>
        /// Backing delegate for OnCameraStatusChanged. When it is null, FireStatusMessage stores
        /// the status instead of dropping it.
        /// </summary>
        CameraStatusChange _OnCameraStatusChanged;

        /// <summary>
        /// Last status received while nobody was subscribed. The event's add accessor replays it.
        /// </summary>
        CAMERA_STATUS Status { get; set; }

        ~NetDVMSCamera()
        {
        }

        public override string ToString()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// Returns true only when the child element exists and its text is exactly "yes", compared
        /// case-sensitively. A missing element yields false, but a null node throws, and Parse
        /// catches that.
        /// </summary>
        private bool checkUserRight(XmlNode node, string strRight)
        {
            XmlNode rightNode = node.SelectSingleNode(strRight);
            return rightNode != null && rightNode.InnerText.CompareTo("yes") == 0;
        }

        /// <summary>
        /// Returns false on any exception. That includes a missing cameraid attribute, guid,
        /// hostname, port, or any of the ptz children pan, ptzcenter, ptzrectangle, ptzjoystick or
        /// zoom, because SelectSingleNode then returns null. Fields assigned before the failure
        /// keep their values.
        /// </summary>
        public bool Parse(XmlNode cameraNode, NetDVMSAdapterImpl adapter, string engineHost)
        {

            // Assigned before the try block, so even a camera whose parse fails still has its
            // adapter.
            m_parentAdapter = adapter;
            try
            {
                _defaultRecordingTime = System.TimeSpan.FromSeconds(adapter.m_iDefaultRecordingTimeSeconds);
                _maxRecordingTime = adapter.m_iMaxRecordingTimeSeconds;
                m_strDisplayName = cameraNode.Attributes["cameraid"].Value;
                // ToUpper uses the current culture.
                m_strGUID = cameraNode.SelectSingleNode("./guid").InnerText.ToUpper();
                // For example, hostname "srv" and port "7563" give "srv:7563".
                m_strServer = cameraNode.SelectSingleNode("./hostname").InnerText + ":" + cameraNode.SelectSingleNode("./port").InnerText;

                XmlNode ptzNode = cameraNode.SelectSingleNode("ptz");
                // Relative pan/tilt counts as available for any pan value other than "none".
                m_bCanPTZRelative = (ptzNode.SelectSingleNode("pan").InnerText.CompareTo("none") != 0);
                m_bCanPTZCenter = (ptzNode.SelectSingleNode("ptzcenter").InnerText.CompareTo("yes") == 0);
                m_bCanPTZBox = (ptzNode.SelectSingleNode("ptzrectangle").InnerText.CompareTo("yes") == 0);
                m_bCanJoystick = (ptzNode.SelectSingleNode("ptzjoystick").InnerText.CompareTo("yes") == 0);
                // Joystick control is cleared whenever relative pan/tilt is unavailable, even if
                // ptzjoystick says "yes".
                if (!m_bCanPTZRelative)
                {
                    m_bCanJoystick = false;
                }

                // Always false, so HasPanTiltDirect is false and SetPanTiltDirect is never
                // offered.
                m_bCanPTZDirect = false;
                // Direct zoom is available only when the zoom element reads "absolute".
                m_bCanZoomDirect = (ptzNode.SelectSingleNode("zoom").InnerText.CompareTo("absolute") == 0);

                XmlNode userRightsNode = cameraNode.SelectSingleNode("userrights");
                m_bAllowRecording = checkUserRight(userRightsNode, "startrecording");
                m_bAllowPTZ = checkUserRight(userRightsNode, "ptz");
                m_bAllowPresets = checkUserRight(userRightsNode, "presets");
                m_bAllowLive = checkUserRight(userRightsNode, "live");
                m_bAllowBrowse = checkUserRight(userRightsNode, "browse");
                m_bAllowFrameExport = checkUserRight(userRightsNode, "jpegexport");
                m_bAllowAVIExport = checkUserRight(userRightsNode, "aviexport");

                // Relays, events and presets are parsed in document order. A child that fails its
                // own Parse is skipped; a duplicate ID throws and ends the whole camera parse.
                foreach (XmlNode relayNode in cameraNode.SelectNodes("./outputs/output"))
                {
                    ParseRelay(relayNode, engineHost);
                }
                foreach (XmlNode alertNode in cameraNode.SelectNodes("./events/event"))
                {
                    ParseAlert(alertNode, engineHost);
                }
                foreach (XmlNode ptzNode2 in cameraNode.SelectNodes("./presets/preset"))
                {
                    ParsePTZPreset(ptzNode2);
                }

                // Six status alerts are added on top of the server's events, with IDs formed as
                // GUID plus a suffix such as "_motion". A server event with the same ID makes one
                // of these Add calls throw, so Parse returns false.
                NetDVMSAlert motion = new NetDVMSAlert();
                motion.SetValues(m_strGUID + "_motion", "Motion", true, false, adapter);
                m_alerts.Add(motion.GetID(), motion);

                NetDVMSAlert motion_end = new NetDVMSAlert();
                motion_end.SetValues(m_strGUID + "_motion_end", "Motion Ended", true, false, adapter);
                m_alerts.Add(motion_end.GetID(), motion_end);

                NetDVMSAlert not_responding = new NetDVMSAlert();
                not_responding.SetValues(m_strGUID + "_not_responding", "Not Responding", true, false, adapter);
                // The last four alerts are each tied to this camera and one CAMERA_STATUS value
                // through SetStatusMask. The two motion alerts get no mask.
                not_responding.SetStatusMask(this, CAMERA_STATUS.UnableToConnect);
                m_alerts.Add(not_responding.GetID(), not_responding);

                NetDVMSAlert responding = new NetDVMSAlert();
                responding.SetValues(m_strGUID + "_responding", "Responding", true, false, adapter);
                responding.SetStatusMask(this, CAMERA_STATUS.OK);
                m_alerts.Add(responding.GetID(), responding);

                NetDVMSAlert enabled = new NetDVMSAlert();
                enabled.SetValues(m_strGUID + "_enabled", "Enabled", true, false, adapter);
                enabled.SetStatusMask(this, CAMERA_STATUS.Streaming);
                m_alerts.Add(enabled.GetID(), enabled);

                NetDVMSAlert disabled = new NetDVMSAlert();
                disabled.SetValues(m_strGUID + "_disabled", "Disabled", true, false, adapter);
                disabled.SetStatusMask(this, CAMERA_STATUS.Disabled);
                m_alerts.Add(disabled.GetID(), disabled);

            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// When a subscriber exists, the status is passed on and Status is left unchanged.
        /// Otherwise it is stored, so the next subscriber receives it through the add accessor.
        /// Handlers run on the caller's thread.
        /// </summary>
        internal void FireStatusMessage(CAMERA_STATUS status)
        {
            if (_OnCameraStatusChanged != null)
            {
                _OnCameraStatusChanged(this, status);
            }
            else
            {
                Status = status;
            }
        }

        private void ParsePTZPreset(XmlNode ptzNode)
        {
            NetDVMSPTZPreset preset = new NetDVMSPTZPreset();
            if (preset.Parse(ptzNode, this))
            {
                // The ID is assigned only after a successful parse and before GetID is used as the
                // map key. It combines the camera GUID with the node position from m_iPresetCount.
                preset.m_strGUID = m_strGUID + "_preset_" + m_iPresetCount;
                m_presets.Add(preset.GetID(), preset);
                m_presetList.Add(preset);

            }
            m_iPresetCount++;
        }

        /// <summary>
        /// A relay whose Parse returns false is dropped without any message.
        /// </summary>
        private void ParseRelay(XmlNode relayNode, string engineHost)
        {
            NetDVMSRelay relay = new NetDVMSRelay();
            if (relay.Parse(relayNode, m_parentAdapter, engineHost))
            {
                m_relays.Add(relay.GetID(), relay);
            }
        }

        /// <summary>
        /// The trigger host is set before Parse. An event node flagged as output is also kept as an
        /// output alert and parsed a second time as a trigger.
        /// </summary>
        private void ParseAlert(XmlNode alertNode, string engineHost)
        {
            NetDVMSAlert alert = new NetDVMSAlert();
            alert.m_strTriggerHost = engineHost;
            if (alert.Parse(alertNode, m_parentAdapter))
            {
                m_alerts.Add(alert.GetID(), alert);
            }
            if (alert.IsOutput)
            {
                _outputAlerts.Add(alert);

                NetDVMSTrigger trigger = new NetDVMSTrigger();
                trigger.m_strTriggerHost = engineHost;
                if (trigger.Parse(alertNode, m_parentAdapter))
                {
                    _triggers.Add(trigger.GetID(), trigger);
                }
            }
        }

        /// <summary>
        /// Unlike FireStatusMessage, this drops the status when nobody is subscribed, so Status is
        /// not updated.
        /// </summary>
        public void SetCameraStatus(CAMERA_STATUS status)
        {
            if (this._OnCameraStatusChanged != null)
            {
                this._OnCameraStatusChanged(this, status);
            }
        }

        /// <summary>
        /// Presets reach the adapter through their camera, which supplies itself as the device.
        /// </summary>
        internal void SelectPTZPreset(NetDVMSPTZPreset preset)
        {
            m_parentAdapter.SelectPTZPreset(this, preset);
        }
        /// <summary>
        /// Adding a handler immediately fires the stored Status to every current subscriber, not
        /// just the new one. Removing any handler resets Status to Unknown, even if other handlers
        /// remain.
        /// </summary>
        public event CameraStatusChange OnCameraStatusChanged
        {
            add
            {
                this._OnCameraStatusChanged += value;
                FireStatusMessage(Status);
            }
            remove
            {
                this._OnCameraStatusChanged -= value;
                Status = CAMERA_STATUS.Unknown;
            }
        }

        #region ICamera Members

        public string GetID()
        {
            return m_strGUID;
        }

        public string GetURL()
        {
            return m_parentAdapter.GetURL(this);
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        /// <summary>
        /// The value is first clamped to the maximum, then any value from 1 to 29 is raised to 30.
        /// For example, 10 becomes 30 s, and 100000 becomes 86400 s with the default maximum. Zero
        /// and negative values pass through unchanged; 0 is the same value StopRecording sends, and
        /// -1 the same as StartRecording().
        /// </summary>
        public void StartRecordingSimple(int seconds)
        {
            if (seconds > _maxRecordingTime)
            {
                seconds = _maxRecordingTime;
            }
            // The 30-second floor here is a literal and does not follow _defaultRecordingTime.
            if (seconds > 0 && seconds < 30)
            {
                m_parentAdapter.StartRecording(this, System.TimeSpan.FromSeconds(30));
            }
            else
            {
                m_parentAdapter.StartRecording(this, System.TimeSpan.FromSeconds(seconds));
            }
        }

        public void StartRecording()
        {
            // Sends -1 seconds, while StopRecording sends 0. The adapter tells the two apart by
            // this value.
            m_parentAdapter.StartRecording(this, TimeSpan.FromSeconds(-1));
        }

        public void StopRecording()
        {
            m_parentAdapter.StartRecording(this, TimeSpan.FromSeconds(0));
        }

        [ComVisible(false)]
        public void StartRecording(TimeSpan ts)
        {
            m_parentAdapter.StartRecording(this, ts);
        }

        public bool CanStartRecording()
        {
            return m_bAllowRecording;
        }

        public bool HasLive()
        {
            return m_bAllowLive;
        }

        /// <summary>
        /// Returns -1 when browsing is allowed and 0 when it is not.
        /// </summary>
        public int PlaybackLimit()
        {
            if (m_bAllowBrowse)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public bool CanAudio()
        {
            return true;
        }

        public bool CanExportFrames()
        {
            return m_bAllowFrameExport;
        }

        public bool CanExportVideo()
        {
            return m_bAllowAVIExport;
        }

        public bool CanExportBookmarks()
        {
            return true;
        }

        public bool CanPTZ()
        {
            return m_bAllowPTZ;
        }

        public bool CanPTZPresets()
        {
            return m_bAllowPresets;
        }

        public bool HasDirectAccess()
        {
            return false;
        }

        public string GetDirectAccessUrl()
        {
            return "";
        }

        /// <summary>
        /// These return the dictionaries' live Values views, so later additions through AddMic or
        /// AddSpeaker show through them.
        /// </summary>
        public IEnumerable<IRelay> Relays()
        {
            return m_relays.Values;
        }

        public IEnumerable<IPTZPreset> PTZPresets()
        {
            return m_presets.Values;
        }

        public IEnumerable<IInput> Inputs()
        {
            return m_inputs.Values;
        }

        public IEnumerable<IAlert> Alerts()
        {
            return m_alerts.Values;
        }

        public IEnumerable<IMicrophone> Mics()
        {
            return m_mics.Values;
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return m_speakers.Values;
        }

        #endregion

        #region IPTZDevice Members

        public bool HasPanTiltRelative()
        {
            return m_bAllowPTZ && m_bCanPTZRelative;
        }

        public bool HasPresets()
        {
            // Presets need both the right and at least one successfully parsed preset.
            return m_bAllowPresets && m_presets.Count > 0;
        }

        public bool HasPanTiltZoomBox()
        {
            return m_bAllowPTZ && m_bCanPTZBox;
        }

        /// <summary>
        /// Maps the host's range -1..1 onto the 0..1000 reference frame used in the requests: -1
        /// gives 0, 0 gives 500, 0.25 gives 625, and 1 gives 1000. The cast truncates, and inputs
        /// outside -1..1 fall outside 0..1000; for example, 1.5 gives 1250.
        /// </summary>
        internal int RelativeToDVMSCoord(float x)
        {
            return (int)(1000f * (x + 1f) / 2f);
        }

        /// <summary>
        /// Sends the box as edges in a 1000x1000 reference frame under the "PTZRectangle" request,
        /// with a two-second timeout.
        /// </summary>
        public void SetPanTiltZoomBox(float x, float y, float x2, float y2)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<deviceId>");
            sb.Append(m_strGUID);
            sb.Append("</deviceId>");
            sb.Append("<refWidth>1000</refWidth><refHeight>1000</refHeight>");
            sb.Append("<left>" + RelativeToDVMSCoord(x).ToString() + "</left>");
            sb.Append("<top>" + RelativeToDVMSCoord(y).ToString() + "</top>");
            sb.Append("<right>" + RelativeToDVMSCoord(x2).ToString() + "</right>");
            sb.Append("<bottom>" + RelativeToDVMSCoord(y2).ToString() + "</bottom>");
            m_parentAdapter.PostSoapRequest("PTZRectangle", sb.ToString(), System.TimeSpan.FromSeconds(2));
        }

        public bool HasPanTiltDirect()
        {
            return m_bAllowPTZ && m_bCanPTZDirect;
        }

        public void SetPanTiltDirect(int x, int y)
        {
            throw new NotSupportedException();
        }

        public bool HasPanTiltCenter()
        {
            return m_bAllowPTZ && m_bCanPTZCenter;
        }

        /// <summary>
        /// Sends the clicked point in the same 1000x1000 frame. A zoom of -1 accompanies a pure
        /// recentre.
        /// </summary>
        public void SetPanTiltCenter(float x, float y)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<deviceId>");
            sb.Append(m_strGUID);
            sb.Append("</deviceId>");
            sb.Append("<refWidth>1000</refWidth>");
            sb.Append("<refHeight>1000</refHeight>");
            sb.Append("<centerX>" + RelativeToDVMSCoord(x).ToString() + "</centerX>");
            sb.Append("<centerY>" + RelativeToDVMSCoord(y).ToString() + "</centerY>");
            sb.Append("<zoom>-1</zoom>");
            m_parentAdapter.PostSoapRequest("PTZCenter", sb.ToString(), System.TimeSpan.FromSeconds(2));
        }

        public bool HasZoomDirect()
        {
            return m_bAllowPTZ && m_bCanZoomDirect;
        }

        public bool HasMulticastEnabled()
        {
            return false;
        }

        public bool HasPanTiltJoystick()
        {
            return m_bAllowPTZ && m_bCanJoystick;
        }

        /// <summary>
        /// Each axis's direction comes from its sign, with zero counted as positive, and its speed
        /// from its magnitude written in invariant culture so the decimal separator is always '.'.
        /// Tilt is inverted: x=-0.4, y=0.2, z=0 gives pan -1 at 0.4, tilt -1 at 0.2, and zoom 1 at
        /// 0.
        /// </summary>
        public void SetPanTiltJoystick(float x, float y, float z)
        {
            Trace.WriteLine("x : " + x.ToString() + " - y : " + y.ToString());
            StringBuilder sb = new StringBuilder();
            sb.Append("<deviceId>");
            sb.Append(m_strGUID);
            sb.Append("</deviceId>");
            sb.Append("<ptzArgs>");
            sb.Append("<movement>");
            sb.Append("<name>pan</name>");
            sb.Append("<value>");
            if (x < 0)
            {
                sb.Append("-1");
            }
            else
            {
                sb.Append("1");
            }
            sb.Append("</value>");
            sb.Append("</movement>");
            sb.Append("<movement>");
            sb.Append("<name>tilt</name>");
            sb.Append("<value>");
            if (y < 0) // Pay attention to XProtect joystick reference
            {
                sb.Append("1");
            }
            else
            {
                sb.Append("-1");
            }
            sb.Append("</value>");
            sb.Append("</movement>");
            sb.Append("<movement>");
            sb.Append("<name>zoom</name>");
            sb.Append("<value>");
            if (z < 0)
            {
                sb.Append("-1");
            }
            else
            {
                sb.Append("1");
            }
            sb.Append("</value>");
            sb.Append("</movement>");

            sb.Append("<speed>");
            sb.Append("<name>pan</name>");
            sb.Append("<value>");
            sb.Append(Math.Abs(x).ToString(CultureInfo.InvariantCulture));
            sb.Append("</value>");
            sb.Append("</speed>");

            sb.Append("<speed>");
            sb.Append("<name>tilt</name>");
            sb.Append("<value>");
            sb.Append((Math.Abs(y).ToString(CultureInfo.InvariantCulture)));
            sb.Append("</value>");
            sb.Append("</speed>");

            sb.Append("<speed>");
            sb.Append("<name>zoom</name>");
            sb.Append("<value>");
            sb.Append((Math.Abs(z).ToString(CultureInfo.InvariantCulture)));
            sb.Append("</value>");
            sb.Append("</speed>");

            sb.Append("</ptzArgs>");
            Trace.WriteLine(sb.ToString());
            m_parentAdapter.PostSoapRequest("PTZMoveStart", sb.ToString(), System.TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Emits tilt before pan, each as a direction element followed by a speed element.
        /// </summary>
        internal string GetPTZRelativeDirString(int tiltdir, int tiltspeed, int pandir, int panspeed)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<movement><name>tilt</name><value>" + tiltdir.ToString() + "</value></movement>");
            sb.Append("<speed><name>tilt</name><value>" + tiltspeed.ToString() + "</value></speed>");
            sb.Append("<movement><name>pan</name><value>" + pandir.ToString() + "</value></movement>");
            sb.Append("<speed><name>pan</name><value>" + panspeed.ToString() + "</value></speed>");
            return sb.ToString();
        }

        /// <summary>
        /// Zoom speed is fixed at 1; only the direction varies.
        /// </summary>
        internal string GetPTZRelativeZoomString(int iZoomDir)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<movement><name>zoom</name><value>" + iZoomDir.ToString() + "</value></movement>");
            sb.Append("<speed><name>zoom</name><value>1</value></speed>");
            return sb.ToString();
        }

        /// <summary>
        /// North is tilt -1 and south tilt +1; west is pan -1 and east pan +1. An axis that does
        /// not move gets direction and speed 0, so W sends tilt 0/0 and pan -1/1. An unlisted
        /// direction returns without sending anything.
        /// </summary>
        public void SetPanTiltRelative(PTZRelativeDirection dir)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<deviceId>");
            sb.Append(m_strGUID);
            sb.Append("</deviceId>");
            sb.Append("<ptzArgs>");
            switch (dir)
            {
                case PTZRelativeDirection.NW:
                    sb.Append(GetPTZRelativeDirString(-1, 1, -1, 1));
                    break;
                case PTZRelativeDirection.W:
                    sb.Append(GetPTZRelativeDirString(0, 0, -1, 1));
                    break;
                case PTZRelativeDirection.SW:
                    sb.Append(GetPTZRelativeDirString(1, 1, -1, 1));
                    break;
                case PTZRelativeDirection.S:
                    sb.Append(GetPTZRelativeDirString(1, 1, 0, 0));
                    break;
                case PTZRelativeDirection.SE:
                    sb.Append(GetPTZRelativeDirString(1, 1, 1, 1));
                    break;
                case PTZRelativeDirection.E:
                    sb.Append(GetPTZRelativeDirString(0, 0, 1, 1));
                    break;
                case PTZRelativeDirection.NE:
                    sb.Append(GetPTZRelativeDirString(-1, 1, 1, 1));
                    break;
                case PTZRelativeDirection.N:
                    sb.Append(GetPTZRelativeDirString(-1, 1, 0, 0));
                    break;
                case PTZRelativeDirection.ZP:
                    sb.Append(GetPTZRelativeZoomString(1));
                    break;
                case PTZRelativeDirection.ZN:
                    sb.Append(GetPTZRelativeZoomString(-1));
                    break;
                default:
                    return;
            }
            // Appended after the movement elements, inside ptzArgs.
            sb.Append("<Normalized>false</Normalized>");
            sb.Append("</ptzArgs>");
            m_parentAdapter.PostSoapRequest("PTZMoveRelative", sb.ToString(), System.TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Reuses the "PTZCenter" request with the centre fixed at 500,500, the middle of the 1000
        /// frame. Zoom is divided by 1000, so 250 is sent as "0.25".
        /// </summary>
        public void SetZoomDirect(int zoom)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<deviceId>");
            sb.Append(m_strGUID);
            sb.Append("</deviceId>");
            sb.Append("<refWidth>1000</refWidth>");
            sb.Append("<refHeight>1000</refHeight>");
            sb.Append("<centerX>500</centerX>");
            sb.Append("<centerY>500</centerY>");
            sb.Append("<zoom>" + ((float)zoom / 1000).ToString(CultureInfo.InvariantCulture) + "</zoom>");
            m_parentAdapter.PostSoapRequest("PTZCenter", sb.ToString(), System.TimeSpan.FromSeconds(2));
        }

        /// <summary>
        /// Patrol is offered whenever the presets right is granted, whether or not any presets were
        /// parsed.
        /// </summary>
        public bool HasPTZPatrol()
        {
            return m_bAllowPresets;
        }

        /// <summary>
        /// Runs on a timer thread every five seconds while patrol is stopped, repeating the stop
        /// request.
        /// </summary>
        private void Patrolling_Tick(object sender, EventArgs e)
        {
            m_parentAdapter.StopPTZPatrol(this);
        }

        /// <summary>
        /// Any earlier timer is disposed first, so at most one exists. The stop request is then
        /// sent at once and repeated every five seconds because AutoReset is true.
        /// </summary>
        private void StopPatrol()
        {
            ResumePatrol();
            m_parentAdapter.StopPTZPatrol(this);
            m_StopPatrollingTimer = new System.Timers.Timer();
            m_StopPatrollingTimer.AutoReset = true;
            m_StopPatrollingTimer.Interval = 5000;//5 seconds
            m_StopPatrollingTimer.Elapsed += new ElapsedEventHandler(Patrolling_Tick);
            m_StopPatrollingTimer.Start();
        }

        /// <summary>
        /// Resuming sends nothing to the adapter; it only ends the repeated stop requests.
        /// </summary>
        private void ResumePatrol()
        {
            if (m_StopPatrollingTimer != null)
            {
                m_StopPatrollingTimer.Stop();
                m_StopPatrollingTimer.Dispose();
                m_StopPatrollingTimer = null;
            }
        }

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

        public int GetPTZPresetCount()
        {
            return m_presets.Count;
        }

        /// <summary>
        /// Offsets index presets in parse order. An offset outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetPTZPresetName(int offset)
        {
            return m_presetList[offset].GetDisplayName();
        }

        public void InvokePreset(int offset)
        {
            m_presetList[offset].Select();
        }

        public bool HasIrisAdjust()
        {
            return false;
        }

        public void SetIris(int iris)
        {
            throw new NotSupportedException();
        }

        public bool HasFocusAdjust()
        {
            return false;
        }

        public void SetFocus(int focus)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null rather than an empty sequence.
        /// </summary>
        public IEnumerable<ShutterSpeed> GetShutterSpeeds()
        {
            return null;
        }

        public void SetShutterSpeed(ShutterSpeed shutterspeed)
        {
            throw new NotSupportedException();
        }

        public bool HasShutterAdjust()
        {
            return false;
        }

        #endregion

        #region IDevice Members

        public bool IsEnabled()
        {
            return true;
        }

        #endregion

        #region IStreamer Members


        /// <summary>
        /// Returns the ID of the first speaker found while enumerating, or "" when there is none.
        /// GetMicrophoneGuid does the same for microphones.
        /// </summary>
        public string GetSpeakerGuid()
        {
            foreach (string key in m_speakers.Keys)
            {
                return m_speakers[key].GetID();
            }
            return "";
        }
        public string GetMicrophoneGuid()
        {
            foreach (string key in m_mics.Keys)
            {
                return m_mics[key].GetID();
            }
            return "";
        }

        /// <summary>
        /// A duplicate ID throws ArgumentException. AddSpeaker behaves the same way.
        /// </summary>
        internal void AddMic(IMicrophone iMicrophone)
        {
            m_mics.Add(iMicrophone.GetID(), iMicrophone);
        }

        internal void AddSpeaker(ISpeaker iSpeaker)
        {
            m_speakers.Add(iSpeaker.GetID(), iSpeaker);
        }

        public void ForceTokenUpdate()
        {
            m_parentAdapter.GetToken();
        }

        public string GetLiveUrl()
        {
            return "SNetDVMS://$user$@" + m_strServer + "/guid=" + m_strGUID + "&label=" + m_strDisplayName;
        }

        public string GetOcsUrl()
        {
            return "ocsguid://" + m_strGUID;
        }

        /// <summary>
        /// Playback, timeline and the dynamic live URL all reuse the live URL.
        /// </summary>
        public string GetPlaybackUrl()
        {
            return GetLiveUrl();
        }

        public string GetTimelineUrl()
        {
            return GetLiveUrl();
        }

        #endregion

        #region IPrivilegeProvider Members

        /// <summary>
        /// Answers only the "AuthTokens" key, and only once an adapter is set; every other case
        /// returns null.
        /// </summary>
        public string GetString(string key)
        {
            if (key == "AuthTokens" && m_parentAdapter != null)
            {
                return m_parentAdapter.GetTokenString();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// "anyPTZ" returns 1 regardless of the PTZ rights; any other key returns 0.
        /// </summary>
        public int GetValue(string key)
        {
            if (key == "anyPTZ")
            {
                return 1;
            }
            return 0;
        }

        #region IDynamicURLProvider Members
        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }

        public DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int millisecond)
        {
            throw new NotSupportedException();
        }

        #endregion

        public string GetPrivacyMask()
        {
            return "";
        }

        #region IOutputDesc Members

        /// <summary>
        /// An out-of-range offset returns null here, whereas GetPTZPresetName throws in the same
        /// case.
        /// </summary>
        public IOutputAlert GetAlert(int offset)
        {
            if(offset < 0 || offset >= _outputAlerts.Count)
            {
                return null;
            }
            else
            {
                return _outputAlerts[offset];
            }
        }

        public int OutputCount
        {
            get { return _outputAlerts.Count; }
        }

        #endregion

        #region IQueryDefRecordingSettings Members

        /// <summary>
        /// Default is 30000 ms before Parse, and after Parse the adapter's configured seconds times
        /// 1000.
        /// </summary>
        public int GetDefaultRecordingTimeMS()
        {
            return (int)_defaultRecordingTime.TotalMilliseconds;
        }

        #endregion

        #region ITriggerHost Members

        public IEnumerable<ITrigger> Triggers()
        {
            return _triggers.Values;
        }

        /// <summary>
        /// Both methods enumerate the trigger map's Values in its own order. GetTrigger throws
        /// ArgumentOutOfRangeException for an offset outside 0..TriggerCount()-1.
        /// </summary>
        public int TriggerCount()
        {
            return Triggers().Count();
        }

        public ITrigger GetTrigger(int offset)
        {
            return Triggers().ElementAt(offset);
        }
        #endregion
    }
}
