/*
 * Base contract for proxies: Init binds a protocol and a request-name repository, and each proxy
 * is disposable.
 */
using System;

using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface IProxy : IDisposable
    {
        Error Init(ICommunicationProtocol communicationProtocol, Srpc.ISrpcRequestNameRepository requestNameRepository);
    }
}
