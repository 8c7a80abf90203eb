/*
 * Answers restriction queries for a token by forwarding them to the authorization agent given at
 * construction. The archive access limit and the restricted entity for an entity ID both come
 * straight from that agent, with no caching or checks here.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    internal class UserRestrictionProvider : IRestrictionProvider
    {
        private readonly IAuthorizationAgent _authorizationAgent;

        internal UserRestrictionProvider(IAuthorizationAgent authorizationAgent)
        {
            _authorizationAgent = authorizationAgent;
        }

        public long GetArchiveAccessLimit(IToken token)
        {
            return _authorizationAgent.GetArchiveRestriction(token);
        }

        public RestrictedEntity GetRestrictedEntity(IToken token, long entityId)
        {
            return _authorizationAgent.GetRestrictedEntity(token, entityId);
        }
    }
}
