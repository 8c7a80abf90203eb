/*
 * Caches camera-access entities for restricted entities. It passes the proxy and optional timer to
 * the base class and supplies a restricting agent, built from the token getter, when the base asks
 * for one.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
  public class RestrictedEntitiesCache : CameraAccessEntitiesCache<RestrictedEntity>
  {
    public RestrictedEntitiesCache(ICoreServiceProxy coreServiceProxy, ITimeService timer = null)
      : base(coreServiceProxy, timer)
    {
    }

    protected override ClientEntityCameraAccessAgent<RestrictedEntity> CreateAgent(Func<IToken> getToken)
    {
      return new ClientEntityRestrictingAgent(getToken);
    }
  }
}
