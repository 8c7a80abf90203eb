/*
 * Represents one camera over plain HTTP: it builds request URLs from the host, forwards requests
 * to a Connection made in Connect, and after a synchronous credential probe starts discovery on
 * six feature handlers. Each handler reports back through its own small callback, which sets one
 * nullable flag and calls CheckAggregateStatus. That method turns the flags into a single
 * connectComplete call: false at the first failure, or the combined result once all six have
 * answered. The request helpers need Connect to have run first, because _con is created only
 * there. The static Detect probes an endpoint without a camera object.
 */
using System;
using System.Net;
using System.Diagnostics;

namespace VAPIXDriver
{
    /// <summary>
    /// The entry point for one camera: it holds the credentials and connection and creates one
    /// handler per feature when Connect runs.
    /// </summary>
    public class VapixCamera
    {
        /// <summary>
        /// Created anew by each Connect, so request helpers called before the first Connect have no
        /// connection to use.
        /// </summary>
        Connection _con;

        public string IP;
        public string Username;
        public string Password;

        /// <summary>
        /// These stay null until Connect creates them. Each Connect replaces them with new
        /// instances, and CancelConnect skips any that are still null.
        /// </summary>
        public PTZ PTZ;
        public PTZGuardTour GuardTour;
        public Recordings Recordings;
        public LiveFeed LiveFeed;
        public IO IO;
        public DeviceInfo DeviceInfo;
        public ClipLibrary Clips;

        public VapixCamera(string host, string username, string password)
        {
            IP = host;
            Username = username;
            Password = password;
        }

        internal string FormatUrl(string verb)
        {
            // Plain HTTP only; verb must start with '/' and may include a query string.
            string url = "http://" + IP;
            url += verb;
            return url;
        }

        internal string GETRequest(string verb)
        {
            return _con.GETRequest(FormatUrl(verb));
        }

        /// <summary>
        /// The WebClient is returned so a handler can keep it and later call CancelAsync, as the
        /// discovery handlers do.
        /// </summary>
        internal WebClient GETRequest(string verb, Action<string, object> onSuccess, Action<Exception, object> onError, object context)
        {
            return _con.GETRequest(FormatUrl(verb), onSuccess, onError, context);
        }

        internal WebClient POSTRequest(string verb, string payload, Action<string, object> onSuccess, Action<Exception, object> onError, object context)
        {
            return _con.POSTRequest(FormatUrl(verb), payload, onSuccess, onError, context);
        }

        Action<bool> _connectComplete;
        bool _loginError;
        /// <summary>
        /// Each flag stays null until its feature reports, so "not answered yet" is kept apart from
        /// "failed". Connect sets all of them back to null, so a second connect does not see
        /// results from the first.
        /// </summary>
        bool? _ptzOK = null;
        bool? _streamOK = null;
        bool? _IOOK = null;
        bool? _recordingsOK = null;
        bool? _devInfoOK = null;
        bool? _guardTourOK = null;
        string _loginReason = "";

        /// <summary>
        /// Only the first failure is reported; later ones are ignored so connectComplete(false)
        /// runs once.
        /// </summary>
        private void SetLoginFailure(string reason)
        {
            // _loginError is cleared only by Connect, so this guard holds for one connect attempt.
            if (_loginError != true)
            {
                _loginReason = reason;
                // The stack trace is added to the reason to show which path failed.
                _loginReason += Environment.StackTrace;
                _loginError = true;
                _connectComplete(false);
            }
        }

