/*
 * Implements ICorrespondingEntityRepository by forwarding each of its three calls unchanged to the
 * matching static EntityHelper method, adding no logic, checks or caching of its own.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class DefaultCorrespondingEntityRepository : ICorrespondingEntityRepository
    {
        public MethodResult<Dictionary<long, long>> GetCorrespondingEntities(Guid installationID, EntityType type)
        {
            return EntityHelper.GetCorrespondingEntities(installationID, type);
        }
        
        public MethodResult<LightweightEntity> GetCorrespondingEntity(LightweightEntity entity)
        {
            return EntityHelper.GetCorrespondingEntity(entity);
        }

        /// <summary>
        /// outputID is whatever EntityHelper sets, so read it only after checking the returned
        /// Error.
        /// </summary>
        public Error GetCorrespondingEntity(Guid installationID, long inputID, out long outputID)
        {
            return EntityHelper.GetCorrespondingEntity(installationID, inputID, out outputID);
        }
    }
}
