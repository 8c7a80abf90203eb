/*
 * Contract for a request channel bound to a remote host, port and service ID. SendREQ sends a
 * GObject and returns a GObject result. Incoming requests go to the OnRequestReceived callback,
 * and connection changes go to OnConnectionStateChanged. Init comes in a form without arguments
 * and in one that takes an existing Socket.
 */
using System;
using System.Net.Sockets;

using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface ICommunicationProtocol : IDisposable
    {
        Func<ICommunicationProtocol, byte[], GObject, MethodResult<GObject>> OnRequestReceived { get; set; }

        Action<ICommunicationProtocol, ConnectionState> OnConnectionStateChanged { get; set; }

        long ServiceID { get; set; }

        string RemoteHost { get; set; }

        int RemotePort { get; set; }

        Error Init();

        Error Init(Socket s);

        /// <summary>
        /// The overloads differ only in the token: a send flag, or explicit token bytes.
        /// </summary>
        MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, bool sendToken, VmsTimeout timeout);

        MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, byte[] token, VmsTimeout timeout);

        /// <summary>Sends the request without a token.</summary>
        [Obsolete("Say whether the token is sent.")]
        MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, VmsTimeout timeout);

        Func<byte[], byte[]> SendTransformation { get; set; }

        Func<byte[], byte[]> ReceiveTransformation { get; set; }

        int GetQueueCount();
    }
}
