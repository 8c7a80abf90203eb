/*
 * Connects a client to a networked video recording system and drives it over HTTP. Login fetches a
 * system-info XML document, parses each engine in it into cameras, devices, microphones, speakers,
 * alerts, triggers and recipients, and stores them in dictionaries keyed by ID. It then gets a
 * session token, either by a SOAP Login call or from a shared memory-mapped file, and starts a
 * 220-second timer that keeps the token fresh. Commands such as PTZ moves, relay pulses, event
 * triggers and recording are built as SOAP envelope strings that carry the token, and PostRequest
 * posts them to a host's command service. Optional per-engine status listeners and a NetMatrix
 * listener route incoming events to alerts or to recipient subscribers. Login must run first,
 * because it sets the master server, credentials, token and namespace manager; Logout releases the
 * token and stops the listeners and timers.
 */
using System;
using System.Xml;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Diagnostics;

using NetDVMSLayoutParser;
using Ocularis;
using DortaVo;
using System.Net.Cache;

namespace NetDVMSAdapter
{
    /// <summary>
    /// One instance holds the full state of one login and serves many client-facing interfaces at
    /// once, so every interface sees the same cameras, token and listeners.
    /// </summary>
    public class NetDVMSAdapterImpl : INVRAdapter, ILayoutServer, NetDVMSLayoutParser.ISoapHandler, INetMatrixHandler, IInfoDispatcher, IEltarelProvider, ISimpleNVRInterface, IMMFProvider, IErrorNotify, INVRAdapter2
    {
        /// <summary>
        /// One record is made per engine node that parses cleanly. Login later uses these records
        /// to create one status listener and three system alerts for each engine.
        /// </summary>
        class NetDVMSEngineDef
        {
            public string m_strHost;
            public int m_iPort;
            public string m_strName;
            public string m_strGuid;
        }

        /// <summary>
        /// Created fresh by each Login, started and stopped by ActivateView as layouts change, and
        /// unsubscribed and stopped by Logout.
        /// </summary>
        NetDVMSLayoutParser.NetMatrixImpl m_matrixListener;

        /// <summary>
        /// Only one of the two timers is started per Login. m_Tokentimer is used in normal token
        /// mode and refreshes by calling GetToken. m_timerMMF is used otherwise and re-reads the
        /// token from the shared memory-mapped file.
        /// </summary>
        System.Timers.Timer m_Tokentimer;
        System.Timers.Timer m_timerMMF;

        /// <summary>
        /// The host:port passed to Login. It is the target of StartRecording, of GetToken and
        /// ReleaseToken, and of every PostRequest overload that takes no server argument.
        /// </summary>
        string m_strMasterServer;
        string m_strUsername;
        /// <summary>
        /// Embedded verbatim in every SOAP command. GetToken or the memory-mapped-file lookup
        /// replaces it, and a failed file lookup sets it to an empty string.
        /// </summary>
        string m_strToken;
        /// <summary>
        /// ParseEngine overwrites this for each engine, so after parsing it holds the last engine's
        /// guid. That guid is the key used to find this system's token in the memory-mapped file.
        /// </summary>
        string m_strGuid;
        /// <summary>
        /// Set to 1 only when the system-info fetch fails; GetErrorCode reports it.
        /// </summary>
        int m_iErrorCode;

        /// <summary>
        /// Set by CreateCredentialCache during Login and attached to every systeminfo and command
        /// request made afterwards.
        /// </summary>
        ICredentials m_credits;

        /// <summary>
        /// Built on the system-info document's name table with "soap" and "server" prefixes. It is
        /// handed to layout loading and exposed through GetNamespaceManager.
        /// </summary>
        XmlNamespaceManager m_nsManager;

        NetDVMSLayoutGroup m_rootLayout;
        IUserRights m_userRights;

        OcularisSharedTools.MMFUtils m_mmfUtils;

        /// <summary>
        /// Both recording limits are overwritten by every engine ParseEngine handles, so the last
        /// engine's values win. m_iDefaultRecordingTimeSeconds supplies the duration for
        /// StartRecording(camera).
        /// </summary>
        internal int m_iDefaultRecordingTimeSeconds = 30;
        internal int m_iMaxRecordingTimeSeconds = 30;

        /// <summary>
        /// Camera keys are stored upper-cased by ParseCamera and looked up upper-cased by
        /// GetCameraById. The comparer is also case-insensitive, so "abc" and "ABC" reach the same
        /// entry.
        /// </summary>
        Dictionary<string, ICamera> m_cameras = new Dictionary<string, ICamera>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, ITrigger> m_triggers = new Dictionary<string, ITrigger>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// m_alerts holds what Alerts() exposes: manual camera alerts, global-event alerts and the
        /// per-engine system alerts. m_allalerts additionally holds every non-manual camera alert,
        /// so OnNewAlert can fire any known alert by guid.
        /// </summary>
        Dictionary<string, IAlert> m_alerts = new Dictionary<string, IAlert>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IAlert> m_allalerts = new Dictionary<string, IAlert>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IMicrophone> m_mics = new Dictionary<string, IMicrophone>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IRelay> m_relays = new Dictionary<string, IRelay>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, IInput> m_inputs = new Dictionary<string, IInput>(StringComparer.CurrentCultureIgnoreCase);
        Dictionary<string, ISpeaker> m_speakers = new Dictionary<string, ISpeaker>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// These two maps use the default comparer, so they are case-sensitive, unlike the device
        /// maps above. m_hardwareDeviceToCameras collects the camera guids listed under each device
        /// so that ParseEngine can attach the cameras after they are parsed.
        /// </summary>
        Dictionary<string, IHardwareDevice> m_hardwareDevices = new Dictionary<string, IHardwareDevice>();
        Dictionary<string, List<string>> m_hardwareDeviceToCameras = new Dictionary<string, List<string>>();

        /// <summary>
        /// One "host:port" entry is added per engine. GetEltarelData returns a copy of this list as
        /// AllServers.
        /// </summary>
        List<String> m_strHosts = new List<string>();

        List<NetDVMSEngineDef> m_engines = new List<NetDVMSEngineDef>();
        /// <summary>
        /// Filled only when EnableEvents was called before Login, with one listener per parsed
        /// engine.
        /// </summary>
        List<NetDVMSCentralListener> m_centrals = new List<NetDVMSCentralListener>();

        /// <summary>
        /// -1 means no NetMatrix listener is running. Any other value is the port the running
        /// listener was started on.
        /// </summary>
        int m_iLastNetMatrixPort = -1;
        string m_strMatrixPassword = "";

        /// <summary>
        /// Every command body is wrapped as m_soapStart + command element + m_soapEnd. The trailing
        /// blank line in m_soapEnd is sent as part of the POST body.
        /// </summary>
        const string m_soapStart = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>";
        const string m_soapEnd = "</soap:Body></soap:Envelope>\r\n\r\n";

        const String m_videoOS = "http://videoos.net/2/RecorderCommandService";
        /// <summary>
        /// The namespace used by the token-wrapping PostRequest overload. It is also registered as
        /// the "server" XPath prefix for reading Login responses.
        /// </summary>
        const string m_serverService = "http://videoos.net/2/ServerCommandService";

        /// <summary>
        /// UseMMF sets this before Login. It decides whether some product editions take their token
        /// from the shared memory-mapped file, and whether the event log is opened.
        /// </summary>
        private bool m_bUsingMMF = true;
        private bool m_bNormalTokenMode = true;

        /// <summary>
        /// ReleaseToken sets this to false; the next GetTokenString call then logs in again.
        /// </summary>
        private bool m_isValidToken = true;

        /// <summary>
        /// Holds the last failure message; GetErrorString returns it. Login, Detect,
        /// GetSystemInfoDoc and GetToken replace it when they fail.
        /// </summary>
        private string m_strError =
        "The system has encountered an unknown error.\r\n" +
        "If the problem persists please contact tech support.";

        /// <summary>
        /// ParseEngine replaces this default when an engine carries a productname attribute. The
        /// value is compared against fixed strings to choose the token mode and whether
        /// ReleaseToken posts a Logout.
        /// </summary>
        private string m_productName = "RC-C";

