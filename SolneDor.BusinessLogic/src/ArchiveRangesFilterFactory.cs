/*
 * Chooses how archive restrictions are applied from the server version. Servers at 7.4 or later
 * get ServerSideArchiveRestrictionFilter, and older ones get the client-side ArchiveRangesFilter
 * using the system clock.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic
{
    public sealed class ArchiveRangesFilterFactory
    {
        private readonly IEntityAgent _entityAgent;
        private readonly IAuthorizationAgent _authorizationAgent;

        public ArchiveRangesFilterFactory(IEntityAgent entityAgent, IAuthorizationAgent authorizationAgent)
        {
            _entityAgent = entityAgent;
            _authorizationAgent = authorizationAgent;
        }

        internal IArchiveRangesFilter Create()
        {
            // Written as "not less than", so exactly 7.4 also takes the server-side branch.
            if (!(_entityAgent.ServerVersion < new Version(7, 4)))
            {
                return new ServerSideArchiveRestrictionFilter();
            }
            else
            {
                return new ArchiveRangesFilter(_authorizationAgent, new DefaultTimeService());
            }
        }
    }
}
