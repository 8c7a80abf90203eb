/*
 * Implements INVRProvider on the Milestone SDK. Login registers each NVR address with the SDK
 * environment under a caller-chosen connection ID and logs in; the first successful login opens
 * one shared Central status connection, whose device events keep a per-camera link flag and raise
 * CameraEvent. FetchCamerasFromServer then walks the SDK configuration tree for the servers mapped
 * to that connection and fills shared camera, microphone and preset dictionaries keyed by camera
 * object ID string. The panel, preset, recording and status methods look cameras up in those
 * dictionaries, so they depend on Login and FetchCamerasFromServer having run. Logout removes the
 * connection's cameras, panels and address mappings, and closes Central when no other connection
 * is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Login;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using System.Net;
using VideoPlusInterface;
using System.Reflection;
using log4net;
using VideoOS.Platform.SDK.Proxy.Central;
using VideoOS.Platform.SDK.Config;

namespace VPlusMilestoneImp
{
   public class MilestoneProvider : INVRProvider
    {


       private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
       /// <summary>
       /// Connection ID to the management service URI registered with the SDK; Logout reads it to
       /// log out and remove that server.
       /// </summary>
       Dictionary<string, System.Uri> NVRUris = new Dictionary<string, System.Uri>();
       /// <summary>
       /// Camera object ID string to its SDK item, across all connections; GetFQID and the
       /// recording commands read from it.
       /// </summary>
       Dictionary<string, VideoOS.Platform.Item> allCameras = new Dictionary<string, VideoOS.Platform.Item>();
       /// <summary>
       /// Connection ID to a map of camera object ID to camera name; GetCameraName1 searches it to
       /// find which connection owns a camera.
       /// </summary>
       Dictionary<string, Dictionary<string, string>> m_ConnectionCameraNames = new Dictionary<string, Dictionary<string, string>>();
       public Dictionary<string, Dictionary<string, string>> ConnectionCameraNames
       {
           get { return m_ConnectionCameraNames; }
           set { m_ConnectionCameraNames = value; }
       }

        /// <summary>
        /// Each generated panel and the connection it belongs to, so that Logout can close the
        /// panels of one connection.
        /// </summary>
        Dictionary<IVideoPanel, string> mPanelList = new Dictionary<IVideoPanel, string>();
        String hostManagementService;
        System.Uri myURI;
        /// <summary>
        /// Host part of the login address (from GetOnlyIP) to connection ID. FetchCamerasFromServer
        /// matches server names and hostnames against the keys, and Logout checks the values to see
        /// whether other connections remain.
        /// </summary>
        Dictionary<string, string> NVRUniqueID = new Dictionary<string, string>();
        /// <summary>
        /// Camera object ID to a microphone item related to that camera, filled by FindAllCameras.
        /// </summary>
        public Dictionary<string, VideoOS.Platform.Item> microphoneID = new Dictionary<string, VideoOS.Platform.Item>();

        /// <summary>
        /// Camera object ID to a map of preset object ID to (preset name, preset FQID); a camera
        /// gets an entry only when it has at least one child item.
        /// </summary>
        Dictionary<string, Dictionary<string, KeyValuePair<string, VideoOS.Platform.FQID>>> CameraPresets = new Dictionary<string, Dictionary<string, KeyValuePair<string, VideoOS.Platform.FQID>>>();
        /// <summary>
        /// Scratch map replaced for each camera in FindAllCameras before it is stored in
        /// CameraPresets.
        /// </summary>
        Dictionary<string, KeyValuePair<string, VideoOS.Platform.FQID>> myCameraPresets;
        /// <summary>
        /// One Central status connection shared by all logins; it is created on the first
        /// successful login and closed by the last logout.
        /// </summary>
        VideoOS.Platform.SDK.Proxy.Central.Central _central;
        /// <summary>
        /// Ends up holding the name of the last recorder processed by FetchCamerasFromServer.
        /// </summary>
        string ServerName;

        /// <summary>
        /// Per-camera state for GetCameraStatus; linked follows Central device status and events,
        /// and recording is only ever set to false in the code shown.
        /// </summary>
        class CameraStatus
        {
            public string cameraID;
            public bool recording;
            public bool linked;
            public CameraStatus(string id, bool record, bool link)
            {
                linked = link;
                recording = record;
                cameraID = id;
            }
        }
        /// <summary>
        /// Device GUID string to its CameraStatus. InitCentral seeds it, device events update it,
        /// and it is cleared when the last connection logs out.
        /// </summary>
        Dictionary<string, CameraStatus> camerasStatus = new Dictionary<string, CameraStatus>();

        /// <summary>
        /// Returns the camera's name, or an empty string when no connection lists the camera.
        /// </summary>
        public string GetCameraName(string cameraID)
        {
            string c = "";
            return GetCameraName1(cameraID, ref c);
        }
       
        /// <summary>
        /// Searches the connections in dictionary order and returns the first match. The connection
        /// argument is set only when a match is found; otherwise it keeps its value and the method
        /// returns an empty string.
        /// </summary>
        private string GetCameraName1(string cameraID, ref string connection)
        {
            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in ConnectionCameraNames)
            {

                Dictionary<string, string> connCameras = kvp.Value;
                if (connCameras.ContainsKey(cameraID))
                {
                    connection = kvp.Key;
                    return connCameras[cameraID];
                }
            }
            return "";
        }

        public event CameraEventDelegate CameraEvent;

        /// <summary>
        /// Initializes the SDK environment that RegisterServer and Login then use.
        /// </summary>
        public void Initialize()
        {
            log.Info("MilestoneProvider Initialze called,");
           VideoOS.Platform.SDK.Environment.Initialize();
           log.Info("MilestoneProvider Initialzed");
          
        }

        /// <summary>
        /// The configuration passed in is ignored.
        /// </summary>
        public void SetConfiguration(Dictionary<string, string> configuration)
        {
        }

        //register the server
        private void RegisterServer(string connectionID,string IPAddress, string User, string Password, string Domain, string Authentication)
        {

            hostManagementService = "http://" + IPAddress;

            if (hostManagementService.StartsWith("http://") == false)
                hostManagementService = "http://" + hostManagementService;

            myURI = new Uri(hostManagementService);

            CredentialCache cc = new CredentialCache();


            // The scheme check ignores case: "basic" selects Basic credentials and any other value
            // selects Negotiate.
            if (Authentication.ToLower() == "basic")
            {

                cc = Util.BuildCredentialCache(myURI, User, Password, "Basic");

                VideoOS.Platform.SDK.Environment.AddServer(myURI, cc, false);
            }
            else
            {
                cc = Util.BuildCredentialCache(myURI, User, Password, "Negotiate");

                VideoOS.Platform.SDK.Environment.AddServer(myURI, cc, false);
            }
            // Registering the same connection ID again replaces its stored URI.
            if (NVRUris.ContainsKey(connectionID))
                NVRUris[connectionID] = myURI;
            else
                NVRUris.Add(connectionID, myURI);
        }

        /// <summary>
        /// Returns the SDK's IsLoggedIn result for the URI. On any exception it logs the error,
        /// removes the server from the SDK and returns false. Logging in to a second host whose
        /// GetOnlyIP result is already mapped throws at the NVRUniqueID.Add, so that login also
        /// ends in the catch and returns false.
        /// </summary>
        public bool Login(string connectionID,string IPAddress, string User, string Password, string Domain, string Authentication)
        {
            try
            {

                RegisterServer(connectionID,IPAddress, User, Password, Domain, Authentication);

                //do login, for milestone we just need the host management service
                VideoOS.Platform.SDK.Environment.Login(myURI, false);

                //we are ready to go!
                LoginSettings ls = LoginSettingsCache.GetLoginSettings(hostManagementService);

                bool loggedIn = VideoOS.Platform.SDK.Environment.IsLoggedIn(myURI);
                if (loggedIn)
                {
                    // The key is the address without its port, matched later against server names
                    // and hostnames in FetchCamerasFromServer.
                    NVRUniqueID.Add(GetOnlyIP(IPAddress), connectionID);
                    // check from the system status
                    if (_central == null)
                    {
                        // Created only when no Central exists yet; later logins reuse the first
                        // one, which is bound to the master site's server ID.
                        _central = new VideoOS.Platform.SDK.Proxy.Central.Central(EnvironmentManager.Instance.MasterSite.ServerId, 1237);
                        InitCentral();

                    }

                }



                return loggedIn;
            }
            catch (Exception e)
            {
                log.Error("Tester:::Login::" + e.Message);
                VideoOS.Platform.SDK.Environment.RemoveServer(myURI);
                return false;
            }
        }

        /// <summary>
        /// Cuts the address at its first colon, so "nvr:80" gives "nvr". If anything throws, the
        /// error is logged and the input is returned as far as it was processed.
        /// </summary>
        private string GetOnlyIP(string myIpAddress)
        {
            string retVal;
            try
            {
              
                if (myIpAddress.Contains(":"))
                {
                    int indexBegin = myIpAddress.IndexOf(":");
                    myIpAddress = myIpAddress.Substring(0, indexBegin); 
                }
                if (myIpAddress.ToLower().Contains("//"))
                {
                    int indexBegin = myIpAddress.IndexOf("//");
                    myIpAddress = myIpAddress.Substring(indexBegin);
                }
            }
            catch (Exception e)
            {
                log.Error("MilestonePRovider::GetOnlyIP:: " + e.Message);
            }
            retVal = myIpAddress;
            return retVal;

        }
        /// <summary>
        /// Subscribes the Central event handlers and opens the connection. If it connects, it seeds
        /// camerasStatus from the device list: a camera reported Defective starts unlinked, any
        /// other status starts linked, and recording starts false.
        /// </summary>
        private void InitCentral()
        {

            _central.SystemInfoUpdateInterval = 0;  // event driven
            _central.SystemStatusUpdated += new VideoOS.Platform.SDK.Proxy.Central.Central.SystemStatusEventHandler(_central_SystemStatusUpdated);
            _central.ConnectionStateChanged += new VideoOS.Platform.SDK.Config.ConnectionStateChangedEventHandler(_central_ConnectionStateChanged);
            _central.DeviceEvent += new VideoOS.Platform.SDK.Proxy.Central.Central.DeviceEventHandler(_central_DeviceEvent);
            _central.CameraStatisticsUpdated += new VideoOS.Platform.SDK.Proxy.Central.Central.CameraStatisticsEventHandler(_central_CameraStatisticsUpdated);

            _central.SystemInfoUpdateInterval = 1;
            _central.Open();
            if (_central.ConnectionState == ConnectStates.Connected)
            {
                
                //u must fetch the initial device status list
                foreach (VideoOS.Platform.SDK.Proxy.Central.Central.CentralDevice device in _central.Devices)
                {
                    string s = "InitialStatus";
                    
                    if (device.DeviceType == VideoOS.Platform.SDK.Proxy.Central.Central.DeviceType.Camera)
                    {
                        bool linkState;
                        
                        if (device.DeviceStatus == VideoOS.Platform.SDK.Proxy.Central.Central.DeviceStatus.Defective )
                            linkState = false;
                        else
                            linkState = true ;


                        // Entries that already exist are kept, so running this again does not
                        // throw on a duplicate key.
                        if (camerasStatus.ContainsKey(device.guid.ToString()) == false)
                            camerasStatus.Add(device.guid.ToString(), new CameraStatus(device.guid.ToString(), false,linkState));


                        s+= device.Name ;
                        log.Debug(s);
                    }
                }
            }
        }

        void _central_CameraStatisticsUpdated(object sender, VideoOS.Platform.SDK.Proxy.Central.Central.CameraStatisticsEventArgs e)
        {
            
        }

        /// <summary>
        /// Maps Central status text, compared case-insensitively, to provider events.
        /// CameraNotResponding gives "SIGNAL STOP" and marks the camera unlinked, UnitOk gives
        /// "SIGNAL START" and marks it linked, and MotionDetected marks it linked without raising
        /// anything. Nothing is processed, not even the link flags, while CameraEvent has no
        /// subscriber.
        /// </summary>
        void _central_DeviceEvent(object sender, VideoOS.Platform.SDK.Proxy.Central.Central.DeviceEventArgs e)
        {
            string st = e.Status.ToString();
            string id = e.Device.guid;
            string et = e.Time.ToString();

            log.Debug("_central_DeviceEvent:: " + et + " " + id + " " + st);
            string eventCode = "";
            if (CameraEvent != null)
            {
                //mil fires Cameranotresponding , MotionDetected, UnitOk
                switch (st.ToLower())
                {
                    case "cameranotresponding":
                        eventCode = "SIGNAL STOP";
                        if (camerasStatus.ContainsKey(id))
                            camerasStatus[id].linked = false;

                        break;
                    case "unitok":
                        eventCode = "SIGNAL START";
                        if (camerasStatus.ContainsKey(id))
                            camerasStatus[id].linked = true;
                        break;
                    case "motiondetected":
                        if (camerasStatus.ContainsKey(id))
                            camerasStatus[id].linked = true;
                        break;
                }
                // Only statuses mapped to an event code are forwarded; other statuses, including
                // motion, raise no event.
                if (eventCode != "")
                    CameraEvent(this, e.Time, id, eventCode);
            }
        }

        void _central_ConnectionStateChanged(object sender, VideoOS.Platform.SDK.Config.ConnectionStateChangedEventArgs e)
        {
        }

        void _central_SystemStatusUpdated(object sender, VideoOS.Platform.SDK.Proxy.Central.Central.SystemStatusEventArgs e)
        {
            
        }



       /// <summary>
       /// Closes the shared Central link and clears camera status once no other connection is
       /// logged in, and removes this connection's cameras and their presets. An unknown
       /// connectionID throws at the URI lookup below, and the method returns false.
       /// </summary>
       public  bool  Logout(string connectionID)
       {
           try
           {
               // Also true when NVRUniqueID is empty, so Central is closed and status cleared in
               // that case too.
               bool lastConnection = NVRUniqueID.Values.All(v => v == connectionID);
               if (_central != null && lastConnection)
               {
                   _central.Close();
                   _central = null;

               }

               if (lastConnection)
                   camerasStatus.Clear();
               // Drops this connection's cameras from the shared camera and preset maps, keyed by
               // the camera IDs the connection recorded.
               if (ConnectionCameraNames.ContainsKey(connectionID))
               foreach (KeyValuePair<string, string> kvp in ConnectionCameraNames[connectionID])
               {
                   allCameras.Remove(kvp.Key);
                   CameraPresets.Remove(kvp.Key);
               }
               //remove the IVideopanels
               List<IVideoPanel> l = new List<IVideoPanel>();
               // Matching panels are closed and collected first, then removed after the loop,
               // because removing from a Dictionary while enumerating it throws
               // InvalidOperationException.
               foreach (KeyValuePair<IVideoPanel, string> kvp in mPanelList) 
                   if (kvp.Value == connectionID)
                   {
                       kvp.Key.Close();
                       l.Add(kvp.Key);
                   }            
                       
               foreach (IVideoPanel panel in l)
                   mPanelList.Remove(panel);
               l.Clear();
                   
               List<string> list = new List<string>();
               // Host keys are collected first for the same reason, then removed one by one.
               foreach (KeyValuePair<string, string> kvp in NVRUniqueID)
                            if (kvp.Value == connectionID)
                                list.Add(kvp.Key);
               while (list.Count > 0)
               {
                       string key = list[0];
                       NVRUniqueID.Remove(key);
                       list.Remove(key);
               }



                    ConnectionCameraNames.Remove(connectionID);

               // do logout 
               Uri uri = (Uri)NVRUris[connectionID];
               VideoOS.Platform.SDK.Environment.Logout(uri);

               VideoOS.Platform.SDK.Environment.RemoveServer(uri);
               NVRUris.Remove(connectionID);
               return true;
           }
           catch (Exception)
           {
               return false;
           }
                    
       }

       /// <summary>
       /// Creates a panel only for a camera found under some connection, and registers it under
       /// that connection so that Logout closes it. Returns null for an unknown camera.
       /// </summary>
       public IVideoPanel GenerateVideoPanel(string cameraID)
       {
           string connID = "";
            
            if (GetCameraName1(cameraID, ref connID) != "")
           {
                IVideoPanel v =  new MileStonePL(this);

               mPanelList.Add(v, connID);
               return v;


           }
                
           else
               return null;
            
       }

       
       /// <summary>
       /// Keeps top-level items of kind Server whose name or server hostname is mapped in
       /// NVRUniqueID to this connection, then collects cameras from their children. Returns null
       /// when no server matched. A second call for the same connection throws on the
       /// ConnectionCameraNames.Add, since the entry already exists.
       /// </summary>
       public Dictionary<string, string> FetchCamerasFromServer(string connectionID)
       {
           // user can have several recording servers
           List<VideoOS.Platform.Item> items = Configuration.Instance.GetItemsByKind(Kind.Camera, VideoOS.Platform.ItemHierarchy.SystemDefined);
             
           //return val
           Dictionary<string, string> connectionCameras = null;

           

           log.Debug("Server Count: " + items.Count + "\n");
           if (items.Count > 0)
           {
               List<Item> ourItems = new List<Item>();

               foreach (Item recorder in items)
               {
                   log.Debug("Curent Item " + recorder.Name + "\n");
                   // The item name is checked before the hostname, and the first one found decides
                   // the connection.
                   if (NVRUniqueID.ContainsKey(recorder.Name) || NVRUniqueID.ContainsKey(recorder.FQID.ServerId.ServerHostname))
                   {

                       string XX;
                       if (NVRUniqueID.ContainsKey(recorder.Name))
                           XX = NVRUniqueID[recorder.Name];
                       else
                           XX = NVRUniqueID[recorder.FQID.ServerId.ServerHostname];


                       if (recorder.FQID.Kind == Kind.Server && XX == connectionID)
                       {
                           log.Debug("Curent Item added " + recorder.Name + "\n");
                           ourItems.Add(recorder);
                       }
                   }
               }
               log.Debug("=============================================\n");

               foreach (Item recorder in ourItems)
               {
                   List<Item> devices = recorder.GetChildren();
                   log.Debug("For recoder " + recorder.Name + 
                       " found children count : " + devices.Count);

                   // Created lazily, so a connection with no matching server gets no entry and the
                   // method returns null.
                   if (connectionCameras == null)
                   {
                       connectionCameras = new Dictionary<string, string>();
                       ConnectionCameraNames.Add(connectionID, connectionCameras);
                   }
                   
                   this.FindAllCameras(connectionCameras, devices, (Guid)recorder.FQID.ServerId.Id , connectionID );
                   log.Debug("----------------------------------------\n");

                   ServerName = recorder.Name;
               }
              
           }

           return connectionCameras;
       }

       /// <summary>
       /// Returns the camera's SDK item, not only its FQID; an unknown ID throws
       /// KeyNotFoundException.
       /// </summary>
       public Item GetFQID(string CameraName)
       {
           return allCameras[CameraName];
       }

       /// <summary>
       /// Walks the item tree recursively. Non-folder camera items are recorded, folders are
       /// descended into, and other items are skipped. A camera already in allCameras, for example
       /// from another connection, is skipped entirely and is not added to this connection's name
       /// map.
       /// </summary>
       void FindAllCameras(Dictionary<string, string> connectionCameras, List<Item> items, Guid recorderGuid , string connectionID)
       {
           
           log.Debug("FindAllCameras entered, items count:" + items.Count + "\n");
           foreach (Item item in items)
           {
               log.Debug("Current Item:" + item.Name + "\n\n");

               if (item.FQID.Kind == Kind.Camera && item.FQID.FolderType == FolderType.No)
               {
                   if (allCameras.ContainsKey(item.FQID.ObjectId.ToString()) == false)
                   {// all cameras is main database add this camera to database
                        allCameras[item.FQID.ObjectId.ToString()] = item;
                        // conn bound database , 
                        connectionCameras[((Item)item).FQID.ObjectId.ToString()] = item.Name;
                       /// for start stop miroshone
                        if ( item.HasRelated!=HasRelated.No)
                        {
                            List<Item> children = new List<Item>();  // microphone shld be as per config here 
                            children = item.GetRelated();
                            foreach(Item child in children)
                            {
                                if (child.FQID.Kind == Kind.Microphone)
                                {
                                    // If a camera has more than one related microphone, the last
                                    // one found is kept.
                                    microphoneID[((Item)item).FQID.ObjectId.ToString()] = child;
                                }
                            }


                        }
                        
                        // Presets are read from the camera's children and keyed by their object ID
                        // string. They are stored only when at least one exists, so HasPresets
                        // stays false for cameras with no children.
                        if (item.HasChildren != HasChildren.No || item.HasRelated != HasRelated.No)
                        {
                            myCameraPresets = new Dictionary<string, KeyValuePair<string, FQID>>();

                            //store the presets
                            List<Item> children = new List<Item>();
                            children = item.GetChildren();
                            
                            foreach (Item child in children)

                            {
                                string pName = child.FQID.ObjectIdString.ToString() ;
                                KeyValuePair<string, FQID> v =
                                                  new KeyValuePair<string, FQID>(child.Name, child.FQID);
                                myCameraPresets.Add(pName,v );
                            }
                            if (myCameraPresets.Count >0)
                                CameraPresets.Add(item.FQID.ObjectId.ToString(), myCameraPresets);
                        }

                        Console.WriteLine("    -> having Camera {0} ", item.FQID.ObjectId);
                        Console.WriteLine("                     {0}", item.Name);
                   }

               }

              

               else if (item.FQID.FolderType != FolderType.No)
               {
                   log.Debug("Current Item is a folder. Call FindAllCameras again\n");
                   FindAllCameras( connectionCameras, item.GetChildren(), recorderGuid, connectionID);
               }

           }
       }

       /// <summary>
       /// Returns null when either the camera or the preset is unknown.
       /// </summary>
       public FQID GetPresetFQID(string cameraID,string presetID)
       {
           Dictionary<string, KeyValuePair<string, FQID>> presets = null;
           if (CameraPresets.ContainsKey(cameraID))
           {
               presets = CameraPresets[cameraID];
               if (presets.ContainsKey(presetID))
                 {
                     KeyValuePair<string, FQID> kvp = presets[presetID];

		    return kvp.Value;
                 }
		else 
			return null;
           }
	   else
		return null;
       }

        



        /// <summary>
        /// Returns preset ID to preset name. A camera with no stored presets throws
        /// KeyNotFoundException, so check HasPresets first.
        /// </summary>
        public Dictionary<string, string>  GetCameraPresets(string cameraID)
        {

 		    Dictionary<string, string> CamPresets = new Dictionary<string, string>();

            Dictionary<string, KeyValuePair<string, FQID>> presets =CameraPresets[cameraID];

            foreach (KeyValuePair<string, KeyValuePair<string, FQID>> kvp in presets)
            {
                string s = kvp.Key;
                KeyValuePair<string,FQID> v = kvp.Value ;
                string fromKvp = v.Key;
                CamPresets.Add(s, fromKvp);

            }
            return CamPresets;
        }

        public bool HasPresets(string CameraID)
        {
            return CameraPresets.ContainsKey(CameraID);
        }

        public bool HasMicrophone(string cameraID)
        {
             return microphoneID.ContainsKey(cameraID);
        }

        /// <summary>
        /// Sends the start-recording command to the camera's FQID; an unknown camera throws from
        /// GetFQID before anything is sent.
        /// </summary>
        public void StartRecording(string CameraID)
        {
            Item ic = GetFQID(CameraID);
            EnvironmentManager.Instance.SendMessage(
                new Message(MessageId.Control.StartRecordingCommand), ic.FQID);
        }

        /// <summary>
        /// Sends the stop-recording command in the same way, with the same exception for an unknown
        /// camera.
        /// </summary>
        public void StopRecording(string CameraID)
        {
            Item ic = GetFQID(CameraID);
            EnvironmentManager.Instance.SendMessage(
                new Message(MessageId.Control.StopRecordingCommand), ic.FQID);
        }

        /// <summary>
        /// status is the camera's link flag, or false for a camera Central never reported. record
        /// is always set to false.
        /// </summary>
        public void GetCameraStatus(string cameraID,ref  bool record,ref bool status)
        {

            if (camerasStatus.ContainsKey(cameraID))
            {
                CameraStatus c = camerasStatus[cameraID];

                status = c.linked ;
            }
            else
            {
                status = false;
            }
            record = false;
        }
    }
}
