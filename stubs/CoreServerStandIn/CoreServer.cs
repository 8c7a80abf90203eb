// Stand-in for the VMS core server, which commands cameras and recorders and can't be had here.
// It listens on 127.0.0.1, reads and writes SRPC frames through SolneDor.DataAccess (plain or
// TLS), and answers the calls of the client's login and entity jobs from the entities, users,
// services and events it holds and is given. Its licence is none: it reports no licence data and
// no trial time, and refuses any licence it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace CoreServerStandIn
{
    public class CoreServer : IDisposable
    {
        private readonly object _lock = new object();
        private readonly X509Certificate2 _certificate;
        private readonly SrpcRequestNameRepository _requestNames = new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider());
        private readonly Dictionary<string, Func<Session, GObject, MethodResult<GObject>>> _handlers;
        private readonly Dictionary<ICommunicationProtocol, Session> _sessions = new Dictionary<ICommunicationProtocol, Session>();
        private readonly Dictionary<long, VMSEntity> _entities = new Dictionary<long, VMSEntity>();
        private readonly Dictionary<long, string> _passwords = new Dictionary<long, string>();
        private readonly Dictionary<string, long> _tokens = new Dictionary<string, long>();
        private readonly Dictionary<long, LocateServiceResult> _services = new Dictionary<long, LocateServiceResult>();
        private readonly List<VMSEvent> _events = new List<VMSEvent>();
        private TcpListener _listener;
        private long _nextTicket;

        /// <summary>
        /// The salt a client hashes passwords with (CryptUtils.CreateHashFromSaltAndPass).
        /// </summary>
        public string Salt { get; } = Guid.NewGuid().ToString("N");

        public int Port { get; private set; }

        /// <summary>
        /// With a certificate every connection is TLS, else plain.
        /// </summary>
        public CoreServer(X509Certificate2 certificate = null)
        {
            _certificate = certificate;
            _handlers = new Dictionary<string, Func<Session, GObject, MethodResult<GObject>>>
            {
                ["Ping"] = Ping,
                ["GetSalt"] = (session, request) => Answer(new GObject(Salt)),
                ["IsAuthorized"] = IsAuthorized,
                ["GetTokenForUser"] = (session, request) => NewToken(Arg(request, 0).AsInt8),
                ["RefreshToken"] = (session, request) => session.UserId < 0 ? Failure(ErrorCode.CoreTokenInvalid) : NewToken(session.UserId),
                ["ValidateToken"] = (session, request) => Known(Arg(request, 0).AsByteArray) ? Answer(null) : Failure(ErrorCode.CoreTokenInvalid),
                ["GetLicense"] = GetLicense,
                ["SetLicense"] = (session, request) => Failure(ErrorCode.LicenseInvalid),
                ["LocateEntityByID"] = LocateService,
                ["Register"] = RegisterService,
                ["GetEntitiesAsTree"] = GetEntitiesAsTree,
                ["GetEntitiesAsList"] = GetEntitiesAsList,
                ["GetEntitiesByIDList"] = GetEntitiesByIDs,
                ["GetEntityByID"] = GetEntityByID,
                ["SetEntity"] = SetEntity,
                ["SetStatus"] = SetStatus,
                ["DeleteEntity"] = DeleteEntity,
                ["GetTicket"] = GetTicket,
                ["Subscribe"] = Subscribe,
                ["Announce"] = (session, request) => Record(VMSEvent.FromGObject(request)),
                ["GetEvents"] = GetEvents,
                ["GetEventSlices"] = GetEvents
            };
            // Version 3 peers name requests by the SHA-512 identifier, version 2 peers by the MD5 one.
            foreach (var name in _handlers.Keys)
            {
                _requestNames.AddRequestName(name);
                SrpcHashedRequestNames.AddRequestName(name);
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free port, which Port then tells.
        /// </summary>
        public void Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Core server stand-in accept" }.Start();
        }

        #region What it holds

        public void AddEntity(VMSEntity entity)
        {
            lock (_lock)
            {
                _entities[entity.ID] = entity;
            }
        }

        /// <summary>
        /// A user is an entity of type User below the parent, with the password it logs in with.
        /// </summary>
        public void AddUser(long id, string name, string password, long parent)
        {
            AddEntity(new VMSEntity(id, EntityType.User) { Name = name, Enabled = true, LogicalParent = parent, PhysicalParent = parent, Configuration = new byte[0] });
            lock (_lock)
            {
                _passwords[id] = password;
            }
        }

        public IList<VMSEvent> Events
        {
            get { lock (_lock) { return _events.ToList(); } }
        }

        #endregion

        #region Connections

        private class Session
        {
            public long ServiceID;
            public long UserId = -1;
            public bool Subscribed;
            public HashSet<long> EventTypes = new HashSet<long>();
        }

        private class TlsProtocol : SrpcCommunicationProtocol
        {
            private readonly SslStream _stream;

            public TlsProtocol(SslStream stream)
            {
                _stream = stream;
            }

            protected override INetworkLayer CreateNetworkLayer()
            {
                var layer = new NetworkLayerSsl();
                layer.Init(Socket, _stream);
                return layer;
            }
        }

        private void Accept()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Open(socket));
            }
        }

        /// <summary>
        /// Reads the dispatcher header, then (for TLS) authenticates, and serves the connection
        /// until it closes.
        /// </summary>
        private void Open(Socket socket)
        {
            try
            {
                socket.NoDelay = true;
                socket.ReceiveTimeout = 5000;
                var serviceID = SocketFactory.ReadDispatcherHeaderBytes(socket);
                if (serviceID < 0)
                {
                    socket.Close();
                    return;
                }
                SrpcCommunicationProtocol protocol;
                if (_certificate != null)
                {
                    var stream = new SslStream(new NetworkStream(socket, false));
                    stream.AuthenticateAsServer(_certificate);
                    socket.ReceiveTimeout = 0;
                    protocol = new TlsProtocol(stream);
                }
                else
                {
                    protocol = new SrpcServiceCommunicationProtocol();
                }
                protocol.ServiceID = serviceID;
                protocol.ReconnectMaxRetries = 0;
                protocol.OnRequestReceived = OnRequest;
                protocol.OnConnectionStateChanged = OnConnectionStateChanged;
                lock (_lock)
                {
                    _sessions[protocol] = new Session { ServiceID = serviceID };
                }
                protocol.Init(socket);
            }
            catch (Exception)
            {
                socket.Close();
            }
        }

        private void OnConnectionStateChanged(ICommunicationProtocol protocol, ConnectionState state)
        {
            if (state == ConnectionState.Closed || state == ConnectionState.Lost)
            {
                lock (_lock)
                {
                    _sessions.Remove(protocol);
                }
                Task.Run(() => protocol.Dispose());
            }
        }

        private MethodResult<GObject> OnRequest(ICommunicationProtocol protocol, byte[] requestIdentifier, GObject request)
        {
            Session session;
            lock (_lock)
            {
                _sessions.TryGetValue(protocol, out session);
            }
            var name = _requestNames.GetRequestName(requestIdentifier);
            if (name.Length == 0)
            {
                name = SrpcHashedRequestNames.GetRequestName(requestIdentifier);
            }
            if (session == null || !_handlers.TryGetValue(name, out var handler))
            {
                return Failure(ErrorCode.Srpc_RequestNotFound);
            }
            try
            {
                return handler(session, request ?? new GObject(GObject.TYPE.LIST, name, false));
            }
            catch (Exception)
            {
                return Failure(ErrorCode.ReceivedGObjectHasWrongFormat);
            }
        }

        #endregion

        #region Answers

        private static MethodResult<GObject> Answer(GObject answer) => new MethodResult<GObject>(Error.OK, answer);

        private static MethodResult<GObject> Failure(ErrorCode code) => new MethodResult<GObject>(new Error(code));

        private static GObject List(IEnumerable<GObject> children)
        {
            var list = new GObject(GObject.TYPE.LIST, string.Empty, false);
            foreach (var child in children)
            {
                list.AddChild(child);
            }
            return list;
        }

        /// <summary>
        /// Argument i of a request; a request of a single argument is that argument.
        /// </summary>
        private static GObject Arg(GObject request, int i) => request.IsComplex ? request.GetChildAt(i) : request;

        private static long Now => TimeConversion.DateTimeToLong(DateTime.Now);

        #endregion

        #region Login

        /// <summary>
        /// The ID of the service the connection is for, the server's time, and that it is the
        /// main core service.
        /// </summary>
        private static MethodResult<GObject> Ping(Session session, GObject request)
        {
            return Answer(List(new[] { new GObject(session.ServiceID), new GObject(Now), new GObject(true) }));
        }

        /// <summary>
        /// The password comes hashed with the salt; the answer is the user's ID and a new token,
        /// and the connection's session belongs to that user from then on.
        /// </summary>
        private MethodResult<GObject> IsAuthorized(Session session, GObject request)
        {
            var userName = Arg(request, 0).AsString;
            var hashedPassword = Arg(request, 1).AsString;
            VMSEntity user;
            string password;
            lock (_lock)
            {
                user = _entities.Values.FirstOrDefault(entity => entity.Type == (long)EntityType.User && entity.Name == userName);
                if (user == null)
                {
                    return Failure(ErrorCode.CoreCallingUserUnknown);
                }
                _passwords.TryGetValue(user.ID, out password);
            }
            if (password == null || !string.Equals(CryptUtils.CreateHashFromSaltAndPass(Salt, password), hashedPassword, StringComparison.OrdinalIgnoreCase))
            {
                return Failure(ErrorCode.CorePasswordWrong);
            }
            session.UserId = user.ID;
            var token = CreateToken(user.ID);
            return Answer(List(new[] { new GObject(user.ID), new GObject(token) }));
        }

        private byte[] CreateToken(long userId)
        {
            var token = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(token);
            }
            lock (_lock)
            {
                _tokens[Convert.ToBase64String(token)] = userId;
            }
            return token;
        }

        private MethodResult<GObject> NewToken(long userId)
        {
            lock (_lock)
            {
                if (!_passwords.ContainsKey(userId))
                {
                    return Failure(ErrorCode.CoreCallingUserUnknown);
                }
            }
            return Answer(new GObject(CreateToken(userId)));
        }

        private bool Known(byte[] token)
        {
            lock (_lock)
            {
                return token != null && _tokens.ContainsKey(Convert.ToBase64String(token));
            }
        }

        /// <summary>
        /// No licence data, no trial time left, not rebootable.
        /// </summary>
        private static MethodResult<GObject> GetLicense(Session session, GObject request)
        {
            return Answer(List(new[] { new GObject(GObject.TYPE.BYTE_ARRAY, "license", true), new GObject(0L), new GObject(false) }));
        }

        /// <summary>
        /// A registered service is at its own address; any other entity it holds is served here.
        /// </summary>
        private MethodResult<GObject> LocateService(Session session, GObject request)
        {
            var id = Arg(request, 0).AsInt8;
            LocateServiceResult service;
            lock (_lock)
            {
                if (!_services.TryGetValue(id, out service))
                {
                    if (!_entities.ContainsKey(id))
                    {
                        return Failure(ErrorCode.ObjectNotFound);
                    }
                    service = new LocateServiceResult(id, IPAddress.Loopback.ToString(), Port);
                }
            }
            return Answer(List(new[] { new GObject(service.ServiceId), new GObject(service.ServiceHost), new GObject(service.ServicePort) }));
        }

        private MethodResult<GObject> RegisterService(Session session, GObject request)
        {
            var id = Arg(request, 0).AsInt8;
            lock (_lock)
            {
                _services[id] = new LocateServiceResult(id, Arg(request, 2).AsString, Arg(request, 3).AsInt4);
            }
            return Answer(null);
        }

        #endregion

        #region Entities

        /// <summary>
        /// The layout VMSEntity.FromGObject reads: ID, name, type, media ID, enabled, status,
        /// configuration, description and, for a tree, the children.
        /// </summary>
        private static GObject ToGObject(VMSEntity entity, bool withConfiguration, IEnumerable<GObject> children)
        {
            var result = List(new[]
            {
                new GObject(entity.ID), new GObject(entity.Name ?? string.Empty), new GObject(entity.Type), new GObject(entity.MediaID),
                new GObject(entity.Enabled), new GObject(entity.Status),
                withConfiguration && entity.Configuration != null ? new GObject(entity.Configuration) : new GObject(GObject.TYPE.BYTE_ARRAY, "cnf", true),
                new GObject(entity.Description ?? string.Empty)
            });
            if (children != null)
            {
                result.AddChild(List(children));
            }
            return result;
        }

        /// <summary>
        /// Arguments: entity ID, entity types (none: all), with configuration, tree type
        /// (TreeType.LOGICAL or PHYSICAL). Children of other types are left out with their
        /// subtrees.
        /// </summary>
        private MethodResult<GObject> GetEntitiesAsTree(Session session, GObject request)
        {
            var id = Arg(request, 0).AsInt8;
            var types = Arg(request, 1).AsInt4Array;
            var withConfiguration = Arg(request, 2).AsBoolean;
            var logical = Arg(request, 3).AsInt4 == (int)TreeType.LOGICAL;
            lock (_lock)
            {
                if (!_entities.TryGetValue(id, out var root))
                {
                    return Failure(ErrorCode.ObjectNotFound);
                }
                Func<VMSEntity, GObject> tree = null;
                tree = entity => ToGObject(entity, withConfiguration, _entities.Values
                    .Where(child => child.ID != entity.ID && (logical ? child.LogicalParent : child.PhysicalParent) == entity.ID
                                    && (types.Length == 0 || types.Contains((int)child.Type)))
                    .OrderBy(child => logical ? child.LogicalIndex : child.PhysicalIndex)
                    .Select(tree).ToList());
                return Answer(tree(root));
            }
        }

        private MethodResult<GObject> GetEntitiesAsList(Session session, GObject request)
        {
            var types = Arg(request, 0).AsInt8Array;
            var withConfiguration = Arg(request, 1).AsBoolean;
            lock (_lock)
            {
                return Answer(List(_entities.Values.Where(entity => types.Length == 0 || types.Contains(entity.Type))
                                            .Select(entity => ToGObject(entity, withConfiguration, null)).ToList()));
            }
        }

        private MethodResult<GObject> GetEntitiesByIDs(Session session, GObject request)
        {
            var ids = Arg(request, 0).AsInt8Array;
            var withConfiguration = Arg(request, 1).AsBoolean;
            lock (_lock)
            {
                return Answer(List(ids.Where(_entities.ContainsKey).Select(id => ToGObject(_entities[id], withConfiguration, null)).ToList()));
            }
        }

        private MethodResult<GObject> GetEntityByID(Session session, GObject request)
        {
            lock (_lock)
            {
                return _entities.TryGetValue(Arg(request, 0).AsInt8, out var entity)
                    ? Answer(ToGObject(entity, Arg(request, 1).AsBoolean, null))
                    : Failure(ErrorCode.ObjectNotFound);
            }
        }

        /// <summary>
        /// Reads the layout of VMSEntity.ConvertToGObject, with or without status. A tree
        /// location left empty keeps the one the entity had.
        /// </summary>
        private MethodResult<GObject> SetEntity(Session session, GObject request)
        {
            var withStatus = request.ChildCount == 12;
            var next = withStatus ? 6 : 5;
            var entity = new VMSEntity
            {
                ID = request.GetChildAt(0).AsInt8,
                Name = request.GetChildAt(1).AsString,
                Type = request.GetChildAt(2).AsInt8,
                MediaID = request.GetChildAt(3).AsInt8,
                Enabled = request.GetChildAt(4).AsBoolean,
                Configuration = request.GetChildAt(next).IsNull ? new byte[0] : request.GetChildAt(next).AsByteArray,
                Description = request.GetChildAt(next + 5).IsNull ? string.Empty : request.GetChildAt(next + 5).AsString
            };
            if (entity.ID < 0)
            {
                return Failure(ErrorCode.ParameterIsNull);
            }
            lock (_lock)
            {
                _entities.TryGetValue(entity.ID, out var old);
                entity.Status = withStatus ? request.GetChildAt(5).AsInt4 : old?.Status ?? 0;
                entity.PhysicalParent = Location(request.GetChildAt(next + 1), old?.PhysicalParent);
                entity.PhysicalIndex = Location(request.GetChildAt(next + 2), old?.PhysicalIndex);
                entity.LogicalParent = Location(request.GetChildAt(next + 3), old?.LogicalParent);
                entity.LogicalIndex = Location(request.GetChildAt(next + 4), old?.LogicalIndex);
                _entities[entity.ID] = entity;
            }
            return Record(new VMSEvent { Type = EventType.EntityChanged, SourceID = entity.ID });
        }

        private static long Location(GObject value, long? old) => value.IsNull ? old ?? -1 : value.AsInt8;

        private MethodResult<GObject> SetStatus(Session session, GObject request)
        {
            var id = Arg(request, 0).AsInt8;
            lock (_lock)
            {
                if (!_entities.TryGetValue(id, out var entity))
                {
                    return Failure(ErrorCode.ObjectNotFound);
                }
                entity.Status = Arg(request, 1).AsInt4;
            }
            return Record(new VMSEvent { Type = EventType.EntityStatusChanged, SourceID = id });
        }

        private MethodResult<GObject> DeleteEntity(Session session, GObject request)
        {
            var id = Arg(request, 0).AsInt8;
            lock (_lock)
            {
                if (!_entities.Remove(id))
                {
                    return Failure(ErrorCode.ObjectNotFound);
                }
            }
            return Record(new VMSEvent { Type = EventType.EntityDeleted, SourceID = id });
        }

        /// <summary>
        /// A range of 1000 IDs above every ID in use or handed out before.
        /// </summary>
        private MethodResult<GObject> GetTicket(Session session, GObject request)
        {
            const long range = 1000;
            long start;
            lock (_lock)
            {
                start = Math.Max(_nextTicket, _entities.Keys.DefaultIfEmpty(0).Max() + 1);
                _nextTicket = start + range;
            }
            return Answer(List(new[] { new GObject(start), new GObject(range) }));
        }

        #endregion

        #region Events

        /// <summary>
        /// Arguments: entity ID, profile ID, client variant, event types (none: all), branch IDs,
        /// user. The connection is then sent each new event of those types with Notify.
        /// </summary>
        private MethodResult<GObject> Subscribe(Session session, GObject request)
        {
            lock (_lock)
            {
                session.EventTypes = new HashSet<long>(Arg(request, 3).AsInt8Array);
                session.Subscribed = true;
            }
            return Answer(null);
        }

        /// <summary>
        /// Keeps the event, with an ID and time if it has none, and notifies the subscribers.
        /// </summary>
        private MethodResult<GObject> Record(VMSEvent evt)
        {
            List<ICommunicationProtocol> subscribers;
            lock (_lock)
            {
                if (evt.EventID <= 0)
                {
                    evt.EventID = _events.Count == 0 ? 1 : _events.Max(known => known.EventID) + 1;
                }
                if (evt.TimeAsLong <= 0)
                {
                    evt.TimeAsLong = Now;
                }
                _events.Add(evt);
                subscribers = _sessions.Where(pair => pair.Value.Subscribed && (pair.Value.EventTypes.Count == 0 || pair.Value.EventTypes.Contains((long)evt.Type)))
                                       .Select(pair => pair.Key).ToList();
            }
            foreach (var subscriber in subscribers)
            {
                var notify = VMSEvent.ToGObject(evt);
                notify.Name = "Notify";
                Task.Run(() => subscriber.SendREQ(notify, true, false, VmsTimeout.Default));
            }
            return Answer(null);
        }

        /// <summary>
        /// Arguments: event IDs, event types, entity IDs, cause IDs (each none: all), category
        /// IDs, search string, start, stop (0: open), maximum count (0: all).
        /// </summary>
        private MethodResult<GObject> GetEvents(Session session, GObject request)
        {
            var ids = Arg(request, 0).AsInt8Array;
            var types = Arg(request, 1).AsInt8Array;
            var sources = Arg(request, 2).AsInt8Array;
            var causes = Arg(request, 3).AsInt8Array;
            var start = Arg(request, 6).AsInt8;
            var stop = Arg(request, 7).AsInt8;
            var max = Arg(request, 8).AsInt4;
            lock (_lock)
            {
                var found = _events.Where(evt => (ids.Length == 0 || ids.Contains(evt.EventID)) && (types.Length == 0 || types.Contains((long)evt.Type))
                                                 && (sources.Length == 0 || sources.Contains(evt.SourceID)) && (causes.Length == 0 || causes.Contains(evt.CauseID))
                                                 && evt.TimeAsLong >= start && (stop <= 0 || evt.TimeAsLong <= stop));
                return Answer(List((max > 0 ? found.Take(max) : found).Select(VMSEvent.ToGObject).ToList()));
            }
        }

        #endregion

        public void Dispose()
        {
            _listener?.Stop();
            List<ICommunicationProtocol> protocols;
            lock (_lock)
            {
                protocols = _sessions.Keys.ToList();
                _sessions.Clear();
            }
            protocols.ForEach(protocol => protocol.Dispose());
        }
    }
}
