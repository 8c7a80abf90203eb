using System;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;
using SolneDor.Srpc;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Client for login crypto requests. It owns the protocol and disposes it, and it answers every
    /// incoming request with "not implemented".
    /// </summary>
    public class CryptoProxyImpl : ICryptoProxy
    {
        private readonly ICommunicationProtocol _communicationProtocol;
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CryptoProxyImpl));
        /// <summary>
        /// New per instance; sent as the id in the single sign-on request.
        /// </summary>
        private Guid _handshakeID = Guid.NewGuid();

        public CryptoProxyImpl(ICommunicationProtocol communicationProtocol)
        {
            _communicationProtocol = communicationProtocol;

            // Replaces any handler already set on the protocol.
            _communicationProtocol.OnRequestReceived = OnRequestReceived;
        }

        public void Dispose()
        {
            if (_communicationProtocol != null)
            {
                _communicationProtocol.Dispose();
            }
        }

        private MethodResult<GObject> OnRequestReceived(ICommunicationProtocol sender, byte[] requestNameHash, GObject obj)
        {
            return new MethodResult<GObject>(new Error((ErrorCode)FunctionType.HandlingNotImplemented));
        }

        /// <summary>
        /// Exceptions become Error.Unknown, so callers only see result codes.
        /// </summary>
        private MethodResult<GObject> TrySend(GObject obj, VmsTimeout timeout)
        {
            try
            {
                return _communicationProtocol.SendREQ(obj, false, false, timeout);
            }
            catch (Exception ex)
            {
                if (Log.IsDebugEnabled()) Log.Debug(nameof(TrySend), $"Unhandled { ex.GetType().Name }: { ex.Message }");
                return new MethodResult<GObject>(Error.Unknown);
            }
        }

        /// <summary>
        /// Retreives the salt for this user. This triggers a REQ method call to `GetSalt()` in
        /// the backend.
        /// </summary>
        /// <param name="timeout">Maximum time allowed for this query.</param>
        /// <returns>The salt (String) or, if there was an error, an ErrorCode.</returns>
        public MethodResult<string> GetSalt(VmsTimeout timeout)
        {
            GObject obj = new GObject((GObject.TYPE)'O', "GetSalt", false); // create dummy object
            MethodResult<GObject> result = TrySend(obj, timeout); // send to server

            // The error code is copied even on failure; the value is set only on success.
            var retVal = new MethodResult<string>(result.Result);
            if (result.Result == Error.OK)
            {
                retVal.ReturnValue = result.ReturnValue.AsString;
            }
            return retVal;
        }

        /// <summary>
        /// Retreives the encryption key for all further traffic for the user.
        /// </summary>
        /// <param name="user">Name of the user on the VMS or Domain (AD).</param>
        /// <param name="pass">Password value used to authenticate the user.</param>
        /// <param name="pass2">Optional second password value.</param>
        /// <param name="primaryDomainControllerIP">Optional address of the primary domain controller.</param>
        /// <param name="timeout">Maximum time allowed for this call.</param>
        /// <returns>
        /// A Tuple containing
        /// - the OID (String) in which the cnonce was encrypted, and
        /// - the encrypted cnonce (byte[]) that should be used for further encryption.
        /// </returns>
        public MethodResult<Tuple<string, byte[]>> GetEncryptionKeyOld(string user, string pass, string pass2, string primaryDomainControllerIP, VmsTimeout timeout)
        {
            GObject obj = new GObject((GObject.TYPE)'O', "GetEncryptionKey", false); // create dummy object
            // Empty values are sent as named 'E' placeholders so the child positions stay fixed
            // for the server.
            if (string.IsNullOrWhiteSpace(user))
                obj.AddChild(new GObject((GObject.TYPE)'E', "user", true)); // add child
            else
                obj.AddChild(new GObject(user));

            obj.AddChild(new GObject(pass)); // add child

            if (string.IsNullOrWhiteSpace(pass2))
                obj.AddChild(new GObject((GObject.TYPE)'E', "pass2", true)); // add child
            else
                obj.AddChild(new GObject(pass2));

            if (!string.IsNullOrWhiteSpace(primaryDomainControllerIP))
                obj.AddChild(new GObject(primaryDomainControllerIP)); // add child
            else
                obj.AddChild(new GObject((GObject.TYPE)'E', "AD", true)); // add child

            MethodResult<GObject> result = TrySend(obj, timeout); // send to server

            var retVal = new MethodResult<Tuple<string, byte[]>>(result.Result);
            if (result.Result == Error.OK)
            {
                // Assumes at least two children: a string and a byte array.
                retVal.ReturnValue = new Tuple<string, byte[]>(result.ReturnValue.GetChildAt(0).AsString, result.ReturnValue.GetChildAt(1).AsByteArray);
            }

            return retVal;
        }

        /// <summary>
        /// Retreives the encryption key for all further traffic for the user.
        /// </summary>
        /// <param name="user">Name of the user on the VMS or Domain (AD).</param>
        /// <param name="pass">Password value used to authenticate the user.</param>
        /// <param name="pass2">Optional second password value.</param>
        /// <param name="timeout">Maximum time allowed for this call.</param>
        /// <returns>
        /// A Tuple containing
        /// - the OID (String) in which the cnonce was encrypted,
        /// - the encrypted cnonce (byte[]) that should be used for further encryption
        /// - and optionally a third value if the server returns one (otherwise null)
        /// </returns>
        public MethodResult<Tuple<string, byte[], byte[]>> GetEncryptionKey(string user, string pass, string pass2, VmsTimeout timeout)
        {
            GObject obj = new GObject((GObject.TYPE)'O', "GetEncryptionKey", false); // create dummy object
            if (string.IsNullOrWhiteSpace(user))
                obj.AddChild(new GObject((GObject.TYPE)'E', "user", true)); // add child
            else
                obj.AddChild(new GObject(user));

            obj.AddChild(new GObject(pass)); // add child

            if (string.IsNullOrWhiteSpace(pass2))
                obj.AddChild(new GObject((GObject.TYPE)'E', "pass2", true)); // add child
            else
                obj.AddChild(new GObject(pass2));

            MethodResult<GObject> result = TrySend(obj, timeout); // send to server

            var retVal = new MethodResult<Tuple<string, byte[], byte[]>>(result.Result);
            if (result.Result == Error.OK)
            {
                // Two children means the server sent no third value, which becomes null; any other
                // count reads index 2.
                if (result.ReturnValue.ChildCount == 2)
                    retVal.ReturnValue = new Tuple<string, byte[], byte[]>(result.ReturnValue.GetChildAt(0).AsString, result.ReturnValue.GetChildAt(1).AsByteArray, null);
                else
                    retVal.ReturnValue = new Tuple<string, byte[], byte[]>(result.ReturnValue.GetChildAt(0).AsString, result.ReturnValue.GetChildAt(1).AsByteArray, result.ReturnValue.GetChildAt(2).AsByteArray);
            }

            return retVal;
        }

        /// <summary>
        /// Retreives the encryption key for all further traffic for a single sign-on user.
        /// </summary>
        /// <param name="method">Method identifier for which you need an encryption key, e.g. Microsoft</param>
        /// <param name="token">token which you got e.g. from a local AD dialog</param>
        /// <param name="timeout">Maximum time allowed for this call.</param>
        /// <returns>
        /// A Tuple containing
        /// - the user name (String)
        /// - and three byte arrays returned by the server
        /// </returns>
        public MethodResult<Tuple<string, byte[], byte[], byte[]>> GetEncryptionKeyForSingleSignOn(string method, byte[] token, VmsTimeout timeout)
        {
            GObject obj = new GObject((GObject.TYPE)'O', "IsSingleSignOnAuthorized", false); // create dummy object
            // A Guid string is never empty, so the id branch is always taken.
            if (string.IsNullOrWhiteSpace(_handshakeID.ToString()))
                obj.AddChild(new GObject((GObject.TYPE)'E', "id", true)); // add child
            else
                obj.AddChild(new GObject(_handshakeID.ToString()));

            if (string.IsNullOrWhiteSpace(method))
                obj.AddChild(new GObject((GObject.TYPE)'E', "method", true)); // add child
            else
                obj.AddChild(new GObject(method));

            // A null token is sent as a named 'F' placeholder.
            if (token == null)
                obj.AddChild(new GObject((GObject.TYPE)'F', "token", true)); // add child
            else
                obj.AddChild(new GObject(token));

            MethodResult<GObject> result = TrySend(obj, timeout); // send to server

            var retVal = new MethodResult<Tuple<string, byte[], byte[], byte[]>>(result.Result);
            if (result.Result == Error.OK)
            {
                // Expects four children: a string followed by three byte arrays.
                retVal.ReturnValue = new Tuple<string, byte[], byte[], byte[]>(result.ReturnValue.GetChildAt(0).AsString, result.ReturnValue.GetChildAt(1).AsByteArray, result.ReturnValue.GetChildAt(2).AsByteArray, result.ReturnValue.GetChildAt(3).AsByteArray);
            }

            return retVal;
        }
    }
}