        private void CheckAggregateStatus()
        {
            if (_loginError != true)
            {
                // Any feature that has finished with false fails the whole login at once, without
                // waiting for the rest.
                if (_ptzOK != null && (bool)_ptzOK == false) { SetLoginFailure("PTZ " + PTZ._errorExpt.Message); return; }
                if (_streamOK != null && (bool)_streamOK == false) { SetLoginFailure("Streams " + LiveFeed._errorExpt.Message); return; }
                if (_IOOK != null && (bool)_IOOK == false) { SetLoginFailure("IO" + IO._errorExpt.Message); return; }
                if (_recordingsOK != null && (bool)_recordingsOK == false) { SetLoginFailure("Recordings " + Recordings._errorExpt.Message); return; }
                if (_devInfoOK != null && (bool)_devInfoOK == false) { SetLoginFailure("Device Info " + DeviceInfo._errorExpt.Message); return; }
                if (_guardTourOK != null && (bool)_guardTourOK == false) { SetLoginFailure("Guard Tour " + GuardTour._errorExpt.Message); return; }
            }
            // Success is reported only after all six features have answered, and only when no
            // failure was already reported.
            if (!_loginError && _ptzOK != null && _streamOK != null && _IOOK != null && _recordingsOK != null && _devInfoOK != null && _guardTourOK != null)
            {
                // To get here every flag must be non-null and none false, because a false one
                // would have returned through SetLoginFailure above. So this call always passes
                // true.
                _connectComplete((bool)_ptzOK && (bool)_streamOK && (bool)_IOOK && (bool)_recordingsOK && (bool)_devInfoOK && (bool)_guardTourOK);
            }
        }
        private void PTZDiscover(bool ok)
        {
            _ptzOK = ok;
            CheckAggregateStatus();
        }

        /// <summary>
        /// LiveFeed can report false once for each request that fails, so this may run more than
        /// once. The _loginError guard keeps connectComplete(false) to a single call.
        /// </summary>
        private void StreamDiscover(bool ok)
        {
            _streamOK = ok;
            CheckAggregateStatus();
        }

        private void IODiscover(bool ok)
        {
            _IOOK = ok;
            CheckAggregateStatus();
        }

        private void RecordingsDiscover(bool ok)
        {
            _recordingsOK = ok;
            CheckAggregateStatus();
        }

        private void DeviceInfoDiscovered(bool ok)
        {
            _devInfoOK = ok;
            CheckAggregateStatus();
        }

        private void GuardTourDiscovered(bool ok)
        {
            _guardTourOK = ok;
            CheckAggregateStatus();
        }

        /// <summary>
        /// Probes with fixed default credentials; a 401 still counts as detected, because it shows
        /// the camera's CGI is there. Always returns null.
        /// </summary>
        public static object Detect(IPEndPoint ip, Action<bool> onDetectedOK)
        {
            // Runs synchronously on the caller's thread, so onDetectedOK has already run, with
            // true or false, by the time Detect returns.
            try
            {
                Connection con = new Connection();
                con.Username = "root";
                con.Password = "admin";
                // IPEndPoint.ToString includes the port, so the probe goes to "address:port".
                con.GETRequestSync("http://" + ip.ToString() + "/axis-cgi/param.cgi?action=list");
                onDetectedOK(true);
            }
            catch (Exception e)
            {
                if (Connection.IsUnauthorized(e))
                {
                    onDetectedOK(true);
                }
                else
                {
                    onDetectedOK(false);
                }
            }
            return null;
        }

        private static void Detect_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Trace.WriteLine("wtf");
        }

