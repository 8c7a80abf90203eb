/*
 * Base for agents that talk to one service entity: InitProxy locates the entity's service, opens a
 * client protocol to its host and port, and passes that protocol to the subclass's CreateProxy.
 */
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.BusinessLogic
{
    public abstract class SingleRequestAgent
    {
        protected readonly IInstallationFacade Installation;
        protected readonly long EntityId;

        internal SingleRequestAgent(IInstallationFacade installation, long entityId)
        {
            Installation = installation;
            EntityId = entityId;
        }

        /// <summary>
        /// Subclasses build their request proxy over the given protocol and report success as
        /// Error.OK.
        /// </summary>
        protected abstract Error CreateProxy(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository);

        /// <summary>
        /// Stops at the first failing step and returns its error; InstallationNotInitialized means
        /// the installation has no entity agent yet.
        /// </summary>
        protected Error InitProxy()
        {
            var entityAgent = Installation.EntityAgent;
            if (entityAgent == null)
            {
                return new Error(ErrorCode.InstallationNotInitialized);
            }

            var serviceLocationResult = entityAgent.LocateService(EntityId);
            if (serviceLocationResult.Result != Error.OK)
            {
                return serviceLocationResult.Result;
            }

            var protocolResult = Installation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(
                 serviceLocationResult.ReturnValue.ServiceHost,
                 serviceLocationResult.ReturnValue.ServicePort,
                 EntityId);
            if (protocolResult.Result != Error.OK)
            {
                return protocolResult.Result;
            }

            return CreateProxy(protocolResult.ReturnValue, Installation.SrpcRequestNameRepository);
        }
    }
}
