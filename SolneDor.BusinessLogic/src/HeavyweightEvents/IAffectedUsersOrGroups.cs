/*
 * Internal contract that exposes a settable list of long user or group ids.
 */
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    interface IAffectedUsersOrGroups
    {
        List<long> AffectedUsersOrGroups { get; set; }
    }
}