        public NetDVMSAdapterImpl()
        {
            Logger.WriteLine("Creating NetDVMAdapter Impl" + this.GetHashCode().ToString());
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Logger is already set when the
        /// constructor writes to it.
        /// </summary>
        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        /// <summary>
        /// PTZMoveStop goes to the camera's own recorder (m_strServer), not to the master. The call
        /// uses a 5-second timeout and keep-alive.
        /// </summary>
        public void StopPTZPatrol(NetDVMSCamera camera)
        {
            string request = m_soapStart;
            request += "<PTZMoveStop xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetCameraIDXml(camera);
            request += "</PTZMoveStop>";
            request += m_soapEnd;
            CheckReturn(PostRequest(camera.m_strServer, "PTZMoveStop", request, TimeSpan.FromSeconds(5), true));
        }

        void CreateCredentialCache(string host, string user, string pass, Authentication auth)
        {
            CredentialCache credsCache = new CredentialCache();
            if (auth == Authentication.Basic)
            {
                credsCache.Add(new Uri("http://" + host), "Basic", new NetworkCredential(user, pass));
                m_credits = credsCache;
            }
            else if (auth == Authentication.NTLM)
            {
                credsCache.Add(new Uri("http://" + host), "NTLM", new NetworkCredential(user, pass));
                credsCache.Add(new Uri("http://" + host), "Negotiate", new NetworkCredential(user, pass));
                m_credits = credsCache;
            }
            else
            {
                m_credits = CredentialCache.DefaultNetworkCredentials;
            }
        }

        /// <summary>
        /// Downloads /systeminfo.xml from the host with caching disabled both by the request cache
        /// policy and by a no-cache header. On any exception it stores the message, sets the error
        /// code to 1 and returns null, which Login treats as a failed login.
        /// </summary>
        XmlDocument GetSystemInfoDoc(string host, TimeSpan timeout)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + host + "/systeminfo.xml");
                request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.Proxy = GlobalProxySetting.m_httpWebRequest.Proxy;
                request.Headers.Set(HttpRequestHeader.CacheControl, "no-cache");
                request.KeepAlive = false;
                request.IfModifiedSince = DateTime.UtcNow.AddMinutes(-1000);
                request.Credentials = this.m_credits;
                request.AllowAutoRedirect = true;
                request.Timeout = (int)timeout.TotalMilliseconds;
                // PreAuthenticate lets later requests to the same URI send the credentials without
                // waiting for a 401 challenge.
                request.PreAuthenticate = true;
                var response = (HttpWebResponse)request.GetResponse();
                XmlDocument doc = new XmlDocument();
                doc.Load(response.GetResponseStream());

                // Closing both the stream and the response releases the underlying connection.
                response.GetResponseStream().Close();
                response.Close();
                return doc;
            }

