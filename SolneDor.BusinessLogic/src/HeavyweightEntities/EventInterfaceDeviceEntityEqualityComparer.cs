/*
 * Compares two event interface device entities by value. Equals first settles reference identity
 * and nulls. It then checks ID, installation ID, name, description, enabled flag and REID, and
 * only when all of these match does it check eight list pairs through ListEqualityIgnoreOrder. The
 * name takes part in Equals, so a hash built from the name alone always puts equal entities in the
 * same bucket.
 */
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class EventInterfaceDeviceEntityEqualityComparer : IEqualityComparer<EventInterfaceDeviceEntity>
    {
        public bool Equals(EventInterfaceDeviceEntity x, EventInterfaceDeviceEntity y)
        {
            // The same reference, including two nulls, is equal; after this point a single null is
            // never equal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null)
            {
                return false;
            }
            if (y == null)
            {
                return false;
            }
            return EqualsSimpleMembers(x, y) && EqualsLists(x, y);
        }

        private static bool EqualsLists(EventInterfaceDeviceEntity x, EventInterfaceDeviceEntity y)
        {
            // One comparer instance serves all eight list pairs, and the first unequal pair
            // returns false without checking the rest.
            ListEqualityIgnoreOrder listEqualityIgnoreOrder = new ListEqualityIgnoreOrder();
            if (!listEqualityIgnoreOrder.Equals(x.SupportedStateTypes, y.SupportedStateTypes))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.SupportedStateGroups, y.SupportedStateGroups))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.SupportedActionTypes, y.SupportedActionTypes))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.SupportedEventTypes, y.SupportedEventTypes))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.SupportedItemTypes, y.SupportedItemTypes))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.RequiredParameters, y.RequiredParameters))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.OptionalParameters, y.OptionalParameters))
            {
                return false;
            }
            if (!listEqualityIgnoreOrder.Equals(x.UnavailableItems, y.UnavailableItems))
            {
                return false;
            }
            return true;
        }

        private static bool EqualsSimpleMembers(EventInterfaceDeviceEntity x, EventInterfaceDeviceEntity y)
        {
            if (x.ID != y.ID)
            {
                return false;
            }
            if (!x.InstallationID.Equals(y.InstallationID))
            {
                return false;
            }
            // The static string.Equals treats two null names as equal and a null name against a
            // non-null name as different.
            if (!string.Equals(x.Name, y.Name))
            {
                return false;
            }
            if (!string.Equals(x.Description, y.Description))
            {
                return false;
            }
            if (x.Enabled != y.Enabled)
            {
                return false;
            }
            if (x.REID != y.REID)
            {
                return false;
            }
            return true;
        }

        public int GetHashCode(EventInterfaceDeviceEntity obj)
        {
            // A null name hashes to 0. Entities that differ only in other members share a hash,
            // and Equals still tells them apart.
            return obj.Name?.GetHashCode() ?? 0;
        }
    }
}
