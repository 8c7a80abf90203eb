/*
 * Reports a camera management entity's failover ID to the SearchIn base and tags the hits with the
 * DM result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInCameraManagement : SearchIn<CameraManagement>
    {
        public SearchInCameraManagement() : base(EntityReferenceSearchResultType.DM)
        {
        }

        protected override List<long> GetIdsToSearch(CameraManagement cameraManagement)
        {
            var list = new List<long>();
            // A FailoverID of 0 or below counts as unset, so the method returns an empty list,
            // never null.
            if (cameraManagement.FailoverID > 0)
            {
                list.Add(cameraManagement.FailoverID);
            }

            return list;
        }
    }
}
