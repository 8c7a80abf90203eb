/*
 * Builds ICommunicationProtocol clients for a host, port and service ID, each wrapped in a
 * MethodResult that carries the outcome.
 */
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface ICommunicationProtocolFactory
    {
        MethodResult<ICommunicationProtocol> CreateClientCommunicationProtocol(string host, int port, long serviceID);
        MethodResult<ICommunicationProtocol> CreateNotRunningClientCommunicationProtocol(string host, int port, long serviceID);
    }
}
