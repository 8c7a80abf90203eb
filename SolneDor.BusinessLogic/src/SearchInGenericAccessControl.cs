/*
 * Hands the SearchIn base the REID of a generic access control and tags the hits with the
 * AccessControl result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInGenericAccessControl : SearchIn<GenericAccessControl>
    {
        public SearchInGenericAccessControl() : base(EntityReferenceSearchResultType.AccessControl)
        {
        }

        protected override List<long> GetIdsToSearch(GenericAccessControl accessControl)
        {
            var list = new List<long>();
            // A REID of 0 or below is skipped, which leaves the returned list empty rather than
            // null.
            if (accessControl.REID > 0)
            {
                list.Add(accessControl.REID);
            }

            return list;
        }
    }
}
