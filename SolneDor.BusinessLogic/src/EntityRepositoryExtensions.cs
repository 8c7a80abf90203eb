/*
 * Adds convenience overloads to IEntityRepository. Most pass VmsTimeout.Default to the matching
 * repository method and return its result unchanged. The last three answer type and branch queries
 * by walking the logical tree in memory. GetLightweightEntitiesByType does a breadth-first walk
 * from the root entity, and the two branch variants call it and then filter the whole list, so
 * each branch query visits the entire tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public static class EntityRepositoryExtensions
    {
        #region GetHeavyweightEntities

        /// <summary>
        /// The tree type defaults to the physical tree; only the timeout is fixed here.
        /// </summary>
        public static MethodResult<HeavyweightEntity> GetHeavyweightEntitiesAsTree(this IEntityRepository repository, long entityID, List<int> entityTypes = null, int treeType = (int)TreeType.PHYSICAL)
        {
            return repository.GetHeavyweightEntitiesAsTree(entityID, entityTypes, treeType, VmsTimeout.Default);
        }

        #endregion

        #region AddEntity

        /// <summary>
        /// -1 is passed for both the physical parent and the physical index, so only the logical
        /// placement is given.
        /// </summary>
        public static Error AddEntityWithoutPhysicalParent(this IEntityRepository repository, HeavyweightEntity entity, long logicalParentID, long logicalIndex = -1)
        {
            return repository.AddEntity(entity, -1, -1, logicalParentID, logicalIndex, VmsTimeout.Default);
        }

        #endregion

        #region GetHeavyweightEntities

        public static MethodResult<List<HeavyweightEntity>> GetHeavyweightEntitiesByID(this IEntityRepository repository, List<long> entityIDs)
        {
            return repository.GetHeavyweightEntitiesByID(entityIDs, VmsTimeout.Default);
        }

        public static MethodResult<List<T>> GetHeavyweightEntitiesByType<T>(this IEntityRepository repository, EntityType type) where T : HeavyweightEntity
        {
            return repository.GetHeavyweightEntitiesByType<T>(type, VmsTimeout.Default);
        }

        #endregion

        #region SetEntity(s)

        public static MethodResult<BulkSetEntityResult> SetEntities<T>(this IEntityRepository repository, List<T> entities) where T : HeavyweightEntity
        {
            return repository.SetEntities(entities, VmsTimeout.Default);
        }

        public static Error SetEntity(this IEntityRepository repository, HeavyweightEntity entity)
        {
            return repository.SetEntity(entity, VmsTimeout.Default);
        }

        #endregion

        #region AddEntities

        public static MethodResult<BulkSetEntityResult> AddEntities(this IEntityRepository repository, List<Tuple<HeavyweightEntity,  long, long, long, long>> entityInfos)
        {
            // The bulk add gets ten times the default timeout, while every other overload here
            // that passes a timeout uses the default as is.
            return repository.AddEntities(entityInfos, VmsTimeout.Default * 10);
        }

        public static Error AddEntity(this IEntityRepository repository, HeavyweightEntity entity, long physicalParentID, long physicalIndex, long logicalParentID, long logicalIndex = -1)
        {
            return repository.AddEntity(entity, physicalParentID, physicalIndex, logicalParentID, logicalIndex, VmsTimeout.Default);
        }

        /// <summary>
        /// Adds the entity at the end of one parent's children in both trees.
        /// </summary>
        public static Error AddEntity(this IEntityRepository repository, HeavyweightEntity entity, long parentID)
        {
            // This goes through the five-argument overload above, so it also uses the default
            // timeout. The same ID serves as both the physical and the logical parent.
            return repository.AddEntity(entity, parentID, -1, parentID, -1);
        }

        #endregion

        #region Set / Get Status(es)

        public static Error SetStatus(this IEntityRepository repository, long id, int status)
        {
            return repository.SetStatus(id, status,  VmsTimeout.Default);
        }

        #endregion

        #region Delete(s)
        public static Error DeleteEntity(this IEntityRepository repository, long id)
        {
            return repository.DeleteEntity(id, VmsTimeout.Default);
        }

        /// <summary>
        /// Returns the repository's task without awaiting it.
        /// </summary>
        public static Task<Error> DeleteEntityAsync(this IEntityRepository repository, long id)
        {
            return repository.DeleteEntityAsync(id, VmsTimeout.Default);
        }
        public static Error DeleteVideoSourceEntityWithoutParent(this IEntityRepository repository, long id)
        {
            return repository.DeleteVideoSourceEntityWithoutParent(id, VmsTimeout.Default);
        }


        #endregion

        #region Set Names
        public static Error SetName(this IEntityRepository repository, long id, string name)
        {
            return repository.SetName(id, name, VmsTimeout.Default);
        }

        public static MethodResult<BulkSetEntityResult> SetNames(this IEntityRepository repository, List<Tuple<long,string>> names)
        {
            return repository.SetNames(names, VmsTimeout.Default);
        }

        #endregion

        #region Set Enabled

        public static Error SetEnabled(this IEntityRepository repository, long id, bool enabled)
        {
            return repository.SetEnabled(id, enabled, VmsTimeout.Default);
        }

        #endregion

        #region SetOrder

        public static Error SetOrder(this IEntityRepository repository, List<long> entityIDs)
        {
            return repository.SetOrder(entityIDs, VmsTimeout.Default);
        }

        #endregion

        #region SetLocation and Parent

        public static MethodResult<BulkSetEntityResult> SetTreeLocations(this IEntityRepository repository, TreeType treeType, List<Tuple<long, long, int>> locations)
        {
            return repository.SetTreeLocations(treeType, locations, VmsTimeout.Default);
        }

        public static Error SetTreeLocation(this IEntityRepository repository, TreeType treeType, long id, long newParentID, int newIndex)
        {
            return repository.SetTreeLocation(treeType, id, newParentID, newIndex, VmsTimeout.Default);
        }

        /// <summary>
        /// newIndex defaults to -1 here, while the ID-based overload above requires an index.
        /// </summary>
        public static Error SetTreeLocation(this IEntityRepository repository, TreeType treeType, LightweightEntity lightweightEntity, long newParentID, int newIndex = -1)
        {
            return repository.SetTreeLocation(treeType, lightweightEntity, newParentID, newIndex, VmsTimeout.Default);
        }

        #endregion


        /// <summary>The entities of the type (or a subtype) that belong to the branch.</summary>
        public static List<LightweightEntity> GetLightweightEntitiesByTypeInBranch(this IEntityRepository repository, EntityType type, long branchID)
        {
            // GetBranchID is compared exactly, so entities in sub-branches are excluded.
            return repository.GetLightweightEntitiesByType(type).Where(entity => entity.GetBranchID() == branchID).ToList();
        }

        /// <summary>The entities of the type (or a subtype) that belong to the branch or to a branch below it.</summary>
        public static List<LightweightEntity> GetLightweightEntitiesByTypeInBranchAndBelow(this IEntityRepository repository, EntityType type, long branchID)
        {
            return repository.GetLightweightEntitiesByType(type).Where(entity =>
            {
                // Walks upward from the entity's own branch to the branch of that branch's logical
                // parent. The loop ends when a branch has no logical parent or when the next
                // branch is the current one, which stops a top branch that is its own branch from
                // looping forever. Example: an entity is in branch B, B's parent is in branch A,
                // and A's parent resolves to A again; B and A are checked, then the walk stops.
                for (LightweightEntity branch = entity.GetBranch(), above; branch != null; branch = above == branch ? null : above)
                {
                    if (branch.ID == branchID)
                    {
                        return true;
                    }
                    above = branch.GetLogicalParent()?.GetBranch();
                }
                return false;
            }).ToList();
        }

        /// <summary>
        /// Returns a list of entities of a specific type
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<LightweightEntity> GetLightweightEntitiesByType(this IEntityRepository repository, EntityType type)
        {
            // If there is no root entity, the null is skipped when dequeued and an empty list
            // comes back.
            var entity = repository.GetRootEntity();

            var queue = new Queue<LightweightEntity>();
            queue.Enqueue(entity);

            var roomItems = new List<LightweightEntity>();
            while (queue.Count != 0)
            {
                var room = queue.Dequeue();
                if (room == null) continue;

                // Iterates a copy of the child IDs rather than the entity's own collection.
                var logicalChildrenIDs = new List<long>(room.LogicalChildrenIDs);
                // Child IDs that the repository cannot resolve to an entity are dropped, along
                // with their whole subtree.
                foreach (var child in logicalChildrenIDs.Select(id => repository.GetLightweightEntity(id)))
                {
                    if (child != null)
                    {
                        queue.Enqueue(child);
                    }
                }

                // The match is tested after the children are queued, so a matching entity's
                // children are still searched, and the root itself is included if it matches.
                // Results come out level by level in breadth-first order.
                if (repository.IsEqualOrSubtypeOf(type, room.Type))
                {
                    roomItems.Add(room);
                }
            }


            return roomItems;
        }
    }
}
