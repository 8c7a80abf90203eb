/*
 * Builds an InstallationAgentCollection from a core service proxy and a token provider, with a
 * callback that takes each IEntityAgent.
 */
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
	internal interface IAgentFactory
	{
		MethodResult<InstallationAgentCollection> Create(ICoreServiceProxy proxy, ITokenProvider tokenProvider, System.Action<IEntityAgent> entityAgentInitialized);
	}
}
