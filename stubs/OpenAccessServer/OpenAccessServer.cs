// Stand-in for the access-control server's OpenAccess web service, which can't be had here: a small
// HTTPS server on 127.0.0.1 that answers the REST calls of SolneDor.LenelOnGuard.Connector
// (authentication, keepalive, version, directories, instances, event_subscriptions) from the users,
// sessions, hardware instances and subscriptions it holds, and runs the event bridge (EventBridge.cs)
// that pushes published hardware events to the subscribed clients. Its certificate (server.pfx) is
// self-signed for 127.0.0.1; a process that talks to it trusts it through TrustCertificate.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OpenAccessServer
{
    public class OpenAccessServer : IDisposable
    {
        private const string API_PATH = "/api/access/onguard/openaccess/";
        private const string DATE_FORMAT = "yyyy-MM-dd'T'HH:mm:ssK";

        private readonly TcpListener _listener;
        private readonly X509Certificate2 _certificate;
        private readonly string _userName;
        private readonly string _password;
        private readonly string _directoryId;
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, List<JObject>> _instances = new ConcurrentDictionary<string, List<JObject>>();
        private readonly ConcurrentDictionary<int, JObject> _subscriptions = new ConcurrentDictionary<int, JObject>();
        private readonly EventBridge _eventBridge;
        private readonly ConcurrentDictionary<TcpClient, bool> _clients = new ConcurrentDictionary<TcpClient, bool>();
        private int _lastSubscriptionId;

        public OpenAccessServer(int port, string userName, string password, string directoryId)
        {
            _userName = userName;
            _password = password;
            _directoryId = directoryId;
            _listener = new TcpListener(IPAddress.Loopback, port);
            using (var pfx = typeof(OpenAccessServer).Assembly.GetManifestResourceStream("OpenAccessServer.server.pfx"))
            using (var bytes = new MemoryStream())
            {
                pfx.CopyTo(bytes);
                _certificate = new X509Certificate2(bytes.ToArray(), "", X509KeyStorageFlags.Exportable);
            }
            _eventBridge = new EventBridge(this);
        }

        /// <summary>
        /// Makes this process trust the server's self-signed certificate, as a machine that
        /// installed it would. Here (Mono) TLS reads its trusted roots from MonoTlsSettings.
        /// </summary>
        public void TrustCertificate()
        {
            var settingsType = Type.GetType("Mono.Security.Interface.MonoTlsSettings, Mono.Security");
            var settings = Activator.CreateInstance(settingsType);
            settingsType.GetProperty("TrustAnchors").SetValue(settings, new X509CertificateCollection { new X509Certificate2(_certificate.RawData) });
            settingsType.GetProperty("DefaultSettings").SetValue(null, settings);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(AcceptClients);
        }

        public void Dispose()
        {
            _listener.Stop();
            _eventBridge.CloseAll();
            foreach (var client in _clients.Keys)
            {
                client.Close();
            }
        }

        /// <summary>Adds a hardware instance of the given type (Lnl_Reader, Lnl_Panel ...).</summary>
        public void AddInstance(string typeName, object properties)
        {
            _instances.GetOrAdd(typeName, t => new List<JObject>()).Add(JObject.FromObject(properties));
        }

        /// <summary>A hardware event happens: it goes to every client with an active subscription.</summary>
        public void PublishEvent(object eventProperties)
        {
            _eventBridge.Publish(JObject.FromObject(eventProperties));
        }

        /// <summary>Ends every session, as a restart of the server does.</summary>
        public void EndSessions()
        {
            _sessions.Clear();
        }

        public IEnumerable<string> SessionTokens => _sessions.Keys;

        /// <summary>How long the tokens it hands out live; null leaves the expiry out of the reply.</summary>
        public TimeSpan? TokenLifetime { get; set; } = TimeSpan.FromHours(1);

        internal bool IsValidSession(string token)
        {
            return token != null && _sessions.ContainsKey(token);
        }

        internal JObject FindSubscription(int id)
        {
            return _subscriptions.TryGetValue(id, out var subscription) ? subscription : null;
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Factory.StartNew(() => Serve(client), TaskCreationOptions.LongRunning);
            }
        }

        private void Serve(TcpClient client)
        {
            _clients[client] = true;
            try
            {
                using (client)
                using (var stream = new SslStream(client.GetStream()))
                {
                    stream.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                    HttpRequest request;
                    while ((request = HttpRequest.Read(stream)) != null)
                    {
                        if (!Handle(request, stream))
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client went away; its connection ends here.
            }
            _clients.TryRemove(client, out _);
        }

        /// <summary>Answers one request; false when the connection was used up (event stream).</summary>
        private bool Handle(HttpRequest request, Stream stream)
        {
            if (!request.Path.StartsWith(API_PATH))
            {
                Respond(stream, 404, new JObject { ["error"] = "Not found: " + request.Path });
                return true;
            }

            var method = request.Path.Substring(API_PATH.Length);
            if (method.StartsWith("eventbridge/"))
            {
                return _eventBridge.Handle(method.Substring("eventbridge/".Length), request, stream);
            }

            var token = request.Header("session-token");
            switch (request.Method + " " + method)
            {
                case "POST authentication":
                    Authenticate(JObject.Parse(request.Body), stream);
                    break;
                case "DELETE authentication":
                    var ended = IsValidSession(token) && _sessions.TryRemove(token, out _);
                    Respond(stream, ended ? 200 : 401, new JObject { ["version"] = "1.0" });
                    break;
                case "GET version":
                    Respond(stream, 200, new JObject { ["product_name"] = "OpenAccess stand-in", ["product_version"] = "7.6.0", ["version"] = "1.0" });
                    break;
                case "GET directories":
                    var directory = new JObject { ["Id"] = _directoryId, ["Name"] = "Internal", ["directory_type"] = -1 };
                    Respond(stream, 200, Page("Lnl_Directory", new List<JObject> { directory }, 1, 100));
                    break;
                case "GET keepalive" when IsValidSession(token):
                    Respond(stream, 200, new JObject { ["version"] = "1.0" });
                    break;
                case "GET instances" when IsValidSession(token):
                    var typeName = request.Query("type_name");
                    var instances = _instances.TryGetValue(typeName, out var held) ? held : new List<JObject>();
                    Respond(stream, 200, Page(typeName, instances, int.Parse(request.Query("page_number") ?? "1"), int.Parse(request.Query("page_size") ?? "100")));
                    break;
                case "POST event_subscriptions":
                    AddSubscription(JObject.Parse(request.Body), stream);
                    break;
                case "GET keepalive":
                case "GET instances":
                    Respond(stream, 401, new JObject { ["error"] = "Invalid session token." });
                    break;
                default:
                    Respond(stream, 404, new JObject { ["error"] = "Unknown method: " + request.Method + " " + method });
                    break;
            }
            return true;
        }

        private void Authenticate(JObject login, Stream stream)
        {
            if ((string)login["user_name"] != _userName || (string)login["password"] != _password || (string)login["directory_id"] != _directoryId)
            {
                Respond(stream, 401, new JObject { ["error"] = "Invalid credentials." });
                return;
            }

            var token = Guid.NewGuid().ToString("N");
            _sessions[token] = _userName;
            var reply = new JObject
            {
                ["session_token"] = token,
                ["version"] = "1.0"
            };
            if (TokenLifetime.HasValue)
            {
                reply["token_expiration_time"] = DateTime.Now.Add(TokenLifetime.Value).ToString(DATE_FORMAT);
            }
            Respond(stream, 200, reply);
        }

        private void AddSubscription(JObject request, Stream stream)
        {
            var token = (string)request["session_token"];
            if (!IsValidSession(token))
            {
                Respond(stream, 401, new JObject { ["error"] = "Invalid session token." });
                return;
            }

            var now = DateTime.Now.ToString(DATE_FORMAT);
            var subscription = new JObject
            {
                ["id"] = System.Threading.Interlocked.Increment(ref _lastSubscriptionId),
                ["description"] = request["description"],
                ["filter"] = request["filter"],
                ["is_durable"] = request["is_durable"],
                ["user_id"] = _sessions[token],
                ["created_date"] = now,
                ["last_updated_date"] = now,
                ["version"] = "1.0"
            };
            _subscriptions[(int)subscription["id"]] = subscription;
            Respond(stream, 200, subscription);
        }

        private static JObject Page(string typeName, List<JObject> all, int pageNumber, int pageSize)
        {
            var page = all.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
            return new JObject
            {
                ["type_name"] = typeName,
                ["page_number"] = pageNumber,
                ["page_size"] = pageSize,
                ["total_items"] = all.Count,
                ["total_pages"] = (all.Count + pageSize - 1) / pageSize,
                ["count"] = page.Count,
                ["version"] = "1.0",
                ["item_list"] = new JArray(page.Select(p => new JObject { ["property_value_map"] = p }))
            };
        }

        internal static void Respond(Stream stream, int status, JToken body)
        {
            var content = Encoding.UTF8.GetBytes(body?.ToString(Formatting.None) ?? "");
            var head = $"HTTP/1.1 {status} {(HttpStatusCode)status}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {content.Length}\r\n\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }
    }

    /// <summary>One HTTP/1.1 request read from the connection: request line, headers, body.</summary>
    internal class HttpRequest
    {
        public string Method;
        public string Path;
        public string Body;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _query = new Dictionary<string, string>();

        public string Header(string name) => _headers.TryGetValue(name, out var value) ? value : null;

        public string Query(string name) => _query.TryGetValue(name, out var value) ? value : null;

        /// <summary>Null when the client closed the connection.</summary>
        public static HttpRequest Read(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                head.Append((char)b);
            }

            var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var requestLine = lines[0].Split(' ');
            var target = requestLine[1].Split(new[] { '?' }, 2);
            var request = new HttpRequest { Method = requestLine[0], Path = target[0] };
            foreach (var line in lines.Skip(1))
            {
                var colon = line.IndexOf(':');
                request._headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (target.Length > 1)
            {
                foreach (var pair in target[1].Split('&').Select(p => p.Split(new[] { '=' }, 2)))
                {
                    request._query[pair[0]] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
                }
            }

            var body = new byte[int.Parse(request.Header("Content-Length") ?? "0")];
            for (int read = 0, n; read < body.Length; read += n)
            {
                if ((n = stream.Read(body, read, body.Length - read)) == 0)
                {
                    return null;
                }
            }
            request.Body = Encoding.UTF8.GetString(body);
            return request;
        }
    }
}
