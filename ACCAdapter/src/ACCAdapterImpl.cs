/*
 * Adapts a single Axis camera to the INVRAdapter interface. Detect probes a host over VAPIX within
 * a timeout. Login stores the host and credentials and connects one ACCCamera. A successful
 * connection fills the camera and trigger lists, and the microphone list when the device reports
 * audio; the enumeration methods return these lists directly. Failures are recorded in LastError,
 * which GetErrorString hands back, and Logout empties the lists and drops the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

using VAPIXDriver;
using Ocularis;

namespace ACCAdapter
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ACCAdapterImpl : INVRAdapter
    {
        /// <summary>
        /// Fixed strings returned by Protocol and ServerProductName.
        /// </summary>
        private string ACC_PROTOCOL = "Axis Camera NVR V1.0";
        private string ACC_PRODUCT = "Ocularis Axis Camera NVR";
        private string _host;
        private string _username;
        private string _password;
        /// <summary>
        /// Holds only the connected camera after a login; Cameras returns this list itself.
        /// </summary>
        private List<ICamera> _camList = new List<ICamera>();
        internal ACCCamera _camera;
        private ACCUserRights _userRights;
        private List<IMicrophone> _mics = new List<IMicrophone>();
        private List<ITrigger> _triggers = new List<ITrigger>();
        private List<ISpeaker> _speakers = new List<ISpeaker>();
        private List<IAlert> _alertList = new List<IAlert>();

        public ACCAdapterImpl()
        {
            LastError = "No Errors Detected";
        }
        
        internal string LastError { get; set; }
        /// <summary>
        /// Normalizes the stored host to host:port, so Login must have set _host first. For
        /// example, "cam1" gives "cam1:80", "cam1:" gives "cam1:80", and "cam1:443" is returned
        /// unchanged.
        /// </summary>
        internal string Host { 
            get 
            {
                if (_host.Contains(':'))
                {
                    if (_host.IndexOf(':') == _host.Length - 1)
                        return _host + "80"; // might be something like http://host1:
                    return _host; //host should already contain :80 or :443 (server might be listening on different ports for http/https)
                }
                else
                    return _host + ":80"; // add default port
            }
        }
        internal string Username { get { return _username; } }
        internal string Password { get { return _password; } }

        /// <summary>
        /// Returns true only when the device answers the VAPIX probe as capable within the timeout;
        /// every other path sets LastError and returns false, and exceptions are caught rather than
        /// thrown.
        /// </summary>
        public bool Detect(string host, TimeSpan timeout)
        {
            try
            {
            Uri res;

            if (Uri.TryCreate("http://" + host, UriKind.Absolute, out res))
            {
                IPAddress ipaddress = null;
                
                // Names are resolved through DNS and the first IPv4 address is taken; if there is
                // none, ipaddress stays null and the next check rejects the host.
                if (!IPAddress.TryParse(res.Host, out ipaddress))
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(res.Host);

                    ipaddress = hostEntry.AddressList.Where(ip => !ip.IsIPv6LinkLocal && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).FirstOrDefault();
                }

                if (ipaddress == null)
                {
                    LastError = "Unable to parse host";
                    return false;
                }
 
                AutoResetEvent detectEvent = new AutoResetEvent(false);
                bool detected = false;

                IPEndPoint ipe = new IPEndPoint(ipaddress, res.Port);

                // The callback stores the result before it signals this call's event, so detected
                // has a value once WaitOne returns true.
                VAPIXDriver.VapixCamera.Detect(ipe, r => { detected = r; detectEvent.Set(); });
                // On timeout, detected is not read and the message reports the waited seconds, for
                // example 5 for a five-second timeout.
                if (detectEvent.WaitOne(timeout))
                {
                    if(!detected)
                        LastError = "Does not seem to be an Axis Edge Recording capable device";
                    return detected;
                }
                else
                    LastError = "No response received in " + timeout.TotalSeconds.ToString() + " seconds";
            }
            else
                LastError = "Unable to parse host";
            
            return false;
            } catch (Exception ee)
            {
                LastError = ee.Message;
                return false;
            }
        }

        /// <summary>
        /// The auth argument is not used; the values are kept for the connection attempt, which
        /// receives this adapter and can read them through Host, Username and Password.
        /// </summary>
        public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
        {
            _host = host;
            _username = user;
            _password = pass;
            return TryLogin(timeout);
        }

        /// <summary>
        /// Creates a fresh ACCCamera on every attempt; the trigger, audio and rights objects are
        /// built only after Connect succeeds, because they rely on _camera.
        /// </summary>
        LoginResult TryLogin(TimeSpan timeout)
        {
            _camera = new ACCCamera();
            if (_camera.Connect(this, timeout))
            {
                _camList.Add(_camera);
                _userRights = new ACCUserRights();
                BuildTriggerList();
                CheckAudio();
                return LoginResult.Login_OK;
            }
            else
                return LoginResult.Fail_Login;
        }

        void BuildTriggerList()
        {
            ACCTrigger _trigger = new ACCTrigger();
            _trigger._acccam = _camera;
            _triggers.Add(_trigger);
        }

        /// <summary>
        /// A microphone is added only when the device info reports audio; it shares the camera's
        /// driver object and points back at this adapter.
        /// </summary>
        void CheckAudio()
        {
            // Camera supports audio, thus time to get stream
            if (_camera._cam.DeviceInfo.HasAudio)
            {
                ACCMicrophone _microphone = new ACCMicrophone();
                _microphone._cam = _camera._cam;
                _microphone._parent = this;
                _mics.Add(_microphone);
            }
        }

        public string GetErrorString()
        {
            return LastError;
        }

        /// <summary>
        /// A connection still in progress is cancelled before the reference is dropped; afterwards
        /// GetCameraById returns null and Inputs and Relays need a new Login.
        /// </summary>
        public void Logout()
        {
            _camList.Clear();
            _triggers.Clear();
            _mics.Clear();
            if (_camera != null && _camera.IsConnecting())
            {
                _camera.CancelConnect();
            }
            _camera = null;
        }

        public void Shutdown()
        {

        }

        public string Protocol()
        {
            return ACC_PROTOCOL;
        }

        public string ServerProductName()
        {
            return ACC_PRODUCT;
        }

        /// <summary>
        /// The id is ignored because the adapter serves one camera.
        /// </summary>
        public ICamera GetCameraById(string id)
        {
            return _camera;
        }

        public System.Collections.Generic.IEnumerable<ICamera> Cameras()
        {
            return _camList;
        }

        public System.Collections.Generic.IEnumerable<IMicrophone> Mics()
        {
            return _mics;
        }

        public System.Collections.Generic.IEnumerable<ISpeaker> Speakers()
        {
            return _speakers;
        }

        public System.Collections.Generic.IEnumerable<ITrigger> Triggers()
        {
            return _triggers;
        }

        public System.Collections.Generic.IEnumerable<IInput> Inputs()
        {
            return _camera.Inputs();
        }

        public System.Collections.Generic.IEnumerable<IRelay> Relays()
        {
            return _camera.Relays();
        }

        public IEnumerable<IAlert> Alerts()
        {
            return _alertList;
        }

        public IUserRights UserRights()
        {
            return _userRights;
        }

        /// <summary>
        /// Grants the privilege without checking the arguments.
        /// </summary>
        public bool GetClientLogOffPrivilege(string username, string password, byte type)
        {
            return true;
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public IEnumerable<IHardwareDevice> HardwareDevices()
        {
            return new List<IHardwareDevice>();
        }

    }
}
