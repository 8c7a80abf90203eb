/*
 * Supplies a patrol's entity ID through IEntityIdProvider, using the installation and patrol
 * number captured when the provider is created.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.VideoWall
{
    public class PatrolEntityIdProvider : IEntityIdProvider
    {
        private readonly Guid _installationID;
        private readonly int _entityNumber;

        public PatrolEntityIdProvider(Guid installationID, int entityNumber)
        {
            _installationID = installationID;
            _entityNumber = entityNumber;
        }

        public ErrorCode GetEntityId(out long entityId)
        {
            // The lookup runs on every call rather than once at construction, and the helper's
            // error code is returned unchanged.
            return EntityNumberHelper.GetEntityIDForPatrolNumber(_installationID, _entityNumber, out entityId);
        }
    }
}