        /// <summary>
        /// Any exception is swallowed, including the one from a null or non-WebClient argument.
        /// Passing the null that Detect returns therefore does nothing.
        /// </summary>
        public static void CancelDetect(object wc)
        {
            try
            {
                (wc as WebClient).CancelAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Expects UserState to hold the Action&lt;bool&gt; to report to. A cancelled download
        /// counts as not detected.
        /// </summary>
        private static void Detect_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            var onDetectedOK = e.UserState as Action<bool>;
            try
            {
                if (e.Cancelled)
                {
                    onDetectedOK(false);
                    return;
                }

                if (e.Error != null)
                {
                    if (e.Error is WebException)
                    {
                        // If we fail with a 401 then proceed
                        var we = e.Error as WebException;
                        // Throws when there is no HTTP response; the outer catch then reports
                        // false.
                        var code = (we.Response as HttpWebResponse).StatusCode;
                        if (code == HttpStatusCode.Unauthorized)
                        {
                            onDetectedOK(true);
                            return;
                        }
                    }
                    onDetectedOK(false);
                    return;
                }
                onDetectedOK(true);
            }
            catch (Exception ex)
            {
                // The same unauthorized check is applied to an exception thrown inside the
                // handling above, when its inner exception is a WebException.
                if (ex.InnerException is WebException)
                {
                    var we = ex.InnerException as WebException;
                    var code = (we.Response as HttpWebResponse).StatusCode;
                    if (code == HttpStatusCode.Unauthorized)
                    {
                        onDetectedOK(true);
                        return;
                    }
                }
                onDetectedOK(false);

            }
        }

        public void Connect(Action<bool> connectComplete)
        {
            // Each call resets the error state and all six flags, so one camera object can be
            // connected again.
            _connectComplete = connectComplete;
            _loginError = false;
            _loginReason = "";
            _ptzOK = null;
            _streamOK = null;
            _IOOK = null;
            _recordingsOK = null;
            _devInfoOK = null;
            _guardTourOK = null;
            _con = new Connection();
            // The credentials are copied when Connect runs; changing Username or Password later
            // has no effect until the next Connect.
            _con.Username = Username;
            _con.Password = Password;

            // Discover feature support
            try
            {
                // A synchronous probe checks the credentials before any feature discovery starts.
                // On any error it reports the failure through connectComplete and returns.
                _con.GETRequestSync(FormatUrl("/axis-cgi/param.cgi?action=list"));
            }
            catch (Exception e)
            {
                // An unauthorized error is reported with the reason "generic" instead of the
                // exception message. In both cases no feature handler is created.
                SetLoginFailure(Connection.IsUnauthorized(e) ? "generic" : e.Message);
                return;
            }
            // Each Discover call only starts its requests, so the six completions can arrive in
            // any order. A handler whose request setup throws reports false straight away, before
            // Connect returns.
            PTZ = new PTZ();
            PTZ.Parent = this;
            PTZ.Discover(new Action<bool>(PTZDiscover));
            GuardTour = new PTZGuardTour();
            GuardTour.Parent = this;
            GuardTour.Discover(new Action<bool>(GuardTourDiscovered));
            LiveFeed = new LiveFeed();
            LiveFeed.Parent = this;
            LiveFeed.Discover(new Action<bool>(StreamDiscover));
            IO = new IO();
            IO.Parent = this;
            IO.Discover(new Action<bool>(IODiscover));
            Recordings = new Recordings();
            Recordings.Parent = this;
            Recordings.Discover(new Action<bool>(RecordingsDiscover));
            DeviceInfo = new DeviceInfo();
            DeviceInfo.Parent = this;
            DeviceInfo.Discover(new Action<bool>(DeviceInfoDiscovered));
            // ClipLibrary depends on Recordings, so it must be created after it.
            Clips = new ClipLibrary();
            Clips._recorder = Recordings;
        }

        /// <summary>
        /// This only asks each handler to cancel its pending discovery request; it does not call
        /// connectComplete itself.
        /// </summary>
        public void CancelConnect()
        {
            if (PTZ != null) PTZ.CancelDiscover();
            if (LiveFeed != null) LiveFeed.CancelDiscover();
            if (IO != null) IO.CancelDiscover();
            if (Recordings != null) Recordings.CancelDiscover();
            if (DeviceInfo != null) DeviceInfo.CancelDiscover();
            if (GuardTour != null) GuardTour.CancelDiscover();
        }

        /// <summary>
        /// Drops every feature handler, Clips included. The discovery flags, the error state and
        /// _con are left as they are.
        /// </summary>
        private void Reset()
        {
            PTZ = null;
            LiveFeed = null;
            Recordings = null;
            IO = null;
            DeviceInfo = null;
            GuardTour = null;
            Clips = null;
        }

        public string LastError
        {
            get
            {
                // Only login, PTZ and LiveFeed errors are reported here; errors from the other
                // features fall through to the default text.
                if (_loginError)
                {
                    // _loginReason also holds the stack trace taken in SetLoginFailure, so this
                    // text can run to many lines.
                    return "Login Error (" + _loginReason + ")";
                }
                else if (PTZ != null && PTZ._hasError)
                {
                    return PTZ._lastError;
                }
                else if (LiveFeed != null && LiveFeed._hasError)
                {
                    return LiveFeed._lastError;
                }
                return "No error reason given";
            }
        }
    }

}
