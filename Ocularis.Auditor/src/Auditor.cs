/*
 * Sends audit records as plain strings to the private message queue onssieventqueue, either on
 * this machine or on another host reached by direct TCP. Start opens the queue. SetParams or
 * Create build a prefix of four context fields, each ending in "|;". Every Log call sends that
 * prefix, then the action type, a UTC timestamp and the text. Nothing is sent before Start or
 * after Stop or Dispose, because the queue field is null then.
 */
namespace Ocularis
{
    using System;
    using System.Messaging;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Linq;

    [ComVisible(true)]
    [ProgId("ZaldaLia.Auditor")]
    public class Auditor : IAuditor, IDisposable
    {
        private const string _DELIMETER = "|;";
        private const string _UNKNOWN = "Unknown";

        private string _params = string.Empty;
        private MessageQueue _outQueue;

        #region IAuditor Members

        public void Start(string hostname)
        {
            try
            {
                _outQueue = new MessageQueue();

                // Each message body is serialized as an XML string.
                _outQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });

                // For example, "localhost" resolves to a loopback address and gets the local path,
                // while an unresolvable name falls to the TCP format name.
                if (IsLocalhost(hostname))
                {
                    _outQueue.Path = @".\PRIVATE$\onssieventqueue";
                }
                else
                {
                    _outQueue.Path = @"FormatName:DIRECT=TCP:" + hostname + @"\PRIVATE$\onssieventqueue";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        [Obsolete("This method should not be used. Use the parametized method for setting the base params.")]
        public void SetParams(string parameters)
        {
            _params = parameters;
        }

        [Obsolete("USED ONLY FOR C++, USE THE OVERLOAD IN .NET", true)]
        public void Log(int actionType, string logstring)
        {
            DoLog(actionType, logstring);
        }

        public void Log(AuditActionTypes actionType, string logstring)
        {
            DoLog((int)actionType, logstring);
        }

        private void DoLog(int actionType, string logstring)
        {
            try
            {
                if (_outQueue != null)
                {
                    _outQueue.Send(_params + actionType + _DELIMETER + DateTimeOffset.UtcNow.ToString("O") + _DELIMETER + logstring);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Stop()
        {
            Dispose();
        }

        #endregion

        public void SetParams(string userGroup, string user, string sessionID, string machineIP)
        {

            userGroup = CheckParam(userGroup);
            user = CheckParam(user);
            sessionID = CheckParam(sessionID);
            machineIP = CheckParam(machineIP);

            // The trailing delimiter lets DoLog append the action type directly.
            _params = userGroup + _DELIMETER + user + _DELIMETER + sessionID + _DELIMETER + machineIP + _DELIMETER;
        }

        private string CheckParam(string param)
        {
            // Whitespace-only values are kept as given.
            if (param == null || param.Equals(string.Empty))
            {
                param = _UNKNOWN;
            }

            return param;
        }

        public string Create(string userGroup, string user, string sessionID, string machineIP)
        {
            // Replaces the stored prefix as well as returning it.
            SetParams(userGroup, user, sessionID, machineIP);

            return _params;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_outQueue != null)
            {
                _outQueue.Dispose();
                // Nulling the field makes later Log calls send nothing and a second Dispose
                // harmless.
                _outQueue = null;
            }
        }

        #endregion

        /// <summary>
        /// Determines whether the passed host is a LocalHost
        /// </summary>
        static bool IsLocalhost(string hostNameOrAddress)
        {
            if (string.IsNullOrEmpty(hostNameOrAddress))
                return false;

            try
            {
                // Resolution errors are caught below, so the caller uses the remote TCP path.
                var hostIPs = Dns.GetHostAddresses(hostNameOrAddress);

                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // True if any address is loopback or belongs to this machine's own host name.
                return hostIPs.Any(hostIP => IPAddress.IsLoopback(hostIP) || localIPs.Contains(hostIP));
            }
            catch
            {
                return false;
            }
        }
    }
}
