using System;
using System.Net.Sockets;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Specifies the interface of all VMS specific communication protocols
    /// </summary>
    public interface CommunicationProtocol : IDisposable
    {
        /// <summary>
        /// Gets or sets the function, that is called when a request is received on a local connection
        /// </summary>
        Func<CommunicationProtocol, byte[], GObject, MethodResult<GObject>> OnRequestReceived { get; set; }

        /// <summary>
        /// Gets or sets the action, that is called when the connection state changes
        /// </summary>
        Action<CommunicationProtocol, ConnectionState> OnConnectionStateChanged { get; set; }

        /// <summary>
        /// Gets or sets the Id of the service the protocol is associated with
        /// </summary>
        long ServiceID { get; set; }

        /// <summary>
        /// Gets or sets the IP Address of the remote host for outgoing connections
        /// </summary>
        string RemoteHost { get; set; }

        /// <summary>
        /// Gets or sets the Port of the remote host for outgoing connections
        /// </summary>
        int RemotePort { get; set; }

        /// <summary>
        /// Initializes a outgoing communication connection to the <see cref="RemoteHost"/> and the <see cref="RemotePort"/>.
        /// </summary>
        /// <returns>If the method succeeds it returns Error.ERROR_OK otherwise it returns a corresponding error code.</returns>
        Error Init();

        /// <summary>
        /// Initializes a incoming communication connection with the given socket s
        /// </summary>
        /// <returns>If the method succeeds it returns Error.ERROR_OK</returns>
        Error Init(Socket s);

        /// <summary>
        /// Sends a request to the connected remote host and waits for the response
        /// </summary>
        /// <param name="req">The GObject containing the request</param>
        /// <param name="fireAndForget">Determines if the request is acknowledged</param>
        /// <param name="sendToken">If true the serialized connection token is sent with this request.</param>
        /// <param name="timeout">The maximum timeout for this request</param>
        /// <returns>The methodresult of this tupel, the first item contains the error code that occured while trying to send this request</returns>
        MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, bool sendToken, VmsTimeout timeout);

        /// <summary>
        /// Sends a request to the connected remote host and waits for the response
        /// </summary>
        /// <param name="req">The GObject containing the request</param>
        /// <param name="fireAndForget">Determines if the request is acknowledged</param>
        /// <param name="token">The serialized connection token.</param>
        /// <param name="timeout">The maximum timeout for this request</param>
        /// <returns>The methodresult of this tupel, the first item contains the error code that occured while trying to send this request</returns>
        MethodResult<GObject> SendREQ(GObject req, bool fireAndForget, byte[] token, VmsTimeout timeout);

        /// <summary>
        /// Gets or sets the function, that is called when a message (for Example a REQ on a outgoing connection) is sent.
        /// </summary>
        /// <remarks>The function gets the raw buffer that is about to be sent.
        /// It must return the buffer, that is sent to the other end of the communication line.</remarks>
        Func<byte[], byte[]> SendTransformation { get; set; }

        /// <summary>
        /// Gets or sets the function, that is called when a message (for Example a RSP on a outgoing connection) arrives.
        /// </summary>
        /// <remarks>The function gets the raw buffer that is arrived.
        /// It must return the buffer, that is parsed for the actual message.</remarks>
        Func<byte[], byte[]> ReceiveTransformation { get; set; }

        /// <summary>
        /// Gets the number of requests are currently in the outbox queue and waiting to be sent.
        /// </summary>
        /// <returns>The number of queue requests.</returns>
        int GetQueueCount();
    }
}
