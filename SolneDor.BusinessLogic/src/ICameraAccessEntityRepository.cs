/*
 * Store of camera access entities. GetEntitiesFromServer reports only an Error, while the getters
 * return entities directly. Because TEntity is covariant, a repository of a derived type can stand
 * in for a base-typed one.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	public interface ICameraAccessEntityRepository<out TEntity> where TEntity: CameraAccessEntity<TEntity>
	{
		IEnumerable<TEntity> GetEntities();
		Error GetEntitiesFromServer();
		IEnumerable<long> GetCurrentlyActiveEntityIds();
		TEntity GetEntity(long entityId);
	}
}
