/*
 * Identifies a Synopsis server by fetching the HTTP root page of a host and looking for a fixed
 * title marker, and otherwise reports an empty device set. Detect records the host it recognized
 * in detectedServer, and Login reuses that record so a later login to the same host, compared
 * case-insensitively, skips the network; any other host makes Login run Detect itself. Exceptions
 * during detection are traced and their message kept for GetErrorString. Camera, audio, I/O and
 * alert lists are always empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using Ocularis;

namespace SynopsisAdapter
{
    public class SynopsisAdapter : INVRAdapter
    {
        private const string ProtocolName = "Synopsis";

        /// <summary>
        /// Message of the last exception caught in Detect; null until one occurs, and a later
        /// successful Detect does not clear it.
        /// </summary>
        private string _lastError;
        /// <summary>
        /// Nothing shown assigns it, so GetErrorCode returns 0.
        /// </summary>
        private int m_iErrorCode = 0;

        /// <summary>
        /// Answers true for any credentials and type without checking them.
        /// </summary>
        public bool GetClientLogOffPrivilege(string username, string password, byte type)
        {
            return true;
        }

	/// <summary>
	/// Host of the last successful Detect; set only on success, so a failed probe of another host
	/// leaves the earlier value in place.
	/// </summary>
	private string detectedServer;

        public bool Detect(string host, TimeSpan timeout)
        {
            Trace.TraceInformation("Detecting Synopsis server at '{0}' for '{1}'.", host, timeout);

            try
            {
                // The host is used as written, so it may carry a port; an unparsable host throws
                // UriFormatException, which the catch turns into false.
                Uri uri = new Uri("http://" + host);
                WebClient client = new WebClient();
                client.Proxy = GlobalProxySetting.m_webClient.Proxy;
                // Closing the default connection group drops pooled connections to this endpoint,
                // so the probe does not reuse one.
                ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                if (servicePoint != null)
                {
                    servicePoint.CloseConnectionGroup("");
                }

                var downloadTask = client.DownloadStringTaskAsync(uri);
                // Blocks up to timeout on the task's wait handle; if it is not signalled, the
                // download is cancelled and a timeout WebException goes to the catch, so the
                // caller gets false.
                if (!((IAsyncResult)downloadTask).AsyncWaitHandle.WaitOne(timeout))
                {
                    client.CancelAsync();
                    throw new WebException("The operation has timed out.", WebExceptionStatus.Timeout);
                }
                // GetResult rethrows a download failure as the original exception rather than an
                // AggregateException.
                string download = downloadTask.GetAwaiter().GetResult();
                // Contains is an ordinal, case-sensitive match, so only this exact title text
                // marks the host as a Synopsis server.
                if (download.Contains("<TITLE>Welcome! - BriefCam</TITLE>"))
                {
                    Trace.TraceInformation("Synopsis server found at '{0}'.\r\nServer returned:\r\n\r\n{1}", host, download);

                    detectedServer = host;

                    return true;
                }

                Trace.TraceInformation("Synopsis server not found at '{0}'.\r\n", host);
                return false;
            }
            catch (Exception ex)
            {
                // Passed as expected, so it is written as a warning.
                TraceException(true, "detecting Synopsis server", ex);

                _lastError = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Packs the type, message, stack and full text of the exception and its inner exception
        /// into one entry, with "[none]" for a missing inner exception; expected errors go out as
        /// warnings, others as information.
        /// </summary>
        private void TraceException(bool isExpected, string whatWeWereDoing, Exception ex)
        {
            string message = string.Format(
                "Error {0}.\r\n\r\nException: {1} ({2}).\r\n\r\nInnerException: {3} ({4})\r\n\r\nStack: {5}\r\n\r\nMore information: {6}\r\n\r\nInnerException more information: {7}",
                whatWeWereDoing,
                ex.GetType().FullName,
                ex.Message,
                ex.InnerException == null ? "[none]" : ex.InnerException.GetType().ToString(),
                ex.InnerException == null ? "[none]" : ex.InnerException.Message,
                ex.StackTrace,
                ex.ToString(),
                ex.InnerException == null ? "[none]" : ex.InnerException.ToString()
            );

            if (isExpected)
            {
                Trace.TraceWarning(message);
            }
            else
            {
                Trace.TraceInformation(message);
            }
        }

        public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
        {
	    // A host already detected logs in without another request; a null or empty record always
	    // falls through to a fresh Detect.
	    if (!String.IsNullOrEmpty(detectedServer) && detectedServer.Equals(host, StringComparison.OrdinalIgnoreCase))
            {
		return LoginResult.Succeeded;
	    }

            return Detect(host, timeout) ? LoginResult.Succeeded : LoginResult.Failed;
        }

        public string GetErrorString()
        {
            return _lastError;
        }

        public int GetErrorCode() 
        {
            return m_iErrorCode;
        }

        public void Logout()
        {
        }

        public string Protocol()
        {
            return ProtocolName;
        }

        public ICamera GetCameraById(string id)
        {
            return null;
        }

        public IEnumerable<ICamera> Cameras()
        {
            return new List<ICamera>(0);
        }

        public IEnumerable<IMicrophone> Mics()
        {
            return new List<IMicrophone>(0);
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return new List<ISpeaker>(0);
        }

        public IEnumerable<ITrigger> Triggers()
        {
            return new List<ITrigger>(0);
        }

        public IEnumerable<IInput> Inputs()
        {
            return new List<IInput>(0);
        }

        public IEnumerable<IRelay> Relays()
        {
            return new List<IRelay>(0);
        }

        public IEnumerable<IAlert> Alerts()
        {
            return new List<IAlert>(0);
        }

        public IUserRights UserRights()
        {
            return null;
        }

        /// <summary>
        /// Reuses the protocol name, so it returns "Synopsis".
        /// </summary>
        public string ServerProductName()
        {
            return Protocol();
        }        

        public void Shutdown()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Rights object whose boolean rights read true and whose IDs read 0; the setters discard the
    /// value.
    /// </summary>
    class SynopsisUserRights : IUserRights
    {
        public bool ViewBrowse
        {
            get
            {
                return true;
            }
        }

        public bool ViewLive
        {
            get
            {
                return true;
            }
        }

        public bool ViewSetup
        {
            get
            {
                return true;
            }
        }

        public int UserID
        {
            get
            {
                return 0;
            }
        }

        public int GroupID
        {
            get
            {
                return 0;
            }
        }

        public bool CanMinimizeClient
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public bool CanLogOffClient
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public Dictionary<string, bool> Privileges
        {
            get
            {
                // A new empty dictionary on each read, so entries added by a caller are not kept.
                return new Dictionary<string, bool>();
            }
        }

        /// <summary>
        /// Any right name, including null, is granted.
        /// </summary>
        public bool GetPrivilege(string sRight) 
        {
            return true;
        }
    }
}
