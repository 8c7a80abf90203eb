using SolneDor.Base;
using System;
using System.Net;

namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Delegate for requests.
    /// </summary>
    /// <param name="obj">The request.</param>
    /// <param name="serviceID">The receiver service ID.</param>
    /// <returns>Returns the result.</returns>
    public delegate MethodResult<GObject> SrpcRequestHandler(GObject obj, long serviceID);

    /// <summary>
    /// Interface to control the srpc communication.<br />
    /// Supported: Dispatching of request with service ID destination on receiving that and registering of callback method on request name.
    /// </summary>
    public interface ISrpcDispatcher : IDisposable
    {
        /// <summary>
        /// Opens the dispatcher for incoming SRPC connections on the given address and port, and
        /// any failure is reported through the returned Error. Received requests carry only a short
        /// identifier instead of their name, so handlers registered by request name can be found
        /// only after SetRequestNameRepository has supplied the repository that maps identifiers
        /// back to names. Handlers registered by service ID are looked up by that ID instead. The
        /// transformations, when set, act on raw bytes around serialisation.
        /// </summary>
        Error StartListen(IPAddress addr, int port);

        /// <summary>
        /// Set the repository to get the name of a received request to call the registered method.
        /// </summary>
        /// <param name="requestNameRepository">Repository to get request name</param>
        void SetRequestNameRepository(ISrpcRequestNameRepository requestNameRepository);

        /// <summary>
        /// Transformation after the session key is received and and before serialisation of the request. 
        /// </summary>
        Func<byte[], byte[]> SendTransformation { set; }

        /// <summary>
        /// Transformation after the receipt of the request and before deserialisation to the client.
        /// </summary>
        Func<byte[], byte[]> ReceiveTransformation { set; }

        /// <summary>
        /// Register a request handler to the request name.
        /// </summary>
        /// <param name="name">The request name to handle.</param>
        /// <param name="handler">The handler for the request.</param>
        void RegisterRequestName(string name, SrpcRequestHandler handler);

        /// <summary>
        /// Register a request handler to the service ID.
        /// </summary>
        /// <param name="serviceID">The service ID of a service which handles the request, means the full request name.</param>
        /// <param name="handler">The handler for the request.</param>
        void RegisterServiceID(long serviceID, SrpcRequestHandler handler);

        /// <summary>
        /// Deregister a service ID and the registered request handler.
        /// </summary>
        /// <param name="serviceID">The service ID of the service.</param>
        void DeregisterServiceID(long serviceID);
    }
}
