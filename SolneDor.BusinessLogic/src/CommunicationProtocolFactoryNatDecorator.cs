/*
 * Wraps another protocol factory so each host and port is first translated through the NAT mapping
 * function. The wrapped factory then creates the protocol, running or not running, for the
 * translated address.
 */
using SolneDor.Base;
using SolneDor.DataAccess;
using System;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// implements ICommunicationProtocolFactory to create in NAT environment new CommunicationProtocols
    /// </summary>
    public class CommunicationProtocolFactoryNatDecorator : ICommunicationProtocolFactory
    {
        private readonly ICommunicationProtocolFactory _factory;
        private readonly Func<string, int, ServerAddress> _natMapping;

        public CommunicationProtocolFactoryNatDecorator(ICommunicationProtocolFactory factory, Func<string, int, ServerAddress> natMapping)
        {
            _factory = factory;
            _natMapping = natMapping;
        }

        public MethodResult<ICommunicationProtocol> CreateClientCommunicationProtocol(string host, int port, long serviceID)
        {
            // The mapping's Host and Port replace the ones given, while serviceID passes through
            // unchanged.
            var serverAddress = _natMapping(host, port);
            return _factory.CreateClientCommunicationProtocol(serverAddress.Host, serverAddress.Port, serviceID);
        }

        public MethodResult<ICommunicationProtocol> CreateNotRunningClientCommunicationProtocol(string host, int port, long serviceID)
        {
            var serverAddress = _natMapping(host, port);
            return _factory.CreateNotRunningClientCommunicationProtocol(serverAddress.Host, serverAddress.Port, serviceID);
        }
    }
}
