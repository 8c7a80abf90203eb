/*
 * Hands the SearchIn base the single REID of an event interface device and tags the hits with the
 * EventInterfaceDevice result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInEventInterfaceDevice : SearchIn<EventInterfaceDeviceEntity>
    {
        public SearchInEventInterfaceDevice() : base(EntityReferenceSearchResultType.EventInterfaceDevice)
        {
        }

        protected override List<long> GetIdsToSearch(EventInterfaceDeviceEntity eventInterfaceDevice)
        {
            var list = new List<long>();
            // Only a positive REID is kept. For 0 or a negative value the method returns an empty
            // list instead of null.
            if (eventInterfaceDevice.REID > 0)
            {
                list.Add(eventInterfaceDevice.REID);
            }

            return list;
        }
    }
}
