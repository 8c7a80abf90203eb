/*
 * Event of type CMVideoSourceNotAvailable. Both constructors fix the type, and the IDs and time
 * pass to HeavyweightEvent unchanged, with no added fields.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class CMVideoSourceNotAvailable : HeavyweightEvent
    {
        #region Constructors

        public CMVideoSourceNotAvailable()
            : base(EventType.CMVideoSourceNotAvailable)
        {

        }

        public CMVideoSourceNotAvailable(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.CMVideoSourceNotAvailable, sourceID, causeID, time)
        {
        }
        #endregion

    }
}