            catch (Exception ex)
            {
                m_strError = ex.Message;
                m_iErrorCode = 1;
                Logger.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Engines are processed in document order and their results accumulate in the shared
        /// dictionaries. If ParseEngine throws, the loop stops, and engines after the failing one
        /// are not parsed.
        /// </summary>
        void ParseInfo(XmlDocument sysInfo)
        {
            foreach (XmlNode engine in sysInfo.SelectNodes("/methodresponse/engines/engine"))
            {
                ParseEngine(engine);
            }
        }

        /// <summary>
        /// Builds a new layout tree. Load is given this adapter and m_nsManager, so Login calls
        /// this only after the token and namespace manager exist.
        /// </summary>
        void ParseLayouts(XmlDocument sysInfo)
        {
            NetDVMSLayoutGroup rootdir = new NetDVMSLayoutGroup();
            rootdir.Load(this, m_nsManager);
            m_rootLayout = rootdir;
        }

        /// <summary>
        /// The first substring match wins, checked in the order Enterprise, Essential,
        /// Professional, Express; the check is case-sensitive. For example, "X Professional
        /// Express" becomes "Professional". With no match, m_productName keeps the raw attribute
        /// value that ParseEngine stored.
        /// </summary>
        void ProcessProductName(string fullName)
        {
            if (fullName.Contains("Enterprise"))
            {
                m_productName = "Enterprise";
            }
            else if (fullName.Contains("Essential"))
            {
                m_productName = "Essential";
            }
            else if (fullName.Contains("Professional"))
            {
                m_productName = "Professional";
            }
            else if (fullName.Contains("Express"))
            {
                m_productName = "Express";
            }
        }

        /// <summary>
        /// Reads one engine: recording limits, address and guid, then devices and cameras, then
        /// audio, speakers, global events, device mappings, recipients and user rights. The order
        /// matters because the later steps look up objects created by the earlier ones.
        /// </summary>
        void ParseEngine(XmlNode engineNode)
        {
            if (engineNode.Attributes["productname"] != null)
            {
                m_productName = engineNode.Attributes["productname"].Value;
                ProcessProductName(m_productName);
            }

            // A missing node raises NullReferenceException and bad text raises FormatException;
            // either way the default falls back to 30 seconds.
            try
            {
                m_iDefaultRecordingTimeSeconds = int.Parse(engineNode.SelectSingleNode("./defaultrecordingtimeseconds").InnerText);
            }
            catch (Exception)
            {
                m_iDefaultRecordingTimeSeconds = 30;
                Logger.WriteLine("Int could not parse the defaultrecordingtimeseconds");
            }

            try
            {
                // On a missing or unparsable value, the maximum falls back to 86400 seconds, which
                // is one day.
                m_iMaxRecordingTimeSeconds = int.Parse(engineNode.SelectSingleNode("./maximumrecordingtimeseconds").InnerText);
            }
            catch (Exception)
            {
                m_iMaxRecordingTimeSeconds = 86400;
                Logger.WriteLine("could not parse the maximumrecordingtimeseconds");
            }

            // Zero is treated the same as absent. Negative values pass through unchanged.
            if (m_iDefaultRecordingTimeSeconds == 0)
                m_iDefaultRecordingTimeSeconds = 30;

            if (m_iMaxRecordingTimeSeconds == 0)
                m_iMaxRecordingTimeSeconds = 86400;

            // The hostname, port and guid nodes are required. A missing one throws out of
            // ParseEngine, and Login logs that and continues with whatever was parsed before it.
            var strHost = engineNode.SelectSingleNode("./hostname").InnerText;
            var strPort = engineNode.SelectSingleNode("./port").InnerText;
            var guidNode = engineNode.SelectSingleNode("./guid");
            var strGuid = guidNode.InnerText;
            m_strGuid = strGuid;

            // The duplicate check runs after m_strGuid is set but before the engine is recorded.
            // The ArgumentException makes Login return Fail_Err with this message.
            if (engineNode.SelectSingleNode("./guid").Attributes["error"] != null && engineNode.SelectSingleNode("./guid").Attributes["error"].Value.ToString().CompareTo("duplicate") == 0)
            {
                throw new System.ArgumentException("The NetDVMS system has an incorrectly configured slave NVR");
            }

            string strHostPort = strHost + ":" + strPort;

            Logger.WriteLine("NetDvmsAdapter:ParseEngine- host: " + strHostPort + " guid: " + strGuid, LogLevels.LOGGER_DEBUG);
            // If the name attribute, port parse or master attribute fails, the error is only
            // logged. A failure before Add leaves the engine out of m_engines, so Login creates no
            // status listener for it, but its host and devices are still parsed below.
            try
            {
                string strEngine = engineNode.Attributes["name"].Value;

                NetDVMSEngineDef def = new NetDVMSEngineDef
                {
                    m_iPort = int.Parse(strPort),
                    m_strHost = strHost,
                    m_strName = strEngine,
                    m_strGuid = strGuid
                };
                m_engines.Add(def);

                bool bMaster = (engineNode.Attributes["master"].Value.CompareTo("yes") == 0);

                Logger.WriteLine("NetDvmsAdapter:ParseEngine - master: " + bMaster, LogLevels.LOGGER_DEBUG);
                
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            m_strHosts.Add(strHostPort);
            // When an engine lists no devices/device nodes, each camera is later wrapped in its
            // own hardware device.
            bool bOldStyleDevices = false;

            XmlNodeList hardwaredevices = engineNode.SelectNodes("./devices/device");
            if (hardwaredevices == null || hardwaredevices.Count == 0)
            {
                bOldStyleDevices = true;
            }
            else
            {
                foreach (XmlNode device in hardwaredevices)
                {
                    ParseHardwareDevice(device, strHostPort);
                }
            }
            foreach (XmlNode camera in engineNode.SelectNodes("./cameras/camera"))
            {
                ParseCamera(camera, strHostPort);
            }

            // The old-style branch walks every camera parsed so far, including cameras from
            // earlier engines. AddHardwareDevice skips IDs it already holds, so none are wrapped
            // twice.
            if (bOldStyleDevices)
            {
                foreach (KeyValuePair<string, ICamera> pair in m_cameras)
                {
                    AddHardwareDevice(pair.Value);
                }
            }
            else
            {
                // The device-based branch attaches cameras by the guids recorded in
                // ParseHardwareDevice. The indexer lookup ignores case. A listed guid with no
                // parsed camera throws KeyNotFoundException, which ends ParseEngine.
                foreach (KeyValuePair<string, IHardwareDevice> pair in this.m_hardwareDevices)
                {
                    if (m_hardwareDeviceToCameras.ContainsKey(pair.Key))
                    {
                        foreach (string cameraGuid in m_hardwareDeviceToCameras[pair.Key])
                        {
                            // The loop covers devices from all engines parsed so far, so the
                            // Contains check keeps a camera from being added to the same device
                            // again on later engines.
                            if (!pair.Value.GetCameras().Contains(this.m_cameras[cameraGuid]))
                            {
                                pair.Value.AddCamera(this.m_cameras[cameraGuid]);
                            }
                        }
                    }
                }
            }

            // Standalone audio and speaker devices are parsed before the device mappings, so
            // MapDevices can find both these and the ones that cameras created.
            foreach (XmlNode audioDevice in engineNode.SelectNodes("./audiodevices/audiodevice"))
            {
                ParseMicrophone(audioDevice);
            }

            foreach (XmlNode speaker in engineNode.SelectNodes("./speakerdevices/speakerdevice"))
            {
                ParseSpeaker(speaker);
            }

            foreach (XmlNode triggerNode in engineNode.SelectNodes("./globalevents/event"))
            {
                ParseGlobalTriggers(triggerNode, strHostPort);
            }

            // Mappings must run after cameras, microphones and speakers exist, because MapDevices
            // only looks them up.
            foreach (XmlNode deviceMap in engineNode.SelectNodes("./devicemappings/devicemapping"))
            {
                MapDevices(deviceMap);
            }

            ParseRecipients(engineNode);

            // get user rights
            try
            {
                // User rights come only from the engine marked master. A missing attribute or a
                // parse failure installs restrictive rights instead. If no engine is master,
                // m_userRights keeps whatever it held before.
                if (engineNode.Attributes["master"].Value == "yes")
                {
                    m_userRights = NetDVMSAdapter.UserRights.Parse(engineNode.SelectSingleNode("./userrights"));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error parsing user rights: " + ex.Message);
                m_userRights = NetDVMSAdapter.UserRights.CreateRestrictive();
                Logger.WriteLine(ex);
            }

        }

        /// <summary>
        /// device1 is a microphone or speaker guid and device2 is a camera guid. The microphone
        /// match is checked first. Any failure, such as a missing node, an unknown camera or a
        /// non-NetDVMSCamera entry, is logged and that mapping is skipped.
        /// </summary>
        void MapDevices(XmlNode devmap)
        {
            try
            {
                string guid1 = devmap.SelectSingleNode("./device1guid").InnerText.ToUpper();
                string guid2 = devmap.SelectSingleNode("./device2guid").InnerText.ToUpper();

                NetDVMSCamera camera = (NetDVMSCamera)m_cameras[guid2.ToUpper()];

                if (m_mics.ContainsKey(guid1))
                {
                    camera.AddMic(m_mics[guid1]);
                }
                else if (m_speakers.ContainsKey(guid1))
                {
                    camera.AddSpeaker(m_speakers[guid1]);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns null for an unknown ID. The upper-casing matches how ParseCamera stores keys. A
        /// null strId throws NullReferenceException.
        /// </summary>
        public ICamera GetCameraById(string strId)
        {
            if (m_cameras.ContainsKey(strId.ToUpper()) == false)
                return null;

            return m_cameras[strId.ToUpper()];
        }

        /// <summary>
        /// The synthesized device reuses the camera's ID and display name, and that ID is its key
        /// in m_hardwareDevices.
        /// </summary>
        void AddHardwareDevice(ICamera camera)
        {
            if (!m_hardwareDevices.ContainsKey(camera.GetID()))
            {
                NetDVMSHardwareDevice device = new NetDVMSHardwareDevice();
                device.Init(camera.GetDisplayName(), camera.GetID());
                device.AddCamera(camera);
                m_hardwareDevices.Add(camera.GetID(), device);
            }
        }

        /// <summary>
        /// If a device ID is seen again, the first device object is kept, but its camera-guid list
        /// is appended to. Repeated guids are absorbed later by the Contains check in ParseEngine.
        /// A device without a cameraguids node throws NullReferenceException.
        /// </summary>
        void ParseHardwareDevice(XmlNode device, string enginehost)
        {
            NetDVMSHardwareDevice camDevice = new NetDVMSHardwareDevice();
            camDevice.Parse(device);
            if (!m_hardwareDeviceToCameras.ContainsKey(camDevice.GetID()))
            {
                m_hardwareDeviceToCameras.Add(camDevice.GetID(), new List<string>());
            }
            XmlNode cameraGuids = device.SelectSingleNode("./cameraguids");
            foreach (XmlNode cameraGuid in cameraGuids.SelectNodes("./guid"))
            {
                m_hardwareDeviceToCameras[camDevice.GetID()].Add(cameraGuid.InnerText);
            }

            if (!m_hardwareDevices.ContainsKey(camDevice.GetID()))
            {
                m_hardwareDevices.Add(camDevice.GetID(), camDevice);
            }
        }

        /// <summary>
        /// Cameras, relays, microphones and speakers are added with Dictionary.Add, so a duplicate
        /// ID throws ArgumentException. Login catches that type and fails the login with the
        /// dictionary's message. Alerts are instead deduplicated by ID: the first one seen wins,
        /// and only manual ones are exposed through Alerts().
        /// </summary>
        void ParseCamera(XmlNode cameraNode, string engineHost)
        {
            var dvmsCamera = new NetDVMSCamera();
            if (dvmsCamera.Parse(cameraNode, this, engineHost) == true)
            {
                m_cameras.Add(dvmsCamera.GetID().ToUpper(), dvmsCamera);
                foreach (NetDVMSRelay relay in dvmsCamera.Relays())
                {
                    m_relays.Add(relay.GetID(), relay);
                }
                foreach (NetDVMSAlert alert in dvmsCamera.Alerts())
                {
                    if (!m_allalerts.ContainsKey(alert.GetID()))
                    {
                        if (alert.IsManual())
                            m_alerts.Add(alert.GetID(), alert);

                        m_allalerts.Add(alert.GetID(), alert);
                    }
                }
                foreach (NetDVMSMicrophone microphone in dvmsCamera.Mics())
                {
                    m_mics.Add(microphone.GetID(), microphone);
                }
                foreach (NetDVMSSpeaker speaker in dvmsCamera.Speakers())
                {
                    m_speakers.Add(speaker.GetID(), speaker);
                }
            }
        }

        void ParseMicrophone(XmlNode micNode)
        {
            NetDVMSMicrophone mic = new NetDVMSMicrophone();
            if (mic.Parse(micNode, this))
            {
                // A standalone microphone whose ID a camera already registered throws
                // ArgumentException here, which fails Login.
                m_mics.Add(mic.GetID(), mic);
            }
        }

        void ParseSpeaker(XmlNode speakerNode)
        {
            NetDVMSSpeaker speaker = new NetDVMSSpeaker();
            if (speaker.Parse(speakerNode, this))
            {
                m_speakers.Add(speaker.GetID(), speaker);
            }
        }

        /// <summary>
        /// The trigger's host is set before Parse. Its alert goes into both alert maps whatever the
        /// trigger type, while only MANUAL triggers are exposed through Triggers(). A duplicate
        /// alert ID throws ArgumentException and fails Login.
        /// </summary>
        void ParseGlobalTriggers(XmlNode triggerNode, string engineHost)
        {
            NetDVMSTrigger trigger = new NetDVMSTrigger();
            trigger.m_strTriggerHost = engineHost;
            if (trigger.Parse(triggerNode, this))
            {
                NetDVMSAlert alert = trigger.GetAlert();
                this.m_alerts.Add(alert.GetID(), alert);
                this.m_allalerts.Add(alert.GetID(), alert);
                if (trigger.m_type == NetDVMSTrigger.NetDVMSTriggerType.MANUAL)
                    m_triggers.Add(trigger.GetID(), trigger);
            }
        }

        public string GetURL(NetDVMSCamera camera)
        {
            return "SNetDVMS://" + m_strUsername + "@" + camera.m_strServer
                + "/guid=" + camera.GetID() + "&label=" + camera.GetDisplayName() + "&q=100";

        }

        /// <summary>
        /// Same shape as the camera URL but with its own scheme, with the ID as the only path
        /// segment and no query part.
        /// </summary>
        internal string GetURL(NetDVMSMicrophone mic)
        {
            return "SNetDVMSAudio://" + m_strUsername + "@" + mic.m_strServer
                + "/" + mic.GetID();
        }

        internal string GetURL(NetDVMSSpeaker speaker)
        {
            return "SNetDVMSSpeaker://" + m_strUsername + "@" + speaker.m_strServer
                + "/" + speaker.GetID();
        }

        public void SetRelay(NetDVMSRelay output, bool SetOpen)
        {

        }

        /// <summary>
        /// The current token is inserted as is, so an empty token produces
        /// "&lt;token&gt;&lt;/token&gt;".
        /// </summary>
        string GetTokenXml()
        {
            return "<token>" + m_strToken + "</token>";
        }

        /// <summary>
        /// Device IDs are sent lower-cased, while the camera dictionary stores upper-case keys;
        /// both output IDs and trigger IDs below follow the same rule.
        /// </summary>
        string GetCameraIDXml(NetDVMSCamera cam)
        {
            return "<deviceId>" + cam.GetID().ToLower() + "</deviceId>";
        }

        /// <summary>
        /// Presets are addressed by their display name, not by an ID.
        /// </summary>
        string GetPTZPresetIDXml(NetDVMSPTZPreset preset)
        {
            return "<presetName>" + preset.GetDisplayName() + "</presetName>";
        }

        string GetOutputIDXml(NetDVMSRelay output)
        {
            return "<deviceId>" + output.GetID().ToLower() + "</deviceId>";
        }

        string GetTriggerIDXml(NetDVMSTrigger trigger)
        {
            return "<eventId>" + trigger.GetID().ToLower() + "</eventId>";
        }

        string GetTriggerIDXml(NetDVMSAlert alert)
        {
            return "<eventId>" + alert.GetID().ToLower() + "</eventId>";
        }


        bool CheckReturn(string str)
        {
            return true;

        }

        /// <summary>
        /// A zero TimeSpan sends a duration of 0 microseconds.
        /// </summary>
        public void PulseRelay(NetDVMSRelay output)
        {
            PulseRelay(output, TimeSpan.FromTicks(0));
        }

        public void PulseRelay(NetDVMSRelay output, TimeSpan ts)
        {
            string request = m_soapStart;
            request += "<OutputTrigger xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetOutputIDXml(output);
            { // adding pulse duration
                // TotalMilliseconds is a double, so 1.5 s gives 1500 ms and "1500000". A
                // sub-millisecond part yields decimal text, formatted with the current culture's
                // decimal separator.
                request += "<duration><MicroSeconds>" + (ts.TotalMilliseconds * 1000).ToString() + "</MicroSeconds></duration>";
            }
            request += "</OutputTrigger>";
            request += m_soapEnd;
            // Relay pulses go to the engine that owns the output, not to the master.
            CheckReturn(PostRequest(output.EngineHost, "OutputTrigger", request, TimeSpan.FromSeconds(5), true));
        }

        /// <summary>
        /// Preset moves go to the camera's own recorder with a 5-second timeout.
        /// </summary>
        internal void SelectPTZPreset(NetDVMSCamera camera, NetDVMSPTZPreset preset)
        {
            string request = m_soapStart;
            request += "<PresetMoveTo xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetCameraIDXml(camera);
            request += GetPTZPresetIDXml(preset);
            request += "</PresetMoveTo>";
            request += m_soapEnd;
            CheckReturn(
                PostRequest(camera.m_strServer, "PresetMoveTo", request, TimeSpan.FromSeconds(5), true));
        }

        /// <summary>
        /// Each trigger is posted to the host recorded on it when it was parsed. The alert overload
        /// below does the same with the alert's own host.
        /// </summary>
        internal void ExecuteTrigger(NetDVMSTrigger trigger)
        {
            string request = m_soapStart;
            request += "<EventTrigger xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetTriggerIDXml(trigger);
            request += "</EventTrigger>";
            request += m_soapEnd;
            CheckReturn(PostRequest(trigger.m_strTriggerHost, "EventTrigger", request, TimeSpan.FromSeconds(5), true));
        }

        internal void ExecuteTrigger(NetDVMSAlert alert)
        {
            string request = m_soapStart;
            request += "<EventTrigger xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetTriggerIDXml(alert);
            request += "</EventTrigger>";
            request += m_soapEnd;
            CheckReturn(PostRequest(alert.m_strTriggerHost, "EventTrigger", request, TimeSpan.FromSeconds(5), true));
        }

        /// <summary>
        /// The duration comes from the last parsed engine; 30 seconds becomes "30000000"
        /// microseconds.
        /// </summary>
        public void StartRecording(NetDVMSCamera camera)
        {
            StartRecording(camera, TimeSpan.FromSeconds(m_iDefaultRecordingTimeSeconds));
        }

        internal void StartRecording(NetDVMSCamera camera, TimeSpan ts)
        {
            string request = m_soapStart;
            request += "<StartRecording xmlns=\"http://videoos.net/2/RecorderCommandService\">";
            request += GetTokenXml();
            request += GetCameraIDXml(camera);
            { // adding real recording duration
                request += "<recordingTimeMicroSeconds>" + (ts.TotalMilliseconds * 1000).ToString() + "</recordingTimeMicroSeconds>";
            }
            request += "</StartRecording>";
            request += m_soapEnd;
            // Unlike PTZ and relay commands, recording requests always go to the master server.
            CheckReturn(PostRequest(m_strMasterServer, "StartRecording", request, TimeSpan.FromSeconds(5), true));

        }


        /// <summary>
        /// Wraps a caller-supplied body in a command element carrying the server namespace and the
        /// token, then posts it to the master. For example, command "MatrixMonitorActivateCamera"
        /// yields &lt;MatrixMonitorActivateCamera
        /// xmlns=...&gt;&lt;token&gt;T&lt;/token&gt;body&lt;/MatrixMonitorActivateCamera&gt; inside
        /// the envelope.
        /// </summary>
        public string PostSoapRequest(string command, string request, TimeSpan timeout)
        {
            return PostRequest(command, request, timeout);
        }
        internal string PostRequest(string command, string request, TimeSpan timeout)
        {
            string xmlRequest = m_soapStart + "<" + command +
                                      " xmlns=\"http://videoos.net/2/ServerCommandService\"><token>" + m_strToken + "</token>" +
                                      request +
                                      "</" + command + "></soap:Body></soap:Envelope>\r\n\r\n";

            return PostRequest(m_strMasterServer, command, xmlRequest, timeout, true);
        }

        /// <summary>
        /// The caller supplies the whole envelope; it is posted unchanged to the master with
        /// keep-alive.
        /// </summary>
        public string PostRawSoapRequest(string command, string request, TimeSpan timeSpan)
        {
            return PostRawRequest(command, request, timeSpan);
        }

        public XmlNamespaceManager GetNamespaceManager()
        {
            return this.m_nsManager;
        }

        public string GetServerNS()
        {
            return m_serverService;
        }

        internal string PostRawRequest(string command, string request, TimeSpan timeSpan)
        {
            return PostRequest(m_strMasterServer, command, request, timeSpan, true);
        }

        /// <summary>
        /// Every command goes to /servercommandservice/servercommandservice.asmx on the given host.
        /// The SOAPAction header always uses the server-command namespace plus the command name,
        /// even when the body element declares the recorder namespace. It returns the response
        /// text, or "uri status" when the status description is not "OK", and null on any
        /// exception, including the WebException that HttpWebRequest raises for error statuses.
        /// </summary>
        internal string PostRequest(string server, string command, string request, TimeSpan timeout, bool keepAlive)
        {
            string temp = "";
            try
            {
                var httpReq = (HttpWebRequest)HttpWebRequest.Create("http://" + server + "/servercommandservice/servercommandservice.asmx");
                httpReq.Proxy = GlobalProxySetting.m_httpWebRequest.Proxy;
                httpReq.Credentials = m_credits;
                httpReq.AllowAutoRedirect = true;
                httpReq.Timeout = (int)timeout.TotalMilliseconds;
                httpReq.KeepAlive = keepAlive;
                httpReq.Method = "POST";
                httpReq.Headers.Add("SOAPAction", "\"http://videoos.net/2/ServerCommandService/" + command + "\"");
                // ASCII encoding replaces every non-ASCII character with '?'. ContentLength must
                // be set from the encoded bytes before the request stream is opened.
                byte[] reqBytes = System.Text.Encoding.ASCII.GetBytes(request);
                httpReq.ContentLength = reqBytes.Length;
                Stream reqStream = httpReq.GetRequestStream();
                reqStream.Write(reqBytes, 0, reqBytes.Length);
                reqStream.Close();

                var httpRes = (HttpWebResponse)httpReq.GetResponse();
                StreamReader sr = new StreamReader(httpRes.GetResponseStream());
                temp = sr.ReadToEnd();
                sr.Close();
                if (httpRes.StatusDescription != "OK")
                {
                    // The assignment inside the call makes the method return the URI and status
                    // text instead of the body.
                    Logger.WriteLine(temp = httpRes.ResponseUri + " " + httpRes.StatusDescription);
                }
                return temp;
            }

            catch (WebException whex)
            {
                if (whex.Response != null)
                    Logger.WriteLine("WebException-status code: " + ((HttpWebResponse)whex.Response).StatusCode + " Descrip: " + ((HttpWebResponse)whex.Response).StatusDescription);
                Logger.WriteLine("WebException-response: " + temp);
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return null;
            }

        }

        /// <summary>
        /// Sends a Login with the current token, which is empty on the first call, using a
        /// 30-second timeout and no keep-alive. On success it replaces m_strToken and returns true.
        /// A null response, malformed XML or a missing Token node (NullReferenceException) returns
        /// false and leaves the old token in place.
        /// </summary>
        public bool GetToken()
        {
            XmlDocument retDoc = new XmlDocument();
            string xmlreq = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body><Login xmlns=\"http://videoos.net/2/ServerCommandService\"><instanceId>aac3037b-0c4f-4ed7-a2b0-27c1eb6c5687</instanceId><currentToken>" + m_strToken + "</currentToken></Login></soap:Body></soap:Envelope>\r\n\r\n";
            string retDocStr = PostRequest(m_strMasterServer, "Login", xmlreq, TimeSpan.FromSeconds(30), false);

            try
            {
                if (retDocStr == null)
                {
                    Logger.WriteLine("******************* Failed Token Retrieval - master: " + m_strMasterServer + " *******************");
                    return false;
                }

                retDoc.LoadXml(retDocStr);

                XmlNamespaceManager localMan = new XmlNamespaceManager(retDoc.NameTable);
                localMan.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                localMan.AddNamespace("server", m_serverService);

                // The XPath uses the local namespace manager because the response elements live in
                // the server namespace under the SOAP envelope.
                XmlNode tokenNode = retDoc.SelectSingleNode("//soap:Envelope/soap:Body/server:LoginResponse/server:LoginResult/server:Token", localMan);

                m_strToken = tokenNode.InnerText;
                Logger.WriteLine(this.GetHashCode().ToString() + " Token Retrieved", LogLevels.LOGGER_DEBUG);
                return true;
            }
            catch (Exception ex)
            {
                m_strError = ex.Message;
                Logger.WriteLine(ex);
            }

            return false;
        }

        /// <summary>
        /// Callback for the status listeners. The guid lookup ignores case, and unknown guids are
        /// ignored.
        /// </summary>
        public void OnNewAlert(string strGuid, string strEvent)
        {
            if (m_allalerts.ContainsKey(strGuid))
            {
                ((NetDVMSAlert)m_allalerts[strGuid]).FireAlert();
            }
        }

        private bool IsValidIP(string addr)
        {
            if (string.IsNullOrEmpty(addr)) return false;

            System.Net.IPAddress tempAddress;
            if (!IPAddress.TryParse(addr, out tempAddress))
                return false;
            else
                return true;
        }

        private string GetIP(string host)
        {
            string[] parts = host.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 1 && IsValidIP(parts[0])) return parts[0];
            return "127.0.0.1";
        }

        /// <summary>
        /// For example, "host:80" gives 80, and "host" with no port gives 1237. short.Parse
        /// overflows above 32767, so "host:40000" is logged and also gives 1237.
        /// </summary>
        private int GetPort(string host)
        {
            string[] parts = host.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (parts.Length >= 2)
                    return short.Parse(parts[1]);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return 1237;
        }

        /// <summary>
        /// Strips a domain prefix: "DOMAIN\op" gives "op" and "op" stays "op". Empty entries are
        /// dropped, so "\op" also gives "op". Three or more parts return the input unchanged, and
        /// an empty string returns "".
        /// </summary>
        private string GetUser(string user)
        {
            string[] parts = user.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1) return parts[0];
            if (parts.Length == 2) return parts[1];
            return user;
        }
        /// <summary>
        /// Restarts every existing status listener with the given credentials. One listener failing
        /// is logged and does not stop the others.
        /// </summary>
        public void NetCentralLogin(string IP, int Port, string UserName, string Password)
        {
            foreach (NetDVMSCentralListener centralListener in m_centrals)
            {
                try
                {
                    centralListener.Start(UserName, Password);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
            }
        }

        public bool GetClientLogOffPrivilege(string username, string password, byte type)
        {
            return true;
        }


        public string GetErrorString()
        {
            return m_strError;
        }
        public int GetErrorCode()
        {
            return m_iErrorCode;
        }

        public string Protocol()
        {
            return m_productName;
        }

        /// <summary>
        /// Only the editions RC-P, Essential and Express post a Logout, and only when the token did
        /// not come from the memory-mapped file. The token is then marked invalid so GetTokenString
        /// logs in again on demand.
        /// </summary>
        private void ReleaseToken()
        {
            if (m_productName.Equals("RC-P") || m_productName.Equals("Essential") || m_productName.Equals("Express"))
            {
                if (!m_bUsingMMF)
                {
                    if (m_strToken.Length > 0)
                    {
                        string xmlreq = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body><Logout xmlns=\"http://videoos.net/2/XProtectCSServerCommand\"><instanceId>6f025b26-5c2a-492e-9f29-de468e48f8ad</instanceId><currentToken>" + m_strToken + "</currentToken></Logout></soap:Body></soap:Envelope>\r\n\r\n";
                        string retstr = PostRequest(m_strMasterServer, "Logout", xmlreq, TimeSpan.FromSeconds(30), false);
                        Trace.Write(retstr);
                    }
                    m_isValidToken = false;
                }
            }
        }

        /// <summary>
        /// The token is released first, while the master connection still exists, and then the
        /// master's connection group is closed. After that, listeners, the matrix listener and both
        /// timers are unsubscribed and stopped. Removing a handler with a new delegate instance
        /// works because delegates compare equal by target and method.
        /// </summary>
        public void Logout()
        {
            Logger.WriteLine("Logout", LogLevels.LOGGER_DEBUG);

            if (!string.IsNullOrEmpty(m_strMasterServer))
            {
                ReleaseToken();
                try
                {
                    ServicePoint st = ServicePointManager.FindServicePoint("http://" + m_strMasterServer, null);
                    if (null != st)
                        st.CloseConnectionGroup("");
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Error closing connection group on DS host " + m_strMasterServer + " : " + ex.Message);
                    Logger.WriteLine(ex);
                }

            }
            
            for (int iCentral = 0; iCentral < m_centrals.Count; iCentral++)
            {
                m_centrals[iCentral].OnEventReceived -= new NetDVMSCentralListener.EventReceived(this.OnNewAlert);
                m_centrals[iCentral].Stop();
                m_centrals[iCentral] = null;
            }
            m_centrals.Clear();

            if (m_matrixListener != null)
            {
                m_matrixListener.OnNewCommand -= new NetDVMSLayoutParser.NetMatrixImpl.NewCommand(OnNetMatrixCommand);
                m_matrixListener.Stop();
                m_matrixListener = null;
                // Resetting to -1 makes the next ActivateView start a listener from scratch.
                m_iLastNetMatrixPort = -1;
            }
            if (m_Tokentimer != null)
            {
                m_Tokentimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.m_timer_Elapsed);
                m_Tokentimer.Stop();
                m_Tokentimer.Close();
                m_Tokentimer.Dispose();
                m_Tokentimer = null;
            }

            if(m_timerMMF != null)
            {
                m_timerMMF.Elapsed -= new System.Timers.ElapsedEventHandler(m_timerMMF_Elapsed);
                m_timerMMF.Stop();
                m_timerMMF.Close();
                m_timerMMF.Dispose();
                m_timerMMF = null;
            }
        }

        /// <summary>
        /// Must be set through EnableEvents before Login, because only Login creates the status
        /// listeners. Nothing in this class clears it.
        /// </summary>
        bool m_bEventsEnabled = false;

        /// <summary>
        /// Uses built-in defaults for the port and the listener credentials.
        /// </summary>
        public void EnableEvents()
        {
            EnableEvents(1237, "admin", "123456");
        }

        /// <summary>
        /// Only stores the settings; the listeners are created and started by the next Login.
        /// </summary>
        public void EnableEvents(int netcentralport, string netcentraluser, string netcentralpassword)
        {
            m_bEventsEnabled = true;
            m_iNetcentralPort = netcentralport;
            m_strNetCentralPass = netcentralpassword;
            m_strNetCentralUser = netcentraluser;
        }

        /// <summary>
        /// Clears the object collections, then does the following in order: fetch system info,
        /// parse engines, choose the token source, load layouts, create status listeners, and start
        /// the refresh timer. Any step that returns Fail_Err skips the timer, so no refresh runs
        /// after a failed login.
        /// </summary>
        public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
        {
            try
            {
                m_engines.Clear();
                m_cameras.Clear();
                m_mics.Clear();
                m_speakers.Clear();
                m_alerts.Clear();
                m_recipients.Clear();
                m_relays.Clear();
                m_inputs.Clear();
                m_triggers.Clear();
                m_allalerts.Clear();
                m_hardwareDevices.Clear();
                m_hardwareDeviceToCameras.Clear();
                // The event log is opened only when the memory-mapped-file path may be used;
                // otherwise WriteToLog goes to Trace.
                if (m_bUsingMMF)
                {
                    OpenLog();
                }
                Logger.WriteLine("host: " + host + ", user: " + user + ", auth: " + auth);
                m_matrixListener = new NetDVMSLayoutParser.NetMatrixImpl();
                m_matrixListener.OnNewCommand += new NetDVMSLayoutParser.NetMatrixImpl.NewCommand(OnNetMatrixCommand);

                m_strUsername = user;
                m_strMasterServer = host;

                Logger.WriteLine("CreateCredentialCache(" + host + ")");
                CreateCredentialCache(host, user, pass, auth);

                Logger.WriteLine("GetSystemInfoDoc(" + host + ")");
                XmlDocument retDoc = GetSystemInfoDoc(host, timeout);

                if (retDoc == null)
                {
                    Trace.WriteLine("Can't get System info on: " + host);
                    Logger.WriteLine("Can't get System info on: " + host);
                    return LoginResult.Fail_Err;
                }


                Logger.WriteLine("create ns manager");
                // The namespace manager shares the system-info document's name table and is kept
                // for layout loading.
                m_nsManager = new XmlNamespaceManager(retDoc.NameTable);
                m_nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                m_nsManager.AddNamespace("server", m_serverService);

                try
                {
                    Logger.WriteLine("Parsing system info.");
                    ParseInfo(retDoc);
                    Logger.WriteLine("Parsing system complete.");
                }
                catch (ArgumentException ex)
                {
                    Logger.WriteLine(ex);
                    m_strError = ex.Message;
                    return LoginResult.Fail_Err;
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
                // Added additional check to revert back to Detect in case the token data is not available 
                // (i.e. not running under security context, so fail over to standard logic)
                m_bNormalTokenMode = (
                                            (!m_productName.Equals("RC-P") && !m_productName.Equals("Essential") && !m_productName.Equals("Express"))
                                            || (!m_bUsingMMF)
                                        );
                // For example, product "Enterprise" always uses the SOAP token, and "Express" uses
                // the memory-mapped file only while m_bUsingMMF is true.
                if (m_bNormalTokenMode)
                {
                    if (!GetToken())
                    {
                        m_strError = "Error retrieving token.";
                        Logger.WriteLine(m_strError);
                        return LoginResult.Fail_Err;
                    }
                }
                else
                {
                    // The file is searched with the last engine's guid and closed right after. A
                    // failed open empties the token and fails the login.
                    if (OpenMemoryMapFile())
                    {
                        m_strToken = GetTokenFromMMF(m_strGuid);
                        WriteToLog(Process.GetCurrentProcess().ProcessName + " got token for: " + m_strMasterServer);
                        m_mmfUtils.Destroy();
                    }
                    else
                    {
                        WriteToLog(Process.GetCurrentProcess().ProcessName + " failed to get token for: " + m_strMasterServer);
                        m_strToken = "";
                        return LoginResult.Fail_Err;
                    }
                }

                // Layouts load after the token exists, because layout loading is handed this
                // adapter.
                ParseLayouts(retDoc);

                // open a socket to each host to monitor any disconnects
                if (m_bEventsEnabled)
                {
                    // Each engine gets three system alerts whose IDs are the engine guid, a colon
                    // and a fixed constant. They go into both alert maps and onto the engine's
                    // listener. Two engines with the same guid would collide on Add, and the outer
                    // catch would fail the login.
                    foreach (NetDVMSEngineDef engine in m_engines)
                    {
                        NetDVMSCentralListener central = new NetDVMSCentralListener();

                        // create our empty alerts
                        NetDVMSAlert outOfDisk = new NetDVMSAlert();
                        outOfDisk.SetFires = true;
                        outOfDisk.SetHasHistory = false;
                        outOfDisk.Category = AlertCategory.SYSTEM;

                        outOfDisk.DisplayName = "Out of Disk Space on " + engine.m_strName + " [" + engine.m_strHost + "]";
                        outOfDisk.Guid = engine.m_strGuid + ":" + OcularisGuids.OUT_OF_DISKSPACE_GUID;
                        m_alerts.Add(outOfDisk.GetID(), outOfDisk);
                        m_allalerts.Add(outOfDisk.GetID(), outOfDisk);

                        central.m_outOfDiskSpaceAlert = outOfDisk;

                        NetDVMSAlert lostConnAlert = new NetDVMSAlert();
                        lostConnAlert.SetFires = true;
                        lostConnAlert.SetHasHistory = false;
                        lostConnAlert.Category = AlertCategory.SYSTEM;

                        lostConnAlert.DisplayName = "Lost Status Connection to " + engine.m_strName + " [" + engine.m_strHost + "]";
                        lostConnAlert.Guid = engine.m_strGuid + ":" + OcularisGuids.LOST_STATUS_CONNECTION;
                        m_alerts.Add(lostConnAlert.GetID(), lostConnAlert);
                        m_allalerts.Add(lostConnAlert.GetID(), lostConnAlert);

                        central.m_lostConnectionAlert = lostConnAlert;

                        NetDVMSAlert gotConnAlert = new NetDVMSAlert();
                        gotConnAlert.SetFires = true;
                        gotConnAlert.SetHasHistory = false;
                        gotConnAlert.Category = AlertCategory.SYSTEM;

                        gotConnAlert.DisplayName = "Got Status Connection to " + engine.m_strName + " [" + engine.m_strHost + "]";
                        gotConnAlert.Guid = engine.m_strGuid + ":" + OcularisGuids.GOT_STATUS_CONNECTION;
                        m_alerts.Add(gotConnAlert.GetID(), gotConnAlert);
                        m_allalerts.Add(gotConnAlert.GetID(), gotConnAlert);

                        central.m_gotConnectionAlert = gotConnAlert;

                        // The handler is attached before Start, so any event the listener reports
                        // after starting reaches OnNewAlert.
                        central.Port = m_iNetcentralPort;
                        central.Host = engine.m_strHost;
                        central.OnEventReceived += new NetDVMSCentralListener.EventReceived(OnNewAlert);
                        m_centrals.Add(central);
                        central.Start(m_strNetCentralUser, m_strNetCentralPass);
                    }
                }


            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);

                m_strError = ex.Message;
                return LoginResult.Fail_Err;
            }

            // again added additional check in case token is not retrievable from token data.
            if (m_bNormalTokenMode)
            {
                // The token is refreshed every 220 seconds. AutoReset makes the timer repeat until
                // Logout disposes it.
                m_Tokentimer = new System.Timers.Timer(TimeSpan.FromSeconds(220).TotalMilliseconds);
                m_Tokentimer.AutoReset = true;
                m_Tokentimer.Elapsed += new System.Timers.ElapsedEventHandler(this.m_timer_Elapsed);
                m_Tokentimer.Start();
            }
            else
            {
                m_timerMMF = new System.Timers.Timer(TimeSpan.FromSeconds(220).TotalMilliseconds);
                m_timerMMF.AutoReset = true;
                m_timerMMF.Elapsed += new System.Timers.ElapsedEventHandler(this.m_timerMMF_Elapsed);
                m_timerMMF.Start();
            }
            Logger.WriteLine("success");
            return LoginResult.Success;
        }
        /// <summary>
        /// Opens the named shared map and mutex. On success the handle stays open, and the caller
        /// must read the entries and then call Destroy. On failure it destroys the handle itself
        /// and returns false.
        /// </summary>
        private bool OpenMemoryMapFile()
        {
            m_mmfUtils = new OcularisSharedTools.MMFUtils("TOKENMMF", "MMFMutex");
            if (m_mmfUtils.OpenMemoryMapFile())
            {
                m_mmfUtils.CreateMutex();
                return true;
            }
            m_mmfUtils.Destroy();
            return false;
        }

        /// <summary>
        /// Stopping the timer keeps a slow lookup from overlapping with the next elapsed event; the
        /// timer restarts after every outcome. Any failure empties the token, so commands carry an
        /// empty token until the next successful read.
        /// </summary>
        private void m_timerMMF_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //stop the timer until it completes
            m_timerMMF.Stop();
            string strOutput;
            try
            {
                if (OpenMemoryMapFile())
                {
                    m_strToken = GetTokenFromMMF(m_strGuid);
                    m_mmfUtils.Destroy();
                    WriteToLog(Process.GetCurrentProcess().ProcessName + " got token for: " + m_strMasterServer);
                }
                else
                {
                    m_strToken = "";
                    WriteToLog(Process.GetCurrentProcess().ProcessName + " failed to get token for: " + m_strMasterServer);
                }
            }
            catch (Exception ex)
            {
                m_strToken = "";
                strOutput = Process.GetCurrentProcess().ProcessName + ": Exception occurred while getting token for: " + m_strMasterServer + ". Exception: " + ex.Message;
                WriteToLog(strOutput);
            }
            m_timerMMF.Start();
        }

        /// <summary>
        /// Takes effect at the next Login, where the token mode is chosen.
        /// </summary>
        public void UseMMF(bool bUse)
        {
            m_bUsingMMF = bUse;
        }

        /// <summary>
        /// Entries have the form "guid&amp;token", and the last matching entry wins. For example,
        /// "A&amp;t1" and "B&amp;t2" with guid "B" give "t2", and no match gives "".
        /// </summary>
        private string GetTokenFromMMF(string guid)
        {
            string strToken = "";
            List<string> entries = new List<string>();
            entries = m_mmfUtils.GetCurrentEntries();
            foreach(string entry in entries)
            {
                string[] parts = entry.Split(new char[] { '&' });
                if (parts[0].CompareTo(guid) == 0)
                {
                    strToken = parts[1];
                }
            } 
            return strToken;
        }

        /// <summary>
        /// Created lazily by OpenLog. WriteToLog falls back to Trace while it is null.
        /// </summary>
        EventLog _TokenBrokerEventLog;
        private void OpenLog()
        {
            if (_TokenBrokerEventLog == null)
            {
                _TokenBrokerEventLog = new EventLog();
                _TokenBrokerEventLog.Source = "TokenBrokerEventSource";
                _TokenBrokerEventLog.Log = "TokenBrokerEventLog";
            }

        }

        private void WriteToLog(string strMsg)
        {
            if (_TokenBrokerEventLog != null)
            {
                _TokenBrokerEventLog.WriteEntry(strMsg);
            }
            else
            {
                Trace.WriteLine(strMsg);
            }
        }

        /// <summary>
        /// Counts refresh ticks between log flushes.
        /// </summary>
        int iFlushCounter = 0;

        /// <summary>
        /// A failed refresh is retried once after 100 ms, and the retry's result is not checked.
        /// The post-increment test is true when the counter holds 101, so a flush happens on every
        /// 102nd tick, about every 22440 seconds (roughly 6.2 hours) at 220 seconds per tick.
        /// </summary>
        private void m_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!GetToken())
            {
                System.Threading.Thread.Sleep(100);
                GetToken();
            } 
            if (iFlushCounter++ > 100)
            {
                Logger.WriteLine("Flushing Log(" + m_strMasterServer + ") ", LogLevels.LOGGER_DEBUG);
                Logger.FlushToLog();
                iFlushCounter = 0;
            }
        }

        /// <summary>
        /// These return live dictionary value views, so a later Login clearing the maps also
        /// empties what callers hold.
        /// </summary>
        public IEnumerable<ICamera> Cameras() 
        {
            return m_cameras.Values;
        }
        public IEnumerable<IHardwareDevice> HardwareDevices()
        {
            return m_hardwareDevices.Values;
        }

        public IEnumerable<IMicrophone> Mics() 
        {
            return m_mics.Values;
        }

        public IEnumerable<ISpeaker> Speakers() 
        {
            return m_speakers.Values;
        }

        public IEnumerable<IInput> Inputs() 
        {
            return m_inputs.Values;
        }

        public IEnumerable<IRelay> Relays() 
        {
            return m_relays.Values;
        }

        public IEnumerable<ITrigger> Triggers() 
        {
            return m_triggers.Values;
        }

        public IEnumerable<IAlert> Alerts() 
        {
            return m_alerts.Values;
        }

        /// <summary>
        /// Probes /systeminfo.xml without credentials. Any successful response, or a 401 challenge,
        /// counts as a detected system. Other failures store the message together with the host.
        /// </summary>
        public bool Detect(string host, TimeSpan timeout)
        {
            try
            {
                Logger.WriteLine("Attempting to detect NDVM system at: " + host);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + host + "/systeminfo.xml");
                request.Proxy = GlobalProxySetting.m_httpWebRequest.Proxy;
                request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.Headers.Set(HttpRequestHeader.CacheControl, "no-cache");
                request.KeepAlive = false;
                request.AllowAutoRedirect = true;
                request.Timeout = (int)timeout.TotalMilliseconds;

                var response = (HttpWebResponse)request.GetResponse();

                response.GetResponseStream().Close();
                response.Close();

                Logger.WriteLine("NDVM system detected at: " + host);
                return true;
            }
            catch (WebException ex)
            {
                Logger.WriteLine("WebException: " + ex.Message + "(" + host + ")");
                var httpResponse = ex.Response as HttpWebResponse;

                if (httpResponse != null)
                {
                    // if we get a 401, ndvm wants a login.. this is still an ndvm server.
                    if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Logger.WriteLine("NDVM system detected at: " + host);
                        return true;
                    }
                }
                m_strError = ex.Message + "(" + host + ")";
            }

