// Stand-in for the VMS core server, which commands cameras and recorders and can't be had here.
// It listens on 127.0.0.1, reads and writes SRPC frames through SolneDor.DataAccess (plain or
// TLS), and answers the calls of the client's login and entity jobs from the entities, users,
// services and events it holds and is given. A login agrees an AES key for the rest of the
// connection and hands out a JSON web token signed with a key the server makes at start. As the
// device manager of the cameras it holds, it streams the frames it is handed for a camera over the
// client's media connection once the client starts live streaming. The SQL of the recognition
// requests (the client's counting templates and counts) runs on the recognition database it holds,
// an SQLite database in memory made at start from RecognitionDatabase.sql beside it. Its licence is
// none: it reports no licence data and no trial time, and refuses any licence it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Mono.Data.Sqlite;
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
        private readonly byte[] _tokenKey = Random(32);
        private readonly Dictionary<long, LocateServiceResult> _services = new Dictionary<long, LocateServiceResult>();
        private readonly List<VMSEvent> _events = new List<VMSEvent>();
        private readonly Dictionary<long, long> _parentTypes = new Dictionary<long, long>();
        private readonly Dictionary<long, List<Tuple<long, FrameType, byte[]>>> _frames = new Dictionary<long, List<Tuple<long, FrameType, byte[]>>>();
        private readonly Dictionary<long, Socket> _mediaConnections = new Dictionary<long, Socket>();
        private readonly SqliteConnection _recognitionDatabase = new SqliteConnection("Data Source=:memory:");
        private TcpListener _listener;
        private long _nextTicket;

        /// <summary>
        /// The salt a client hashes passwords with (CryptUtils.CreateHashFromSaltAndPass).
        /// </summary>
        public string Salt { get; } = Guid.NewGuid().ToString("N");

        public int Port { get; private set; }

        /// <summary>
        /// The installation this server is the core of, and the version it reports.
        /// </summary>
        public Guid InstallationID { get; } = Guid.NewGuid();

        public Version Version { get; } = new Version(1, 0, 0, 0);

        /// <summary>
        /// With a certificate every connection is TLS, else plain.
        /// </summary>
        public CoreServer(X509Certificate2 certificate = null)
        {
            _certificate = certificate;
            // Opening asks for the ambient transaction, which a caller's finished WCF call can leave completed on its
            // thread; the database takes part in none.
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                _recognitionDatabase.Open();
            }
            using (var schema = new SqliteCommand(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(CoreServer).Assembly.Location), "RecognitionDatabase.sql")), _recognitionDatabase))
            {
                schema.ExecuteNonQuery();
            }
            _handlers = new Dictionary<string, Func<Session, GObject, MethodResult<GObject>>>
            {
                ["Ping"] = Ping,
                ["GetSalt"] = (session, request) => Answer(new GObject(Salt)),
                ["GetEncryptionKey"] = GetEncryptionKey,
                ["IsAuthorized"] = IsAuthorized,
                ["GetVersion"] = (session, request) => Answer(List(new[] { new GObject(new[] { (byte)Version.Major, (byte)Version.Minor, (byte)Version.Build, (byte)Version.Revision }),
                                                                          new GObject(Version.ToString()), new GObject(InstallationID.ToString()) })),
                ["GetTypeTree"] = GetTypeTree,
                ["GetTokenForUser"] = (session, request) => NewToken(Arg(request, 0).AsInt8),
                ["RefreshToken"] = (session, request) => session.UserId < 0 ? Failure(ErrorCode.CoreTokenInvalid) : NewToken(session.UserId),
                ["ValidateToken"] = (session, request) => Known(Arg(request, 0).AsByteArray) ? Answer(null) : Failure(ErrorCode.CoreTokenInvalid),
                ["GetLicense"] = GetLicense,
                // It keeps no camera sharing or restriction for anyone.
                ["GetSharedEntities"] = (session, request) => Answer(List(new GObject[0])),
                ["GetRestrictedEntities"] = (session, request) => Answer(List(new GObject[0])),
                ["SetLicense"] = (session, request) => Failure(ErrorCode.LicenseInvalid),
                ["LocateEntityByID"] = LocateService,
                ["Register"] = RegisterService,
                ["GetEntitiesAsTree"] = GetEntitiesAsTree,
                ["GetEntitiesAsList"] = GetEntitiesAsList,
                ["GetEntitiesByIDList"] = GetEntitiesByIDs,
                ["GetEntityByID"] = GetEntityByID,
                ["SetEntity"] = SetEntity,
                // Each entity of the list stored as SetEntity stores one; the answer pairs each ID with its result code.
                ["BulkSetEntity"] = (session, request) => Answer(List(request.GetChildren().Select(entity =>
                    List(new[] { new GObject(entity.GetChildAt(0).AsInt8), new GObject(SetEntity(session, entity).Result.Number) })).ToList())),
                ["SetStatus"] = SetStatus,
                ["DeleteEntity"] = DeleteEntity,
                ["GetTicket"] = GetTicket,
                ["Subscribe"] = Subscribe,
                ["Announce"] = (session, request) => Record(VMSEvent.FromGObject(request)),
                ["GetEvents"] = GetEvents,
                ["GetEventSlices"] = GetEvents,
                ["SetPassword"] = SetPassword,
                ["Login"] = (session, request) => IsUser(Arg(request, 2).AsInt8) ? Answer(null) : Failure(ErrorCode.CoreCallingUserUnknown),
                ["OpenContentStream"] = OpenContentStream,
                ["SetStreamParameter"] = (session, request) => Answer(null),
                ["StartLiveStreaming"] = StartLiveStreaming,
                ["StopStreaming"] = (session, request) => { session.Streaming?.Cancel(); return Answer(null); },
                ["LPRExecuteQuery"] = (session, request) => Execute(session, request, true),
                ["LPRExecuteUpdate"] = (session, request) => Execute(session, request, false)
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
            AddUser(new VMSEntity(id, EntityType.User) { Name = name, Enabled = true, LogicalParent = parent, PhysicalParent = parent, Configuration = new byte[0] }, password);
        }

        public void AddUser(VMSEntity user, string password)
        {
            AddEntity(user);
            lock (_lock)
            {
                _passwords[user.ID] = password == null ? null : CryptUtils.CreateHashFromSaltAndPass(Salt, password);
            }
        }

        /// <summary>
        /// A type that is a kind of another (a camera model of a video source); the others are
        /// kinds of Entity only.
        /// </summary>
        public void SetParentType(EntityType type, EntityType parent)
        {
            lock (_lock)
            {
                _parentTypes[(long)type] = (long)parent;
            }
        }

        /// <summary>
        /// A frame of a camera it holds, streamed to a client that watches the camera live.
        /// </summary>
        public void AddFrame(long cameraID, long timestamp, FrameType type, byte[] data)
        {
            lock (_lock)
            {
                if (!_frames.TryGetValue(cameraID, out var frames))
                {
                    _frames[cameraID] = frames = new List<Tuple<long, FrameType, byte[]>>();
                }
                frames.Add(Tuple.Create(timestamp, type, data));
            }
        }

        /// <summary>
        /// An event that happens on the server (an alarm a device set off): it is kept and its
        /// subscribers are told.
        /// </summary>
        public void Raise(VMSEvent evt) => Record(evt);

        public IList<VMSEvent> Events
        {
            get { lock (_lock) { return _events.ToList(); } }
        }

        #endregion

        #region Connections

        private class Session
        {
            public SrpcCommunicationProtocol Protocol;
            public long ServiceID;
            public long UserId = -1;
            public bool Subscribed;
            public HashSet<long> EventTypes = new HashSet<long>();
            public long MediaSession = -1;
            public long MediaConnection = -1;
            public CancellationTokenSource Streaming;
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
                var header = new byte[28];
                for (int received = 0, count = 1; received < header.Length; received += count)
                {
                    count = socket.Receive(header, received, header.Length - received, SocketFlags.None);
                    if (count == 0)
                    {
                        socket.Close();
                        return;
                    }
                }
                // The dispatcher header: protocol, service (or entity) ID, session ID, demux ID.
                var offset = 0;
                var connectionProtocol = (SocketFactory.ConnectionProtocol)ByteArraySerializer.ReadInt4(header, ref offset);
                var serviceID = ByteArraySerializer.ReadInt8(header, ref offset);
                if (connectionProtocol == SocketFactory.ConnectionProtocol.MediaStream)
                {
                    // The client's media connection to a device manager, for the sessions it opens.
                    lock (_lock)
                    {
                        _mediaConnections[ByteArraySerializer.ReadInt8(header, offset + 8)] = socket;
                    }
                    return;
                }
                if (connectionProtocol != SocketFactory.ConnectionProtocol.Srpc)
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
                    _sessions[protocol] = new Session { Protocol = protocol, ServiceID = serviceID };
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
        /// The user of that name whose password, hashed with the salt, is the one sent; else the
        /// error the login gets.
        /// </summary>
        private VMSEntity CheckPassword(string userName, string hashedPassword, out ErrorCode error)
        {
            VMSEntity user;
            string password;
            lock (_lock)
            {
                user = _entities.Values.FirstOrDefault(entity => entity.Type == (long)EntityType.User && entity.Name == userName);
                password = user != null && _passwords.TryGetValue(user.ID, out var kept) ? kept : null;
            }
            error = string.IsNullOrEmpty(userName) ? ErrorCode.CoreUserNotAutheticated
                : user == null ? ErrorCode.CoreCallingUserUnknown
                : password == null || !string.Equals(password, hashedPassword, StringComparison.OrdinalIgnoreCase) ? ErrorCode.CorePasswordWrong
                : ErrorCode.OK;
            return error == ErrorCode.OK ? user : null;
        }

        /// <summary>
        /// The password comes hashed with the salt; the answer is the user's ID and a new token,
        /// and the connection's session belongs to that user from then on.
        /// </summary>
        private MethodResult<GObject> IsAuthorized(Session session, GObject request)
        {
            var user = CheckPassword(Arg(request, 0).AsString, Arg(request, 1).AsString, out var error);
            if (user == null)
            {
                return Failure(error);
            }
            session.UserId = user.ID;
            return Answer(List(new[] { new GObject(user.ID), new GObject(CreateToken(user)) }));
        }

        /// <summary>
        /// The login of a client: the user's name (or none), the password hashed with the salt and
        /// an optional second one. The answer is the method, IV and key of the AES encryption that
        /// the connection uses from then on, and the user's token.
        /// </summary>
        private MethodResult<GObject> GetEncryptionKey(Session session, GObject request)
        {
            var user = CheckPassword(request.GetChildAt(0).IsNull ? null : request.GetChildAt(0).AsString, request.GetChildAt(1).AsString, out var error);
            if (user == null)
            {
                return Failure(error);
            }
            session.UserId = user.ID;
            var aes = Aes.Create();
            aes.KeySize = 128;
            // The answer itself still goes unencrypted, as the request came. Each message is
            // encrypted on its own from the IV, as the client does.
            session.Protocol.SendTransformation = Transform(aes.CreateEncryptor);
            session.Protocol.ReceiveTransformation = Transform(aes.CreateDecryptor);
            session.Protocol.EncryptTraffic = true;
            return Answer(List(new[] { new GObject("AES"), new GObject(aes.IV.Concat(aes.Key).ToArray()), new GObject(CreateToken(user)) }));
        }

        private static Func<byte[], byte[]> Transform(Func<ICryptoTransform> create)
        {
            return data =>
            {
                using (var transform = create())
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            };
        }

        private static byte[] Random(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private string Signature(string headerAndPayload)
        {
            using (var hmac = new HMACSHA256(_tokenKey))
            {
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(headerAndPayload)));
            }
        }

        /// <summary>
        /// A JSON web token (HS256) for the user, valid for an hour: user ID, name, no directory
        /// groups, expiry in seconds since 1970, and this host.
        /// </summary>
        private byte[] CreateToken(VMSEntity user)
        {
            var expiry = (long)(DateTime.UtcNow.AddHours(1) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            var payload = $"{{\"uid\":{user.ID},\"name\":{HttpUtility.JavaScriptStringEncode(user.Name, true)},\"gids\":[],\"exp\":{expiry},\"host\":\"{IPAddress.Loopback}\"}}";
            var token = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(payload));
            return Encoding.UTF8.GetBytes(token + "." + Signature(token));
        }

        /// <summary>
        /// A logged-in user's new password (hashed with the salt) for a known user: the next login checks it.
        /// </summary>
        private MethodResult<GObject> SetPassword(Session session, GObject request)
        {
            long userId = Arg(request, 1).AsInt8;
            lock (_lock)
            {
                if (session.UserId < 0 || !_passwords.ContainsKey(userId))
                {
                    return Failure(ErrorCode.CoreCallingUserUnknown);
                }
                _passwords[userId] = Arg(request, 2).AsString;
            }
            return Answer(null);
        }

        private MethodResult<GObject> NewToken(long userId)
        {
            VMSEntity user;
            lock (_lock)
            {
                if (!_passwords.ContainsKey(userId) || !_entities.TryGetValue(userId, out user))
                {
                    return Failure(ErrorCode.CoreCallingUserUnknown);
                }
            }
            return Answer(new GObject(CreateToken(user)));
        }

        /// <summary>
        /// A token this server signed.
        /// </summary>
        private bool Known(byte[] token)
        {
            var parts = token == null ? new string[0] : Encoding.UTF8.GetString(token).Split('.');
            return parts.Length == 3 && parts[2] == Signature(parts[0] + "." + parts[1]);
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
        /// An entity in a list: its layout with status and its places in both trees.
        /// </summary>
        private static GObject Listed(VMSEntity entity, bool withConfiguration)
        {
            return new VMSEntity(entity.ID, (EntityType)entity.Type)
            {
                Name = entity.Name ?? string.Empty, MediaID = entity.MediaID, Enabled = entity.Enabled, Status = entity.Status,
                Configuration = withConfiguration ? entity.Configuration : null, Description = entity.Description ?? string.Empty,
                PhysicalParent = entity.PhysicalParent, PhysicalIndex = entity.PhysicalIndex, LogicalParent = entity.LogicalParent, LogicalIndex = entity.LogicalIndex
            }.ConvertToGObject(string.Empty, true);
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

        /// <summary>
        /// The entity types of the wire (and any other type it holds), each below the parent type
        /// it was given, else below Entity: (type, parent type) pairs, a parent before its children.
        /// </summary>
        private MethodResult<GObject> GetTypeTree(Session session, GObject request)
        {
            var pairs = new List<GObject>();
            var added = new HashSet<long>();
            lock (_lock)
            {
                Action<long> add = null;
                add = type =>
                {
                    if (!added.Add(type))
                    {
                        return;
                    }
                    var parent = type == (long)EntityType.Entity ? -1 : _parentTypes.TryGetValue(type, out var given) ? given : (long)EntityType.Entity;
                    if (parent >= 0)
                    {
                        add(parent);
                    }
                    pairs.Add(List(new[] { new GObject(type), new GObject(parent) }));
                };
                add((long)EntityType.Entity);
                foreach (var type in Enum.GetValues(typeof(EntityType)).Cast<long>().Concat(_entities.Values.Select(entity => entity.Type)).Concat(_parentTypes.Keys).Where(type => type > 0))
                {
                    add(type);
                }
            }
            return Answer(List(pairs));
        }

        private MethodResult<GObject> GetEntitiesAsList(Session session, GObject request)
        {
            var types = Arg(request, 0).AsInt8Array;
            var withConfiguration = Arg(request, 1).AsBoolean;
            lock (_lock)
            {
                return Answer(List(_entities.Values.Where(entity => types.Length == 0 || types.Contains(entity.Type))
                                            .Select(entity => Listed(entity, withConfiguration)).ToList()));
            }
        }

        private MethodResult<GObject> GetEntitiesByIDs(Session session, GObject request)
        {
            var ids = Arg(request, 0).AsInt8Array;
            var withConfiguration = Arg(request, 1).AsBoolean;
            lock (_lock)
            {
                return Answer(List(ids.Where(_entities.ContainsKey).Select(id => Listed(_entities[id], withConfiguration)).ToList()));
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

        #region Recognition database

        /// <summary>
        /// Arguments: the SQL and the values of its ? placeholders, in order. Only a logged-in user may run it. MySQL's
        /// integer division DIV, which the client's counting queries group by, is SQLite's / on whole numbers. A query
        /// answers its rows, each a list of its column values.
        /// </summary>
        private MethodResult<GObject> Execute(Session session, GObject request, bool query)
        {
            if (session.UserId < 0)
            {
                return Failure(ErrorCode.LPRSQLNoRights);
            }
            lock (_recognitionDatabase)
            {
                try
                {
                    using (var command = new SqliteCommand(Regex.Replace(request.GetChildAt(0).AsString, @"\bDIV\b", "/", RegexOptions.IgnoreCase), _recognitionDatabase))
                    {
                        foreach (var value in request.GetChildAt(1).GetChildren())
                        {
                            command.Parameters.Add(new SqliteParameter { Value = value.IsNull ? DBNull.Value : value.SimpleValue });
                        }
                        if (!query)
                        {
                            command.ExecuteNonQuery();
                            return Answer(null);
                        }
                        var rows = new List<GObject>();
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                rows.Add(List(Enumerable.Range(0, reader.FieldCount).Select(i => Column(reader.GetValue(i))).ToList()));
                            }
                        }
                        return Answer(List(rows));
                    }
                }
                catch (SqliteException)
                {
                    return Failure(query ? ErrorCode.LPRSQLQueryFail : ErrorCode.LPRSQLUpdateFail);
                }
            }
        }

        /// <summary>
        /// A column value as SRPC carries it: BOOLEAN columns as BOOLEAN, text as STRING, NULL as a null INT8, and
        /// numbers, whole or not (an average), as INT8, as SRPC has no type for fractions.
        /// </summary>
        private static GObject Column(object value)
        {
            return value is bool flag ? new GObject(flag)
                : value is string text ? new GObject(text)
                : value is DBNull ? new GObject(GObject.TYPE.INT8, string.Empty, true)
                : new GObject(Convert.ToInt64(value));
        }

        #endregion

        #region Media

        private bool IsUser(long userID)
        {
            lock (_lock)
            {
                return _passwords.ContainsKey(userID);
            }
        }

        /// <summary>
        /// On the connection to a camera: stream type, port, session ID and, from clients that
        /// name it, the protocol and the ID of the media connection to send the session's frames on.
        /// </summary>
        private MethodResult<GObject> OpenContentStream(Session session, GObject request)
        {
            session.MediaSession = Arg(request, 2).AsInt8;
            session.MediaConnection = request.ChildCount > 4 ? Arg(request, 4).AsInt8 : -1;
            lock (_lock)
            {
                return _mediaConnections.ContainsKey(session.MediaConnection) ? Answer(null) : Failure(ErrorCode.CONNECTION_NOT_OPEN);
            }
        }

        /// <summary>
        /// Sends the frames held for the camera, in order, on the session's media connection, each
        /// as the demux reads it: the 26-byte stream header (sync word, header length, session,
        /// transaction, frame number, length), then the 20-byte content header (magic, version,
        /// timestamp, frame type, length) and the data.
        /// </summary>
        private MethodResult<GObject> StartLiveStreaming(Session session, GObject request)
        {
            var transactionID = Arg(request, 0).AsInt4;
            Socket connection;
            List<Tuple<long, FrameType, byte[]>> frames;
            lock (_lock)
            {
                if (!_mediaConnections.TryGetValue(session.MediaConnection, out connection))
                {
                    return Failure(ErrorCode.CONNECTION_NOT_OPEN);
                }
                frames = _frames.TryGetValue(session.ServiceID, out var held) ? held.ToList() : new List<Tuple<long, FrameType, byte[]>>();
            }
            session.Streaming?.Cancel();
            var streaming = session.Streaming = new CancellationTokenSource();
            Task.Run(() =>
            {
                for (var number = 0; number < frames.Count && !streaming.IsCancellationRequested; number++)
                {
                    var data = frames[number].Item3;
                    var bytes = new byte[46 + data.Length];
                    var offset = 0;
                    ByteArraySerializer.PutIntX(0x5ee896, bytes, 3, ref offset);
                    ByteArraySerializer.PutIntX(0x10, bytes, 1, ref offset);
                    ByteArraySerializer.PutIntX(session.MediaSession, bytes, 8, ref offset);
                    ByteArraySerializer.PutIntX(transactionID, bytes, 2, ref offset);
                    ByteArraySerializer.PutIntX(number + 1, bytes, 4, ref offset);
                    ByteArraySerializer.PutIntX(20 + data.Length, bytes, 4, ref offset);
                    offset = 26;
                    ByteArraySerializer.PutIntX(6219756, bytes, 3, ref offset);
                    ByteArraySerializer.PutIntX(0x31, bytes, 1, ref offset);
                    ByteArraySerializer.PutIntX(frames[number].Item1, bytes, 8, ref offset);
                    ByteArraySerializer.PutIntX((int)frames[number].Item2, bytes, 4, ref offset);
                    ByteArraySerializer.PutIntX(data.Length, bytes, 4, ref offset);
                    Array.Copy(data, 0, bytes, offset, data.Length);
                    lock (connection)
                    {
                        connection.Send(bytes);
                    }
                }
            });
            return Answer(null);
        }

        #endregion

        public void Dispose()
        {
            _listener?.Stop();
            lock (_recognitionDatabase)
            {
                _recognitionDatabase.Dispose();
            }
            List<ICommunicationProtocol> protocols;
            lock (_lock)
            {
                protocols = _sessions.Keys.ToList();
                _sessions.Clear();
            }
            protocols.ForEach(protocol => protocol.Dispose());
            lock (_lock)
            {
                _mediaConnections.Values.ToList().ForEach(connection => connection.Close());
            }
        }
    }
}
