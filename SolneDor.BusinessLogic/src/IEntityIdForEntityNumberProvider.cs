/*
 * Resolves an installation's cameras, maps, webpages and layers from their int numbers to long
 * entity ids. Each result is wrapped in a MethodResult.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Reflection.Emit;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
	public interface IEntityIdForEntityNumberProvider
	{
		MethodResult<long> GetEntityIDForCameraNumber(Guid installationID, int entityNumber);
		MethodResult<long> GetEntityIDForMapNumber(Guid installationID, int entityNumber);
		MethodResult<long> GetEntityIDForWebpageNumber(Guid installationID, int entityNumber);
		MethodResult<long> GetEntityIDForLayerNumber(Guid installationID, int entityNumber);
	}
}
