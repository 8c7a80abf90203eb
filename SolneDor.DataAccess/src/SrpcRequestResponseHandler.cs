/*
 * Bundles one outgoing request with its send options and a BlockingContainer built with the same
 * timeout, through which the reply is handed over: SetResult stores a result,
 * GetResultWhenAvailable waits for it, and CanRead and CanWrite report the container's state.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class SrpcRequestResponseHandler
    {
        private BlockingContainer<MethodResult<GObject>> _resultContainer;

        public GObject Request;
        public VmsTimeout Timeout;
        public bool FireAndForget;
        /// <summary>
        /// A token goes into the message header only when SendToken is set; Token, if given, is
        /// sent instead of the protocol's own.
        /// </summary>
        public bool SendToken;
        public byte[] Token;

        /// <summary>
        /// The container is created even when FireAndForget is set, so the same handover path
        /// exists whether or not a reply is awaited.
        /// </summary>
        public SrpcRequestResponseHandler(GObject req, bool fireAndForget, VmsTimeout timeout)
        {
            this.Request = req;
            this._resultContainer = new BlockingContainer<MethodResult<GObject>>(timeout);
            Timeout = timeout;
            this.FireAndForget = fireAndForget;
        }

        public SrpcRequestResponseHandler(GObject req, bool fireAndForget, bool sendToken, VmsTimeout timeout)
            : this(req, fireAndForget, timeout)
        {
            SendToken = sendToken;
        }

        /// <summary>
        /// SendToken becomes true even for a null token; in that case Token gives no override.
        /// </summary>
        public SrpcRequestResponseHandler(GObject req, bool fireAndForget, byte[] token, VmsTimeout timeout)
            : this(req, fireAndForget, timeout)
        {
            SendToken = true;
            Token = token;
        }

        public MethodResult<GObject> GetResultWhenAvailable()
        {
            return _resultContainer.GetValueWhenAvailable();
        }

        public void SetResult(MethodResult<GObject> result)
        {
            _resultContainer.Content = result;
        }

        public bool CanRead()
        {
            return _resultContainer.CanRead();
        }

        public bool CanWrite()
        {
            return _resultContainer.CanWrite();
        }
    }
}
