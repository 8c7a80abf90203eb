/*
 * Event of type CMDeviceConnectivityProblem. Both constructors fix the type, and the IDs and time
 * pass to HeavyweightEvent unchanged, with no added fields.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class CMDeviceConnectivityProblem : HeavyweightEvent
    {
        #region Constructors

        public CMDeviceConnectivityProblem()
            : base(EventType.CMDeviceConnectivityProblem)
        {
        }

        public CMDeviceConnectivityProblem(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.CMDeviceConnectivityProblem, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
