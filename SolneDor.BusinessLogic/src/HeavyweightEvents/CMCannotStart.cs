/*
 * Event of type CMCannotStart. Both constructors fix the type, and the IDs and time pass to
 * HeavyweightEvent unchanged.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class CMCannotStart : HeavyweightEvent
    {
        #region Constructors

        public CMCannotStart()
            : base(EventType.CMCannotStart)
        {

        }

        public CMCannotStart(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.CMCannotStart, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
