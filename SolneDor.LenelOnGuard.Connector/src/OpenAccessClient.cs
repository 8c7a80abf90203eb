/*
 * Wraps the OnGuard OpenAccess REST service for one server: it builds one HttpClient that carries
 * the application-id header on every request, signs in to obtain a session token, and sends that
 * token with later calls for types, paged instances, method execution, subscriptions and logout.
 * Connect must run first, because Authenticate stores the token, sets the send-allowed flag and
 * schedules token renewal before the keepalive timer starts. The keepalive and renewal timers
 * update _allowSendingRequest and _sessionToken from timer threads and report changes through the
 * status callback. StartSubscriber hands the current token to a web event subscriber, and renewal
 * later pushes the new token to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;
using SolneDor.EventInterface;
using SolneDor.LenelOnGuard.Connector.EventProperties;
using SolneDor.LenelOnGuard.Connector.InstanceResponse;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Logging;
using SolneDor.LenelOnGuard.Connector.Response;

using Directory = SolneDor.LenelOnGuard.Connector.Response.Directory;

namespace SolneDor.LenelOnGuard.Connector
{
    public class OpenAccessClient : IDisposable
    {
        //      ONGUARD API
        private const string API_URL_FORMAT = "https://{0}:{1}/api/access/onguard/openaccess/";
        private const string WEB_EVENT_BRIDGE_URL_FORMAT = "https://{0}:{1}/api/access/onguard/openaccess/eventbridge/";
        private const string REST_METHOD_AUTHENTICATION = "authentication";
        private const string REST_METHOD_EVENT_SUBSCRIPTIONS = "event_subscriptions";
        private const string REST_METHOD_KEEPALIVE = "keepalive";
        private const string REST_METHOD_VERSION = "version";
        private const string REST_METHOD_DIRECTORIES = "directories";
        private const string REST_METHOD_EXECUTEMETHOD = "execute_method";
        private const string REST_METHOD_TYPES = "types";
        private const string REST_VERSION_STRING = "version=1.0";
        private const string HTTP_HEADER_SESSION_TOKEN = "session-token";
        private const string HTTP_HEADER_APPLICATION_ID = "application-id";

        /// <summary>
        /// Number of instances asked for per page by GetAllInstances.
        /// </summary>
        private const int DEFAULT_PAGE_SIZE = 100;
        /// <summary>
        /// Lower bound for the keepalive period; shorter configured intervals are raised to this
        /// value.
        /// </summary>
        private const int MIN_KEEPALIVE_INTERVAL_MS = 5000;
        private const int DEFAULT_REQUEST_TIMEOUT = 10; //Request timeout in seconds.

        private readonly HttpClient _restClient;
        private WebEventSubscriber _webEventSubscriber;

        private string _sessionToken;
        private readonly string _restApiUrl;
        /// <summary>
        /// Matched as prefixes of the reported product version by VerifyConnection, so "7.6.1"
        /// counts as verified while "8.0" only gets a warning.
        /// </summary>
        private readonly string[] _supportedOnGuardVersions = {"7.4", "7.5", "7.6" };

        /// <summary>
        /// Both timers are one-shot (AutoReset false); keepalive re-arms itself in OnKeepAlive, and
        /// renewal is replaced by a new timer on each successful Authenticate.
        /// </summary>
        private Timer _keepAliveTimer;
        private Timer _reAuthenticationTimer;

        private readonly Action<ConnectionStatus> _onConnectionStatusUpdated;

        private readonly string _host;
        private readonly int _port;
        private readonly string _applicationId;
        private readonly string _username;
        private readonly string _password;
        private readonly string _directory;
        private readonly int _keepAliveIntervalSecs;
        /// <summary>
        /// Gate for session calls: Authenticate and a successful keepalive set it, while a failed
        /// keepalive or the finalizer clears it. ExecuteMethodAsync, LogOut, AddSubscription and
        /// GetInstances do nothing while it is false; GetTypes and the unauthenticated calls ignore
        /// it.
        /// </summary>
        private bool _allowSendingRequest = false;

        public OpenAccessClient(string host, int port, string applicationId, string username, string password, string directory, int keepAliveIntervalSecs, Action<ConnectionStatus> connectionStatusUpdated)
        {
            _onConnectionStatusUpdated = connectionStatusUpdated;
            _host = host;
            _port = port;
            _applicationId = applicationId;
            _username = username;
            _password = password;
            _directory = directory;
            _keepAliveIntervalSecs = keepAliveIntervalSecs;
            // The base URL ends with a slash, so relative request paths such as
            // "version?version=1.0" are appended to it rather than replacing its last segment.
            _restApiUrl = string.Format(API_URL_FORMAT, _host, _port);

            _restClient = InitHttpClient(_restApiUrl, applicationId);
        }

        public void Connect()
        {
            // Authentication must come before the timer starts, so the first keepalive already
            // carries a session token; if Authenticate throws, the keepalive timer is never
            // started.
            Authenticate(_username, _password, _directory);
            InitKeepAliveTimer(_keepAliveIntervalSecs);
        }

        /// <summary>
        /// The finalizer turns sending off before logging out, so no HTTP request is sent from the
        /// finalizer thread.
        /// </summary>
        ~OpenAccessClient()
        {
            _allowSendingRequest = false;
            LogOut();
        }

        /// <summary>
        /// Calls the version endpoint without a session token, so it can run before or after
        /// Connect.
        /// </summary>
        public void VerifyConnection()
        {
            Logger.Info($"Verifying connection at {_host}:{_port}.");
            var version = GetVersion();
            // GetVersion returns null for a failed request, a non-success status or a timeout, so
            // any of these ends up here as an SeiException.
            if (version == null)
            {
                throw new SeiException($"Unable to retrieve version from {_restApiUrl} - invalid server connection.");
            }
            else
            {
                Logger.Info($"Connected to external system {version.ProductName} v{version.ProductVersion}");

                // For example, "7.5.42" starts with "7.5" and passes quietly; "8.1" matches no
                // entry and only logs a warning, so startup goes on.
                if (!_supportedOnGuardVersions.Any(a => version.ProductVersion.StartsWith(a)))
                {
                    Logger.Warn($"OnGuard version {version.ProductVersion} compatibility with the plugin has not been verified. Verified versions: " + String.Join(",", _supportedOnGuardVersions) + $" THIS PLUGIN MIGHT NOT BE COMPATIBLE WITH CURRENT VERSION!");
                }
            }
        }

        public void PrintDirectories()
        {
            // Returns before any request is made unless DEBUG logging is enabled, even though the
            // listing itself is logged at Info level.
            if (!Logger.IsLogLevelEnabled(Logger.LogLevel.DEBUG))
            {
                return;
            }

            var directories = GetDirectories();
            if (directories == null)
            {
                throw new SeiException($"Unable to retrieve directories from {_restApiUrl} - invalid server connection.");
            }
            else
            {
                Logger.Info($"Received directories: {directories.Instances.Count}");
                Logger.Info("========================================    DIRECTORIES:    ========================================");
                foreach (var d in directories.Instances)
                {
                    Logger.Info($"[DIRECTORY]. ID: {d.Properties.Id}. Name: {d.Properties.Name}. Type: {GetReadableDirectoryType(d.Properties.Type)}");
                }

                Logger.Info("====================================================================================================");
            }
        }

        private string GetReadableDirectoryType(int directoryType)
        {
            // Values outside -1 to 4 are not an error; they are shown with their numeric id, e.g.
            // 7 gives "Unknown type ID (7)".
            return directoryType switch
            {
                -1 => "Internal",
                0 => "LDAP",
                1 => "Microsoft Active Directory",
                2 => "Microsoft Windows NT 4 Domain",
                3 => "Windows Local Accounts",
                4 => "OpenID Connect",
                _ => $"Unknown type ID ({directoryType})",
            };
        }

        private HttpClient InitHttpClient(string apiUrl, string applicationId)
        {
            Logger.Info("Initializing HttpClient on base URL: " + apiUrl);

            // Requests go through TimeoutHandler before the standard HttpClientHandler; SetTimeout
            // sets a per-request timeout on each request.
            var messageHandler = new TimeoutHandler { InnerHandler = new HttpClientHandler() };
            var httpClient = new HttpClient(messageHandler)
            {
                Timeout = TimeSpan.FromSeconds(10),
                BaseAddress = new Uri(apiUrl)
            };

            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Sent with every request from this client, including authentication, so the
            // individual calls do not add it again.
            httpClient.DefaultRequestHeaders.Add(HTTP_HEADER_APPLICATION_ID, applicationId);

            ServicePointManager.ServerCertificateValidationCallback =
                (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            return httpClient;
        }

        /// <summary>
        /// Fetches page 1 to learn TotalPages, then asks for each later page in turn. With
        /// TotalPages 3 it requests pages 1, 2 and 3 with page_size 100. A failed first page yields
        /// an empty list; a failed later page is logged and skipped, so the result can be missing
        /// that page's instances without any error being raised.
        /// </summary>
        public List<K> GetAllInstances<T, K>() where T : BaseInstancesResponse<K> where K : class
        {
            var allInstances = new List<K>();

            var currentPage = 1;
            var instances = GetInstances<T, K>(currentPage, DEFAULT_PAGE_SIZE);
            if (instances is null)
            {
                /* Warning message logged by `GetInstances` */
                return allInstances;
            }

            var totalPages = instances.TotalPages;
            allInstances.AddRange(instances.Instances);

            // currentPage is pre-incremented in the call, so the loop stops after the request for
            // page totalPages.
            while (currentPage < totalPages)
            {
                instances = GetInstances<T, K>(++currentPage, DEFAULT_PAGE_SIZE);
                if (instances is null)
                {
                    Logger.Warn("Warning: Empty Get Instances response.");
                }
                else
                {
                    allInstances.AddRange(instances.Instances);
                }
            }

            return allInstances;
        }

        /**
        * Get request url for building.
        */
        private string GetPagedInstancesRequestString(string type_name, int? page_number = null, int? page_size = null)
        {
            // Builds the relative URI; with type "Door", page 2 and size 100 it gives
            // "instances?type_name=Door&version=1.0&page_number=2&page_size=100". A null, zero or
            // negative page number or size is left out of the query.
            var requestBuilder = new StringBuilder("instances?type_name=" + type_name + "&version=1.0");
            if (page_number != null && page_number > 0)
            {
                requestBuilder.Append($"&page_number={page_number}");
            }

            if (page_size != null && page_size > 0)
            {
                requestBuilder.Append($"&page_size={page_size}");
            }

            var request = requestBuilder.ToString();

            return request;
        }

        /// <summary>
        /// Captures the current _sessionToken, so it must be called after a successful Connect; the
        /// subscriber is kept so that RestartSubscriber and renewal can give it a new subscription
        /// or token later.
        /// </summary>
        public WebEventSubscriber StartSubscriber(EventSubscription sub, IConfigurationManager configManager,  Action<HardwareEvent> eventOccuredCallback, Action<HardwareEvent, List<string>> stateChangedCallback, Action<ConnectionStatus> connectionStatusUpdateCallback)
        {
            var subscriberHandler = new BusinessEventSubscriberHandler(sub, configManager, eventOccuredCallback, stateChangedCallback, connectionStatusUpdateCallback);
            return _webEventSubscriber = new WebEventSubscriber(string.Format(WEB_EVENT_BRIDGE_URL_FORMAT, _host, _port), _sessionToken, _applicationId, sub, subscriberHandler);
        }

        public void RestartSubscriber(EventSubscription subscription)
        {
            // Requires StartSubscriber to have run first, because _webEventSubscriber is only set
            // there.
            _webEventSubscriber.UpdateSubscription(_sessionToken, subscription);
        }

        public VersionResponse GetVersion()
        {
            try
            {
                // Blocks on the async call; a failure inside it arrives as an AggregateException,
                // whose inner exception is logged below, and the method then returns null.
                HttpResponseMessage response = GetVersionAsync().Result;
                if (response == null)
                {
                    return null;
                }
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<VersionResponse>(response?.Content.ReadAsStringAsync().Result);
                }
                Logger.Error($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode}");
            }
            catch (AggregateException e)
            {
                Logger.Error($"Error while getting version from OnGuard server: {e.InnerException}");
            }
            catch (Exception e)
            {
                Logger.Error($"Error while getting version from OnGuard server: {e}");
            }

            return null;
        }

        public GetDirectoriesResponse GetDirectories()
        {
            try
            {
                // Same flow as GetVersion: a null response, a non-success status or an exception
                // all end in a null result.
                HttpResponseMessage response = GetDirectoriesAsync().Result;
                if (response == null)
                {
                    return null;
                }
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<GetDirectoriesResponse>(response?.Content.ReadAsStringAsync().Result);
                }
                Logger.Error($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode}");
            }
            catch (AggregateException e)
            {
                Logger.Error($"Error while getting directories from OnGuard server: {e.InnerException}");
            }
            catch (Exception e)
            {
                Logger.Error($"Error while getting directories from OnGuard server: {e}");
            }

            return null;
        }

        public async Task<HttpResponseMessage> GetDirectoriesAsync()
        {
            return await CallGetMethodWithoutAuthentication(REST_METHOD_DIRECTORIES);
        }

        public async Task<HttpResponseMessage> GetVersionAsync()
        {
            return await CallGetMethodWithoutAuthentication(REST_METHOD_VERSION);
        }

        /// <summary>
        /// Sends no session-token header, so version and directories work before authentication.
        /// Non-success statuses are logged and turned into null instead of an exception, while a
        /// timeout marks the connection Disconnected and is rethrown as an SeiException.
        /// </summary>
        private async Task<HttpResponseMessage> CallGetMethodWithoutAuthentication(string restMethod)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"{restMethod}?{REST_VERSION_STRING}");
            request.SetTimeout(TimeSpan.FromSeconds(DEFAULT_REQUEST_TIMEOUT));
            try
            {
                var sendTask = await _restClient.SendAsync(request);
                if (sendTask.IsSuccessStatusCode)
                {
                    return sendTask;
                }
                Logger.Error($"Error: Server returned {(int)sendTask.StatusCode}: {sendTask.StatusCode}");
                return null;
            }
            catch (TimeoutException)
            {
                Logger.Error("Request timed out.");
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Disconnected);
                throw new SeiException("Request timed out.");
            }
            catch (AggregateException e)
            {
                // Exceptions from async methods are wrapped into AggregateException - only one inner exception is expected
                if (e.InnerException != null)
                {
                    // Rethrows the first inner exception so callers see the real error instead of
                    // the wrapper.
                    throw e.InnerException;
                }
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Posts the serialized method call with the session token. When sending is blocked,
        /// nothing is sent and a locally built 410 Gone response is returned, so callers must check
        /// the status code. A timeout reports Disconnected and throws an SeiException; other
        /// exceptions pass through unchanged.
        /// </summary>
        public async Task<HttpResponseMessage> ExecuteMethodAsync(Actions.ExecuteMethod executeMethod)
        {
            string requestUri = $"{REST_METHOD_EXECUTEMETHOD}?{REST_VERSION_STRING}";
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            request.Headers.Add(HTTP_HEADER_SESSION_TOKEN, _sessionToken);

            var serialized = JsonConvert.SerializeObject(executeMethod);

            request.Content = new StringContent(serialized);

            request.SetTimeout(TimeSpan.FromSeconds(DEFAULT_REQUEST_TIMEOUT));
            try
            {
                if (_allowSendingRequest)
                {
                    return await _restClient.SendAsync(request);
                }
                else
                {
                    Logger.Warn($"Method {executeMethod} not send due to connection lost.");
                    return new HttpResponseMessage()
                    {
                        StatusCode = HttpStatusCode.Gone
                    };
                }
            }
            catch (TimeoutException)
            {
                Logger.Error("Request timed out.");
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Disconnected);
                throw new SeiException("Request timed out.");
            }
        }

        /// <summary>
        /// Sends the credentials in the body and blocks until the reply arrives. On success it
        /// stores the new token, allows sending, schedules renewal and reports Unsubscribed. A 401
        /// and any other failure both report Unauthorized and throw, so the caller sees an
        /// exception and the previous token is kept.
        /// </summary>
        public void Authenticate(string username, string password, string directory, bool reAuthentication = false)
        {
            var authenticationRequest = new AddAuthenticationRequest
            {
                application_id = _applicationId,
                user_name = username,
                password = password,
                directory_id = directory
            };

            var request = new HttpRequestMessage(HttpMethod.Post, REST_METHOD_AUTHENTICATION);
            var serialized = JsonConvert.SerializeObject(authenticationRequest);
            request.Content = new StringContent(serialized);

            var response = _restClient.SendAsync(request).Result;
            if (response.IsSuccessStatusCode)
            {
                _allowSendingRequest = true;
                var authenticationResponse = OnGuardJsonConverter.ReadToObject<AuthenticationResponse>(response.Content.ReadAsStringAsync().Result);
                Logger.Debug($"Authentication successful, using session token. Token expires: {authenticationResponse.tokenExpirationTime}");
                
                
                // Only re-authentication compares tokens, so this comparison runs only after a
                // first sign-in has stored a token.
                if (reAuthentication && !(_sessionToken.Equals(authenticationResponse.sessionToken)))
                {
                    Logger.Debug("Session token has been changed, started using the new token");
                }
                
                // The token is replaced before the renewal timer is set up, so any request sent
                // after this point uses the new token.
                _sessionToken = authenticationResponse.sessionToken;

                DateTime reAuthTime = authenticationResponse.tokenExpirationTime;
                // Token does not sometimes has expiry date set (LNLOGRESTWS-539)
                if (DateTime.Now.AddHours(23) < authenticationResponse.tokenExpirationTime || authenticationResponse.tokenExpirationTime <= DateTime.Now)
                {
                    reAuthTime = DateTime.Now.AddHours(23);
                    Logger.Debug($"Token lifetime is longer than 23H. Token expires: {authenticationResponse.tokenExpirationTime}. It may break subscription. Reducing token lifetime to 23 hours");
                }
                // Renewal is scheduled five minutes before the chosen time, so a token expiring at
                // 12:00 is renewed at 11:55, while the old token is still valid. A token that
                // expires sooner is renewed halfway to its expiry.
                DateTime renewalTime = reAuthTime.AddMinutes(-5);
                if (renewalTime <= DateTime.Now)
                {
                    renewalTime = DateTime.Now.AddTicks((reAuthTime - DateTime.Now).Ticks / 2);
                }
                InitReAuthenticationTime(renewalTime);
                
                // Unsubscribed signals that the session is valid but no event subscription has
                // been set up yet.
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Unsubscribed);
            }
            else if (response.StatusCode.Equals(System.Net.HttpStatusCode.Unauthorized))
            {
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Unauthorized);
                throw new SeiException("Authentication failed: Wrong username/password or directory.");
            }
            else
            {
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Unauthorized);
                Logger.Error($"Authentication request details: {response.RequestMessage.RequestUri}. Method {response.RequestMessage.Method}");
                throw new SeiException($"Authentication failed: Server returned {(int)response.StatusCode}: {response.StatusCode}");
            }
        }

        /// <summary>
        /// Sends a DELETE with the token in both the header and the body. When sending is blocked
        /// it only logs, so a logout after a failed keepalive never reaches the server.
        /// </summary>
        public void LogOut()
        {
            Logger.Info("Logging out from web service.");

            var request = new HttpRequestMessage(HttpMethod.Delete, REST_METHOD_AUTHENTICATION);
            request.Headers.Add(HTTP_HEADER_SESSION_TOKEN, _sessionToken);

            var deleteRequest = new DeleteAuthenticationRequest
            {
                application_id = _applicationId,
                session_token = _sessionToken
            };
            var serialized = JsonConvert.SerializeObject(deleteRequest);
            request.Content = new StringContent(serialized);
            
            if (_allowSendingRequest)
            {
                var response = _restClient.SendAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    Logger.Info("Log out successful: " + responseContent);
                }
                else
                {
                    Logger.Error($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode}");
                }
            }
            else
            {
                Logger.Debug("Method LogOut not send due to connection lost.");
            }
        }

        /// <summary>
        /// Returns the subscription created by the server, or null when sending is blocked or the
        /// server refuses; a null description or filter is sent as an empty string. The token
        /// travels in the body, not in a header.
        /// </summary>
        public EventSubscription AddSubscription(EventSubscription subscription)
        {
            var addEventSubscriptionRequest = new AddEventSubscriptionRequest
            {
                application_id = _applicationId,
                session_token = _sessionToken,
                description = subscription.description ?? string.Empty,
                filter = subscription.filter ?? string.Empty,
                is_durable = subscription.is_durable
            };

            var request = new HttpRequestMessage(HttpMethod.Post, REST_METHOD_EVENT_SUBSCRIPTIONS);
            var serialized = JsonConvert.SerializeObject(addEventSubscriptionRequest);
            request.Content = new StringContent(serialized);

            EventSubscription eventSub = null;
            if (_allowSendingRequest)
            {
                var response = _restClient.SendAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    // The content is read again here, and the Logger line below depends on the
                    // server returning an id and description.
                    eventSub = OnGuardJsonConverter.ReadToObject<EventSubscription>(response.Content.ReadAsStringAsync().Result);
                    Logger.Info($"Event subscription successful. Subscription {eventSub.id}: {eventSub.description}");
                }
                else
                {
                    Logger.Info($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode}");
                }
            }
            else
            {
                Logger.Warn($"Subscription {subscription} was not sent due to connection lost.");
            }

            return eventSub;
        }

        /// <summary>
        /// Unlike the other session calls this does not check _allowSendingRequest; exceptions from
        /// the blocking send propagate to the caller, and a non-success status returns null.
        /// </summary>
        public GetTypesResponse GetTypes()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, REST_METHOD_TYPES + "?" + REST_VERSION_STRING);
            request.Headers.Add(HTTP_HEADER_SESSION_TOKEN, _sessionToken);

            var response = _restClient.SendAsync(request).Result;

            if (response.IsSuccessStatusCode)
            {
                return OnGuardJsonConverter.ReadToObject<GetTypesResponse>(response.Content.ReadAsStringAsync().Result);
            }
            else
            {
                Logger.Error($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Resolves the OnGuard type name from T's LnlName attribute, so an unmarked type throws
        /// before anything is sent. Returns default(T), which is null for these response classes,
        /// when sending is blocked or the status is not a success.
        /// </summary>
        public T GetInstances<T, K>(int? page_number = null, int? page_size = null) where T : BaseInstancesResponse<K>
        {
            var typeName = GetLnlTypeName<T, K>();
            // GET {REST_BASE_URL}{REST_METHOD}?{QUERY_STRING}; 
            var request = new HttpRequestMessage(HttpMethod.Get, GetPagedInstancesRequestString(typeName, page_number, page_size));
            request.Headers.Add(HTTP_HEADER_SESSION_TOKEN, _sessionToken);

            if (_allowSendingRequest)
            {
                var response = _restClient.SendAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    Logger.Trace("Instances response:\n" + responseContent);
                    return OnGuardJsonConverter.ReadToObject<T>(responseContent);
                }
                else
                {
                    Logger.Error($"Error: Server returned {(int)response.StatusCode}: {response.StatusCode.ToString()}");
                }
            }
            else
            {
                Logger.Warn("GetInstances not send due to connection lost.");
            }

            return default(T);
        }

        private static string GetLnlTypeName<T, K>() where T : BaseInstancesResponse<K>
        {
            var t = typeof(T);
            // Inherited attributes are not considered, so each response type needs its own
            // LnlName.
            var attributes = (LnlName[])t.GetCustomAttributes(typeof(LnlName), false);

            // Both a missing attribute and more than one attribute are rejected.
            if (attributes.Length != 1)
            {
                throw new ArgumentException("Given type does not have LnlName Attribute: " + t.Name);
            }

            return attributes[0].Name;
        }

        private void InitKeepAliveTimer(int sessionTimeoutSecs)
        {
            // The seconds value is converted to milliseconds and kept at 5000 or more: 2 gives
            // 5000, 30 gives 30000.
            int intervalInMs = Math.Max(sessionTimeoutSecs * 1000, MIN_KEEPALIVE_INTERVAL_MS);
            Logger.Trace($"Sending keepalive every {intervalInMs} ms.");
            _keepAliveTimer = new Timer(intervalInMs);
            _keepAliveTimer.Elapsed += OnKeepAlive;
            // One-shot so that a slow keepalive cannot overlap the next one; OnKeepAlive restarts
            // the timer in its finally block.
            _keepAliveTimer.AutoReset = false;
            _keepAliveTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread. Success re-enables sending. A 401 disables sending, reports
        /// Unauthorized and re-authenticates on this same thread. Any other status disables sending
        /// and reports Disconnected. Exceptions, including a failed re-authentication, also report
        /// Disconnected, and the timer is restarted in every case, so keepalives keep running after
        /// failures.
        /// </summary>
        public void OnKeepAlive(Object source, ElapsedEventArgs e)
        {
            try
            {
                Logger.Trace("Sending keepalive.");
                var response = SendKeepAliveAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    _allowSendingRequest = true;
                    var responseContent = response.Content.ReadAsStringAsync().Result;
                    Logger.Trace("Keepalive successful.");
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    _allowSendingRequest = false;
                    _onConnectionStatusUpdated.Invoke(ConnectionStatus.Unauthorized);
                    Logger.Warn("Authorization expired, re-authenticating");
                    
                    // If re-authentication succeeds, Authenticate turns sending back on and
                    // reports Unsubscribed; if it throws, the catch below reports Disconnected.
                    ReAuthenticate();
                }
                else
                {
                    _allowSendingRequest = false;
                    Logger.Error($"Keepalive request failed. Server returned {(int)response.StatusCode}: {response.StatusCode.ToString()}");
                    Logger.Info("Trying to set up new connection.");
                    _onConnectionStatusUpdated.Invoke(ConnectionStatus.Disconnected);
                }
            }
            catch (Exception ex)
            {
                _allowSendingRequest = false;
                Logger.Error("Connection failed: " + ex.GetBaseException().Message);
                Logger.Info("Trying to set up new connection.");
                _onConnectionStatusUpdated.Invoke(ConnectionStatus.Disconnected);
            }
            finally
            {
                _keepAliveTimer.Start();
            }
        }

        /// <summary>
        /// Awaited with .Result by OnKeepAlive, so the SeiException thrown on timeout reaches
        /// OnKeepAlive's catch block wrapped in an AggregateException.
        /// </summary>
        private async Task<HttpResponseMessage> SendKeepAliveAsync()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"{REST_METHOD_KEEPALIVE}?{REST_VERSION_STRING}");
            request.Headers.Add(HTTP_HEADER_SESSION_TOKEN, _sessionToken);
            request.SetTimeout(TimeSpan.FromSeconds(DEFAULT_REQUEST_TIMEOUT));

            try
            {
                return (await _restClient.SendAsync(request));
            }
            catch (TimeoutException)
            {
                Logger.Error("Request timed out - connection to remote system lost.");
                throw new SeiException("Request timed out - connection to remote system lost.");
            }
        }

        private void InitReAuthenticationTime(DateTime reAuthTime)
        {
            // Example: a renewal time 10 minutes ahead gives a delay of 600000 ms.
            TimeSpan duration = reAuthTime - DateTime.Now;
            int durationMs = Math.Max(1, (int)duration.TotalMilliseconds);
            Logger.Info($"Re-Authenticating at {reAuthTime} (in {durationMs} ms).");
            // If the renewal time is already past, durationMs is raised to 1 ms so renewal happens
            // at once; the int cast also bounds how far ahead this can schedule.
            _reAuthenticationTimer = new Timer(durationMs);
            _reAuthenticationTimer.AutoReset = false;
            // Each successful Authenticate creates a new timer here, and only the last one is kept
            // in the field, so Dispose and ReAuthenticate can only stop that one.
            _reAuthenticationTimer.Elapsed += OnReAuthenticate;
            _reAuthenticationTimer.Start();
        }

        private void OnReAuthenticate(Object sender, ElapsedEventArgs e)
        {
            Logger.Info("Renewing authentication");
            // Background Task due to locked thread waiting on session token
            Task.Factory.StartNew(ReAuthenticate);
        }

        /// <summary>
        /// Renews the session and then gives the new token to the event subscriber, so the
        /// subscriber must already exist. Called from the renewal timer through a background task,
        /// and from OnKeepAlive on a 401.
        /// </summary>
        private void ReAuthenticate()
        {
            // Stops a pending renewal when re-authentication is triggered by keepalive, so the old
            // schedule does not fire as well; Authenticate then schedules a new one.
            if (this._reAuthenticationTimer.Enabled)
            {
                this._reAuthenticationTimer.Stop();
            }

            Authenticate(_username, _password, _directory, true);
            _webEventSubscriber.UpdateSubscription(_sessionToken);
        }

        /// <summary>
        /// The timers are unhooked and stopped before logging out, so no keepalive or renewal runs
        /// during or after the logout. SuppressFinalize then keeps the finalizer from running, so
        /// logout is not attempted a second time.
        /// </summary>
        public void Dispose()
        {
            Logger.Trace("Disposing OpenAccessClient.");

            // Stop and dispose timer objects
            if (_reAuthenticationTimer != null)
            {
                _reAuthenticationTimer.Elapsed -= OnReAuthenticate;
                _reAuthenticationTimer.Stop();
                _reAuthenticationTimer.Dispose();
            }

            if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Elapsed -= OnKeepAlive;
                _keepAliveTimer.Stop();
                _keepAliveTimer.Dispose();
            }

            // Close resources
            LogOut();
            GC.SuppressFinalize(this);
        }
    }
};
