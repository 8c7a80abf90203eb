/*
 * Sends authenticated HTTP requests to a camera's CGI interface and builds pan, tilt, zoom, iris
 * and preset commands on top of them. Connection holds the credentials and offers blocking and
 * callback-style GET and POST calls; the timeouts of two of them are scaled by a process-wide
 * multiplier read once from a local text file when the first Connection is constructed. PTZ sends
 * every command through its Parent's callback GETRequest under a fixed CGI prefix. Discovery is a
 * two-step chain: the info=1 reply is parsed for capability lines, then a preset query is parsed
 * into the preset list, and only then is the caller's callback invoked. Continuous joystick and
 * zoom-speed moves are watched by a one-second timer that sends a stop command once no new input
 * has arrived for more than ten ticks.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;

namespace VAPIXDriver
{
    public enum Format
    {
        JPEG,
        MPEG4,
        H264,
    }

    /// <summary>
    /// Username and Password are read each time a request is built, so changing them affects every
    /// later request without recreating the object.
    /// </summary>
    public class Connection
    {
        public string Username;
        public string Password;

        /// <summary>
        /// Static, so it is shared by all instances: once any Connection has run CheckTimeout,
        /// later constructions skip the file read.
        /// </summary>
        private static bool _timeoutChecked = false;
        /// <summary>
        /// Scales the 240000 ms base timeout in GETRequestSync and the callback GETRequest; it
        /// stays 1 unless the file parses, and a file holding 3 gives 720000 ms.
        /// </summary>
        internal static int _timeoutMultiplier = 1;

        public enum HTTP_METHOD
        {
            GET,
            POST	
        }
        /// <summary>
        /// Reads the whole file and accepts it only if it parses as an int; a missing or unreadable
        /// file is swallowed and leaves the multiplier unchanged. The flag is set even on failure,
        /// so the file is never retried in this process.
        /// </summary>
        void CheckTimeout()
        {
            if (!_timeoutChecked)
            {
                try
                {
                    StreamReader reader = new StreamReader(new FileStream(@"c:\onssitimeout.txt", FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 8));
                    string fileText = reader.ReadToEnd();
                    int timeout;
                    if (int.TryParse(fileText, out timeout))
                    {
                        _timeoutMultiplier = timeout;
                    }
                }catch(Exception e)
                {
                }

            }
            _timeoutChecked = true;
        }

        public Connection()
		{
            CheckTimeout();
		}
        /// <summary>
        /// Looks at most one level into InnerException, because the upload completion path delivers
        /// errors wrapped. The result is true only when that exception is a WebException whose
        /// response is HTTP 401. It is false when there is no response at all, or when the inner
        /// exception is not a WebException, even if the outer one is.
        /// </summary>
        public static bool IsUnauthorized(Exception e)
        {
            Exception ee = e;
            if (e.InnerException != null)
                ee = e.InnerException;
            
            WebException webEx = null;

            if (ee is WebException)
            {
                webEx = ee as WebException;
            }
            else
            {
                return false;
            }
            if(webEx.Response == null)
                return false;
            if ((webEx.Response as HttpWebResponse).StatusCode == HttpStatusCode.Unauthorized)
                return true;

            return false;
              
        }
        /// <summary>
        /// Blocking download of the body as a string; it gets no scaled timeout, so WebClient's own
        /// default applies.
        /// </summary>
        public string GETRequest(String request)
        {
            using (WebClient wc = new WebClient())
            {
                wc.UseDefaultCredentials = true;
                // Assigning Credentials replaces the default credentials chosen on the line above,
                // so the explicit username and password are what get sent.
                wc.Credentials = new NetworkCredential(Username, Password);

                return wc.DownloadString(request);
            }   

        }
        public string GETRequestSync(String request)
        {
            try
            {
                HttpWebRequest webRequest = WebRequest.Create(request) as HttpWebRequest;
                // Four minutes per unit of the multiplier read in CheckTimeout.
                webRequest.Timeout = 240000 * _timeoutMultiplier;
                webRequest.Credentials = new NetworkCredential(Username, Password);
                WebResponse response = webRequest.GetResponse();
	            StreamReader sr = new StreamReader(response.GetResponseStream());
                string ret = sr.ReadToEnd();
                sr.Close();
                response.Close();
                return ret;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the client so a caller can cancel it, as PTZ.CancelDiscover does. Results arrive
        /// through wc_DownloadStringCompleted, which unpacks the GETContext passed as user state.
        /// If setup throws, for example when new Uri rejects the string, the error is reported
        /// synchronously through onError and null is returned.
        /// </summary>
        public WebClient GETRequest(String request,Action<string,object> onSuccess,Action<Exception,object> onError,object context)
        {
            try
            {
                using (ConfigurableWebClient wc = new ConfigurableWebClient())
                {

                    wc.Credentials = new NetworkCredential(Username, Password);
                    wc.Timeout = 240000 * _timeoutMultiplier;
                    // The response body is decoded as UTF-8 whatever charset the server declares.
                    wc.Encoding = Encoding.UTF8;

                    // Bundles both callbacks and the caller's context so the shared completion
                    // handlers can route each result to the right caller.
                    GETContext getContext = new GETContext() { onSuccess = onSuccess, onError = onError, _context = context };
                    wc.DownloadStringCompleted += new DownloadStringCompletedEventHandler(wc_DownloadStringCompleted);
                    wc.DownloadStringAsync(new Uri(request), getContext);
                    wc.DownloadProgressChanged+=new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                    return wc;
                }
                
            }
            catch (Exception e2)
            {
                Trace.WriteLine(e2.Message);
                onError(e2,context);
                return null;
            }
        }
        /// <summary>
        /// Per-request routing record; onGotResponse also expects _request to hold the request
        /// whose EndGetResponse completes the async result.
        /// </summary>
        class GETContext
        {
            public object _context;
            public Action<string, object> onSuccess;
            public Action<Exception, object> onError;
            public WebRequest _request;
        }
        /// <summary>
        /// Completes an asynchronous HttpWebRequest and reads the whole body. A failure while
        /// ending or reading, and any exception thrown by onSuccess itself, is passed to onError
        /// with the same caller context.
        /// </summary>
        void onGotResponse(IAsyncResult res)
        {
            GETContext getContext = res.AsyncState as GETContext;
            try{
                HttpWebResponse response = getContext._request.EndGetResponse(res) as HttpWebResponse;
	            StreamReader sr = new StreamReader(response.GetResponseStream());
                string ret = sr.ReadToEnd();
                getContext.onSuccess(ret,getContext._context);
            }catch(Exception e){
                getContext.onError(e, getContext._context);
            }
        }

        void wc_Disposed(object sender, EventArgs e)
        {
            
        }
        void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            
        }
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// A completed download with Error set goes straight to onError. Otherwise reading e.Result
        /// rethrows any pending failure, and that failure, like an exception thrown by onSuccess,
        /// lands in the second catch and reaches onError.
        /// </summary>
        void wc_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            GETContext getContext = e.UserState as GETContext;
            try
            {    
                if (e.Error != null)
                {
                    getContext.onError(e.Error, getContext._context);
                    return;
                }
            }
            catch(Exception ee)
            {
            }
            try
            {
                getContext.onSuccess(e.Result, getContext._context);
            }
            catch(Exception ee)
            {
                getContext.onError(ee, getContext._context);
            }
        }
        /// <summary>
        /// There is no Error check here: reading e.Result on a failed upload throws a
        /// TargetInvocationException carrying the real error as InnerException, and onError
        /// receives that wrapper. This is why IsUnauthorized looks one level inside.
        /// </summary>
        void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            GETContext getContext = e.UserState as GETContext;
            try
            {
                getContext.onSuccess(e.Result, getContext._context);
            }
            catch (Exception ee)
            {
                getContext.onError(ee, getContext._context);
            }
        }
        /// <summary>
        /// Sends the payload exactly as given with a form-urlencoded content type, so the caller
        /// must already have encoded it; it returns the response body.
        /// </summary>
        public String POSTRequest(String request, String payload)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Credentials = new NetworkCredential(Username, Password);
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return wc.UploadString(request, payload);
            }
        }

        /// <summary>
        /// Callback form of POSTRequest; completion is routed through wc_UploadStringCompleted
        /// using the same GETContext record.
        /// </summary>
        public WebClient POSTRequest(String request, String payload, Action<string, object> onSuccess, Action<Exception, object> onError, object context)
        {
            using (WebClient wc = new WebClient())
            {
                wc.Credentials = new NetworkCredential(Username, Password);
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                GETContext getContext = new GETContext() { onSuccess = onSuccess, onError = onError, _context = context };
                wc.UploadStringCompleted += wc_UploadStringCompleted;
                wc.UploadStringAsync(new Uri(request),"POST", payload, getContext);

                return wc;
            }
        }
        public void QueueRequest(String request, Action<String> onDone, Action<Exception> onError)
        {
            WebClient client = new WebClient();
        }
    }

    /// <summary>
    /// Capability flags and presets are filled only by Discover, and Parent must be set before any
    /// command or discovery call.
    /// </summary>
    public class PTZ
    {

        public enum Directions
        {
            UP, DOWN, LEFT, RIGHT, UPLEFT, UPRIGHT, DOWNLEFT, DOWNRIGHT,
            // the adapters' spellings; Direction sends the lower-cased name, the same for both
            Up = UP, Down = DOWN, Left = LEFT, Right = RIGHT, UpLeft = UPLEFT, UpRight = UPRIGHT, DownLeft = DOWNLEFT, DownRight = DOWNRIGHT
        }

        public enum PTZType
        {
            PTZ_NONE,
            PTZ_RELATIVE,
            PTZ_DIRECT
        }
        public VapixCamera Parent;
        PTZType _ptztype;
        public bool HasIrisAdjust { get; private set; }
        public bool HasAbsPan { get; private set; }
        public bool HasAbsTilt { get; private set; }
        public bool HasAbsZoom { get; private set; }
        public bool HasRelPan { get; private set; }
        public bool HasRelTilt { get; private set; }
        public bool HasRelZoom { get; private set; }
        public bool HasZoomBox { get; private set; }
        public bool HasCenter { get; private set; }
        public bool HasJoystick { get; private set; }
        public bool HasZoomSpeed { get; private set; }

        /// <summary>
        /// Counts only the six absolute and relative pan, tilt and zoom flags; joystick, centering
        /// and area zoom support do not make this true.
        /// </summary>
        public bool AnyPTZ
        {
            get
            {
                return HasAbsPan || HasRelPan || HasAbsTilt || HasRelTilt || HasAbsZoom || HasRelZoom;
            }
        }
        /// <summary>
        /// False until a discovery has parsed at least one presetposno line.
        /// </summary>
        public bool HasPresets
        {
            get
            {
                return _presets.Count > 0;
            }
        }
        /// <summary>
        /// Returns the live list rather than a copy, and Reset clears this same instance at the
        /// start of each Discover.
        /// </summary>
        public List<PTZPreset> Presets
        {
            get{return _presets;}  
        }
        /// <summary>
        /// Error state written only by onGotCapsFail; Reset does not clear these fields, so they
        /// keep values from an earlier failed discovery.
        /// </summary>
        internal string _lastError = "";
        List<PTZPreset> _presets = new List<PTZPreset>();

        internal bool _hasError = false;
        internal Exception _errorExpt;

        Action<bool> _discoverDone;
        /// <summary>
        /// True means no continuous move is thought to be running, so the watchdog timer ignores
        /// that axis.
        /// </summary>
        bool _joystickStopped = true;
        bool _zoomSpeedStopped = true;
        /// <summary>
        /// Speeds with a magnitude below this threshold are sent as 0.
        /// </summary>
        private const float DEAD_ZONE_JOYSTICK = 0.005f;
        public const string prefix = "/axis-cgi/com/ptz.cgi?";

        /// <summary>
        /// Holds whichever discovery request is in flight; it is replaced when the preset query
        /// starts, so CancelDiscover always targets the current step.
        /// </summary>
        WebClient _discoverClient = null;
        /// <summary>
        /// Chooses which parser onGotReplySuccess applies to the next reply: capabilities when
        /// false, presets when true.
        /// </summary>
        private bool _hasCaps = false;
        public PTZ()
        {
            HasIrisAdjust = false;
            HasAbsPan = false;
            HasAbsTilt = false;
            HasAbsZoom = false;
            HasRelPan = false;
            HasRelTilt = false;
            HasRelZoom = false;
            HasZoomBox = false;
            HasCenter = false;
            HasJoystick = false;
            HasZoomSpeed = false;
        }
        void onReceivedPTZString(string response, object context)
        {
            Trace.WriteLine("PTZ Command OK");
            Trace.WriteLine(response);
        }
        void onFailedToDoPTZ(Exception ex, object context)
        {
            Trace.WriteLine("PTZ Command Failed");
            Trace.WriteLine(ex.Message);
        }
        /// <summary>
        /// Fire-and-forget: the outcome is only written to the trace, and no result reaches the
        /// caller.
        /// </summary>
        void AsyncPTZCommand(string cmd)
        {
            Action<String, object> success = new Action<string, object>(onReceivedPTZString);
            Action<Exception, object> failed = new Action<Exception, object>(onFailedToDoPTZ);
            Parent.GETRequest(prefix + cmd, success, failed, this);
        }
        /// <summary>
        /// The reply is split on CRLF and each line must match a capability string exactly; lines
        /// with extra spaces, or a reply using bare LF, set nothing. Flags are only ever set to
        /// true here.
        /// </summary>
        private void ParseCaps(string caps)
        {
            string[] capsSplit = caps.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in capsSplit)
            {
                if (s == "iris=[n]" || s == "riris=[offset]")
                {
                    HasIrisAdjust = true;
                }
                else if (s == "pan=[abspos]")
                {
                    HasAbsPan = true;
                }
                else if (s == "rpan=[offset]")
                {
                    HasRelPan = true;
                }
                else if (s == "tilt=[abspos]")
                {
                    HasAbsTilt = true;
                }
                else if (s == "rtilt=[offset]")
                {
                    HasRelTilt = true;
                }
                else if (s == "zoom=[n]")
                {
                    HasAbsZoom = true;
                }
                else if (s == "rzoom=[offset]")
                {
                    HasRelZoom = true;
                }
                else if (s == "areazoom=[x],[y],[z]")
                {
                    HasZoomBox = true;
                }
                else if (s == "center=[x],[y]")
                {
                    HasCenter = true;
                }
                else if (s == "continuouspantiltmove=[x-speed],[y-speed]")
                {
                    HasJoystick = true;
                }
                else if (s == "continuouszoommove=[speed]")
                {
                    HasZoomSpeed = true;
                }
            }
        }
        /// <summary>
        /// Shared success handler for both discovery steps. The first reply is parsed as
        /// capabilities and then triggers the preset query with these same handlers; the second is
        /// parsed as presets and ends discovery with true.
        /// </summary>
        private void onGotReplySuccess(string reply, object context)
        {
            Trace.WriteLine(reply);

            if (!_hasCaps)
            {
                ParseCaps(reply);
                _hasCaps = true;
                _discoverClient = Parent.GETRequest("/axis-cgi/com/ptz.cgi?query=presetposall", onGotReplySuccess, onGotCapsFail, this);
            }
            else
            {
                ParsePresets(reply);
                _discoverDone(true);
            }
        }

        /// <summary>
        /// Each line of the form presetposno3=Door becomes a preset with ID 3 and name Door. The ID
        /// comes from the digits after the prefix, not from the running counter. Only the text
        /// between the first and second '=' becomes the name. A non-numeric slot or a line without
        /// '=' throws; through the completion handler that exception reaches onGotCapsFail, and any
        /// presets already added stay in the list.
        /// </summary>
        private void ParsePresets(string presetString)
        {
            string[] presets = presetString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            int presetSlot = 1;
            foreach (string p in presets)
            {
                if (p.StartsWith("presetposno"))
                {
                    string[] parts = p.Split('=');
                    string strSlot = parts[0].Substring("presetposno".Length);
                    presetSlot = int.Parse(strSlot);

                    PTZPreset pt = new PTZPreset();
                    pt._id = presetSlot;
                    pt._name = parts[1];
                    _presets.Add(pt);
                    presetSlot++;
                }
            }

        }
        /// <summary>
        /// Records the innermost available message for display. The callback receives false only
        /// when the server answered 401; any other failure passes true, with _hasError set so the
        /// caller can tell.
        /// </summary>
        private void onGotCapsFail(Exception ex, object context)
        {
            _hasError = true;
            if (ex.InnerException != null)
                _lastError = ex.InnerException.Message;
            else
                _lastError = ex.Message;
            
            _errorExpt = ex;
            _discoverDone(!Connection.IsUnauthorized(ex));
        }
        /// <summary>
        /// Runs before each discovery so that presets and flags from an earlier reply do not mix
        /// with the new ones.
        /// </summary>
        void Reset()
        {
            _presets.Clear();
            _hasCaps = false;
            HasZoomBox = false;
            HasIrisAdjust = false;
            HasAbsPan = false;
            HasAbsTilt = false;
            HasAbsZoom = false;
            HasRelPan = false;
            HasRelTilt = false;
            HasRelZoom = false;

        }
        /// <summary>
        /// The callback is stored before the first request so that both the success chain and the
        /// failure path can reach it. Any exception thrown synchronously here reports false.
        /// </summary>
        public void Discover(Action<bool> discoverDone)
        {
            try
            {
                Reset();
                _discoverDone = discoverDone;
                _discoverClient = Parent.GETRequest(prefix + "info=1", onGotReplySuccess, onGotCapsFail, this);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Unable to get caps : " + e.Message);
                _discoverDone(false);
            }

        }
        /// <summary>
        /// Exceptions thrown while cancelling are swallowed; doing nothing when no discovery has
        /// started is expected.
        /// </summary>
        public void CancelDiscover()
        {
            try
            {
                if (_discoverClient != null)
                    _discoverClient.CancelAsync();
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Maps normalized 0..1 coordinates onto a virtual 1000x1000 image, so (0.25, 0.5) sends
        /// center=250,500&amp;imagewidth=1000&amp;imageheight=1000.
        /// </summary>
        public void Center(float x, float y)
        {
            try
            {
                String cmd = "center=" + ((int)(x * 1000)).ToString() + "," + ((int)(y * 1000)).ToString() + "&imagewidth=1000&imageheight=1000";
                AsyncPTZCommand(cmd);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Positions use the same 1000x1000 mapping, and the scale is multiplied by 100 before
        /// truncation, so a scale of 2.0 is sent as 200.
        /// </summary>
        public void AreaZoom(float x, float y, float scale)
        {
            AsyncPTZCommand("areazoom=" + ((int)(x * 1000)).ToString() + "," + ((int)(y * 1000)).ToString() + "," + ((int)(scale * 100)).ToString() + "&imagewidth=1000&imageheight=1000");
        }

        public void CenterAt(float x, float y)
        {
            AsyncPTZCommand("center=" + ((int)(x * 1000)).ToString() + "," + ((int)(y * 1000)).ToString() + "&imagewidth=1000&imageheight=1000");
        }
        /// <summary>
        /// Worked example: (0.2,0.2) to (0.6,0.4) gives centre (0.4,0.3), xscale 2.5 and yscale 5.
        /// The smaller scale keeps the whole box in view, so it sends areazoom=400,300,250. A box
        /// narrower than 0.01 on either side falls back to centering on the first corner.
        /// </summary>
        public void ZoomRect(float x1, float y1, float x2, float y2)
        {
            if (Math.Abs(x2 - x1) < 0.01f || Math.Abs(y2 - y1) < 0.01f)
            {
                CenterAt(x1, y1);
                return;
            }

            float cx = (x1 + x2) / 2f;
            float cy = (y1 + y2) / 2f;
            float xscale = 1 / (x2 - x1);
            float yscale = 1 / (y2 - y1);

            this.AreaZoom(cx, cy, Math.Min(xscale, yscale));
        }
        /// <summary>
        /// Sends the lower-cased enum name, for example move=upleft.
        /// </summary>
        public void Direction(Directions dir)
        {
            AsyncPTZCommand("move=" + dir.ToString().ToLower());
        }
        public void ZoomTo(int ZoomLevel)
        {
            AsyncPTZCommand("zoom=" + ZoomLevel.ToString().ToLower());
        }
        /// <summary>
        /// Fixed relative steps of 300 in each direction.
        /// </summary>
        public void ZoomIn()
        {
            AsyncPTZCommand("rzoom=300");
        }
        public void ZoomOut()
        {
            AsyncPTZCommand("rzoom=-300");
        }
        public void SetIris(int irisValue)
        {
            AsyncPTZCommand("iris=" + irisValue);
        }

        public void SetAutoIris(bool state)
        {
            if(state)
            {
                AsyncPTZCommand("autoiris=on");
            }
            else
            {
                AsyncPTZCommand("autoiris=off");
            }
        }
        public void SelectPTZ(PTZPreset preset)
        {
            Trace.WriteLine("gotoserverpresetno=" + preset.ID);
            AsyncPTZCommand("gotoserverpresetno=" + preset.ID);
        }
        /// <summary>
        /// Each joystick or zoom-speed call bumps its counter, and the timer compares that counter
        /// with the last value it saw to detect when input has stopped.
        /// </summary>
        int _joystickCounter = 0;
        int _lastJoystickCounter = 0;
        int _matchCounter = 0;
        System.Threading.Timer _joystickTimer;

        int _zoomSpeedCounter = 0;
        int _lastZoomSpeedCounter = 0;
        int _matchCounter2;

        /// <summary>
        /// Watchdog run every second on a thread-pool thread. A tick finding the counter unchanged
        /// increments the match count, and a changed counter resets it. Once more than ten ticks in
        /// a row see no new input (about eleven seconds), it sends a zero-speed command and marks
        /// that axis stopped.
        /// </summary>
        void onJoystickTimer(object context)
        {

            if (!_joystickStopped)
            {

                if (_joystickCounter == _lastJoystickCounter)
                {
                    _matchCounter++;

                    if (_matchCounter > 10)
                    {
                        AsyncPTZCommand("continuouspantiltmove=0,0");
                        _joystickStopped = true;
                    }
                }
                else
                {
                    _lastJoystickCounter = _joystickCounter;
                    _matchCounter = 0;
                }
            }
            if (!_zoomSpeedStopped)
            {

                if (_zoomSpeedCounter == _lastZoomSpeedCounter)
                {
                    _matchCounter2++;

                    if (_matchCounter2 > 10)
                    {
                        AsyncPTZCommand("continuouszoommove=0");
                        _zoomSpeedStopped = true;
                    }
                }
                else
                {
                    _lastZoomSpeedCounter = _zoomSpeedCounter;
                    _matchCounter2 = 0;
                }

            }
        }
        /// <summary>
        /// Clearing the flag lets the next position through; positions that arrive while a request
        /// is in flight are dropped, not queued.
        /// </summary>
        void onReceivedJoystickString(string response, object context)
        {
            _pendingJoystickCommand = false;
        }
        void onFailedToDoJoystick(Exception ex, object context)
        {
            _pendingJoystickCommand = false;
            Trace.WriteLine("Joystick command failed");
            Trace.WriteLine(ex.Message);
        }
        bool _pendingJoystickCommand = false;

        /// <summary>
        /// Speeds are expected in -1..1 and scaled by 100, so (0.5, -0.25) sends
        /// continuouspantiltmove=50,-25. A near-zero position while moving sends an explicit stop,
        /// and that stop request skips the pending-command check below.
        /// </summary>
        public void SetJoystickPos(float x, float y)
        {
            Action<String, object> success = new Action<string, object>(onReceivedJoystickString);
            Action<Exception, object> failed = new Action<Exception, object>(onFailedToDoJoystick);

            if (Math.Abs(x) < 0.001f && Math.Abs(y) < 0.001f && !_joystickStopped)
            {
                Trace.WriteLine("Stopping Joystick");
                _joystickStopped = true;
                Parent.GETRequest(prefix + "continuouspantiltmove=0,0", success, failed, this);
            }
            if (_pendingJoystickCommand)
                return;
            _pendingJoystickCommand = true;
            _joystickCounter++;

            _joystickStopped = false;
            string sx = ((int)(x * 100)).ToString();
            string sy = ((int)(y * 100)).ToString();

            if (Math.Abs(x) < DEAD_ZONE_JOYSTICK)
                sx = "0";
            if (Math.Abs(y) < DEAD_ZONE_JOYSTICK)
                sy = "0";

            Parent.GETRequest(prefix + "continuouspantiltmove=" + sx + "," + sy, success, failed, this);


            // The timer is created once, on the first joystick or zoom-speed call, and shared by
            // both; it fires immediately and then every 1000 ms.
            if (_joystickTimer == null)
            {
                _joystickTimer = new System.Threading.Timer(onJoystickTimer, this, 0, 1000);
            }
        }
        /// <summary>
        /// Unlike SetJoystickPos it has no pending-request throttle, so every call sends a request;
        /// -0.3 is sent as continuouszoommove=-30.
        /// </summary>
        public void SetZoomSpeed(float z)
        {
            _zoomSpeedCounter++;
            _zoomSpeedStopped = false;
            string sz = ((int)(z * 100)).ToString();
            if (Math.Abs(z) < DEAD_ZONE_JOYSTICK)
                sz = "0";
            AsyncPTZCommand("continuouszoommove=" + sz);
            Trace.WriteLine("Zoomspeed : " + sz);
            if (_joystickTimer == null)
            {
                _joystickTimer = new System.Threading.Timer(onJoystickTimer, this, 0, 1000);
            }

        }
        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator, so 12.5 is sent as 12.5 even where
        /// the current culture would write 12,5.
        /// </summary>
        public void SetAbsPanTilt(float pan, float tilt)
        {
            AsyncPTZCommand("pan=" + pan.ToString(System.Globalization.CultureInfo.InvariantCulture) + "&tilt=" + tilt.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