            catch (Exception ex)
            {
                Logger.WriteLine("Exception: " + ex.Message);
                m_strError = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Null until an engine marked master has been parsed.
        /// </summary>
        public IUserRights UserRights()
        {
            return m_userRights;
        }

        /// <summary>
        /// Returns a single entry. The host list is copied, so later logins do not change the
        /// returned AllServers; the token is whatever value is current at the time of the call.
        /// </summary>
        public IList<EltarelData> GetEltarelData()
        {
            List<EltarelData> ret = new List<EltarelData>(1);
            ret.Add(new EltarelData()
                {
                    MasterServer = m_strMasterServer, 
                    UserName = m_strUsername, 
                    Token = m_strToken, 
                    AllServers = new List<string>(m_strHosts).AsReadOnly()
                }
             );

            return ret;
        }

        // ILayoutServer
        public ILayoutGroup RootGroup()
        {
            return m_rootLayout;
        }
        /// <summary>
        /// Save and HasChanges require a completed ParseLayouts; before that m_rootLayout is null
        /// and they throw NullReferenceException.
        /// </summary>
        public void Save()
        {
            m_rootLayout.Save();
        }

        public LayoutDescription[] GetLayoutTypes()
        {
            return NetDVMSLayoutTemplate.GetLayoutTemplates();
        }

        public ContentDescription[] GetContentTypes()
        {
            return NetDVMSViewPort.GetContentTypes();
        }

        public bool HasChanges()
        {
            return m_rootLayout.Changed;
        }

        /// <summary>
        /// After ReleaseToken, this makes one GetToken attempt and then marks the token valid
        /// whether or not that attempt succeeded.
        /// </summary>
        public string GetTokenString()
        {
            if (!m_isValidToken)
            {
                GetToken();
                m_isValidToken = true;
            }
            return m_strToken;
        }

        /// <summary>
        /// Recipients use a case-sensitive dictionary. A duplicate recipient ID throws
        /// ArgumentException, which fails Login.
        /// </summary>
        void ParseRecipients(XmlNode engineNode)
        {
            foreach (XmlNode matNode in engineNode.SelectNodes("matrix/matrixmonitors/matrixmonitor"))
            {
                NetDVMSRecipient recip = new NetDVMSRecipient();
                if (recip.Parse(matNode, this))
                {
                    m_recipients.Add(recip.GetID(), recip);
                }
            }
        }

        // IMatrixHandler

        #region IMatrixHandler Members

        public void SendCamera(ICamera cam, IRecipient recipient)
        {
            // Only NetDVMSRecipient targets are handled; other recipient types are ignored. The
            // camera ID is sent with its stored casing, and the response is not examined.
            if(recipient is NetDVMSRecipient)
            {
                NetDVMSRecipient netDemoRecipient = (NetDVMSRecipient)recipient;
                string soapReq =
                    "<matrixMonitorId>"+netDemoRecipient.GetID()+"</matrixMonitorId>" +
                    "<deviceId>"+cam.GetID()+"</deviceId>";

                PostSoapRequest("MatrixMonitorActivateCamera", soapReq, TimeSpan.FromSeconds(5));
            }
        }

        public IEnumerable<IRecipient> Recipients()
        {
            return m_recipients.Values;
        }

        #endregion

        /// <summary>
        /// Uses the default case-sensitive comparer, unlike the camera and alert maps.
        /// </summary>
        Dictionary<string, IRecipient> m_recipients = new Dictionary<string, IRecipient>();

        #region IInfoDispatcher Members

        /// <summary>
        /// Raised by OnNetMatrixCommand when a NetMatrix command arrives with the matching
        /// password.
        /// </summary>
        public event InfoDispatchEvent OnMessageForRecipient;

        #endregion

        #region ISimpleNVRInterface Members


        public void StartPushVideo(int port)
        {
        }

        public void StopPushVideo()
        {
        }

        #endregion

        /// <summary>
        /// If the listener is already running on the new layout's port, only the password is
        /// updated. If it runs on another port, it is stopped and restarted on the new port. A
        /// layout that is not a matrix layout stops it. With no listener running, a matrix layout
        /// starts one. A layout that is not a NetDVMSLayout gives null and throws
        /// NullReferenceException at GetMatrixPass.
        /// </summary>
        public void ActivateView(Layout layout)
        {
            NetDVMSLayout netdvmsLayout = layout as NetDVMSLayoutParser.NetDVMSLayout;

            // The password is stored first, so OnNetMatrixCommand checks against the latest layout
            // even when the listener keeps running.
            m_strMatrixPassword = netdvmsLayout.GetMatrixPass();

            if (m_iLastNetMatrixPort != -1)
            {
                if (netdvmsLayout.IsNetMatrix())
                {
                    if (m_iLastNetMatrixPort != netdvmsLayout.GetMatrixPort())
                    {
                        m_matrixListener.Stop();
                        m_iLastNetMatrixPort = -1;
                    }
                    else
                    {
                        m_matrixListener.SetPassword(m_strMatrixPassword);
                        return;
                    }
                }
                else
                {
                    m_matrixListener.Stop();
                    m_iLastNetMatrixPort = -1;
                    return;
                }
            }

            if (netdvmsLayout.IsNetMatrix())
            {
                m_iLastNetMatrixPort = netdvmsLayout.GetMatrixPort();
                try
                {
                    m_matrixListener.Start(m_iLastNetMatrixPort, m_strMatrixPassword);
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    Logger.WriteLine(ex.Message);
                    // Socket failures are rethrown as NetMatrixHandlerException with the port in
                    // the message, keeping the socket error as the inner exception.
                    throw new NetMatrixHandlerException("Can't activate NetMatrix on port " + m_iLastNetMatrixPort.ToString() + ". Check to make sure that the port is not already in use.", ex);
                }
            }
        }

        /// <summary>
        /// Does nothing without subscribers. The password must match exactly. An unknown guid still
        /// raises a message, with a null camera.
        /// </summary>
        void OnNetMatrixCommand(string strPass, string strGuid)
        {
            if (OnMessageForRecipient == null)
                return;

            if (strPass.CompareTo(m_strMatrixPassword) == 0)
            {
                ICamera cam = GetCameraById(strGuid);
                RecipientMessage msg = new RecipientMessage { m_camera = cam };
                OnMessageForRecipient(msg);
            }

        }

        #region INetMatrixHandler Members
#pragma warning disable 67
        public event EventHandler<RecipientsEventArgs> RecipientsChanged;
#pragma warning restore 67
        #endregion

        #region IInfoDispatcher Members

        /// <summary>
        /// Returns the same value as Protocol(): an edition keyword, the raw productname, or the
        /// default "RC-C".
        /// </summary>
        public string ServerProductName() { return m_productName; }

        #endregion

        #region INVRAdapter Members


        /// <summary>
        /// The timeout is in seconds. The result is true for every LoginResult except Fail_Err.
        /// </summary>
        public bool Login(string host, string username, string password, Authentication auth, int timeout)
        {
            return !(Login(host, username, password, auth, TimeSpan.FromSeconds(timeout)) == LoginResult.Fail_Err);
        }

        /// <summary>
        /// Defaults for the status listeners; EnableEvents overwrites all three.
        /// </summary>
        int m_iNetcentralPort = 1237;
        string m_strNetCentralUser = "";
        string m_strNetCentralPass = "";

        public int GetCameraCount()
        {
            return m_cameras.Count;
        }

        /// <summary>
        /// Copies all cameras into an array on every call and indexes it in dictionary enumeration
        /// order. An offset outside 0..GetCameraCount()-1 throws IndexOutOfRangeException.
        /// </summary>
        public ICamera GetCamera(int cameraoffset)
        {
            return m_cameras.Values.ToArray()[cameraoffset];
        }

        #endregion

        #region INVRAdapter Members


        public void Shutdown()
        {
        }

        #endregion
   }
}
