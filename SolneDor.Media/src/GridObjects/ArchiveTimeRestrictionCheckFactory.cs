/*
 * Chooses the restriction check for an entity by server version. Servers at or above 7.4 get the
 * server-side check, which takes no entity; older ones get the client-side
 * ArchiveTimeRestrictionCheck.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Media.GridObjects
{
    
    public sealed class ArchiveTimeRestrictionCheckFactory
    {
        private readonly IEntityAgent _entityAgent;
        private readonly Version _serverSideSinceVersion = new Version(7, 4);

        public ArchiveTimeRestrictionCheckFactory(IEntityAgent entityAgent)
        {
            _entityAgent = entityAgent;
        }

        public IArchiveTimeRestrictionCheck Create(LightweightEntity entity)
        {
            return _entityAgent.ServerVersion >= _serverSideSinceVersion
                ? (IArchiveTimeRestrictionCheck) new ServerSideArchiveTimeRestrictionCheck() //server side restrictions since VMS 7.4
                : new ArchiveTimeRestrictionCheck(entity);
        }

        /// <summary>
        /// Makes the same choice, but the client-side check gets the supplied clock and provider.
        /// </summary>
        internal IArchiveTimeRestrictionCheck Create(ITimeService timeService, IRestrictionProvider restrictionProvider, LightweightEntity entity)
        {
            return _entityAgent.ServerVersion >= _serverSideSinceVersion
                ? (IArchiveTimeRestrictionCheck)new ServerSideArchiveTimeRestrictionCheck()
                : new ArchiveTimeRestrictionCheck(timeService, restrictionProvider, entity);
        }
    }
}
