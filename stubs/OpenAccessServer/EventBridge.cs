// Stand-in for the access-control server's event bridge: the part of a SignalR (2.x) server that the
// served Microsoft.AspNet.SignalR.Client needs, over the server-sent-events transport: negotiate,
// connect (the event stream), start, send (hub calls ModifySubscription / StopSubscription of the
// "Outbound" hub) and abort. A subscription made over REST is bound to a connection by
// ModifySubscription with a valid session token; published events go to every bound connection
// (filters are not evaluated).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OpenAccessServer
{
    internal class EventBridge
    {
        private const string HUB_PATH = "signalr/";
        private readonly OpenAccessServer _server;
        private readonly ConcurrentDictionary<string, Connection> _connections = new ConcurrentDictionary<string, Connection>();

        private class Connection
        {
            public string Id = Guid.NewGuid().ToString();
            public BlockingCollection<JObject> Outbox = new BlockingCollection<JObject>();
            public JObject Subscription;
            public int LastMessageId;
        }

        public EventBridge(OpenAccessServer server)
        {
            _server = server;
        }

        public void Publish(JObject eventProperties)
        {
            foreach (var connection in _connections.Values)
            {
                if (connection.Subscription != null)
                {
                    connection.Outbox.Add(new JObject
                    {
                        ["M"] = new JArray(new JObject { ["H"] = "Outbound", ["M"] = "OnBusinessEventReceived", ["A"] = new JArray(eventProperties) })
                    });
                }
            }
        }

        public void CloseAll()
        {
            foreach (var connection in _connections.Values)
            {
                connection.Outbox.CompleteAdding();
            }
        }

        /// <summary>Answers one event bridge request; false when it was the event stream.</summary>
        public bool Handle(string method, HttpRequest request, Stream stream)
        {
            var token = request.Query("connectionToken");
            Connection connection = null;
            if (method != HUB_PATH + "negotiate" && (token == null || !_connections.TryGetValue(token, out connection)))
            {
                OpenAccessServer.Respond(stream, 400, new JValue("Unknown connection token."));
                return true;
            }

            switch (method.Substring(HUB_PATH.Length))
            {
                case "negotiate":
                    connection = new Connection();
                    _connections[connection.Id] = connection;
                    OpenAccessServer.Respond(stream, 200, new JObject
                    {
                        ["Url"] = request.Path.Substring(0, request.Path.Length - "/negotiate".Length),
                        ["ConnectionToken"] = connection.Id,
                        ["ConnectionId"] = connection.Id,
                        ["KeepAliveTimeout"] = null,
                        ["DisconnectTimeout"] = 30.0,
                        ["ConnectionTimeout"] = 110.0,
                        ["TryWebSockets"] = false,
                        ["ProtocolVersion"] = request.Query("clientProtocol"),
                        ["TransportConnectTimeout"] = 5.0,
                        ["LongPollDelay"] = 0.0
                    });
                    return true;
                case "connect":
                    if (request.Query("transport") != "serverSentEvents")
                    {
                        OpenAccessServer.Respond(stream, 400, new JValue("Only serverSentEvents is supported."));
                        return true;
                    }
                    Stream(connection, stream);
                    return false;
                case "start":
                    OpenAccessServer.Respond(stream, 200, new JObject { ["Response"] = "started" });
                    return true;
                case "send":
                    var form = request.Body.StartsWith("data=") ? request.Body.Substring(5) : request.Body;
                    var invocation = JObject.Parse(Uri.UnescapeDataString(form.Replace('+', ' ')));
                    OpenAccessServer.Respond(stream, 200, Invoke(connection, invocation));
                    return true;
                case "abort":
                    _connections.TryRemove(token, out _);
                    connection.Outbox.CompleteAdding();
                    OpenAccessServer.Respond(stream, 200, null);
                    return true;
                default:
                    OpenAccessServer.Respond(stream, 404, new JValue("Unknown event bridge request: " + method));
                    return true;
            }
        }

        private JObject Invoke(Connection connection, JObject invocation)
        {
            var result = new JObject { ["I"] = invocation["I"].ToString() };
            var arguments = (JArray)invocation["A"];
            switch ((string)invocation["M"])
            {
                case "ModifySubscription":
                    var subscription = _server.FindSubscription((int)arguments[1]["id"]);
                    if (!_server.IsValidSession((string)arguments[0]["SessionToken"]))
                        result["E"] = "Invalid session token.";
                    else if (subscription == null)
                        result["E"] = "Unknown subscription " + arguments[1]["id"];
                    else
                        result["R"] = connection.Subscription = subscription;
                    break;
                case "StopSubscription":
                    connection.Subscription = null;
                    break;
                default:
                    result["E"] = "Unknown hub method " + invocation["M"];
                    break;
            }
            return result;
        }

        /// <summary>The connection's event stream: its initialization, then its messages as they come.</summary>
        private void Stream(Connection connection, Stream stream)
        {
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/event-stream\r\nCache-Control: no-cache\r\nTransfer-Encoding: chunked\r\n\r\n");
            stream.Write(head, 0, head.Length);
            WriteEvent(stream, "initialized");
            WriteEvent(stream, new JObject { ["C"] = "s-0", ["S"] = 1, ["M"] = new JArray() }.ToString(Formatting.None));
            foreach (var message in connection.Outbox.GetConsumingEnumerable())
            {
                message["C"] = "d-" + ++connection.LastMessageId;
                WriteEvent(stream, message.ToString(Formatting.None));
            }
            stream.Write(Encoding.ASCII.GetBytes("0\r\n\r\n"), 0, 5);
        }

        private static void WriteEvent(Stream stream, string data)
        {
            var chunk = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
            var bytes = Encoding.ASCII.GetBytes(chunk.Length.ToString("X") + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(chunk, 0, chunk.Length);
            stream.Write(new byte[] { 13, 10 }, 0, 2);
            stream.Flush();
        }
    }
}
