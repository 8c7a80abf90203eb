/*
 * Base proxy over an ICommunicationProtocol, which Init wires to this object. Incoming requests
 * arrive as a name hash. The repository turns the hash into a name, which goes to the overridable
 * HandleRequest forms; by default they reject it with SRPC_InvalidRequest. Connection state
 * changes from the protocol are forwarded to the public ConnectionStateChanged event. The TrySend
 * forms pass outgoing requests to SendREQ and turn any exception into an Unknown error. Dispose
 * detaches the callbacks before disposing the protocol.
 */
using System;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess
{
    public class Proxy : IProxy, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CoreServiceProxyImpl));

        /// <summary>
        /// Assigned by Init and used by TrySend and Dispose.
        /// </summary>
        protected ICommunicationProtocol CommunicationProtocol;
        private ISrpcRequestNameRepository _requestNameRepository;

        public string Name { get; set; }
        public long ID { get; set; }

        public event Action<ConnectionState> ConnectionStateChanged;

        public Proxy()
        {
            Name = string.Empty;
            // An ID of -1 counts as unset in GetNameInfo.
            ID = -1;
        }

        public Error Init(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository)
        {
            CommunicationProtocol = communicationProtocol;
            // The protocol calls back into this proxy for requests and state changes until Dispose
            // clears these hooks.
            CommunicationProtocol.OnRequestReceived = OnRequestReceived;
            CommunicationProtocol.OnConnectionStateChanged = OnSrpcConnectionStateChanged;

            _requestNameRepository = requestNameRepository;

            return Error.OK;
        }

        public void Dispose()
        {
            if (CommunicationProtocol != null)
            {
                // Hooks are detached before the protocol is disposed, so events it raises during
                // shutdown are not routed to this proxy.
                CommunicationProtocol.OnRequestReceived = null;
                CommunicationProtocol.OnConnectionStateChanged = null;
                CommunicationProtocol.Dispose();
            }
        }

        protected void FireOnConnectionStateChanged(ConnectionState newState)
        {
            if (ConnectionStateChanged != null)
            {
                ConnectionStateChanged(newState);
            }
        }

        /// <summary>
        /// Subclasses may override this to react to state changes, and calling the base keeps the
        /// public event firing.
        /// </summary>
        protected virtual void OnSrpcConnectionStateChanged(ICommunicationProtocol sender, ConnectionState newState)
        {
            FireOnConnectionStateChanged(newState);
        }

        protected MethodResult<GObject> OnRequestReceived(ICommunicationProtocol sender, byte[] requestNameHash, GObject obj)
        {
            var requestName = _requestNameRepository.GetRequestName(requestNameHash);
            // The default answer, kept for unresolved hashes and for proxies that do not override
            // HandleRequest.
            MethodResult<GObject> result = new MethodResult<GObject>(new Error(ErrorCode.SRPC_InvalidRequest));

            if (string.IsNullOrWhiteSpace(requestName))
            {
                // An unknown hash is logged in hex and answered with the error rather than thrown.
                Log.Warn("CommunicationProtocollReceiveCallback", "Received unknown request hash " + requestNameHash.ToHexString());
            }
            else
            {
                result = HandleRequest(requestName, obj);
            }

            return result;
        }

        /// <summary>
        /// The form for proxies that read the request's parameters; by default only its name
        /// counts.
        /// </summary>
        protected virtual MethodResult<GObject> HandleRequest(string requestName, GObject obj)
        {
            // Drops obj, so a subclass that overrides only the name form still handles every
            // resolved request.
            return HandleRequest(requestName);
        }

        protected virtual MethodResult<GObject> HandleRequest(string requestName)
        {
            return new MethodResult<GObject>(new Error(ErrorCode.SRPC_InvalidRequest));
        }

        protected MethodResult<GObject> TrySend(GObject obj, bool fireAndForget, VmsTimeout timeout, bool sendToken = false)
        {
            MethodResult<GObject> result;
            try
            {
                // Any exception from the protocol, including a null CommunicationProtocol before
                // Init, becomes an Unknown error. It is logged only when debug logging is on.
                result = CommunicationProtocol.SendREQ(obj, fireAndForget, sendToken, timeout);
                return result;
            }
            catch (Exception e)
            {
                if (Log.IsDebugEnabled())
                {
                    Log.Debug(nameof(TrySend), "Unhandled " + e.GetType().Name + ": " + e.Message);
                }
                return new MethodResult<GObject>(Error.Unknown);
            }
        }


        /// <summary>
        /// The form some proxies call, where the fire-and-forget flag is named realmFriendly and may
        /// be left out; no token is sent.
        /// </summary>
        protected MethodResult<GObject> TrySend(GObject obj, bool realmFriendly = false, VmsTimeout timeout = null)
        {
            return TrySend(obj, realmFriendly, timeout, false);
        }

        protected MethodResult<GObject> TrySend(GObject obj, bool fireAndForget, VmsTimeout timeout, byte[] tokenBytes)
        {
            MethodResult<GObject> result;
            try
            {
                // Same as the bool-token form, except that explicit token bytes go to SendREQ.
                result = CommunicationProtocol.SendREQ(obj, fireAndForget, tokenBytes, timeout);
                return result;
            }
            catch (Exception e)
            {
                if (Log.IsDebugEnabled())
                {
                    Log.Debug(nameof(TrySend), "Unhandled " + e.GetType().Name + ": " + e.Message);
                }
                return new MethodResult<GObject>(Error.Unknown);
            }
        }

        public string GetNameInfo()
        {
            // With ID -1 and Name "A" the result is "A". With ID 5 and an empty Name it is the
            // formatted ID. With both set it is "A / " followed by the formatted ID. With neither
            // set it stays empty.
            var str = string.Empty;
            if (this.ID < 0 && !string.IsNullOrWhiteSpace(Name))
                str = this.Name;
            if (this.ID >= 0 && string.IsNullOrWhiteSpace(Name))
                str = this.ID.FormatAsIDWithOriginalValue();
            if (this.ID >= 0 && !string.IsNullOrWhiteSpace(Name))
                str = this.Name + " / " + this.ID.FormatAsIDWithOriginalValue();

            return str;
        }
    }
}
