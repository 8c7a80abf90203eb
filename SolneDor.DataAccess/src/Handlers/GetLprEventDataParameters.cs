/*
 * Immutable query parameter bundle whose constructor replaces null inputs with empty values. A
 * null plate becomes an empty string and null ID lists become empty lists, so readers of these
 * fields never see null there. The minimum and maximum times are stored unchecked.
 */
using System.Collections.Generic;

namespace SolneDor.DataAccess.Handlers
{
    public class GetLprEventDataParameters
    {
        internal readonly string LicensePlate;
        internal readonly IEnumerable<long> GroupIds;
        internal readonly IEnumerable<long> LaneIds;
        internal readonly long MinimumTime;
        internal readonly long MaximumTime;

        public GetLprEventDataParameters(string licensePlate, IEnumerable<long> groupIds, IEnumerable<long> laneIds, long minimumTime, long maximumTime)
        {
            LicensePlate = licensePlate ?? string.Empty;
            GroupIds = groupIds ?? new List<long>();
            LaneIds = laneIds ?? new List<long>();
            MinimumTime = minimumTime;
            MaximumTime = maximumTime;
        }
    }
}
