/*
 * Computes the current user's rights on every entity reachable from a root. An
 * IEntityRightDictionary gives the user's own rights per entity ID, either built from a list of
 * granted rights or granting everything. EntityRightUpdater walks the tree from the root, folds
 * each entity's own rights with those of its logical and physical parents, removes READ from
 * restricted entities and stores the result on the entity, raising its change event when anything
 * changed.
 */
namespace SolneDor.BusinessLogic.RightsManagement
{
  using System.Collections.Generic;
  using System.Linq;

  using SolneDor.BusinessLogic.HeavyweightEntities;

  internal class EntityRightDictionary : IEntityRightDictionary
  {
    private readonly Dictionary<long, IRightHandler> _entityToRight;

    public bool HasAllRights => false;

    internal EntityRightDictionary(List<Right> rights)
    {
      _entityToRight = new Dictionary<long, IRightHandler>();
      foreach (var right in rights)
      {
        // The first right for an entity starts it from all prohibited; each further right for the
        // same entity grants one more type on that same handler.
        if (!_entityToRight.ContainsKey(right.EntityID))
        {
          _entityToRight.Add(right.EntityID, RightHandlerFactory.CreateAllProhibited());
        }
        _entityToRight[right.EntityID].Grant(right.Type);
      }
    }

    public IRightHandler Get(long entityId)
    {
      if (_entityToRight.TryGetValue(entityId, out var rightHandler))
      {
        return rightHandler;
      }

      // An entity with no granted rights gets an all-prohibited handler.
      return RightHandlerFactory.CreateAllProhibited();
    }
  }

  internal class GrantAllEntityRightDictionary : IEntityRightDictionary
  {
    public bool HasAllRights => true;

    public IRightHandler Get(long entityId)
    {
      return RightHandlerFactory.CreateAllGranted();
    }
  }

  internal class EntityRightUpdater
  {
    internal void UpdateRightsForCurrentUser(
      IAuthorizationLightweightEntity rootEntity,
      IEntityRightDictionary entityRightDictionary,
      ICameraAccessEntitiesCache<Base.RestrictedEntity> restrictedEntitiesCache,
      JwtToken.IToken token,
      out bool authorizationChanged)
    {
      authorizationChanged = false;

      var restrictedEntitiesResult = restrictedEntitiesCache.GetCameraAccessEntities(token);
      var todoStack = new Stack<IAuthorizationLightweightEntity>();
      todoStack.Push(rootEntity);
      // Depth-first walk: an entity's rights are stored before its children are pushed, so a child
      // combining that parent's rights reads the value just stored.
      while (todoStack.Count > 0)
      {
        IAuthorizationLightweightEntity currentEntity = todoStack.Pop();
        if (currentEntity == null)
        {
          continue;
        }

        var userRights = entityRightDictionary.Get(currentEntity.ID);
        var isCurrentEntityRestricted = IsRestricted(currentEntity.ID, restrictedEntitiesResult);

        UpdateRightsForOneEntity(currentEntity, entityRightDictionary.HasAllRights, isCurrentEntityRestricted, userRights, out var authorizationHasChanged);
        // authorizationChanged ends true if the rights of any single entity changed.
        authorizationChanged |= authorizationHasChanged;

        var allChildren = new List<IAuthorizationLightweightEntity>();
        allChildren.AddRange(currentEntity.GetLogicalChildrenInterfaces());
        allChildren.AddRange(currentEntity.GetPhysicalChildrenInterfaces());

        // Logical and physical children may contain the same entity, so we need to ensure that we add every child only once.
        allChildren.GroupBy(e => e.ID).Select(e => e.First()).ForEach(e => todoStack.Push(e));
      }
    }

    private static bool IsRestricted(long entityId, Base.MethodResult<List<Base.RestrictedEntity>> restrictedEntitiesResult)
    {
      // If the restricted-entity lookup fails, every entity counts as restricted and loses READ;
      // otherwise only entities with a currently active restriction do.
      return restrictedEntitiesResult.Result != Base.Error.OK ||
             restrictedEntitiesResult.ReturnValue.Any(restrictedEntity => restrictedEntity.EntityId == entityId && restrictedEntity.IsCurrentlyActive());
    }

    private void UpdateRightsForOneEntity(IAuthorizationLightweightEntity entity, bool hasAllRights, bool isCurrentEntityRestricted, IRightHandler userRights, out bool authorizationChanged)
    {
      authorizationChanged = false;
      if (entity == null)
      {
        return;
      }

      var logicalParent = entity.GetLogicalParentInterface();
      var physicalParent = entity.GetPhysicalParentInterface();

      IRightHandler combinedRights;
      // With all rights the parents are not consulted, but a restriction below still removes READ.
      if (hasAllRights)
      {
        combinedRights = RightHandlerFactory.CreateAllGranted();
      }
      else
      {
        combinedRights = RightHandlerFactory.CreateAllProhibited();
        combinedRights.Combine(userRights);
        if (logicalParent != null)
        {
          CombineCurrentUserRightOfParent(logicalParent, combinedRights);
        }

        if (physicalParent != null)
        {
          CombineCurrentUserRightOfParent(physicalParent, combinedRights);
        }
      }

      if (isCurrentEntityRestricted)
      {
        combinedRights.Prohibit(Base.RightType.READ);
      }

      entity.RightsOfCurrentUser.SetAll(combinedRights, out authorizationChanged);

      if (authorizationChanged)
      {
        entity.RaiseRightChanged();
      }
    }

    private static void CombineCurrentUserRightOfParent(IAuthorizationLightweightEntity parent, IRightHandler combinedRights)
    {
      // For a parent with ID 0 or 1 only that parent's own user rights are folded in, via
      // GetOnlyUserRights, rather than its full combined rights.
      combinedRights.Combine(IsRoot(parent) ? parent.RightsOfCurrentUser.GetOnlyUserRights() : parent.RightsOfCurrentUser);
    }

    private static bool IsRoot(IAuthorizationLightweightEntity entity)
    {
      return entity.ID == 0 || entity.ID == 1;
    }
  }
}
