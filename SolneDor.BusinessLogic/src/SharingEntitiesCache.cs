/*
 * Caches sharing entities through the CameraAccessEntitiesCache base and supplies a
 * ClientEntitySharingAgent as the agent. It also narrows GetCameraAccessEntities to shares that
 * are active at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public class SharingEntitiesCache : CameraAccessEntitiesCache<SharingEntity>
    {
        public SharingEntitiesCache(ICoreServiceProxy coreServiceProxy, ITimeService timer = null) : base(
            coreServiceProxy, timer)
        {
        }

        protected override ClientEntityCameraAccessAgent<SharingEntity> CreateAgent(
            Func<JwtToken.IToken> getToken)
        {
            // The token getter is passed unchanged to the new agent.
            return new ClientEntitySharingAgent(getToken);
        }

        public override MethodResult<List<SharingEntity>> GetCameraAccessEntities(IToken token)
        {
            var sharingEntities = base.GetCameraAccessEntities(token);
            // A failed base result is returned as it is, so its error reaches the caller. On
            // success a new result holds only the shares for which IsCurrentlyActive is true. For
            // example, 3 cached shares with 1 inactive yield 2.
            if (sharingEntities.Result != Error.OK)
            {
                return sharingEntities;
            }

            return new MethodResult<List<SharingEntity>>(sharingEntities.ReturnValue
                                                                        .Where(share => share.IsCurrentlyActive()).ToList());
        }
    }
}
