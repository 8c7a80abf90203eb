/*
 * Looks up entity data for an installation through the entity agent of the InstallationManager
 * singleton. GetVideoSourceEntity turns any non-OK lookup into an ExportException naming the id
 * and error code, so callers get either the entity or an exception.
 */
using System;
using Lanratra.Media.Contract.Exception;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.Adapter.Helper
{
    public static class EntityHelper
    {
        public static VideoSourceEntity GetVideoSourceEntity(long cameraId, Guid installationId)
        {
            var entityAgent = GetEntityAgent(installationId);
            var getVideoSourceResult = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraId);
            if (getVideoSourceResult.Result != Error.OK)
            {
                throw new ExportException($"Unable to retrieve heavyweight entity with id: {cameraId}. (Error code: {getVideoSourceResult.Result.Code})");
            }

            return getVideoSourceResult.ReturnValue;
        }

        public static bool IsEqualOrSubtypeOf(Guid installationID, EntityType superType, EntityType typeToCheck)
        {
            // The entity agent is cast to IEntityTypeCheck, so an agent that doesn't implement it
            // throws InvalidCastException.
            return ((IEntityTypeCheck) GetEntityAgent(installationID)).IsEqualOrSubtypeOf(superType, typeToCheck);
        }

        private static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }
    }
}
