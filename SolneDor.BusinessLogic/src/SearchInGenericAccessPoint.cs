/*
 * Hands the SearchIn base an access point's camera and layer IDs and tags the hits with the
 * AccessPoint result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInGenericAccessPoint : SearchIn<GenericAccessPoint>
    {
        public SearchInGenericAccessPoint() : base(EntityReferenceSearchResultType.AccessPoint)
        {
        }

        protected override List<long> GetIdsToSearch(GenericAccessPoint accessPoint)
        {
            var list = new List<long>();
            // Each ID is checked on its own, so the list holds zero, one or two entries. For
            // example, CameraID 5 and LayerID 0 give [5].
            if (accessPoint.CameraID > 0)
            {
                list.Add(accessPoint.CameraID);
            }
            
            if (accessPoint.LayerID > 0)
            {
                list.Add(accessPoint.LayerID);
            }

            return list;
        }
    }
}
