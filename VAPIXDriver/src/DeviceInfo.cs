/*
 * Reads a camera's identity and capabilities from its parameter list. Discover stores the callback
 * and issues an asynchronous GET through Parent, which must be set first. The success handler
 * parses the key=value reply into the properties and reports true. A failed request or parse
 * records _hasError, _errorExpt and _lastError and reports false, while an exception thrown while
 * issuing the request is only traced before reporting false.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace VAPIXDriver
{
    public class DeviceInfo
    {
        public String DeviceMAC
        {
            get;
            private set;
        }

        public String DeviceName
        {
            get;
            private set;
        }

        public String DeviceIP
        {
            get;
            private set;
        }

        public String DeviceDesc
        {
            get
            {
                return DeviceName + " - " + DeviceMAC;
            }
        }

        public bool HasAudio
        {
            get;
            private set;
        }

        internal bool _hasError = false;
        internal Exception _errorExpt;
        internal String _lastError = "";
        Action<bool> _discoverDone;
        WebClient _discoverClient;
        internal VapixCamera Parent;

        public void Discover(Action<bool> discoverDone)
        {
            try
            {
                this._discoverDone = discoverDone;
                DiscoverNetworkCaps();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Unable to get caps : " + ex.Message);
                // Reports false when issuing the request throws synchronously.
                _discoverDone(false);
            }
        }

        private void DiscoverNetworkCaps()
        {
            _discoverClient = Parent.GETRequest("/axis-cgi/param.cgi?action=list", onGotNetworkInfoSuccess, onGotNetworkInfoFail, this);
        }

        public void CancelDiscover()
        {
            // Needs a prior Discover; before that, _discoverClient is null.
            _discoverClient.CancelAsync();
        }

        private void onGotNetworkInfoFail(Exception ex, object context)
        {
            this._hasError = true;
            // Prefers the inner exception's message when there is one.
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;
            this._discoverDone(false);
        }

        private void onGotNetworkInfoSuccess(string reply, object context)
        {
            // On a parse failure, ParseDeviceInfo has already reported false, so the callback
            // fires once either way.
            if (this.ParseDeviceInfo(reply))
            {
                // Finished discover
                this._discoverDone(true);                
            }
        }

        bool ParseDeviceInfo(string reply)
        {
            try
            {
                string[] lines = reply.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String line in lines)
                {
                    // A line without '=' throws at parts[1], which the catch turns into a failed
                    // discovery. A value containing '=' keeps only the text before its next '='.
                    string[] parts = line.Split('=');
                    string variable = parts[0];
                    string val = parts[1];

                    // Unknown keys are ignored; a key that never appears leaves its property null,
                    // or false for HasAudio.
                    if (variable == "root.Properties.System.SerialNumber")
                    {
                        // DeviceMAC is filled from the device's serial number parameter.
                        this.DeviceMAC = val;
                    }

                    if (variable == "root.Network.eth0.IPAddress")
                    {
                        this.DeviceIP = val;
                    }

                    if (variable == "root.Properties.Audio.Audio")
                    {
                        // Anything other than exactly "yes" means no audio.
                        this.HasAudio = val == "yes";
                    }

                    if (variable == "root.Brand.ProdShortName")
                    {
                        this.DeviceName = val;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _hasError = true;
                _errorExpt = e;
                _lastError = e.Message;
                this._discoverDone(false);
                return false;
            }
        }


    }
}
