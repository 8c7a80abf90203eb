/*
 * Maps entities to their corresponding entities: for a whole installation and type as an id-to-id
 * dictionary, or for one entity as a lightweight entity or as an out id beside an Error.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface ICorrespondingEntityRepository
	{
		MethodResult<Dictionary<long, long>> GetCorrespondingEntities(Guid installationID, EntityType type);
		MethodResult<LightweightEntity> GetCorrespondingEntity(LightweightEntity entity);
		Error GetCorrespondingEntity(Guid installationID, long entityID, out long correspondingEntityID);
	}
}
