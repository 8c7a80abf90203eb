/*
 * Resolves camera, map, webpage and layer numbers within an installation to entity IDs. Each
 * method delegates to EntityNumberHelper and wraps its raw error code and out value in a
 * MethodResult.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
  public class EntityIdForEntityNumberProvider : IEntityIdForEntityNumberProvider
  {
    public MethodResult<long> GetEntityIDForCameraNumber(Guid installationID, int entityNumber)
    {
      var error = EntityNumberHelper.GetEntityIDForCameraNumber(installationID, entityNumber, out var entityID);
      // The entity ID is passed on whatever the error, so callers must check the error before
      // using the value.
      return new MethodResult<long>(new Error(error), entityID);
    }

    public MethodResult<long> GetEntityIDForMapNumber(Guid installationID, int entityNumber)
    {
      var error = EntityNumberHelper.GetEntityIDForMapNumber(installationID, entityNumber, out var entityID);
      return new MethodResult<long>(new Error(error), entityID);
    }

    public MethodResult<long> GetEntityIDForWebpageNumber(Guid installationID, int entityNumber)
    {
      var error = EntityNumberHelper.GetEntityIDForWebpageNumber(installationID, entityNumber, out var entityID);
      return new MethodResult<long>(new Error(error), entityID);
    }

    public MethodResult<long> GetEntityIDForLayerNumber(Guid installationID, int entityNumber)
    {
      var error = EntityNumberHelper.GetEntityIDForLayerNumber(installationID, entityNumber, out var entityID);
      return new MethodResult<long>(new Error(error), entityID);
    }
  }
}
