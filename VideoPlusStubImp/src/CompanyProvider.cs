/*
 * Connects to an Ocularis server through OCAdapter on behalf of the INVRProvider interface: it
 * logs in, lists cameras, answers name, preset and status queries, and turns adapter updates into
 * CameraEvent notifications. Initialize must run first, because it creates the adapter and the
 * connection and camera maps that Login, FetchCamerasFromServer and Logout share. Login
 * authenticates and subscribes _adapter_OnOcularisUpdate. FetchCamerasFromServer then fills
 * cameraConnection, ConnectionCameraNames and myCamerasID, and every later camera lookup depends
 * on them. The update callback keeps camerasStatus, a cache of each camera's linked and recording
 * flags stamped with event times, which GetCameraStatus reads back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using VideoPlusInterface;
using Ocularis;
using OCAdapter;
using VideoPlusStubImp;
using log4net;

namespace VideoPlusStubImp
{
    public class CompanyProvider : INVRProvider
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private OCAdapter.OCAdapter _adapter=null;
        /// <summary>
        /// Camera ID to adapter camera object, rebuilt from scratch on every FetchCamerasFromServer
        /// call, so it holds only the latest fetch; it stays null until the first fetch, and
        /// preset, PTZ and recording calls read it.
        /// </summary>
        public Dictionary<String, ICamera> myCamerasID;
        /// <summary>
        /// Connection ID mapped to that connection's camera ID to display name table, filled by
        /// FetchCamerasFromServer and searched by GetCameraName.
        /// </summary>
        private Dictionary<string, Dictionary<String, String>> m_ConnectionCameraNames = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Stored by SetConfiguration; nothing else in this class reads it.
        /// </summary>
        private Dictionary<string, String> settings = null;
        private System.Timers.Timer stateTimer = new System.Timers.Timer();
        
        //general dictionaries
        private Dictionary<string, ConnectionParams> connectionInfoList;
        /// <summary>
        /// Cached status per camera ID, created lazily by the two Update methods when an event
        /// first mentions a camera.
        /// </summary>
        private Dictionary<string, CameraStatus> camerasStatus = new Dictionary<string, CameraStatus>();
        /// <summary>
        /// Camera ID to owning connection ID; Logout uses it to find which cameras belong to a
        /// connection, and GenerateVideoPanel reads it.
        /// </summary>
        private Dictionary<string, string> cameraConnection;
        private Dictionary<string, int> connection2User = new Dictionary<string, int>();
        #region INVRProvider Members

       /// <summary>
        /// This class contains the parameters for the connection to the remote server
        /// </summary>
        private class ConnectionParams
        {
            public String m_IPAddress;
            /// <summary>
            /// Stays 0 when the address string carries no ":port" suffix.
            /// </summary>
            public Int32 m_port = 0;
            public String m_User;
            public String m_Password;
            public string m_Domain;
            public string m_Authentication;
            public string ConnectionID;       
            public int userID;
        }

        /// <summary>
        /// This class contains the parameters for the camera status
        /// </summary>
        private class CameraStatus
        {
            public String cameraID;
            public String ConnectionID;
            public bool recording;
            public DateTime recordingStatusDate;
            public bool linked;
            public DateTime connectionStatusDate;

            /// <summary>
            /// The byte flags use different senses: link 0 means linked, while record 1 means
            /// recording. Both Update methods pass record 0, so a newly cached camera starts as not
            /// recording.
            /// </summary>
            public CameraStatus(string mycameraId, string aconnectionID, byte record, byte link, DateTime aconnectionOccuredDate, DateTime arecordingOccuredDate)
            {
                linked = (link == 0 ? true : false);
                recording = (record == 1 ? true : false);
                cameraID = mycameraId;
                ConnectionID = aconnectionID;
                connectionStatusDate = aconnectionOccuredDate;
                recordingStatusDate = arecordingOccuredDate;
            }
        }

       /// <summary>
        /// Initialize the component. This method is called when the camera region is created.
        /// </summary>
        public void Initialize()
        {
            // Initialize replaces the connection and camera maps but keeps an existing adapter;
            // camerasStatus is not cleared here, so cached statuses survive a second Initialize.
            connectionInfoList = new Dictionary<string, ConnectionParams>();
            ConnectionCameraNames = new Dictionary<string, Dictionary<string, string>>();
            cameraConnection = new Dictionary<string, string>();

            if (_adapter == null)
            {
               _adapter = new OCAdapter.OCAdapter(); 
            }
        }

      /// <summary>
        /// Destructor
      /// </summary>
        ~CompanyProvider()
        {
        }

       
        /// <summary>
        /// Writes the message to an attached debugger through the Win32 API; Login and the event
        /// handlers use it alongside log4net.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        [System.Runtime.InteropServices.DllImport("ole32.dll")]
        private static extern int RevokeDragDrop(IntPtr hwnd);

        public Dictionary<string, Dictionary<string, string>> ConnectionCameraNames { get => m_ConnectionCameraNames; set => m_ConnectionCameraNames = value; }

        public void SetConfiguration(Dictionary<string, string> configuration)
        {
            settings = configuration;
        }


        /// <summary>
        /// Splits "host:port" at the first colon, so "host:8080" gives address "host" and port
        /// 8080. Because the test is idx &gt; 0, a string starting with ":" is kept whole as the
        /// address with port 0.
        /// </summary>
        private ConnectionParams RegisterServer(string IPAddress, string User, string Password, string Domain, string Authentication)
        {
            ConnectionParams c_param = new ConnectionParams();
            int idx = IPAddress.IndexOf(":");
            if (idx > 0)
            {
                c_param.m_IPAddress= IPAddress.Substring(0,idx);
                // Convert.ToUInt16 throws FormatException for non-numeric text and
                // OverflowException above 65535. RegisterServer runs before the try in Login, so
                // these reach the caller.
                c_param.m_port = Convert.ToUInt16(IPAddress.Substring(idx+1, IPAddress.Length-idx-1));
            }
            else
            {
                c_param.m_IPAddress = IPAddress;
            }

            c_param.m_User = User;
            c_param.m_Password = Password;
            c_param.m_Domain = Domain;
            c_param.m_Authentication = Authentication;
            return c_param;
        }

        /// <summary>
        /// Searches every connection's table in turn and returns the first match, so a camera ID
        /// listed under two connections resolves to whichever table the enumeration reaches first;
        /// returns "" when no table has it.
        /// </summary>
        public String GetCameraName(string cameraID)
        {
            /// method that returns the name of the camera after the ID
            foreach (KeyValuePair<string, Dictionary<string, string>> pair in ConnectionCameraNames)
            {
                foreach (KeyValuePair<string, string> pairDictionary in pair.Value)
                {
                    if (pairDictionary.Key == cameraID) return pairDictionary.Value;
                }
            }
            return "";
        }


        public Boolean Login(String ConnectionID,
            String IPAddress,
            String User,
            String Password,
            string Domain,
            string Authentication)
        {
            Boolean ret = false;
            /// Register parameters to a structure for later use
            ConnectionParams c_param = RegisterServer(IPAddress, User, Password, Domain, Authentication);

            try
            {
                log.Debug("User  " + User);

                // The adapter receives the full address string, port included, and always uses
                // Windows authentication with a 60-second timeout; the Domain and Authentication
                // arguments are only kept in the stored ConnectionParams.
                if (_adapter.Login(IPAddress, User, Password, Ocularis.Authentication.windows, TimeSpan.FromSeconds(60)) == LoginResult.failed)
                {
                    log.Debug("Unable to Log in " + _adapter.GetErrorString());
                    OutputDebugString("Unable to Log in " + _adapter.GetErrorString());
                    return false;
                }


                // A repeated Login with the same ConnectionID replaces its stored parameters
                // instead of throwing on the duplicate key.
                if (connectionInfoList.ContainsKey(ConnectionID))
                {
                    connectionInfoList.Remove(ConnectionID);
                }
                connectionInfoList.Add(ConnectionID, c_param);
                // Subscribe to server events
                _adapter.SubscribeOcularisEvents();
                _adapter.SubscribeStatusUpdates();
                // Each successful Login adds one more subscription and each Logout removes one, so
                // two Logins on the same provider deliver every update twice until one Logout
                // runs.
                _adapter.OnOcularisUpdate += _adapter_OnOcularisUpdate;

                return true;
            }
            catch (Exception exc)
            {
                log.Debug(" Log Exception " + exc.Message);
                
                OutputDebugString(" Log Exception " + exc.Message);
                ret = false;
            }
            return (ret);
        }

       /// <summary>
        /// Callback function for system events 
       /// </summary>
       /// <param name="obj"></param>
        private void _adapter_OnOcularisUpdate(object obj)
        {
            
            bool isrecording = false;
            // Only the names "Recording Start" and "Recording Stop" produce an event string; any
            // other camera event name leaves it empty, so no status changes and no event is
            // raised.
            if (obj is OCAdapter.OCCameraEvent)
            {
                OCCameraEvent ev = (OCCameraEvent)obj;
                String eventString = "";
                
                switch (ev.Name)
                {
                    case "Recording Stop":
                        eventString = "RECORD STOP";
                        isrecording = false;
                        break;
                    case "Recording Start":
                        eventString = "RECORD START";
                        isrecording = true;
                        break;
                }
                String cameraID = "";

                /// update connection status date for this camera
                cameraID = ev.CameraID;
                if (CameraEvent != null && eventString!="")
                {
					DateTime EventOccurredDate = ev.OccurredTime;
					// The connection update runs first and creates the cache entry when missing,
					// with recordingStatusDate set to DateTime(0). The recording update that
					// follows then finds the entry and applies, because any real event time is
					// later than DateTime(0).
					UpdateCamerasConnectionStatus(cameraID, true, EventOccurredDate);
					UpdateCamerasRecordingStatus(cameraID, isrecording, EventOccurredDate);
					// Raised with the local time of handling, whereas the status branch below
					// passes the event's own converted time.
					CameraEvent(this, DateTime.Now, cameraID, eventString);
                }

            }

            if (obj is OCAdapter.OCSystemStatus)
            {
                OCSystemStatus ev = (OCSystemStatus)obj;
                DateTime eventTime = ev.GetLastUpdateTime();
                // The status time is converted to local time before it is compared with cached
                // dates and passed to listeners.
                DateTime EventOccurredDate = eventTime.ToLocalTime();
                String eventString = "";

                SystemState state = ev.GetStatus();
                String cameraGUID = ev.GetSystemGUID();

                try
                {
                    if (ev.GetSystemType() == SystemType.Camera)
                    {
                        OCCamera ic = _adapter.GetCameraById(cameraGUID) as OCCamera;

                        // Normal and Warning count as signal present, while Loss and hasProblem
                        // count as signal lost. Any other state leaves the flag false and the
                        // event string empty, so the camera is cached as unlinked but no event is
                        // raised.
                        switch (state)
                        {
                            case SystemState.Loss:
                                isrecording = false;
                                eventString = "SIGNAL STOP";
                                break;
                            case SystemState.Normal:
                                isrecording = true;
                                eventString = "SIGNAL START";
                                break;
                            case SystemState.Warning:
                                isrecording = true;
                                eventString = "SIGNAL START";
                                break;
                            case SystemState.hasProblem:
                                isrecording = false;
                                eventString = "SIGNAL STOP";
                                break;

                        }
                        String cameraID = "";
                        // When GetCameraById returns no OCCamera, the cast gives null and this
                        // call throws; the catch below discards that exception along with any
                        // other raised in this branch.
                        cameraID = ic.GetID();
                        // The state flag, although named for recording, is passed as the
                        // connection state; this branch never changes the cached recording flag.
                        UpdateCamerasConnectionStatus(cameraID, isrecording, EventOccurredDate);
                        if (CameraEvent != null && eventString!="")
                        {
                            CameraEvent(this, EventOccurredDate, cameraID , eventString);
                        }
                    }
                }
                catch (Exception ex)
                {

                }

            }
        }

        /// <summary>
        /// This method logs out the plug-in frol the current session
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <returns></returns>
        public Boolean Logout(String ConnectionID)
        {
            try
            {
                Boolean ret = true;
                // An unknown ConnectionID returns false and leaves every map untouched.
                if (connectionInfoList.ContainsKey(ConnectionID) == true)
                {
                    int userID = connectionInfoList[ConnectionID].userID;
                    ConnectionCameraNames.Remove(ConnectionID);
                    connectionInfoList.Remove(ConnectionID);
                    // Keys are gathered first and removed afterwards because a Dictionary cannot
                    // be modified while it is being enumerated. camerasStatus entries and
                    // myCamerasID are not touched here.
                    List<String> removeMeKeys = new List<String>();
                    foreach (KeyValuePair<string, string> pair in cameraConnection)
                    {
                        if (pair.Value == ConnectionID)
                        {
                            removeMeKeys.Add(pair.Key);
                        }
                    }

                    foreach (String key in removeMeKeys)
                    {
                        cameraConnection.Remove(key);
                    }

                    if (_adapter != null)
                    {
                        _adapter.OnOcularisUpdate -= new OCAdapter.OCAdapter.OnOcularisUpdateDelegate(_adapter_OnOcularisUpdate);
                    }

                    return ret;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Generate a new panel to be added to the IDS framework
        /// </summary>
        /// <param name="cameraID"></param>
        /// <returns></returns>
        public IVideoPanel GenerateVideoPanel(String cameraID)
        {
            // Hands the panel the camera's connection ID, not the camera ID; a camera that was
            // never fetched throws KeyNotFoundException here.
            return new CompanyVideoPanel(this, cameraConnection[cameraID]);
        }

        /// <summary>
        /// Returns all the cameras that exist in one connection
        /// </summary>
        /// <param name="ConnectionID"></param>
        /// <returns></returns>
        public Dictionary<string, String> FetchCamerasFromServer( String ConnectionID )
        {
          
            Dictionary<String, String> cameras = new Dictionary<String,String>();
            // Reassigned on every call, so cameras fetched for an earlier connection drop out of
            // the preset, PTZ and recording lookups.
            myCamerasID =new Dictionary<string,ICamera>();
            foreach (ICamera camera in _adapter.Cameras())
            {
                
                String cameraID = camera.GetID();
                cameras.Add(cameraID, camera.GetDisplayName());
                myCamerasID.Add(cameraID, camera);
                // Add throws ArgumentException when a camera ID is already mapped, for example
                // when the same connection is fetched twice without a Logout; cameras added before
                // the throw stay in the maps.
                cameraConnection.Add(cameraID, ConnectionID);
            }

            //add a dictionary for the cameras in the connection to be easier for GetCameraName
            ConnectionCameraNames.Add(ConnectionID, cameras);

            return cameras;
           
        }

        /// <summary>
        /// Timer callback that walks the registered connections
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer is disabled during the walk so that a slow pass cannot overlap the next
            // tick, and it is re-enabled afterwards.
            stateTimer.Enabled = false;

            foreach (KeyValuePair<String, ConnectionParams> camerasOnConnection in connectionInfoList)
            {
            }
            stateTimer.Enabled = true;
        }

     
        private delegate void OnUpdateReceivedCallback(object obj);

        
        private void UpdateCamerasRecordingStatus(string cameraID, bool recordingState, DateTime eventOccuredDate)
        {
            CameraStatus camStat;

            // The indexer below throws KeyNotFoundException for a camera never fetched; the
            // camera-event path avoids this because the connection update has already created the
            // entry.
            if (camerasStatus.ContainsKey(cameraID) == false)
            {
                // create the cached status for this camera
                string ConnectionID = cameraConnection[cameraID];
                camStat = new CameraStatus(cameraID, ConnectionID, 0, 0, new DateTime(0), eventOccuredDate);
                camerasStatus.Add(cameraID, camStat);

            }
            camStat = camerasStatus[cameraID];
            // The comparison is strict, so an event that is older than the cached one or carries
            // the same timestamp is ignored. With a cached 10:00:05, an event stamped 10:00:03
            // leaves the flag unchanged.
            if (camStat.recordingStatusDate < eventOccuredDate)
            {
                // mark the event as recording for this camera
                camStat.recording = recordingState;
                camStat.recordingStatusDate = eventOccuredDate;
                camerasStatus[cameraID] = camStat;
     
            }
           
        }

        
        private void UpdateCamerasConnectionStatus(string cameraID, bool connectionState, DateTime connectionStatus)
        {
            CameraStatus camStat = null;

            if (camerasStatus.ContainsKey(cameraID) == false)
            {
                // create the cached status for this camera
                string ConnectionID ="";
                if(cameraConnection.ContainsKey(cameraID)) ConnectionID = cameraConnection[cameraID];
                // A new entry takes this event's link state, with the connection date set to this event's time. If
                // the camera was never fetched, its connection ID is empty.
                camStat = new CameraStatus(cameraID, ConnectionID,0, connectionState ? (byte)0 : (byte)1, connectionStatus, new DateTime(0));
                camerasStatus.Add(cameraID, camStat);

            }
            camStat = camerasStatus[cameraID];

            // or if the data was taken after the cached status
            if (connectionStatus > camStat.connectionStatusDate)
            {
                // mark the event as linked for this camera
                camStat.linked = connectionState;
                camStat.connectionStatusDate = connectionStatus;
                camerasStatus[cameraID] = camStat;
            }
                       
            // If the connection is the same as the cached one
            if (connectionStatus == camStat.connectionStatusDate)
            {
                // and the cached value does not give the lost signal  
                if (connectionState != false)
                {
                    // overwrite the status
                    camerasStatus[cameraID] = camStat;
                }
            }
        }

       
        public Dictionary<string, String> GetCameraPresets(string cameraID)
        {
            ICamera cam;
            Dictionary<String, String> presets = new Dictionary<String, String>();

            // myCamerasID is null until FetchCamerasFromServer runs, so calling this method
            // earlier throws NullReferenceException.
            if (myCamerasID.ContainsKey(cameraID))
            {
                cam = myCamerasID[cameraID];
                // Blocks the calling thread, polling once a second, until the camera reports a
                // dynamic live URL; there is no time limit. It also assumes the stored camera is
                // an OCCamera, because the cast yields null otherwise.
                while ((cam as OCAdapter.OCCamera).GetDynamicLiveURL() == null)
                { System.Threading.Thread.Sleep(1000); }
                foreach (IPTZPreset preset in cam.PTZPresets())
                {
                    // Add throws ArgumentException if two presets report the same ID.
                    presets.Add(preset.GetID(), preset.GetDisplayName());
                }
            }
            return presets;
        }


        public bool HasPresets(string CameraID)
        {
            bool ret=false;
            // An unknown camera reports false instead of throwing.
            if (myCamerasID.ContainsKey(CameraID) == true)
            {
                ICamera ic = myCamerasID[CameraID];
                ret = ic.CanPTZ();
            }
            else ret = false;

            return ret;

        }
     
        public void StopRecording(string cameraID)
        {
            ICamera ic;

            if (myCamerasID.ContainsKey(cameraID) == true)
            {
                ic = myCamerasID[cameraID];
                // Unknown cameras and cameras that report they cannot record are skipped silently;
                // the call passes 0 where StartRecording passes 1000.
                if (ic.CanStartRecording() == true)
                {
                    ic.StartRecordingSimple(0);
                }
            }
        }

       
        public void StartRecording(string cameraID)
        {        
            
            bool ret = false;
            ICamera ic;

            if (myCamerasID.ContainsKey(cameraID) == true)
            {
                ic = myCamerasID[cameraID];
                if (ic.CanStartRecording() == true)
                {
                    // Runs only when the camera is in the latest fetch and reports that it can
                    // record; otherwise the call is a no-op.
                    ic.StartRecordingSimple(1000);
                }
            }
        }
       
        public String GetCameraRelativeID(string cameraName, ref string connectionID)
        {
            String relativeID = "";
            return "";
        }

        public bool HasMicrophone(string camera)
        {
            return true;
        }

      
        public void SetVolume(float value)
        {
         
        }

        public void Mute(bool toMute)
        {
        }

        /// <summary>
        /// Leaves both ref arguments unchanged when no event has cached a status for the camera, so
        /// callers see whatever values they passed in.
        /// </summary>
        public void GetCameraStatus(string cameraID, ref bool recordingState, ref bool connectionState)
        {
            if (camerasStatus.ContainsKey(cameraID) == true)
            {
                CameraStatus camStat = camerasStatus[cameraID];
                recordingState = camStat.recording;
                connectionState = camStat.linked;
            }
        }


        public event CameraEventDelegate CameraEvent;
       
        /// <summary>
        /// Returns -1 for an unknown connection; a known connection returns the userID held in its
        /// stored ConnectionParams.
        /// </summary>
        public int GetUserByConnection(string connectionID)
        {
            if (connectionInfoList.ContainsKey(connectionID))
            {
                return connectionInfoList[connectionID].userID;
            }
            return -1;
        }

        #endregion
    }
}
