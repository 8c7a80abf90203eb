/*
 * Discovers and logs into network video devices over HTTP, reads their system info, live-stream
 * profiles and capability attributes, and exposes them as device, camera, stream and PTZ objects.
 * SUNAPIDevice.Detect and Login each start a BackgroundWorker and report through an Action<bool,
 * object, string> callback carried in a SUNAPICallbackContext. Login runs a fixed chain: parse
 * system info, fetch date/time, build the camera list from the live-stream config, load the
 * attribute XML, then give each camera a PTZ object; the first failing step ends the chain with a
 * failure message. Login stores the endpoint and credentials on the device before its worker
 * starts, and every later URL or request helper builds on them. SUNAPILiveFeed turns key=value
 * profile lines into SUNAPIStream objects, either synchronously or through chained asynchronous
 * GET requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Xml;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel;

namespace SUNAPIDriver
{
    /// <summary>
    /// One channel of a SUNAPIDevice; its Name and ID join the device's values with the channel
    /// number, and its storage and PTZ objects are filled in by the device during login.
    /// </summary>
    public class SUNAPICamera
    {
        public SUNAPICamera()
        {
        }
        /// <summary>
        /// Zero for a single camera; for NVR channels it is the channel index found in the
        /// live-stream config, so numbers can have gaps.
        /// </summary>
        public int ChannelNo{ get ; internal set ; }
        public SUNAPIDevice Device { get; internal set; }
        /// <summary>
        /// Reads Device, so it throws until Device is set; a device named Lobby on channel 2 gives
        /// "Lobby:2".
        /// </summary>
        public String Name { get { return Device.Name + ":" + ChannelNo;  } }
        public SUNAPIStorage Storage { get { return _storage;  } }
        internal SUNAPIStorage _storage;
        /// <summary>
        /// Device.ID is model, space, MAC, so model X with MAC AABBCC on channel 0 gives "X
        /// AABBCC:0".
        /// </summary>
        public String ID { get { return Device.ID + ":" + ChannelNo; } }
        /// <summary>
        /// NVR channels get a URL built by the device from the stored credentials and channel;
        /// other cameras take the first parsed stream, which is the default profile once media
        /// policy parsing has moved it to the front. The non-NVR path needs _liveFeedProfiles to be
        /// set, as ParseLiveProfiles does during login, and at least one stream, or the indexing
        /// throws.
        /// </summary>
        public String GetLiveUrl()
        {
            if (IsNVRCamera )
            {
                return Device.GetLiveUrl(ChannelNo);
            }
            return _liveFeedProfiles.Streams[0].URI;
        }
        //
        // Gets list of available profiles for this channel.
        private bool GetLiveProfiles()
        {
            // Replaces any earlier feed; Discover then downloads the RTSP config, the profiles and
            // the media policy on the calling thread.
            _liveFeedProfiles = new SUNAPILiveFeed();
            // The parent must be set before Discover, which reaches the device through it for
            // every request.
            _liveFeedProfiles._Parent = this;
            return _liveFeedProfiles.Discover();
        }
        /// <summary>
        /// Null until ParseLiveProfiles, GetLiveProfiles or the LiveStreams getter creates it; the
        /// getter only discovers when it is still null.
        /// </summary>
        private SUNAPILiveFeed _liveFeedProfiles;
        /// <summary>
        /// Set by ParseChannelInfoNVR; it makes GetLiveUrl ask the device for a URL instead of
        /// reading a parsed stream.
        /// </summary>
        internal bool IsNVRCamera = false;
        // Gets available profiles.
        public SUNAPIStream[] LiveStreams
        {
            get {
                // The event is created before Discover so onGotLiveStreams has something to Set;
                // the getter then blocks up to 120 seconds and, on timeout, returns whatever
                // streams have been parsed so far, possibly none.
                if (_liveFeedProfiles == null)
                {          
                    _gotLiveStreams = new AutoResetEvent(false);
                    _liveFeedProfiles = new SUNAPILiveFeed();
                    _liveFeedProfiles._Parent = this;
                    _liveFeedProfiles.Discover(onGotLiveStreams);
                    _gotLiveStreams.WaitOne(TimeSpan.FromSeconds(120));
                }
                return _liveFeedProfiles.Streams;
            }
        }
        /// <summary>
        /// Released once by onGotLiveStreams, which lets the blocked LiveStreams getter continue.
        /// </summary>
        private AutoResetEvent _gotLiveStreams;
        // If the profiles were read as part of the camera attributes scan, use those
        internal void ParseLiveProfiles(string liveProfiles)
        {
            // Used by ParseChannelInfoCamera with the live-stream text already fetched during
            // login, so no request is made; a parse error leaves the streams read before it.
            _liveFeedProfiles = new SUNAPILiveFeed();
            _liveFeedProfiles._Parent = this;
            _liveFeedProfiles.ParseLivestreamConfig(liveProfiles);
        }
        // called if GetLiveStreams is waiting
        internal void onGotLiveStreams(bool res)
        {
            // The result flag is ignored, so the waiting getter wakes on failure as well as
            // success.
            _gotLiveStreams.Set();
        }
        public string GetPlaybackUrl()
        {
            return SUNAPIUrls.GetPlaybackUrl(this);
        }
        public string GetRTSPPlayHeader(DateTimeOffset dtStart, DateTimeOffset dtEnd)
        {
            // "T" and "Z" are copied as literal characters and the fields are taken in the value's
            // own offset, not converted to UTC, so callers pass UTC values to match the Z suffix.
            String start = dtStart.ToString("yyyyMMddTHHmmssZ");
            String end = dtEnd.ToString("yyyyMMddTHHmmssZ");
            // Yields two header lines joined by CRLF, with no trailing line break.
            return "Range: clock=" + start + "-" + end + "\r\nRate-Control: no";
        }
        /// <summary>
        /// Assigned by SUNAPIDevice.ParseAttributes, so PTZ is null until login reaches that step.
        /// </summary>
        internal SUNAPIPTZ _ptz;
        public SUNAPIPTZ PTZ { get { return _ptz; } }

    }

    //
    // Used to pass context through to callbacks
    internal class SUNAPICallbackContext
    {
        /// <summary>
        /// Receives a success flag, the caller's context object, and a message or response body.
        /// </summary>
        public Action<bool, object,String> _callback;
        internal void Fail(String msg)
        {
            // Callers get the caller's own _context back unchanged, alongside the failure text.
            _callback(false, _context , msg);
        }
        internal void Success()
        {
            // Success without a payload passes an empty string, not null.
            _callback(true, _context, "");
        }
        public Object _context;
        // not all connections are WebClient, 
        public WebClient _webClient;
        /// <summary>
        /// Set by Detect and Login; the worker threads build the system info URL from it.
        /// </summary>
        public IPEndPoint _host;
        /// <summary>
        /// Read only by LoginThread for its first request; later requests use the device's _user
        /// and _pass.
        /// </summary>
        public String User, Pass;

        /// <summary>
        /// GETRequest completions pass the downloaded body through here as the message.
        /// </summary>
        internal void Success(string msg)
        {
            _callback(true, _context, msg);
        }

        internal void Cancel()
        {
            // Only contexts made by GETRequest carry a WebClient; for the others Cancel does
            // nothing.
            if (_webClient != null)
            {
                _webClient.CancelAsync();
            }
        }
    };
    //
    // Holds the discovery and attribute information for a device
    // and is used to fire events for a given device.
    public class SUNAPIDevice
    {
        /// <summary>
        /// Read by CancelLogin and gotProbeResponse and cleared to null by checkResponse and the
        /// response handlers.
        /// </summary>
        private WebClient _wc;
        /// <summary>
        /// Every URL helper and GETRequest builds its address from this value, and GETRequest
        /// returns null while it is unset.
        /// </summary>
        internal IPEndPoint _ServerIP;  // this is the master address to feed to this object
        private BackgroundWorker _detectThread;
        /// <summary>
        /// Filled from DeviceName during login parsing; Name falls back to the ID form while it is
        /// empty.
        /// </summary>
        private String _name = "";
        public String Model { get; private set; }
        public String Serial { get; private set; }
        public String Desc { get; private set; }
        public int CameraCount { get; private set; }
        public String MAC { get; private set; }
        /// <summary>
        /// Channel numbers of the cameras in list order, rebuilt each time ParseCameras succeeds.
        /// </summary>
        public int[] ChannelList { get; private set; }
        public bool UseOverlappedTimeline { get; private set; }
        private BackgroundWorker _loginThread;
        /// <summary>
        /// Bounds the NVR channel scan; it stays 1 unless SetIsNVR raises it.
        /// </summary>
        private int _maxChannelCount = 1;
        public List<SUNAPICamera> Cameras { get { return _cameras; } }
        private List<SUNAPICamera> _cameras = new List<SUNAPICamera>();

        public String ID { get { return Model + " " + MAC; } }
        // PassThrough from camera object
        public String Name { get {
            // The string "Camera" is treated like an empty name, so both show as model and MAC.
            if (_name == "Camera" || _name.Length == 0)
            {
                return Model + " " + MAC;
            }
            return _name;
        } }

        //
        // given exception from login attempt, determine
        // if http authentication error
        //

        private string[] _sunapiServers = { "lighttpd" };
        /// <summary>
        /// Looks one level into InnerException, then returns true only for a WebException that
        /// carries a response whose status is 401; any other exception, or one with no response,
        /// gives false.
        /// </summary>
        public static bool IsUnauthorized(Exception e)
        {
            Exception x = e;
            if (e.InnerException != null)
            {
                x = e.InnerException;
            }
            WebException webEx = null;
            if (x is WebException)
            {
                webEx = x as WebException;
            }
            else
            {
                return false;
            }
            if (webEx.Response == null)
            {
                return false;
            }
            if ((webEx.Response as HttpWebResponse).StatusCode ==  HttpStatusCode.Unauthorized)
            {
                return true;
            }

            return false;
        }
        // https://blogs.msdn.microsoft.com/jmstall/2007/09/14/how-to-handle-401-unauthorized-with-system-net-webclient-securely-and-without-wasting-a-tcp-connection/
        // called by detect -- we catch error, connect to device to see if it is there since
        // thre doesnt seem to be a way to fail silently w webclient other than401, which may = unauth
        private void DetectThread(Object param)
        {
            // Sends an unauthenticated request for system info; a readable body is reported as
            // found with the body as message.
            SUNAPICallbackContext context = param as SUNAPICallbackContext;
            WebClient upsCall = new WebClient();
            try
            {
                string res = upsCall.DownloadString(SUNAPIUrls.SystemInfo(context._host));
                context._callback(true, context._context, res);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                // A 401 still counts as a device being present, so it reports success with a null
                // message; any other error reports false with null. The callback runs on the
                // worker thread.
                if (IsUnauthorized(e))
                {
                    context._callback(true, context._context, null );
                }
                else
                {
                    context._callback(false, context._context, null);
                }
            }
        }
        private void SetIsNVR(bool isNVR, int maxChannelCount)
        {
            // The overlapped-timeline flag simply mirrors the NVR flag.
            UseOverlappedTimeline = isNVR;
            _isNVR = isNVR;
            _maxChannelCount = maxChannelCount;
        }
        /// <summary>
        /// Parses CR/LF-separated key=value lines from system info; only five keys are kept and
        /// counted, and the value is the text between the first and second '='.
        /// </summary>
        private bool ParseLoginResponse(string res )
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(res);
                // For example "Model=X\r\nConnectedMACAddress=00:11:22:33:44:55" sets Model to X
                // and MAC to 001122334455, and the method returns true.
                string[] lines = res.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                int nParamCount = 0;
                foreach (String line in lines)
                {
                    String[] s = line.Split(new char[] { '=' });
                    String item = s[0];
                    // A non-empty line without '=' throws here; the catch below turns that into
                    // false.
                    String val = s[1];
                    switch (item)
                    {
                        case "Model":
                            nParamCount++;
                            Model = val;
                            break;
                        case "SerialNumber":
                            nParamCount++;
                            Serial = val;
                            break;
                        case "DeviceName":
                            nParamCount++;
                            _name = val;
                            break;
                        case "DeviceDescription":
                            nParamCount++;
                            Desc = val;
                            break;
                        case "ConnectedMACAddress":
                            nParamCount++;
                            MAC = val.Replace(":", "");
                            break;
                    }
                }
                // A Model equal to this literal marks the device as an NVR with eight channels; a
                // missing Model throws and is caught as a failed parse.
                if (Model.CompareTo("SRM-872") == 0)
                {
                    SetIsNVR(true, 8);
                }
                
                // Success needs at least one recognised key and a non-empty MAC; a missing MAC
                // throws and is caught.
                return (nParamCount > 0 && MAC.Length > 0);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Error parsing Login Response " + e.Message );
                return false;
            }
        }
        /// <summary>
        /// Returns at once; onComplete is later called from the worker thread with the result of
        /// DetectThread.
        /// </summary>
        public void Detect(IPEndPoint endpoint, Action<bool, object, String> onComplete, Object context)
        {
            SUNAPICallbackContext cbContext = new SUNAPICallbackContext();

            cbContext._callback = onComplete;
            cbContext._context = context;
            cbContext._host = endpoint;
            // The lock covers replacing _detectThread; each call starts a new worker and an
            // earlier one keeps running.
            lock (this)
            {
                _detectThread = new BackgroundWorker();
                _detectThread.DoWork += _detectThread_DoWork;
                _detectThread.RunWorkerAsync(cbContext);
            }
        }

        private void _detectThread_DoWork(object sender, DoWorkEventArgs e)
        {
            DetectThread(e.Argument);
        }

        public void CancelDetect()
        {
            lock (this)
            {

            }
        }
        private bool _isNVR;   //collect from data coming back
        /// <summary>
        /// Loaded by GetAttributes and read by ParseAttributes together with _nsManager.
        /// </summary>
        private XmlDocument _attributeDoc;
        private XmlNamespaceManager _nsManager;
        /// <summary>
        /// Set by Login, used for every authenticated request, and percent-encoded into RTSP URLs.
        /// </summary>
        internal String _user = "";
        internal String _pass = "";
        // generate a URL
        private Uri GetUri(string path)
        {
            return new Uri("http://" + _ServerIP.ToString() + path);
        }
        // get datetime of device
        private bool GetDateTimeInfo()
        {
            try
            {
                // The body is only traced, so success here just means the request did not throw.
                string res = DownloadString(SUNAPIUrls.DateTimeConfig);
                System.Diagnostics.Trace.WriteLine(res);
                return true;   // always ok -- influence later?
        }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                return false;
            }
        }
        // create the attribute document
        private bool GetAttributes()
        {
            // Cleared first so a failed download or parse leaves no stale document.
            _attributeDoc = null;
            try
            {
                WebClient upsCall = new WebClient();
                upsCall.Credentials = new NetworkCredential(_user, _pass);
                String res = upsCall.DownloadString(GetUri(SUNAPIUrls.CameraAttributes));
                _attributeDoc = new XmlDocument();
                _attributeDoc.LoadXml(res);
                _nsManager = new XmlNamespaceManager(_attributeDoc.NameTable);
                // The "s" prefix is the one used in every XPath query in SUNAPIPTZ, which run
                // against this document.
                _nsManager.AddNamespace("s", "http://www.samsungtechwin.com/AttributesSchema");
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                return false;
            }
        }
        /// <summary>
        /// Groups config lines by the second dot-separated key segment, then creates one NVR camera
        /// for each channel index below _maxChannelCount that received lines.
        /// </summary>
        private void ParseChannelInfoNVR(string channelInfo)
        {
            //Split the channel info output by channel:
            String[] channelLines = new String[8];
            for (int i = 0; i < _maxChannelCount; i++)
            {
                string[] lines = channelInfo.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String line in lines)
                {
                    String[] s = line.Split(new String[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                    String[] t = s[0].Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                    // For "Channel.3.Profile.1.Name=H264" this gives 3; a non-numeric segment, or
                    // an index of 8 or more for the eight-entry array, throws and ParseCameras
                    // reports failure.
                    int channelall = int.Parse(t[1]);
                    String tmp = "";
                    if (channelLines[channelall]  != null)
                    {
                        tmp = channelLines[channelall];
                    }
                    channelLines[channelall] = tmp + line + "\n";
                }
            }
            // foreach channelline, create a camera interface.
            for (int i  = 0; i < _maxChannelCount; i++) {
                // Channels without lines get no camera, so ChannelNo values need not be
                // contiguous.
                if (channelLines[i] != null)
                {
                    SUNAPICamera cam = new SUNAPICamera();
                    cam.Device = this;
                    // NVR cameras do not parse profiles here; their live URL comes from the
                    // device.
                    cam.IsNVRCamera = true;
                    cam.ChannelNo = i;
                    _cameras.Add(cam);
                }
            }
        }
        // for a camera, creates a single camera instance.
        private void ParseChannelInfoCamera(string channelInfo)
        {
            // A plain camera becomes one channel 0 instance whose profiles are parsed from the
            // same response.
            SUNAPICamera cam  = new SUNAPICamera();
            cam.Device = this;
            cam.ChannelNo = 0;
            cam.ParseLiveProfiles(channelInfo);
            _cameras.Add(cam);
        }
        // poll the device for the channel info
        private bool ParseCameras()
        {
            try
            {
                WebClient upsCall = new WebClient();
                upsCall.Credentials = new NetworkCredential(_user, _pass);
                // Authenticated with the credentials that Login stored on the device.
                string res = upsCall.DownloadString(GetUri(SUNAPIUrls.LiveStreamConfig));

                // Clearing first keeps a repeated login from duplicating cameras.
                _cameras.Clear();
                // _isNVR is set while parsing the login response, which is why ParseCameras runs
                // after it in LoginThread.
                if (_isNVR)
                {
                    ParseChannelInfoNVR(res);
                }
                else
                {
                    ParseChannelInfoCamera(res);
                }
                // one storage serves every channel of the device
                CameraCount = _cameras.Count;
                ChannelList = _cameras.Select(c => c.ChannelNo).ToArray();
                // Built after the camera list is complete and shared by reference across all its
                // cameras.
                SUNAPIStorage storage = new SUNAPIStorage(this);
                foreach (SUNAPICamera cam in _cameras)
                {
                    cam._storage = storage;
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception is dropped; LoginThread reports a generic channel list failure
                // instead.
                return false;
            }
        }
        private bool ParseAttributes()
        {
            // Every camera gets its own PTZ object, but each reads the same channel 0 node, so all
            // channels of a device share the same flags.
            foreach (SUNAPICamera cam in _cameras)
            {
                cam._ptz = new SUNAPIPTZ();
                cam._ptz._Parent = this;
                cam._ptz.Parse(_attributeDoc, _nsManager);
            }
            // Returns true in all cases; exceptions from Parse reach LoginThread's catch and are
            // reported with their message.
            return true;
        }
        private void LoginThread(Object context)
        {
            // The context's host and credentials serve only the first request; later steps use the
            // _ServerIP, _user and _pass fields Login stored.
            SUNAPICallbackContext c = context as SUNAPICallbackContext;
       
            WebClient upsCall = new WebClient();
            upsCall.Credentials = new NetworkCredential(c.User, c.Pass);
            try
            {
                string res = upsCall.DownloadString(SUNAPIUrls.SystemInfo(c._host));      
                if (!ParseLoginResponse(res))
                {
                    c._callback(false, c._context, "Failed to parse login response");
                    return;
                }

                // A failed date/time request ends the login even though its content is not used.
                if (!GetDateTimeInfo())
                {
                    c._callback(false, c._context, "Failed to parse datetime info");
                    return;
                }
                if (!ParseCameras())
                {
                    c._callback(false, c._context, "Failed to parse channel list");
                    return;
                }

                // Attributes are read after the camera list because ParseAttributes walks the
                // cameras that ParseCameras created.
                if (!GetAttributes())
                {
                    c._callback(false, c._context, "Failed to read camera attributes");
                    return;
                }
                if (!ParseAttributes())
                {
                    c._callback(false, c._context, "Failed to parse camera attributes");
                    return;
                }

                // On success the caller receives the raw system info text.
                c._callback(true, c._context, res);
        }
            catch (Exception e)
            {
                // Errors from the first download, including a 401, arrive here and are passed on
                // with the exception's message.
                c._callback(false, c._context, e.Message);
                return;
            }
        }

        //  endpoint is the IP being used, path is where we got the connection e.g. ssdp, settings
        public void Login(IPEndPoint endpoint, String user, String pass, Action<bool, object, string> onComplete, Object context)
        {
            // The context carries the credentials so the worker can authenticate its first
            // request.
            var cbContext = new SUNAPICallbackContext();
            cbContext._callback = onComplete;
            cbContext._context = context;
            cbContext._host = endpoint;
            cbContext.User = user;
            cbContext.Pass = pass;

            // Stored before the worker starts so every helper sees them; a second Login overwrites
            // them even while an earlier worker is still running.
            _ServerIP = endpoint;   // this is the master address to feed to this object
            _user = user;
            _pass = pass;

            // The lock covers replacing _loginThread; each call starts a new worker.
            lock (this)
            {
                _loginThread = new BackgroundWorker();
                _loginThread.DoWork += _loginThread_DoWork;
                _loginThread.RunWorkerAsync(cbContext);
            }
        }

        private void _loginThread_DoWork(object sender, DoWorkEventArgs e)
        {
            LoginThread(e.Argument);
        }

        public void CancelLogin()
        {
            lock (this)
            {
                // Cancels _wc under the lock when one is set.
                if (_wc != null)
                {
                    _wc.CancelAsync();
                }
            }
        }
        // async response handling
        private bool checkResponse(DownloadStringCompletedEventArgs e, SUNAPICallbackContext context)
        {
            // A true result means e.Result can be read; otherwise the context has already been
            // failed with the error text or "Cancelled".
            if (e.Error != null) {

                context.Fail(e.Error.Message);
                _wc = null;
                return false;
            }
            if (e.Cancelled) {
                context.Fail("Cancelled");
                _wc = null;
                return false;
            }
            return true;
        }
        // note we are getting 200 status on 401 unauth status go figure
        private void gotLoginResponse(object sender, DownloadStringCompletedEventArgs e)
        {
            // UserState is the context handed to the asynchronous download, so it must be a
            // SUNAPICallbackContext.
            SUNAPICallbackContext context = e.UserState as SUNAPICallbackContext;
            try
            {
                if (!checkResponse(e, context))
                {
                    return;
                }
                // Success reports a fixed message rather than the response body.
                context.Success("Verified credentials OK");
            }
            //Parse Login Call.
            catch (Exception ex)
            {
                // webclient always wraps an exception.
                if (ex.InnerException is WebException)
                {
                    WebException webEx = ex.InnerException as WebException;
                    // A 401 becomes the fixed "Unathorized User" failure; other exceptions pass
                    // their own message.
                    if ((webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.Unauthorized)
                    {
                        context.Fail("Unathorized User");
                        _wc = null;
                        return;
                    }
                }
                context.Fail(ex.Message);
                _wc = null;
                return;
            }
        }

        // note we are getting 200 status on 401 unauth status go figure
        private void gotProbeResponse(object sender, DownloadStringCompletedEventArgs e)
        {
            SUNAPICallbackContext context = e.UserState as SUNAPICallbackContext;
            try
            {
                // Checked before checkResponse so that a 401 counts as a detected device, just as
                // in DetectThread.
                if (e.Error is WebException && ((e.Error as WebException).Response as HttpWebResponse).StatusCode  == HttpStatusCode.Unauthorized )
                {
                    context.Success("Unauth detect");
                    return;
                }
                if (!checkResponse(e, context))
                {
                    return;
                }
                // Identification rests on the HTTP Server header of the response.
                if (_wc.ResponseHeaders.AllKeys.Contains("Server"))
                {
                    // this is a vendor ID string returned by the device. currently handling lighttpd, 
                    // however there are other brands sharing lighttpd, such as vivotek
                    string serverID = _wc.ResponseHeaders["Server"] ;
                    // With the single listed prefix this is a plain prefix test; because All is
                    // used, any added entry would also have to match.
                    if (_sunapiServers.All( x => serverID.StartsWith(x) ) )
                    {
                            context.Success(e.Result);
                            _wc = null;
                            return;
                        }
                }

                // A response without the header, or with another server string, fails.
                context.Fail("Does not seem to be a Samsung Device");
                return;
            }
            //Parse Login Call.
            catch (Exception ex)
            {
                // webclient always wraps an exception.
                if (ex.InnerException is WebException)
                {
                    WebException webEx = ex.InnerException as WebException;
                    if ((webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Here a 401 also counts as success, matching the probe logic above.
                        context.Success("Unathorized User");
                        _wc = null;
                        return;
                    }
                }
                context.Fail(ex.Message);
                _wc = null;
                return;
            }
        }

        //
        //  a few utility methods follow
        //
        internal String DownloadString( string verb )
        {      
            // Synchronous, with a new client per call; HTTP errors surface as exceptions to the
            // caller.
            WebClient wc = new WebClient();
            wc.Credentials = new NetworkCredential(_user, _pass);
            return wc.DownloadString(new Uri("http://" + _ServerIP.ToString() + verb));
        }
        internal String DownloadURI(Uri uri)
        {
            // Same as DownloadString but takes a full URI, so it can reach any host with the
            // device's credentials.
            WebClient wc = new WebClient();
            wc.Credentials = new NetworkCredential(_user, _pass);
            return wc.DownloadString(uri);
        }
        internal SUNAPICallbackContext GETRequest(Uri uri, Action<bool, object, String> onDone, Object context)
        {
            // With no endpoint yet it returns null and the callback is never invoked.
            if (_ServerIP == null)
            {
                return null;
            }
            SUNAPICallbackContext conrie = new SUNAPICallbackContext();
            conrie._callback = onDone;
            conrie._context = context;

            WebClient webClient = new WebClient();
            // Kept on the context so Cancel and CancelDiscover can abort this download.
            conrie._webClient = webClient;

            webClient.Credentials = new NetworkCredential(_user, _pass);
            webClient.DownloadStringCompleted += GETRequest_DownloadStringCompleted;
            // The context goes in as UserState, and the completion handler reads it back from
            // there.
            webClient.DownloadStringAsync(uri, conrie);
            return conrie;
        }

        internal SUNAPICallbackContext GETRequest(String verb, Action<bool, object, String> onDone, Object context)
        {
            if (_ServerIP == null)
            {
                return null;
            }
            return GETRequest( new Uri ( "http://" + _ServerIP.ToString() + verb), onDone, context);
        }


        private void GETRequest_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            SUNAPICallbackContext context = e.UserState as SUNAPICallbackContext;
            try
            {
                // Errors and cancellation are reported by checkResponse; only a clean completion
                // reaches Success with the body.
                if (!checkResponse(e, context))
                {
                    return;
                }
                context.Success(e.Result);
            }
            catch (Exception ex)
            {
                context.Fail(ex.Message);
                return;
            }

        }
        // get the rtsp URL for the device but dont connect
        internal String GetLiveUrl(int ChannelNo)
        {
            // The user name and password are percent-encoded into the RTSP URL. Port
            // 558 and the LiveChannel path are fixed here, regardless of any port found by RTSP
            // discovery.
            return "rtsp://" + Uri.EscapeDataString(_user) + ":" + Uri.EscapeDataString(_pass) + "@" + _ServerIP.Address.ToString() + ":558/LiveChannel/" + ChannelNo.ToString() + "/media.smp";
        }


    }

    // data structure representing a clip we dont have on hand
    //  PlaybackTimeline uses these to get mark whether there is a heat map color where the clips exist
    // also drawn with it
    // we create an instance of this for each day we encounter so we know how far of we have gathered data
    public class SUNAPIClip  
    {
        /// <summary>
        /// Whole hours since the Unix epoch, truncated toward zero, so 90 minutes after the epoch
        /// gives 1 and 30 minutes before it gives 0.
        /// </summary>
        public static long GetHourID(DateTimeOffset dtUtc)
        {
            return (long)(dtUtc - _dtEpoch).TotalHours;
        }
        public static DateTimeOffset HourIDToDateTime(long hourID )
        {
            // Returns the start of that hour in UTC, the inverse of GetHourID for whole-hour
            // values.
            return _dtEpoch.AddHours(hourID);
        }
        public DateTimeOffset _start;
        public DateTimeOffset _stop;
        public Boolean _hasVideo;
        public String _metaData = "";
        public int _recordingType;
        private static DateTimeOffset _dtEpoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, 0, TimeSpan.Zero);
        /// <summary>
        /// Marks one hour as having no video, spanning from the hour's start to the next hour.
        /// </summary>
        internal void SetNoVideo(long hourID)
        {
            _hasVideo = false;
            _start = HourIDToDateTime(hourID);
            _stop = HourIDToDateTime(hourID + 1);
            // For the hour still in progress the end is clipped to the present, so the placeholder
            // never extends into the future.
            if (_stop > DateTimeOffset.UtcNow)
            {
                _stop = DateTimeOffset.UtcNow;
            }
            _metaData = "No Video";
            _recordingType = 0;
        }
    }
    //
    // Holds a list of available profiles for a camera
    //
    public class SUNAPILiveFeed
    {

        /// <summary>
        /// Must be set before either Discover; every request goes through _Parent.Device.
        /// </summary>
        internal SUNAPICamera _Parent;
        /// <summary>
        /// The contexts are kept so CancelDiscover can abort whichever asynchronous request is
        /// active.
        /// </summary>
        private SUNAPICallbackContext _callbackRTSPConfig;
        private SUNAPICallbackContext _callbackProfiles;
        private List<SUNAPIStream> _streams = new List<SUNAPIStream>();
        private Action<bool> _onDone;
        /// <summary>
        /// Stays 558 when no Port line is found; it is handed to each SUNAPIStream when created, so
        /// the port must be read before the profiles.
        /// </summary>
        private int _rtspPort = 558;
        private bool _hasRTSPConfig;
        /// <summary>
        /// Used when the media policy has no DefaultProfile line.
        /// </summary>
        private int _defaultProfileID = 1;
        private void onGotRTSPSetup(bool ok, object context, string msg)
        {
            // The ok flag is ignored, so on failure the error text is scanned and the profile
            // request is still issued.
            string[] Lines = msg.Split(new char[] { '\r' });
            foreach (string Line in Lines)
            {
                string[] Items = Line.Split(new char[] { '=' });
                if (Items[0].CompareTo("Port") == 0)
                {
                    _rtspPort = int.Parse(Items[1]);
                }
            }
            // Chains the profile request, with onDone as its callback; storing the context lets
            // CancelDiscover target it.
            _callbackProfiles = _Parent.Device.GETRequest(SUNAPIUrls.LiveStreamConfig, onDone, this);
        }
        public object Discover(Action<bool> callerOnDone)
        {
            // Only the asynchronous chain is started here; null is returned at once and the result
            // arrives through callerOnDone.
            _onDone = callerOnDone;
            // Reset so CancelDiscover aims at the RTSP request until the profile request begins.
            _callbackProfiles = null;
            // Used to get the RTSP port
            _callbackRTSPConfig = _Parent.Device.GETRequest(SUNAPIUrls.RTSPConfig, onGotRTSPSetup, this);
            return null;
        }
        // scan it for information required for streaming, esp port.
        // if no port available - the device doesnt support this feature and will use 558
        private bool ParseRTSPConfig(string config)
        {
            // The first Port line wins; "Port=554" sets 554 and returns true, while no Port line
            // leaves 558 and returns false.
            string[] Lines = config.Split(new char[] { '\r' });
            foreach (string Line in Lines)
            {
                string[] Items = Line.Split(new char[] { '=' });
                if (Items[0].CompareTo("Port") == 0)
                {
                    _rtspPort = int.Parse(Items[1]);
                    return true;
                }
            }
            return false;
        }
        // even if this fails you may get useful data!
        internal bool ParseLivestreamConfig(string config)
        {
            try
            {
                // A line starting with "Channel.0.Profile." whose fifth dot segment is Name opens
                // a new stream, and it and every later line go to that stream's ParseLine until
                // the next Name line.
                int _currentProfileID = 0;
                int Line_position = 0;
                SUNAPIStream Current_stream = null;
                // grab profiles
                string[] Lines = config.Split(new char[] { '\n' });
                // For each line of the Profile.cgi
                while (Line_position < Lines.Length)
                {
                    // Lines before the first Name line are skipped, since no stream exists yet.
                    string Line = Lines[Line_position++];
                    if (Line.Trim().Length == 0)
                    {
                        continue;
                    }
                    // The key is split on '.' only after the value is cut off at '=', so dots in a
                    // value do not shift the segments.
                    string[] SplitLine = Line.Split(new char[] { '=' });
                    string[] SplitLine2 = SplitLine[0].Split('.');
                    // now, some fields can be put in any order, so if we find the name tag, we assume we're in 
                    // a new profile then.
                    if (Line.StartsWith("Channel.0.Profile.") && SplitLine2[4].CompareTo("Name") == 0)
                    {                        // Store profile
                        if (Current_stream != null)
                        {
                            // Streams are appended to the existing list, so parsing twice into one
                            // feed doubles the entries.
                            _streams.Add(Current_stream);
                            Current_stream = null;
                        }
                        // For "Channel.0.Profile.2.Name=MJPEG" the profile ID is 2.
                        _currentProfileID = GetProfileId(Line);
                        // Create new object
                        Current_stream = new SUNAPIStream(_Parent.Device, _currentProfileID, _rtspPort);
                    }
                    if (Current_stream != null)
                    {
                        Current_stream.ParseLine(Line);
                    }
                }
                if (Current_stream != null)
                {
                    // A failure midway is caught below, but streams already added stay in the
                    // list.
                    _streams.Add(Current_stream);
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error parsing live stream config " + e.Message);
                return false;
            }
        }
        // called at the end of the process -- pulls the annotation stream to the front, assuming that is what people
        // want by default.
        private bool ParseMediaPolicyConfig(string config)
        {
            try
            {
                string[] Lines = config.Split(new char[] { '\n' });
                // For each line of the Profile.cgi
                foreach (string Line in Lines)
                {
                    // grab the default profile ID for the streaming server; aka the annotation stream
                    if (Line.StartsWith("Channel.0.DefaultProfile"))
                    {
                        // Lines are split on '\n' only; a trailing '\r' is accepted by int.Parse
                        // as trailing white space, so "Channel.0.DefaultProfile=3\r" gives 3.
                        _defaultProfileID = int.Parse(Line.Substring("Channel.0.DefaultProfile=".Length));
                    }
                }
                // move this profile to the top of the array.
                var x = _streams.Where(s => s.ProfileID == _defaultProfileID).FirstOrDefault();
                // Profile 3 would then be moved to index 0, which GetLiveUrl reads; when no stream
                // matches, the order is unchanged.
                if (x != null)
                { 
                    _streams.Remove(x);
                    _streams.Insert(0, x);
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error parsing live stream config " + e.Message);
                return false;
            }
        }
        //
        // synchronously reads the stream configuration
        //
        internal bool Discover()
        {
            // Look for RTSP configuration, which you only have on the flagship products.
            if (_Parent.Device.Model == "xxSRM-872")
            {
                // For a Model equal to this literal only the RTSP URL for channel 0 is fetched,
                // and the port keeps its default.
                _Parent.Device.DownloadString(SUNAPIUrls.RTSPUrl(0));
            }
            else
            {
                string RTSPRes = _Parent.Device.DownloadString(SUNAPIUrls.RTSPConfig);
                if (ParseRTSPConfig(RTSPRes))
                {
                    _hasRTSPConfig = true;
                }
                else
                {
                    Trace.WriteLine("failed to get RTSP config");
                    _hasRTSPConfig = false;
                }
            }
            // The profile download comes after the RTSP step so new streams receive the parsed
            // port; download exceptions are not caught here.
            string ProfilesRes= _Parent.Device.DownloadString(SUNAPIUrls.LiveStreamConfig);
            if (!ParseLivestreamConfig(ProfilesRes))
            {
                return false;
            }
            // Media policy is read last because it reorders streams that must already exist.
            string MediaPolicyRes = _Parent.Device.DownloadString(SUNAPIUrls.MediaPolicy);
            if (!ParseMediaPolicyConfig(MediaPolicyRes))
            {
                return false;
            }
            return true;
        }

        public void CancelDiscover(object o)
        {
            // Cancels the profile request once it has started, otherwise the RTSP request; the
            // argument is not used.
            if (_callbackProfiles != null)
            {
                _callbackProfiles._webClient.CancelAsync();
            }
            else if ( _callbackRTSPConfig != null) {
                _callbackRTSPConfig._webClient.CancelAsync();
            }
        }
        internal void onDone(bool ok, Object context, String msg)
        {
             // The parsing repeats ParseLivestreamConfig but without a try, so a malformed line
             // throws inside this callback and _onDone is not called.
             if (ok)
            {
                // Publish profile, grab the good one we are going to use
                int _currentProfileID = 0;
                int Line_position = 0;
                SUNAPIStream Current_stream = null;
                // grab profiles
                string[] Lines = msg.Split(new char[] { '\n' });
                // For each line of the Profile.cgi
                while (Line_position < Lines.Length)
                {
                    string Line = Lines[Line_position++];
                    if (Line.Trim().Length == 0)
                    {
                        continue;
                    }
                    string[] SplitLine = Line.Split(new char[] { '=' });
                    string[] SplitLine2 = SplitLine[0].Split('.');

                    // now, some fields can be put in any order, so if we find the name tag, we assume we're in 
                    // a new profile then.
                    if (Line.StartsWith("Channel.0.Profile.") && SplitLine2[4].CompareTo("Name") == 0)
                    {                        // Store profile
                        if (Current_stream != null)
                        {
                            _streams.Add(Current_stream);
                            Current_stream = null;
                        }
                        _currentProfileID = GetProfileId(Line);
                        // Create new object
                        Current_stream = new SUNAPIStream(_Parent.Device, _currentProfileID, _rtspPort);
                    }
                    if (Current_stream != null)
                    {
                        Current_stream.ParseLine(Line);
                    }
                }
                if (Current_stream != null)
                {
                    _streams.Add(Current_stream);
                }
                // Only the asynchronous path ends here; media policy is not read, so the default
                // profile is not moved to the front.
                _onDone(true);
            }
            else
            {
                // A failed profile request just signals false; streams already in the list remain.
                _onDone(false);
            }
        }
        private int GetProfileId(string line)
        {
            string[] sLine = line.Split('.');
            // Takes the fourth dot-separated piece of the whole line, so
            // "Channel.0.Profile.4.Name=X" gives 4.
            return int.Parse(sLine[3]);
        }
        public SUNAPIStream[] Streams
        {
            get
            {
                // Returns a copy, so callers cannot change the feed's list through it.
                return _streams.ToArray();
            }
            // Assignments are accepted and discarded.
            set
            {
            }
        }
    }
    //
    // Holds the PTZ operation parameters for a given channel
    //
    public class SUNAPIPTZ
    {
        /// <summary>
        /// The device whose endpoint and credentials every PTZ request uses; with no parent set,
        /// the commands do nothing.
        /// </summary>
        internal SUNAPIDevice _Parent;
        public bool HasIrisAdjust {get; private set ; }
        public bool HasAbsPan {get; private set;}
        public bool HasAbsTilt {get; private set ;}
        public bool HasAbsZoom {get; private set;}
        public bool HasRelPan {get; private set;}
        public bool HasRelTilt { get; private set; }
        public bool HasRelZoom { get; private set; }
        //
        // Specifies that the device supports recieving X,Y,W,H and setting of internal gimbal
        //
        public bool HasZoomBox {get; private set;}
        public bool HasCenter {get; private set;}
        public bool HasJoystick {get; private set;}
        public bool HasZoomSpeed { get; private set; }
        /// <summary>
        /// Counts only pan, tilt and zoom flags; zoom box, center, joystick and zoom speed do not
        /// make it true.
        /// </summary>
        public bool AnyPTZ { get { return ( HasAbsPan || HasRelPan || HasAbsTilt || HasRelTilt || HasAbsZoom || HasRelZoom ); } }


        private XmlNode getAttribNode(string name, XmlNode channelNode, XmlNamespaceManager nsManager)
        {

            // Returns null when no attribute of that name exists; the name is inserted into the
            // XPath without escaping.
            return channelNode.SelectSingleNode("./s:attribute[@name=\"" + name + "\"]", nsManager);
        }
        internal void GetAreaZoom(XmlNode channelNode, XmlNamespaceManager nsManager)
        {
            XmlNode attrib = getAttribNode("AreaZoom", channelNode, nsManager);
            // The comparison is exact and case-sensitive, so only "True" enables zoom box; a
            // missing node or value attribute throws.
            if (attrib.Attributes["value"].Value.CompareTo("True") == 0)
            {
                HasZoomBox = true;
            }
            else
            {
                HasZoomBox = false;
            }
        }
        internal void GetRelativeZoom(XmlNode channelNode, XmlNamespaceManager nsManager)
        {
            // Sets the flag without reading the XML.
            HasRelZoom = true;
        }
        internal void GetAbsoluteZoom(XmlNode channelNode, XmlNamespaceManager nsManager)
        {
            // Sets the flag without reading the XML, so any device whose attributes carry the PTZ
            // group reports absolute zoom.
            HasAbsZoom = true;
        }

        internal bool Parse(XmlDocument parentDoc, XmlNamespaceManager nsManager)
        {
            XmlNode channelNode = null;

            // look for the ptz module attribute; SRD-xxx; we'll just punt on looking for pan tilt cameras for now.

            XmlNode ptzModuleNode = parentDoc.SelectSingleNode("/s:capabilities/s:attributes/s:group[@name=\"PTZSupport\"]", nsManager);
            if (ptzModuleNode != null)
            {
                Trace.WriteLine("got PTZ attribute group");
                // Only channel 0 is consulted, whichever camera this object belongs to.
                channelNode = ptzModuleNode.SelectSingleNode("./s:category[@name=\"Support\"]/s:channel[@number=\"0\"]", nsManager);
                GetAreaZoom(channelNode, nsManager);

                GetAbsoluteZoom(channelNode, nsManager);
            } else
            {
                Trace.WriteLine("failed to get PTZ attribute group");
            }

            // Returns true in all cases; errors from the lookups surface as exceptions to
            // ParseAttributes.
            return true;
        }

        public void SetPanTiltZoomBox(float x, float y, float x2, float y2)
        {
            if (_Parent != null)
            {
                // The coordinates go unchanged into the URL; the request is asynchronous and its
                // outcome only reaches onPTZDone.
                _Parent.GETRequest(SUNAPIUrls.AreaZoom(_Parent._ServerIP, x, y, x2, y2), onPTZDone, this);
            }
        }
        public void ZoomIn()
        {
            if (_Parent != null )
            {
                // A relative step of +1 zooms in; ZoomOut sends -1 through the same URL builder.
                _Parent.GETRequest(SUNAPIUrls.RelativeZoom(_Parent._ServerIP,1), onPTZDone, this);
            }
        }
        public void ZoomOut()
        {
            if (_Parent != null)
            {
                _Parent.GETRequest(SUNAPIUrls.RelativeZoom(_Parent._ServerIP, -1), onPTZDone, this);
            }
        }
        public void ZoomTo(int zoomlevel)
        {
            if (_Parent != null)
            {
                // The level goes unchanged to SUNAPIUrls.DirectZoom; no range check happens here.
                _Parent.GETRequest(SUNAPIUrls.DirectZoom(_Parent._ServerIP, zoomlevel), onPTZDone, this);
            }
        }

        public void onPTZDone(bool ok, object context, string resp)
        {
            // Success is ignored and failures are only traced, so callers get no feedback on PTZ
            // commands.
            if (!ok)
            {
                Trace.WriteLine(resp);
            }
        }

    }
}
