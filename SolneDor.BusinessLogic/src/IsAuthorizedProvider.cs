/*
 * Decides whether a user holds any of a set of rights on an entity, using injected lookups for
 * entities by ID and for a user's valid rights. The DDK_USER_ID user passes at once, an unknown
 * user fails, and a member of the SUPERUSER_GROUP_ID group passes. Otherwise the user's rights are
 * grouped per entity. The entity and its logical ancestors are checked, then the entity and its
 * physical ancestors, and a matching right on any of them grants access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
  internal class IsAuthorizedProvider
  {
    private const long DDK_USER_ID = 1002;
    private const long SUPERUSER_GROUP_ID = 1022;

    private readonly Func<long, ILightweightEntity> _getLightweightEntity;
    private readonly Func<long, List<Right>> _getAllValidRightsForUser;
    private static readonly ILogger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof (IsAuthorizedProvider));

    internal IsAuthorizedProvider(Func<long, ILightweightEntity> getLightweightEntity, Func<long, List<Right>> getAllValidRightsForUser)
    {
      _getLightweightEntity = getLightweightEntity;
      _getAllValidRightsForUser = getAllValidRightsForUser;
    }

    /// <summary>
    /// Each entity ID starts with every right prohibited and gains each listed type; a repeated
    /// right is simply granted again. Example: (5,View), (5,Edit) and (7,View) give two handlers,
    /// for 5 and 7.
    /// </summary>
    internal Dictionary<long, IRightHandler> CreateDictionaryOfRights(List<Right> rights)
    {
      var result = new Dictionary<long, IRightHandler>();
      foreach (var right in rights)
      {
        if (!result.ContainsKey(right.EntityID))
          result.Add(right.EntityID, RightHandlerFactory.CreateAllProhibited());
        result[right.EntityID].Grant(right.Type);
      }

      return result;
    }

    /// <summary>
    /// Returns false for a null dictionary, for an entity with no entry, or when no types are
    /// given, because Any over an empty set is false.
    /// </summary>
    internal bool IsAuthorizedForAnyOnOneEntity(long entityID, Dictionary<long, IRightHandler> rights, params RightType[] types)
    {
      if (rights == null)
        return false;
      IRightHandler rightsOnEntity;
      return rights.TryGetValue(entityID, out rightsOnEntity) && types.Any(type => rightsOnEntity.HasRight(type));
    }

    internal bool IsUserAuthorizedForAny(long userID, long entityID, IEnumerable<User> users, EntityCacheForType<Group> groupCache, params RightType[] types)
    {
      if (userID == DDK_USER_ID)
        return true;

      if (users.All(u => u.ID != userID))
      {
        Log.Info("IsUserAuthorizedForAny", $"Unknown user [ {userID} ]");
        return false;
      }

      // The superuser shortcut is skipped when no group cache is supplied, leaving only the rights
      // walk.
      if (groupCache != null)
      {
        var superusers = groupCache.Get(SUPERUSER_GROUP_ID);
        if (superusers.Users.Contains(userID))
          return true;
      }

      return IsAuthorizedForAny(entityID, types, _getAllValidRightsForUser(userID));
    }

    internal bool IsAuthorizedForAny(long entityId, RightType[] types, List<Right> allRightsForUser)
    {
      var currentEntity = _getLightweightEntity(entityId);
      if (currentEntity == null)
      {
        Log.Info("IsAuthorizedForAny", $"Unknown entity [ {entityId} ]");
        return false;
      }

      var rightsHandlers = CreateDictionaryOfRights(allRightsForUser);

      // Climbs the logical chain until the entity lookup returns null for a parent ID.
      while (currentEntity != null)
      {
        if (IsAuthorizedForAnyOnOneEntity(currentEntity.ID, rightsHandlers, types))
        {
          return true;
        }

        currentEntity = _getLightweightEntity(currentEntity.LogicalParentID);
      }

      // Restarts from the requested entity for the physical chain, so the entity itself is checked
      // a second time before its physical parents are checked.
      currentEntity = _getLightweightEntity(entityId);
      while (currentEntity != null)
      {
        if (IsAuthorizedForAnyOnOneEntity(currentEntity.ID, rightsHandlers, types))
        {
          return true;
        }

        currentEntity = _getLightweightEntity(currentEntity.PhysicalParentID);
      }
      
      return false;
    }

  }
}
