/*
 * Entity store that IEntityAgent builds on. Lightweight entities are returned directly.
 * Heavyweight reads and every change take a VmsTimeout and return an Error, a Task of one, or a
 * MethodResult. Most changes come in single and bulk forms, and the bulk forms return a
 * BulkSetEntityResult. Entities sit in trees, so adding or moving one names a parent and an index.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using System.Threading.Tasks;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Makes it possible to retrieve and manipulate entities, as well as receiving and announcing events.
	/// </summary>
	public interface IEntityRepository : SolneDor.BusinessLogic.IEntityTypeCheck, IDisposable
	{
		#region Retrieve Entities and Trees
		LightweightEntity GetRootEntity();
		LightweightEntity GetLightweightEntity(long entityID);
		List<LightweightEntity> GetAllLightweightEntities();
		MethodResult<HeavyweightEntity> GetHeavyweightEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout);
		/// <summary>
		/// T must derive from HeavyweightEntity, and the list comes back typed as T.
		/// </summary>
		MethodResult<List<T>> GetHeavyweightEntitiesByType<T>(EntityType type, VmsTimeout timeout) where T : HeavyweightEntity;
		MethodResult<List<HeavyweightEntity>> GetHeavyweightEntitiesByID(List<long> entityIDs, VmsTimeout timeout);
		MethodResult<T> GetHeavyweightEntityByID<T>(long entityID, VmsTimeout timeout = null) where T : HeavyweightEntity;
        #endregion

        #region Add, Delete, Update Entities
		/// <summary>
		/// Each tuple has the same shape as AddEntity's arguments: one entity followed by four long
		/// values.
		/// </summary>
		MethodResult<BulkSetEntityResult> AddEntities(List<Tuple<HeavyweightEntity, long, long, long, long>> entityInfos, VmsTimeout timeout);
		/// <summary>
		/// An entity has a place in both a physical and a logical tree, so a parent id and an index
		/// are given for each.
		/// </summary>
		Error AddEntity(HeavyweightEntity entity, long physicalParentID, long physicalIndex, long logicalParentID, long logicalIndex, VmsTimeout timeout);

		Error DeleteEntity(long entityID, VmsTimeout timeout);
		/// <summary>
		/// Async form of DeleteEntity; the Error arrives when the Task completes.
		/// </summary>
		Task<Error> DeleteEntityAsync(long id, VmsTimeout timeout);
		Error DeleteVideoSourceEntityWithoutParent(long id, SolneDor.Base.VmsTimeout timeout);

		MethodResult<BulkSetEntityResult> SetNames(List<Tuple<long, string>> names, VmsTimeout timeout);
		Error SetName(long id, string name, VmsTimeout timeout);
		/// <summary>
		/// Generic over the entity type, so a typed list can be passed without converting it to a
		/// list of HeavyweightEntity.
		/// </summary>
		MethodResult<BulkSetEntityResult> SetEntities<T>(List<T> entities, VmsTimeout timeout) where T : HeavyweightEntity;
		Error SetEntity(HeavyweightEntity entity, VmsTimeout timeout);
		/// <summary>
		/// Overload that carries a token as a byte array beside the entity.
		/// </summary>
		Error SetEntity(byte[] token, HeavyweightEntity vmsEntity, VmsTimeout timeout);
		Error SetOrder(List<long> entityIDs, VmsTimeout timeout);
		/// <summary>
		/// Each tuple holds a long, a long and an int, the same shape as SetTreeLocation's id, new
		/// parent id and new index.
		/// </summary>
		MethodResult<BulkSetEntityResult> SetTreeLocations(TreeType treeType, List<Tuple<long, long, int>> locations, VmsTimeout timeout);
		Error SetTreeLocation(TreeType treeType, long id, long newParentID, int newIndex, VmsTimeout timeout);
		/// <summary>
		/// Takes the lightweight entity in place of its id.
		/// </summary>
		Error SetTreeLocation(TreeType treeType, LightweightEntity lightweightEntity, long newParentID, int newIndex, VmsTimeout timeout);

		Error SetStatus(long id, int status, VmsTimeout timeout);
		Error SetEnabled(long id, bool enabled, VmsTimeout timeout);
        #endregion
		long NextId { get; }
		Version ServerVersion { get; }
	}
}
