/*
 * Service agent that creates camera access entities for sets of entities and receivers over a
 * start and stop time. It edits one of them by id and fetches all of them from the server. The @
 * in @for escapes the keyword, so the parameter can be named for.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface IEntityCameraAccessAgent<TEntity> : IServiceAgent where TEntity: CameraAccessEntity<TEntity>
	{
		MethodResult<CreateCameraAccessEntitiesResult<TEntity>> CreateEntities(IEnumerable<long> entities, IEnumerable<long> receivers, long startAt, long stopAt, VmsTimeout timeout);
		Error EditEntity(long @for, long id, long startAt, long stopAt, VmsTimeout timeout);
		MethodResult<GetCameraAccessEntitiesByResult<TEntity>> GetEntitiesByFromServer();
	}
}
