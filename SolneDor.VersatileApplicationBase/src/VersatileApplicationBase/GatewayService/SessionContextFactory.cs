/*
 * Builds a SessionContext from the given parameters, using the IP address read from a new
 * RemoteEndpointReader. The constructor used depends on whether a user entity is supplied.
 */
using SolneDor.BusinessLogic;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class SessionContextFactory
    {
        internal SessionContext Create(CreateSessionContextParameters parameters)
        {
            var remoteEndpointReader = new RemoteEndpointReader();
            var ip = remoteEndpointReader.GetIpAddress();
            SessionContext sessionContext;

            // Without a user entity, the context is built from the token and the whole
            // installation facade.
            if (parameters.UserEntity == null)
            {
                sessionContext = new SessionContext(parameters.Token, parameters.SessionID, ip, parameters.Timeout,
                    parameters.Language, parameters.InstallationFacade)
                {
                    Type = parameters.Type
                };
            }
            else
            {
                // With a user entity, the context takes the user, the profile and the facade's
                // auth and token agents. The token is assigned afterwards through the initializer,
                // since this constructor has no token parameter.
                sessionContext = new SessionContext(parameters.SessionID, parameters.UserEntity,
                    parameters.UserProfile, ip, parameters.Timeout, parameters.Language,
                    parameters.InstallationFacade.AuthAgent, parameters.InstallationFacade.TokenAgent)
                {
                    Type = parameters.Type,
                    Token = parameters.Token
                };
            }

            return sessionContext;
        }
    }
}
