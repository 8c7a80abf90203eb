/*
 * Adapts a LightweightEntity to IAuthorizationLightweightEntity by forwarding ID, rights and
 * change notification, and wraps each parent or child it returns in a new adapter so the rights
 * code can walk both hierarchies through the interface.
 */
namespace SolneDor.BusinessLogic.RightsManagement
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal class AuthorizationLightweightEntityAdapter : IAuthorizationLightweightEntity
  {
    private readonly LightweightEntity _entity;

    internal AuthorizationLightweightEntityAdapter(LightweightEntity entity)
    {
      _entity = entity ?? throw new ArgumentNullException("entity");
    }

    public long ID => _entity.ID;

    private IAuthorizationLightweightEntity CreateAdapter(LightweightEntity entity)
    {
      // A missing parent maps to null instead of an adapter, which the constructor would reject.
      return entity == null ? null : new AuthorizationLightweightEntityAdapter(entity);
    }

    public IAuthorizationLightweightEntity GetLogicalParentInterface()
    {
      return CreateAdapter(_entity.GetLogicalParent());
    }

    public IEnumerable<IAuthorizationLightweightEntity> GetLogicalChildrenInterfaces()
    {
      // Select is deferred, so each enumeration creates new adapter instances.
      return _entity.GetLogicalChildren().Select(CreateAdapter);
    }

    public IAuthorizationLightweightEntity GetPhysicalParentInterface()
    {
      return CreateAdapter(_entity.GetPhysicalParent());
    }

    public IEnumerable<IAuthorizationLightweightEntity> GetPhysicalChildrenInterfaces()
    {
      return _entity.GetPhysicalChildren().Select(CreateAdapter);
    }

    public IRightHandler RightsOfCurrentUser
    {
      get => _entity.RightsOfCurrentUser;
      set => _entity.RightsOfCurrentUser = value;
    }

    public void RaiseRightChanged()
    {
      _entity.RaiseRightChanged();
    }
  }

}
