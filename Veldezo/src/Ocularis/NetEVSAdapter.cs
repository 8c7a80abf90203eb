/*
 * Connects a client to a video management server over SOAP on HTTP and exposes what it finds.
 * Login builds credentials, gets a session token and downloads the configuration, with optional
 * NAT data and the product name. From that configuration it fills collections of recorders,
 * cameras, devices, alerts, triggers, inputs, relays and matrix monitors. Device commands are
 * built as SOAP strings that carry the current token, and are posted to the management server or
 * to the owning recorder. A 100-second timer renews the token and flushes the log, and with events
 * enabled a 30-second timer re-subscribes recorders that fail a status check. Most members depend
 * on the token, namespace manager and collections that Login fills, so Login must run first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml;
using System.IO;
using System.Timers;
using System.Threading;
using Ocularis;
using Veldezo;
using System.Diagnostics;
using NetDVMSLayoutParser;
using System.Linq;
using DortaVo;

#pragma warning disable
namespace Ocularis
{
	public class NetEVSAdapter : INVRAdapter, ILayoutServer, NetDVMSLayoutParser.ISoapHandler, INetMatrixHandler, IInfoDispatcher, IEltarelProvider, IFailOverHostInfo, ISimpleNVRInterface, IStatusEventSource, IErrorNotify, INVRAdapter2, IMultistreamProvider
	{
		/// <summary>
		/// Session token placed in every request. GetToken empties it before each renewal and
		/// ProcessLoginReply sets it again, so it stays empty after a failed renewal.
		/// CheckRecorderStatus treats empty as not logged in.
		/// </summary>
		string m_strToken = "";
		/// <summary>
		/// Last token that was parsed successfully. Unlike m_strToken it is not cleared when a
		/// renewal starts, and GetTokenString reads it under _tokenLock.
		/// </summary>
		string _currentValidToken = "";
		object _tokenLock = new object();
		/// <summary>
		/// Returned by GetErrorString until a failure overwrites it with a more specific message.
		/// </summary>
		string m_strError = "The system has encountered an unknown error.\r\nIf the problem persists please contact tech support.";
		/// <summary>
		/// PostRequest sets this to 1 on every WebException, whether or not the server sent an HTTP
		/// response.
		/// </summary>
		int m_iErrorCode;
		/// <summary>
		/// Every request body is this head, then one command element, then m_soapEnd.
		/// </summary>
		private const string m_soapStart = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><soap:Body>";
		private const string m_soapEnd = "</soap:Body></soap:Envelope>\r\n\r\n";
		/// <summary>
		/// The two namespaces and two service paths come in pairs: the server pair is posted to the
		/// master host and the recorder pair to a recorder's own address.
		/// </summary>
		private const string m_videoOS = "http://videoos.net/2/XProtectCSServerCommand";
		private const string m_recorderService = "http://videoos.net/2/XProtectCSRecorderCommand";
		private const string m_serverObject = "/ServerAPI/ServerCommandService.asmx";
		private const string m_recorderObject = "/recordercommandservice/recordercommandservice.asmx";
		/// <summary>
		/// -1 means the matrix listener is not running; any other value is the port it was started
		/// on.
		/// </summary>
		int m_iLastNetMatrixPort = -1;
		string m_strMatrixPassword = "";
		NetMatrixImpl m_matrixListener = new NetMatrixImpl();
		/// <summary>
		/// Recorder addresses in the order their recorders were parsed, so ProcessConfigReply can
		/// index the address it just added with cCounter.
		/// </summary>
		List<string> m_strHosts = new List<string>();
		/// <summary>
		/// Keyed by recorder address, valued by recorder id. A duplicate address stops
		/// configuration processing.
		/// </summary>
		SortedDictionary<string, string> m_strFailoverHosts = new SortedDictionary<string, string>();
		SortedDictionary<string, string> m_strPrimaryHosts = new SortedDictionary<string, string>();
		List<NetEVSRecorder> m_recorders = new List<NetEVSRecorder>();
		string _serverID;
		/// <summary>
		/// The comparer ignores case, and inserts and lookups also lowercase the id, so either
		/// spelling of a camera id finds the same entry.
		/// </summary>
		Dictionary<string, ICamera> m_cameras = new Dictionary<string, ICamera>(StringComparer.CurrentCultureIgnoreCase);
		List<IHardwareDevice> m_hardwareDevices = new List<IHardwareDevice>();
		List<IMicrophone> m_mics = new List<IMicrophone>();
		List<ISpeaker> m_speakers = new List<ISpeaker>();
		List<IAlert> m_alerts = new List<IAlert>();
		List<ITrigger> m_triggers = new List<ITrigger>();
		List<IInput> m_inputs = new List<IInput>();
		List<IRelay> m_relays = new List<IRelay>();
		LoggerWrapper Logger = LoggerWrapper.GetInstance("NetEVSAdapter", false);
		string m_strProductName = string.Empty;
		/// <summary>
		/// Keyed by classification name. Entries are created on first request by
		/// AddStreamClassification.
		/// </summary>
		internal Dictionary<string, IStreamClassification> _streamClassifications = new Dictionary<string, IStreamClassification>();
		/// <summary>
		/// Signalled once the NAT download has finished or could not start; GetConfiguration waits
		/// on it before parsing the configuration.
		/// </summary>
		AutoResetEvent _gotNATFix = new AutoResetEvent(false);
		/// <summary>
		/// Keyed by recorder guid and filled from the natfix reply.
		/// </summary>
		internal Dictionary<string, NATInfo> _natInfo = new Dictionary<string, NATInfo>();

		/// <summary>
		/// One recorder's entry from the natfix reply: its guid, internal and NAT addresses, and
		/// whether it is local.
		/// </summary>
		internal class NATInfo
		{
			public string _recorderGuid;
			public string _internalIP;
			public string _natIP;
			public bool _isLocal;
		}
		
		/// <summary>
		/// Only sets the flag. Login reads it when it finishes, so events must be enabled before
		/// Login for subscriptions and the status timer to start.
		/// </summary>
		public void EnableEvents()
		{
			_EventsEnabled = true;
		}

		/// <summary>
		/// Same as the overload without arguments; the port, user and password are not stored.
		/// </summary>
		public void EnableEvents(int iNetcentralPort, string sNetcentralUser, string sNetcentralPassword)
		{
			_EventsEnabled = true;	
		}

		/// <summary>
		/// Runs when the periodic token renewal fails, so each recorder drops the token it holds.
		/// </summary>
		private void InvalidateRecorderTokens()
		{
			foreach (NetEVSRecorder recorder in m_recorders)
				recorder.LostToken();
		}

		bool _EventsEnabled = false;
		bool _statusAlertsMapped = false;
		bool _hadToken = false;
		NetEVSAlert _recorderOnAlert = null;
		NetEVSAlert _recorderOffAlert = null;

		/// <summary>
		/// Every call subscribes each recorder with the current token. Connection alerts are
		/// created only on the first call, guarded by _statusAlertsMapped. Alert guids are an owner
		/// id, a colon and a status constant. The server-wide pair needs a non-old server, because
		/// old servers have no server id. Each recorder keeps its own pair, named after the
		/// recorder.
		/// </summary>
		internal void SignupForEvents()
		{
			if (!_statusAlertsMapped && !m_bIsOldVersion)
			{
				_recorderOnAlert = new NetEVSAlert();
				_recorderOnAlert.Guid = _serverID + ":" + OcularisGuids.GOT_STATUS_CONNECTION;
				_recorderOnAlert.History = false;
				_recorderOnAlert.Fires = true;
				_recorderOnAlert.Category = AlertCategory.Connections;
				_recorderOnAlert.DisplayName = "Online";
				m_alerts.Add(_recorderOnAlert);

				_recorderOffAlert = new NetEVSAlert();
				_recorderOffAlert.Guid = _serverID + ":" + OcularisGuids.LOST_STATUS_CONNECTION;
				_recorderOffAlert.History = false;
				_recorderOffAlert.Fires = true;
				_recorderOffAlert.Category = AlertCategory.Connections;
				_recorderOffAlert.DisplayName = "Offline";
				m_alerts.Add(_recorderOffAlert);
			}

			foreach (NetEVSRecorder recorder in m_recorders)
			{
				recorder.SignupForEvents(m_strToken);				
				if (!_statusAlertsMapped)
				{
					NetEVSAlert online = new NetEVSAlert();
					online.Guid = recorder.GetGuid() + ":" + OcularisGuids.GOT_STATUS_CONNECTION;
					online.History = false;
					online.Fires = true;
					online.Category = AlertCategory.Connections;
					online.DisplayName = recorder.Name + " Online";
					m_alerts.Add(online);
					
					NetEVSAlert offline = new NetEVSAlert();
					offline.Guid = recorder.GetGuid() + ":" + OcularisGuids.LOST_STATUS_CONNECTION;
					offline.History = false;
					offline.Fires = true;
					offline.Category = AlertCategory.Connections;
					offline.DisplayName = recorder.Name + " Offline";
					m_alerts.Add(offline);

					recorder.OnlineAlert = online;
					recorder.OfflineAlert = offline;
				}
			}

			_statusAlertsMapped = true;
		}

		internal void CheckRecorderStatus()
		{
			// An empty token means login has not succeeded or the last renewal failed, so status
			// checks are skipped.
			if (m_strToken == string.Empty)
			{
				return;
			}
			foreach (NetEVSRecorder recorder in this.m_recorders)
			{
				// A recorder that fails the 10-second check is subscribed again with the current
				// token.
				if (!recorder.CheckStatus(10000)) //milliseconds
				{
					recorder.SignupForEvents(this.m_strToken);
				}
			}
		}

		/// <summary>
		/// Returns the ids of changed items reported by the server. The request window always
		/// starts two minutes before the current UTC time. Any failure, including a null reply, is
		/// logged and gives an empty list.
		/// </summary>
		private List<string> QueryChanges(DateTime dtLastCheckTime)
		{
			List<string> changed = new List<string>();

			try
			{
				TimeSpan timeout = new TimeSpan(0, 0, 10);
				DateTime changedFrom = DateTime.UtcNow - TimeSpan.FromMinutes(2);

				string req = m_soapStart;
				req += "<QueryChanges xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
				req += "<token>" + m_strToken + "</token>";
				// The "s" pattern gives the date and HH:mm:ss without fraction, then the
				// millisecond value and a Z are appended. A time of 12:00:05.345 ends as
				// "T12:00:05.345Z".
				req += "<changesFrom>" + changedFrom.ToString("s") + "." + changedFrom.Millisecond.ToString() + "Z</changesFrom></QueryChanges>";
				req += m_soapEnd;

				string reply = PostServerRequest("QueryChanges", req, timeout);

				// A status-code string or an exception message from PostRequest does not start
				// with the XML prolog, so it gives an empty list.
				if (reply.StartsWith("<?xml"))
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(reply);

					foreach (XmlNode node in doc.SelectNodes("//soap:Envelope/soap:Body/server:QueryChangesResponse/server:QueryChangesResult/server:Change", m_nsManager))
					{
						string sID = XmlUtil.GetStringValue(node, "server:Id", m_nsManager);

						changed.Add(sID);
					}
				}

				return changed;
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
				return changed;
			}
		}

		/// <summary>
		/// Basic registers one Basic credential for the host. Windows registers both NTLM and
		/// Negotiate so either challenge can be answered. Any other mode uses the process's default
		/// network credentials.
		/// </summary>
		private void CreateCredentialCache(string host, string user, string pass, Authentication auth)
		{
			CredentialCache cred = new CredentialCache();
			if (auth == Authentication.Basic)
			{
				cred.Add(new Uri("http://" + host), "Basic", new NetworkCredential(user, pass));
				m_credits = cred;
			}
			else if (auth == Authentication.Windows)
			{
				cred.Add(new Uri("http://" + host), "NTLM", new NetworkCredential(user, pass));
				cred.Add(new Uri("http://" + host), "Negotiate", new NetworkCredential(user, pass));
				m_credits = cred;
			}
			else
			{
				m_credits = CredentialCache.DefaultNetworkCredentials;
			}
		}

		/// <summary>
		/// Attached to every HttpWebRequest by PostRequest. Detect sets it to null, so requests
		/// after Detect go without credentials until Login rebuilds it.
		/// </summary>
		private ICredentials m_credits;
		private IUserRights m_userRights;
		/// <summary>
		/// Maps the "soap" and "server" prefixes. It is rebuilt from each login, configuration and
		/// failover reply, and callers such as the layout code reuse it for their XPath queries.
		/// </summary>
		private XmlNamespaceManager m_nsManager;

		public XmlNamespaceManager GetNamespaceManager()
		{
			return m_nsManager;
		}

		public string GetTokenString()
		{
			lock (_tokenLock)
			{
				return _currentValidToken;
			}
		}

		public string GetServerNS()
		{
			return m_videoOS;
		}

		/// <summary>
		/// The caller passes only the inner elements; this wraps them in the command element with
		/// the token. For example, SendCamera passes just matrixMonitorId and deviceId.
		/// </summary>
		public string PostSoapRequest(string command, string request, TimeSpan timeout)
		{
			string post = m_soapStart;
			post += "<" + command + " xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">" +
				"<token>" + m_strToken + "</token>" + request + "</" + command + "></soap:Body></soap:Envelope>\r\n\r\n";
            
			return PostRequest(m_strMasterServer, m_serverObject, m_videoOS, command, post, timeout);
		}

		/// <summary>
		/// The caller supplies the complete envelope; only the transport is shared.
		/// </summary>
		public string PostRawSoapRequest(string command, string request, TimeSpan timeout)
		{
			string post = request;

			return PostRequest(m_strMasterServer, m_serverObject, m_videoOS, command, post, timeout);
		}

		internal string PostServerRequest(string command, string request, TimeSpan timeout)
		{
			return PostRequest(m_strMasterServer, m_serverObject, m_videoOS, command, request, timeout);
		}

		internal string PostRecorderRequest(NetEVSRecorder recorder, string command, string request, TimeSpan timeout)
		{
			return PostRequest(recorder.GetAddress(), m_recorderObject, m_recorderService, command, request, timeout);
		}

		/// <summary>
		/// Return contract: the response body on success; the HTTP status code as a decimal string
		/// when the server answered with an error, such as "401", which Detect relies on; null when
		/// no HTTP response came back; and the exception message for other failures. Callers tell
		/// success apart by the XML prolog.
		/// </summary>
		private string PostRequest(string server, string strObject, string strService, string command, string request, TimeSpan timeout)
		{
			string response = "";
			try
			{
				HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create("http://" + server + strObject);
				req.Proxy = GlobalProxySetting.m_httpWebRequest.Proxy;
				req.Credentials = m_credits;
				req.AllowAutoRedirect = true;
				// Whole milliseconds of the timeout; a 10-second TimeSpan gives 10000.
				req.Timeout = (int)timeout.TotalMilliseconds;
				req.Method = "POST";
				req.Headers.Add("SOAPAction", "\"" + strService + "/" + command + "\"");
				req.ContentType = "text/xml; charset=utf-8";
				// The body is encoded as ASCII, so ContentLength equals the byte count written
				// below.
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(request);
				req.ContentLength = buffer.Length;

				// Get response stream  
				Stream resStream = req.GetRequestStream();
				resStream.Write(buffer, 0, buffer.Length);
				resStream.Close();

				StreamReader resreader = new StreamReader(((HttpWebResponse)req.GetResponse()).GetResponseStream());
				response = resreader.ReadToEnd();
				resreader.Close();
				return response;
			}
			catch (WebException we)
			{
				HttpWebResponse errorResponse = we.Response as HttpWebResponse;
				if (errorResponse != null)
				{
					m_strError = we.Message;
					m_iErrorCode = 1;
					if (we.Response != null)
					{
						Logger.WriteLine("WebException-status code: " + ((HttpWebResponse)we.Response).StatusCode +
                                         " Descrip: " + ((HttpWebResponse)we.Response).StatusDescription);
					}
					Logger.WriteLine("WebException-response: " + response);
					// For example, a 401 Unauthorized reply comes back as the string "401".
					return ((int)errorResponse.StatusCode).ToString();
				}
				m_strError = we.Message;
				m_iErrorCode = 1;
				Logger.WriteLine(we);
				// Null marks a failure with no HTTP response, which GetToken reports as a
				// timed-out connection.
				return null;
			}
			catch (Exception e)
			{
				m_strError = e.Message;
				Logger.WriteLine(e);
                // The message never starts with the XML prolog, so callers treat it as a failed
                // reply.
                return e.Message;
			}
		}

		/// <summary>
		/// Reads the token from the Login response and stores it in both token fields. Parse
		/// failures, including a missing Token node, are only traced, so m_strToken stays empty.
		/// </summary>
		private void ProcessLoginReply(string strLoginReply)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(strLoginReply);
				m_nsManager = new XmlNamespaceManager(doc.NameTable);
				m_nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
				m_nsManager.AddNamespace("server", m_videoOS);

				XmlNode node = doc.SelectSingleNode("//soap:Envelope/soap:Body/server:LoginResponse/server:LoginResult/server:Token", m_nsManager);
				m_strToken = node.InnerText;

				_currentValidToken = m_strToken;

				// The online alert fires only on the change from no token to a token. _hadToken
				// holds whether a token existed before GetToken cleared it, and the alert exists
				// only after SignupForEvents on a non-old server.
				if (!_hadToken && _recorderOnAlert != null)
					_recorderOnAlert.FireAlert();
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
			}
		}

		private void WentOffline()
		{
			if (_recorderOffAlert != null)
				_recorderOffAlert.FireAlert();
		}

		/// <summary>
		/// Runs under _tokenLock. It sends Login with this instance's id and the previous token,
		/// after clearing m_strToken so that a failed attempt leaves it empty. A null reply sets a
		/// timed-out message. Any non-XML reply or exception fires the offline alert and returns
		/// false.
		/// </summary>
		private bool GetToken(TimeSpan timeOut)
		{
			try
			{
				lock (_tokenLock)
				{
					_hadToken = (m_strToken != string.Empty);
					string lastToken = m_strToken;
                    
					m_strToken = string.Empty;

					string req = m_soapStart;
					req += "<Login xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
					req += "<instanceId>" + m_strInstanceGuid + "</instanceId>";
					req += "<currentToken>" + lastToken + "</currentToken>";
					req += "</Login>";
					req += m_soapEnd;

					string reply = PostServerRequest("Login", req, timeOut);
					if (reply == null)
					{
						m_strError = "Connection Timed Out";
						WentOffline();
						return false;
					}
					else if (!reply.StartsWith("<?xml"))
					{
						WentOffline();
						return false;
					}
					ProcessLoginReply(reply);
				}
			}
			catch (Exception e)
			{

				m_strError = e.Message;
				Logger.WriteLine(e);
				WentOffline();
				return false;
			}

			return true;
		}

		/// <summary>
		/// An old server is recognised by the absence of any ServerId element. Each recorder that
		/// parses adds its cameras, devices, relays, microphones, speakers, address and inputs.
		/// After the recorders come alerts, recipients, device mappings and triggers. Mappings must
		/// follow alerts and recorders because they look up both. A duplicate camera id, recorder
		/// address or recipient id throws into the outer catch and gives false.
		/// </summary>
		private bool ProcessConfigReply(string strReply)
		{
			// Counts only accepted recorders, so m_strHosts[cCounter] is always the address added
			// in the same iteration.
			int cCounter = 0;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(strReply);

				m_nsManager = new XmlNamespaceManager(doc.NameTable);
				m_nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
				m_nsManager.AddNamespace("server", m_videoOS);

				if (doc.GetElementsByTagName("ServerId").Count > 0)
				{
					_serverID = doc.SelectSingleNode("//soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:ServerId", m_nsManager).InnerText;
					m_bIsOldVersion = false;
				}
				else
				{
					_serverID = "";
					m_bIsOldVersion = true;
				}

				foreach (XmlNode recorderNode in doc.SelectNodes("//soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:Recorders/server:RecorderInfo", m_nsManager))
				{
					NetEVSRecorder recorder = new NetEVSRecorder();
					if (recorder.Parse(this, recorderNode, m_nsManager))
					{
						m_recorders.Add(recorder);

						// lookup by GUID
						foreach (ICamera cam in recorder.Cameras())
						{
							m_cameras.Add(cam.GetID().ToLower(), cam);
						}

						m_hardwareDevices.AddRange(recorder.HardwareDevices());
						m_relays.AddRange(recorder.Relays());

						m_mics.AddRange(recorder.Microphones());
						m_speakers.AddRange(recorder.Speakers());

						string rGuid = XmlUtil.GetStringValue(recorderNode, "server:RecorderId", m_nsManager);
						m_strHosts.Add(recorder.GetAddress());
						if (m_strPrimaryHosts.ContainsKey(m_strHosts[cCounter]))
						{
							m_strError = "Two Recorders on the Management Server with the same IP Address exist: " + m_strHosts[cCounter];
							// m_strError keeps the duplicate-address message; the outer catch logs
							// the exception and returns false.
							throw new Exception("Two Recorders on the Management Server with the same IP Address exist: " + m_strHosts[cCounter]);
						}
						m_strPrimaryHosts.Add(m_strHosts[cCounter], rGuid);

						ParseInputs(recorderNode.SelectSingleNode("./server:Inputs", m_nsManager));

						cCounter++;
					}
				}

				ParseAlerts(doc.SelectSingleNode("/soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:AlertTypes", m_nsManager));

				ParseRecipients(doc.SelectSingleNode("/soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult", m_nsManager));

				ParseDeviceMappings(doc.SelectSingleNode
						("soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:DeviceMappings", m_nsManager));

				ParseTriggers(doc.SelectSingleNode("/soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:EventTypes", m_nsManager));

				try
				{
					m_userRights =
						Veldezo.UserRights.Parse(
							doc.SelectSingleNode(
								"/soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:ApplicationAccess/server:SmartClientSecurity",
								m_nsManager), m_nsManager);
				}
				catch (Exception e)
				{
					Trace.WriteLine("Error parsing user rights: " + e.Message);
					// If the rights section is missing or cannot be parsed, the user gets
					// restrictive rights instead of losing the whole configuration.
					m_userRights = Veldezo.UserRights.CreateRestrictive();
					Logger.WriteLine(e);
				}
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
				return false;
			}
            return true;
		}


		/// <summary>
		/// Each mapping whose DeviceA is a known camera gets a speaker, microphone or alert whose
		/// id equals DeviceB. The types are checked in that order and the first match is used.
		/// Mappings with an unknown camera or device are skipped. The lookups are built from the
		/// lists as they are now, so alerts and recorders must already be parsed.
		/// </summary>
		private void ParseDeviceMappings(XmlNode node)
		{
			//parse mappings. need to match cameras to things.
			var speakerLookup = m_speakers.Select(speaker => speaker).ToLookup(s => s.GetID()); // maps speaker ID to speakers
			var micLookup = m_mics.Select(mic => mic).ToLookup(m => m.GetID());
			var alertLookup = m_alerts.Select(alert => alert).ToLookup(a => a.GetID());

			foreach (XmlNode nodeMapping in node.SelectNodes("server:DeviceMappingInfo", m_nsManager))
			{
				string deviceA = XmlUtil.GetStringValue(nodeMapping, "server:DeviceA", m_nsManager);
				string deviceB = XmlUtil.GetStringValue(nodeMapping, "server:DeviceB", m_nsManager);

				ICamera cam;
				if (m_cameras.TryGetValue(deviceA, out cam))
				{
					if (speakerLookup.Contains(deviceB))
					{
						((NetEVSCamera)cam).AddSpeaker(speakerLookup[deviceB].First());
					}
					else if (micLookup.Contains(deviceB))
					{
						((NetEVSCamera)cam).AddMic(micLookup[deviceB].First());
					}
					else if (alertLookup.Contains(deviceB))
					{
						((NetEVSCamera)cam).AddAlert(alertLookup[deviceB].First());
					}
				}
			}
		}

		/// <summary>
		/// Triggers that fail to parse are traced with their XML and left out of m_triggers.
		/// </summary>
		private void ParseTriggers(XmlNode node)
		{
			foreach (XmlNode eventNode in node.SelectNodes("server:EventTypeInfo", m_nsManager))
			{
				NetEVSTrigger trigger = new NetEVSTrigger();
				if (trigger.Parse(this, eventNode, m_nsManager))
				{
					m_triggers.Add(trigger);
				}
				else
				{
					Trace.WriteLine("Error parsing trigger: " + eventNode.InnerXml);
				}
			}

		}

		/// <summary>
		/// Runs on the WebClient completion and adds one NATInfo per recorder element; is_local
		/// counts as true only for exactly "yes". Any error is swallowed, such as a failed download
		/// whose Result throws, a missing attribute or a repeated guid. Entries parsed before the
		/// error stay. The event is set in every case so GetConfiguration is released.
		/// </summary>
		private void onGotNATFix(Object who, DownloadStringCompletedEventArgs dsArgs)
		{
			Trace.WriteLine("received NAT Fix info");
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(dsArgs.Result);
				foreach (XmlNode natNode in doc.SelectNodes("/natsetup/recorder"))
				{
					NATInfo natInfo = new NATInfo();
					natInfo._recorderGuid = natNode.Attributes["guid"].Value;
					natInfo._internalIP = natNode.Attributes["local"].Value;
					natInfo._natIP = natNode.Attributes["nat"].Value;
					natInfo._isLocal = natNode.Attributes["is_local"].Value.CompareTo("yes") == 0;
					_natInfo.Add(natInfo._recorderGuid, natInfo);
				}
			}
			catch (Exception)
			{

			}
			_gotNATFix.Set();
		}

		/// <summary>
		/// Starts the NAT download, then sends GetConfiguration while the download runs. Only an
		/// XML reply leads to waiting for the download, fetching product info and processing the
		/// configuration. A null reply throws on StartsWith and returns false through the catch.
		/// </summary>
		private bool GetConfiguration(TimeSpan timeOut)
		{
			try
			{
			
				try
				{
					WebClient client = new WebClient();
					client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(onGotNATFix);
					client.DownloadStringAsync(new Uri("http://" + m_strMasterServer + "/natfix.aspx"));
				}
				catch (Exception)
				{
					// If the download cannot even start, the event is set here so the later
					// WaitOne does not block.
					_gotNATFix.Set();
				}

				string req = m_soapStart;
				req += "<GetConfiguration xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
				req += "<token>" + m_strToken + "</token></GetConfiguration>";
				req += m_soapEnd;

				string reply = PostServerRequest("GetConfiguration", req, timeOut);

				if (!reply.StartsWith("<?xml"))
				{
					return false;
				}

				// Waiting here means _natInfo is complete before the configuration is processed.
				_gotNATFix.WaitOne();

				// Runs before ProcessConfigReply, so it queries with the namespace manager built
				// from the login reply.
				ParseProductInfo(timeOut);

				return ProcessConfigReply(reply);

			}
			catch (Exception e)
			{
				m_strError = e.Message;
				Logger.WriteLine(e);
				return false;
			}
		}

		//This is to Parse the Products Name for Ident
		private void ParseProductInfo(TimeSpan timeOut)
		{
			string req = m_soapStart;
			req += "<GetProductInfo xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
			req += "<token>" + m_strToken + "</token></GetProductInfo>";
			req += m_soapEnd;

			string reply = PostServerRequest("GetProductInfo", req, timeOut);

			if (!reply.StartsWith("<?xml"))
			{
				return;
			}

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(reply);
			
			XmlNode node = doc.SelectSingleNode("//soap:Envelope/soap:Body/server:GetProductInfoResponse/server:GetProductInfoResult/server:ProductName", m_nsManager);
			if (node != null)
			{
				ProcessProductName(node.InnerText);
			}
		}

		/// <summary>
		/// The four markers are tested in order and the first one contained in the name wins. A
		/// name containing both the second and the third marker gives the second. A name with none
		/// of them is kept whole.
		/// </summary>
		private void ProcessProductName(string fullName)
		{
			if (fullName.Contains("RC-E"))
			{
				m_strProductName = "RC-E";
			}
			else if (fullName.Contains("RC-L"))
			{
				m_strProductName = "RC-L";
			}
			else if (fullName.Contains("Corporate"))
			{
				m_strProductName = "Corporate";	
			}
			else if (fullName.Contains("Expert"))
			{
				m_strProductName = "Expert";	
			}
			else
			{
				m_strProductName = fullName;
			}
		}

		/// <summary>
		/// Sent to the recorder that owns the camera with a 5-second timeout. The reply is not
		/// inspected and failures are only logged.
		/// </summary>
		internal void InvokePTZPreset(NetEVSRecorder recorder, NetEVSPreset preset)
		{
			try
			{
				string req = m_soapStart;
				req += "<PresetMoveTo xmlns=\"http://videoos.net/2/XProtectCSRecorderCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<deviceId>" + preset.m_parentCam.GetID() + "</deviceId>";
				req += "<presetName>" + preset.GetID() + "</presetName>";
				req += "</PresetMoveTo>";
				req += m_soapEnd;
				PostRecorderRequest(recorder, "PresetMoveTo", req, new TimeSpan(0, 0, 5));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		/// <summary>
		/// Duration is sent in microseconds: a 2-second span gives 2000 ms times 1000, so
		/// "2000000".
		/// </summary>
		internal void PulseRelay(NetEVSRelay relay, TimeSpan timespan)
		{
			try
			{
				string req = m_soapStart;
				req += "<OutputTrigger xmlns=\"http://videoos.net/2/XProtectCSRecorderCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<deviceId>" + relay.GetID() + "</deviceId>";
				req += "<duration><MicroSeconds>" + ((timespan.TotalMilliseconds) * 1000).ToString() + "</MicroSeconds></duration>";
				req += "</OutputTrigger>";
				req += m_soapEnd;
				// The recorder's reply is traced, unlike the other relay commands.
				Trace.WriteLine(PostRecorderRequest(relay.ParentRecorder, "OutputTrigger", req, new TimeSpan(0, 0, 5)));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		/// <summary>
		/// Switches the relay on at its parent recorder until DeactivateRelay is called; the reply
		/// is not inspected.
		/// </summary>
		internal void ActivateRelay(NetEVSRelay relay)
		{
			try
			{
				string req = m_soapStart;
				req += "<OutputActivate xmlns=\"http://videoos.net/2/XProtectCSRecorderCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<deviceId>" + relay.GetID() + "</deviceId>";
				req += "</OutputActivate>";
				req += m_soapEnd;
				PostRecorderRequest(relay.ParentRecorder, "OutputActivate", req, new TimeSpan(0, 0, 5));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		internal void DeactivateRelay(NetEVSRelay relay)
		{
			try
			{
				string req = m_soapStart;
				req += "<OutputDeactivate xmlns=\"http://videoos.net/2/XProtectCSRecorderCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<deviceId>" + relay.GetID() + "</deviceId>";
				req += "</OutputDeactivate>";
				req += m_soapEnd;
				PostRecorderRequest(relay.ParentRecorder, "OutputDeactivate", req, new TimeSpan(0, 0, 5));
			}
            catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		/// <summary>
		/// Both overloads send EventTrigger to the management server; they differ only in whose id
		/// fills eventId.
		/// </summary>
		internal void ActivateTrigger(NetEVSTrigger trigger)
		{
			try
			{
				string req = m_soapStart;
				req += "<EventTrigger xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<eventId>" + trigger.GetID() + "</eventId>";
				req += "</EventTrigger>";
				req += m_soapEnd;
				PostServerRequest("EventTrigger", req, new TimeSpan(0, 0, 5));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		internal void ActivateTrigger(NetEVSAlert alert)
		{
			try
			{
				string req = m_soapStart;
				req += "<EventTrigger xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<eventId>" + alert.GetID() + "</eventId>";
				req += "</EventTrigger>";
				req += m_soapEnd;
				PostServerRequest("EventTrigger", req, new TimeSpan(0, 0, 5));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		/// <summary>
		/// Every AlertTypeInfo node becomes an alert; the result of ParseGlobalEvent is not
		/// checked.
		/// </summary>
		internal void ParseAlerts(XmlNode node)
		{
			foreach (XmlNode nodeAlert in node.SelectNodes("server:AlertTypeInfo", m_nsManager))
			{
				NetEVSAlert alert = new NetEVSAlert();
				alert.ParseGlobalEvent(nodeAlert, m_nsManager, this);
				m_alerts.Add(alert);
			}
		}

		/// <summary>
		/// Called once per recorder with that recorder's Inputs node; all inputs go into the one
		/// shared list.
		/// </summary>
		internal void ParseInputs(XmlNode node)
		{
			foreach (XmlNode nodeInput in node.SelectNodes("server:InputInfo", m_nsManager))
			{
				NetEVSInput input = new NetEVSInput();
				input.Parse(nodeInput, m_nsManager);
				m_inputs.Add(input);
			}
		}

		public bool GetClientLogOffPrivilege(string username, string password, byte type)
        {
            return true;
        }

		/// <summary>
		/// Each login gets a fresh instance id. The timeout is one budget: if the token takes 4 of
		/// 30 seconds, the configuration request gets 26. A negative remainder is rejected by
		/// HttpWebRequest.Timeout, so the configuration step fails and login reports Incorrect.
		/// </summary>
		public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
		{
			Logger.WriteLine("host: " + host + ", user: " + user + ", auth: " + auth);

			m_strInstanceGuid = Guid.NewGuid().ToString();
			m_strMasterServer = host;
			m_strUsername = user;
			CreateCredentialCache(host, user, pass, auth);

			DateTime start = DateTime.UtcNow;
			if (!GetToken(timeout))
			{
				Logger.WriteLine("error retrieving token");
				return LoginResult.Incorrect;
			}

			TimeSpan processTime = DateTime.UtcNow - start;

			if (!GetConfiguration(TimeSpan.FromMilliseconds(timeout.TotalMilliseconds - processTime.TotalMilliseconds)))
			{
				Logger.WriteLine("error retrieving configuration");
				return LoginResult.Incorrect;
			}

			// Layouts load after the configuration because they use this adapter and its namespace
			// manager.
			m_rootGroup = new NetDVMSLayoutGroup();
			m_rootGroup.Load(this, m_nsManager);

			m_matrixListener.OnNewCommand += OnNetMatrixCommand;

			// Renews the token and flushes the log every 100 seconds for the life of the session.
			m_timer = new System.Timers.Timer(TimeSpan.FromSeconds(100).TotalMilliseconds);
			m_timer.AutoReset = true;
			m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);
			m_timer.Start();

			Logger.WriteLine("success");
			// Event subscriptions and the 30-second status check start only if EnableEvents was
			// called before this point.
			if (_EventsEnabled)
			{
				SignupForEvents();
				_checkConnectionTimer = new System.Timers.Timer(30000); // 30 seconds
				_checkConnectionTimer.AutoReset = true;
				_checkConnectionTimer.Elapsed += new ElapsedEventHandler(_checkConnectionTimer_Elapsed);
				_checkConnectionTimer.Start();
			}

			return LoginResult.Correct;
		}

		void _checkConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			CheckRecorderStatus();
		}

		System.Timers.Timer m_timer;
		private System.Timers.Timer _checkConnectionTimer = null;

		int iFlushCounter = 0;
		/// <summary>
		/// The counter makes the log flush every second tick: the first tick only raises it to 1,
		/// the second flushes and resets it. With a 100-second timer that is every 200 seconds. A
		/// failed token renewal then clears the recorders' tokens.
		/// </summary>
		void m_timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (iFlushCounter++ > 0)
			{
				Logger.WriteLine("Flushing Log(" + m_strMasterServer + ") ", LogLevels.LOGGER_INFO);
				Logger.FlushToLog();
				iFlushCounter = 0;
			}
			
			if (!GetToken(TimeSpan.FromSeconds(10)))
			{
				InvalidateRecorderTokens();
			}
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
			return GetProtocolByVersion();
		}

		public IEnumerable<ICamera> Cameras()
		{
			return m_cameras.Values;
		}

		public IEnumerable<IHardwareDevice> HardwareDevices()
		{
			return m_hardwareDevices;
		}

		public IEnumerable<IMicrophone> Mics()
		{
			return m_mics;
		}

		public IEnumerable<ISpeaker> Speakers()
		{
			return m_speakers;
		}

        bool m_bIsOldVersion ;

		/// <summary>
		/// Old servers report the legacy protocol name. Others report the name taken from product
		/// info, or the default when product info gave none.
		/// </summary>
		private string GetProtocolByVersion()
		{
			if (m_bIsOldVersion)
			{
				return "NetEVS";
			}
			if (m_strProductName != string.Empty)
			{
				return m_strProductName;
			}
			else
			{
				return "RC-E";
			}
		}

		/// <summary>
		/// Sends PTZMoveStop for the camera id to its recorder; failures are only logged.
		/// </summary>
		public void StopPTZPatrol(NetEVSRecorder parentRecorder, string cameraGuid)
		{
			try
			{
				string req = m_soapStart;
				req += "<PTZMoveStop xmlns=\"http://videoos.net/2/XProtectCSRecorderCommand\">";
				req += "<token>" + m_strToken + "</token>";
				req += "<deviceId>" + cameraGuid + "</deviceId>";
				req += "</PTZMoveStop>";
				req += m_soapEnd;
				PostRecorderRequest(parentRecorder, "PTZMoveStop", req, new TimeSpan(0, 0, 5));
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
			}
		}

		public IEnumerable<ITrigger> Triggers()
		{
			return m_triggers;
		}

		public IEnumerable<IInput> Inputs()
		{
			return m_inputs;
		}

		public IEnumerable<IRelay> Relays()
		{
			return m_relays;
		}

		public IEnumerable<IAlert> Alerts()
		{
			return m_alerts;
		}

		/// <summary>
		/// Closes pooled HTTP connections to the master host, stops the matrix listener, and stops,
		/// unhooks and disposes both timers. Parsed collections and the token are left as they are.
		/// </summary>
		public void Logout()
		{
			if (!String.IsNullOrEmpty(m_strMasterServer))
			{
				try
				{
					System.Net.ServicePoint oPoint = System.Net.ServicePointManager.FindServicePoint("http://" + m_strMasterServer, null);
					if (oPoint != null)
					{
						oPoint.CloseConnectionGroup("");
					}
				}
				catch(Exception oException)
				{
					Trace.TraceError("Error closing connection group on ES host " + m_strMasterServer + " : " + oException.Message);
					Logger.WriteLine(oException);
				}
				
				Logger.WriteLine("logout");
			}
			if (m_matrixListener != null)
			{
				m_matrixListener.Stop();
				m_matrixListener = null;
			}
			if (_checkConnectionTimer != null)
			{
				_checkConnectionTimer.Stop();
				_checkConnectionTimer.Elapsed -= new ElapsedEventHandler(_checkConnectionTimer_Elapsed);
				_checkConnectionTimer.Close();
				_checkConnectionTimer.Dispose();
				_checkConnectionTimer = null;
			}
			if (m_timer != null)
			{
				m_timer.Stop();
				m_timer.Elapsed -= new ElapsedEventHandler(m_timer_Elapsed);
				m_timer.Close();
				m_timer.Dispose();
				m_timer = null;
			}
		}

		public ICamera GetCameraById(string id)
		{
			// The id is lowercased to match the stored keys; a null id throws.
			if (m_cameras.ContainsKey(id.ToLower()))
			{
				return m_cameras[id.ToLower()];
			}
			return null;
		}

		public string GetName()
		{
			return "NetEVS";
		}

        private string m_strMasterServer ;
        private string m_strUsername ;
        private string m_strInstanceGuid;

        /// <summary>
        /// Builds a single entry with the user, master host, a read-only copy of the recorder
        /// addresses and a token. Getting that token makes a fresh Login call each time.
        /// </summary>
        public IList<EltarelData> GetEltarelData()
        {
            return new List<EltarelData>(1) { 
				new EltarelData() { UserName = m_strUsername, 
									 MasterServer = m_strMasterServer, 
									 AllServers = new List<string>(m_strHosts).AsReadOnly(),
									 Token = GetLoginToken()  }
			};
        }

		private string GetLoginToken()
		{
			// Renews first and returns m_strToken, which is empty if the renewal failed.
			GetToken(TimeSpan.FromSeconds(10));
			return m_strToken;
		}

		public void CheckEVSFailoverHost()
		{
			UpdateFailoverRecorderInfo();
		}
		
		//Check to see if the RecordedURL has been entered for 
		//the IPv6 failover
		public void UpdateFailoverRecorderInfo()
		{
			int Counter = 0;
			string sRecorderURL = "";
			string sRecorderId = "";
			char[] Seps = new char[]{'/'};

			string req = m_soapStart;
			req = m_soapStart;
			req += "<GetConfiguration xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
			req += "<token>" + m_strToken + "</token></GetConfiguration>";
			req += m_soapEnd;

			string reply = PostServerRequest("GetConfiguration", req, TimeSpan.FromSeconds(60));

			if (reply == null)
			{
				return;
			}

			// Status-code strings and exception messages are skipped, so nothing changes on a
			// failed request.
			if (reply.StartsWith("<?xml"))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(reply);

				m_nsManager = new XmlNamespaceManager(doc.NameTable);
				m_nsManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
				m_nsManager.AddNamespace("server", m_videoOS);

				foreach (XmlNode recorderNode in doc.SelectNodes("//soap:Envelope/soap:Body/server:GetConfigurationResponse/server:GetConfigurationResult/server:Recorders/server:RecorderInfo", m_nsManager))
				{
					sRecorderURL = XmlUtil.GetStringValue(recorderNode, "server:WebServerUri", m_nsManager);
					sRecorderId = XmlUtil.GetStringValue(recorderNode, "server:RecorderId", m_nsManager);
					sRecorderURL = sRecorderURL.TrimEnd(new char[] { '/' });
					string[] Result = sRecorderURL.Split(Seps);
					string sRecordedURL = Result[2];
					
					NetEVSRecorder matched = m_recorders.Find(r => r.GetGuid() == sRecorderId);
					//Check the GUID, The order could change
					if (matched != null)
					{
						if (sRecordedURL != matched.GetAddress())
						{
							matched.SetFailoverHost(sRecorderURL);
							
						}
					}
					Counter++;
					
				}
			}

		}

        private NetDVMSLayoutGroup m_rootGroup;

		public ILayoutGroup RootGroup()
		{
			return m_rootGroup;
		}

		public void Save()
		{
			m_rootGroup.Save();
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
			return m_rootGroup.Changed;
		}

		/// <summary>
		/// If the listener runs and the new layout uses the same port, only the password is
		/// updated. A different port stops it and starts it again below, and a layout without a
		/// matrix stops it. The password is stored before any of these checks, and a layout that is
		/// not a NetDVMSLayout throws.
		/// </summary>
		public void ActivateView(Layout layout)
		{
			NetDVMSLayout netdvmsLayout = layout as NetDVMSLayout;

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
				catch (System.Net.Sockets.SocketException e)
				{
					Logger.WriteLine(e);
					// A socket error, such as the port already being in use, is rethrown as a
					// NetMatrixHandlerException that names the port.
					throw new NetMatrixHandlerException("Can't activate NetMatrix on port " + m_iLastNetMatrixPort.ToString() + ". Check to make sure that the port is not already in use.", e);
				}
			}


		}

		/// <summary>
		/// Commands are dropped when nobody listens or the password differs. An unknown camera id
		/// still sends a message, with a null camera.
		/// </summary>
		private void OnNetMatrixCommand(string strPass, string strGuid)
		{
			if (OnMessageForRecipient == null)
			{
				return;
			}
			if (strPass.CompareTo(m_strMatrixPassword) == 0)
			{
				ICamera cam = GetCameraById(strGuid);
				RecipientMessage msg = new RecipientMessage();
				msg.m_camera = cam;
				OnMessageForRecipient(msg);
			}
		}

		private Dictionary<string, IRecipient> m_recipients = new Dictionary<string, IRecipient>(StringComparer.CurrentCultureIgnoreCase);

		/// <summary>
		/// Keyed by monitor id, ignoring case; monitors that fail to parse are skipped.
		/// </summary>
		private void ParseRecipients(XmlNode getConfigurationResult)
		{
			foreach (XmlNode nodeMonitor in getConfigurationResult.SelectNodes("server:MatrixMonitors/server:MatrixMonitorInfo", m_nsManager))
			{
				NetEVSRecipient monitor = new NetEVSRecipient();
				if (monitor.Parse(m_nsManager, nodeMonitor, this))
				{
					m_recipients.Add(monitor.GetID(), monitor);
				}
			}
		}

		/// <summary>
		/// Only monitors parsed by this adapter can receive cameras; other recipients are ignored,
		/// and the reply is not inspected.
		/// </summary>
		public void SendCamera(ICamera cam, IRecipient recipient)
		{
			if (recipient is NetEVSRecipient)
			{
				NetEVSRecipient netEVSRec = (NetEVSRecipient)recipient;

				string request = "<matrixMonitorId>" + netEVSRec.GetID() + "</matrixMonitorId>" + "<deviceId>" + cam.GetID() + "</deviceId>";

				PostSoapRequest("MatrixMonitorActivateCamera", request, TimeSpan.FromSeconds(5));
			}
		}

		public IEnumerable<IRecipient> Recipients()
		{
			// Returns a copy, so callers cannot change the adapter's dictionary.
			return new List<IRecipient>(m_recipients.Values);
		}

		public event InfoDispatchEvent OnMessageForRecipient;

		public void StartPushVideo(int port)
		{
		}

		public void StopPushVideo()
		{
		}

		/// <summary>
		/// Notifies clients that the recipients list has changed.
		/// </summary>
		public event EventHandler<RecipientsEventArgs> RecipientsChanged;

		/// <summary>
		/// Fetches the installation page with the default request settings. Returns true only if
		/// the page contains one of three product markers and the vendor marker. Any error returns
		/// false.
		/// </summary>
		public bool VerifyZaldaLia(string strHost, TimeSpan timeOut)
		{
			string httpHostString = "http://" + strHost + "/installation/default-en-US.htm";
			try
			{
				HttpWebRequest http = (HttpWebRequest)WebRequest.Create(httpHostString);
				StreamReader httpStreamReader = new StreamReader(http.GetResponse().GetResponseStream());
				string resp = httpStreamReader.ReadToEnd();

				if (resp.Contains("ZaldaLia NetEVS") || resp.Contains("ZaldaLia RC-E") || resp.Contains("ZaldaLia RC-L/RC-E"))
				{
					if (resp.Contains("Contoso Camera Works Ltd"))
					{
						// yay, we've found an EVS/RC-E server.
						return true;
					}
				}

				// it is some npm that is not in our product line, have fun with that.
				return false;
			}
			catch (Exception e)
			{
				Logger.WriteLine(e);
				return false;
			}
		}

		/// <summary>
		/// Posts Login with no credentials and returns true only when the reply is the status
		/// string "401", which PostRequest returns for an HTTP 401 response. As side effects it
		/// sets the master host and clears the credentials, so Login must run afterwards.
		/// </summary>
		public bool Detect(string host, TimeSpan timeout)
		{
			m_strMasterServer = host;

			// attempt a login without secure auth, see if we get a 401 back
			string req = m_soapStart;
			req += "<Login xmlns=\"http://videoos.net/2/XProtectCSServerCommand\">";
			req += "<instanceId>" + m_strInstanceGuid + "</instanceId>";
			req += "<currentToken>" + m_strToken + "</currentToken>";
			req += "</Login>";
			req += m_soapEnd;
			m_credits = null;

			DateTime start = DateTime.UtcNow;

			string reply = PostServerRequest("Login", req, timeout);

			TimeSpan processTime = DateTime.UtcNow - start;
			timeout = timeout - processTime;

			if (reply != null && reply == "401")
			{
				return true;
			}
			return false;
		}

		public IUserRights UserRights()
		{
			return m_userRights;
		}

		public string ServerProductName()
		{
			return Protocol();
		}

		public bool Login(string host, string username, string password, Authentication auth, int timeout)
		{
			// The integer timeout is in seconds, and any result other than Incorrect counts as
			// success.
			LoginResult result = Login(host, username, password, auth, TimeSpan.FromSeconds(timeout));
			return result != LoginResult.Incorrect;
		}

		/// <summary>
		/// Gets the # of cameras controllable through this passthrough.
		/// </summary>
		public int GetCameraCount()
		{
			return Cameras().Count();
		}

		/// <summary>
		/// Gets the camera located at a given zero-based index in the list of Cameras()
		/// </summary>
		public ICamera GetCamera(int cameraoffset)
		{
			// The index follows the dictionary's value order. Each call copies the values into a
			// new array, and an index out of range throws.
			return m_cameras.Values.ToArray()[cameraoffset];
		}

		public void UpdateStatus()
		{
			CheckRecorderStatus();
		}

		public void Shutdown()
		{
		}
		#region IStatusEventSource Members

		public IEnumerable<IStreamClassification> StreamClassifications()
		{
			return _streamClassifications.Values;
		}

		/// <summary>
		/// Creates one classification per name; later calls with the same name return the same
		/// instance.
		/// </summary>
		internal IStreamClassification AddStreamClassification(string classificationName)
		{
			if (!_streamClassifications.ContainsKey(classificationName))
			{
				_streamClassifications.Add(classificationName, new NetEVSStreamClassification() { _adapter = this,
					_guid = CreateClassificationGUID(classificationName), _name = classificationName });
			}
			return _streamClassifications[classificationName];
		}

		/// <summary>
		/// Prefixes the name with the server id, for example server id "S1" and "Motion" give
		/// "S1_Motion". Old servers have no server id, so the master host is used instead.
		/// </summary>
		private string CreateClassificationGUID(string classification)
		{
			if (!m_bIsOldVersion)
			{
				// this is essential - if we don't have a unique Guid for management servers we will have collisions with alert calls
				return _serverID + "_" + classification;
			}
			else
			{
				return m_strMasterServer + "_" + classification;
			}
		}

		#endregion
	}
}
#pragma warning restore
